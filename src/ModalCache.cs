/// <summary>
/// Popup whose confirm action deletes the asset cache through AssetLoder and then closes with the
/// decision sound.
/// </summary>
public class ModalCache : ModalBase
{
	public void DeleteCache()
	{
		SingletonMonoBehaviour<AssetLoder>.Instance.DeleteCach();
		Decision();
	}
}
