/*
 * Title-scene debug buttons that wipe local data. The cache button removes the Master, User and
 * Text folders, then also clears PlayerPrefs and the Unity folder.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuTitleScene : MonoBehaviour
{
    /// <summary> データ削除ボタン </summary>
    public void OnDeleteCacheButtonDown()
    {
        ACDebug.LogRed("キャッシュ削除");
        Api.deleteFolder("Master");
        Api.deleteFolder("User");
        Api.deleteFolder("Text");
        // Reuses the PlayerPrefs handler, so the cache button clears both kinds of stored data.
        OnDeleteAllPlayerPrefs();
        ACDebug.LogError("アプリを一度終了してください");
    }

    public void OnDeleteAllPlayerPrefs()
    {
        ACDebug.LogRed("PlayerPrefsのデータを削除します");
        PlayerPrefs.DeleteAll();
        Api.deleteFolder("Unity");
    }
}
