/*
 * Loads a text file by name, using a copy cached under persistentDataPath/Text when one exists and
 * otherwise downloading it from ResourceManager.BASE_URL plus Text/ and saving it there. Set the
 * callback first, then call SetFile. A cache hit delivers the text synchronously inside SetFile. A
 * download delivers it later from a coroutine.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 利用規約やクレジットなどのテキストを読み込む
/// 一度ダウンロードしたものは persistentDataPath/Text/ に保存して使い回す（リソース更新時に消される）
/// </summary>
public class LoadText : MonoBehaviour
{
    /// <summary>
    /// Used in both the download URL and the cache path, so the server folder and the local folder
    /// always have the same name.
    /// </summary>
    private const string FOLDER_NAME = "Text";
    private const int TIME_OUT_SECOND = 60;

    private Action<string> callback;

    /// <summary>
    /// 読み込んだテキストを受け取る処理（SetFile より先に設定する）
    /// </summary>
    public void SetCallback(Action<string> callback)
    {
        this.callback = callback;
    }

    /// <summary>
    /// テキストを読み込んでコールバックに渡す
    /// </summary>
    /// <param name="file">ファイル名（例: contract.txt）</param>
    public void SetFile(string file)
    {
        var path = GetCachePath(file);
        if (File.Exists(path))
        {
            OnLoaded(File.ReadAllText(path));
            return;
        }

        StartCoroutine(Download(file, path));
    }

    private IEnumerator Download(string file, string path)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(ResourceManager.BASE_URL + FOLDER_NAME + "/" + file))
        {
            www.timeout = TIME_OUT_SECOND;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                ACDebug.LogError("ErrorCode : " + www.responseCode + " : " + www.error);
                // A network failure has no HTTP status, so it is reported as 500. On any failure
                // nothing is cached and the callback is never called.
                NetWorkController.CallErrorModal(www.isNetworkError ? "500" : www.responseCode.ToString(), "通信エラーが発生しました。\nタイトルに戻ります。");
                yield break;
            }

            var text = www.downloadHandler.text;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            OnLoaded(text);
        }
    }

    private void OnLoaded(string text)
    {
        if (callback != null)
        {
            callback(text);
        }
    }

    private static string GetCachePath(string file)
    {
        return string.Format("{0}/{1}/{2}", Application.persistentDataPath, FOLDER_NAME, file);
    }
}
