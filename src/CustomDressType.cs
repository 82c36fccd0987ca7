/// <summary>
/// 巫女の衣装（UserData.dress_type の値）
/// </summary>
public enum CustomDressType
{
    MIKO = 1,           // 弓巫女衣装
    SCHOOL_UNIFORM = 2, // 学生服
}
