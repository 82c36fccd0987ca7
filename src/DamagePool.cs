/// <summary>
/// ダメージ表記のプール
/// </summary>
public class DamagePool : ComponentPool<DamageDisplay>
{
}
