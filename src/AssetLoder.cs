/*
 * Loads asset bundles over the network one queued request at a time and hands the loaded assets to
 * callbacks. Callers wrap a GetAsset or GetAllAsset coroutine in an AccessContainer and pass it to
 * AddRequest; Update dequeues one container when no request is active and starts it through
 * Access. Each coroutine first fetches the manifest bundle and the AssetBundleMap.json map, then
 * downloads the target bundle after its dependencies, keeping every bundle in _loadedBundle.
 * SuccessResponse marks the active request finished, and any failed web request runs
 * ErrorResponse, which stops every coroutine and drops the whole queue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using System.Linq;
using System.Collections;

/// <summary>
/// アセットバンドルを読み込み、管理する
/// </summary>
public class AssetLoder : SingletonMonoBehaviour<AssetLoder>
{
	/// <summary>
	/// Timeout in seconds for the map download; Download sets no timeout on bundle requests.
	/// </summary>
	public const int TIME_OUT_SECOND = 60;

	/// <summary>
	/// One row of the map JSON, naming the bundle that holds an asset.
	/// </summary>
	[System.Serializable]
	public class Entry
	{
		public string assetName;		//アセット名
		public string assetBundleName;	//アセットバンドル名
	}

	[System.Serializable]
	public class Map
	{
		public System.Collections.Generic.List<Entry> data = new System.Collections.Generic.List<Entry>();
	}

	/// <summary>
	/// One queued request: the coroutine to run, a done flag set by SuccessResponse and polled by
	/// Update, and the callback ErrorResponse calls with the response code as a string.
	/// </summary>
	public class AccessContainer
	{
		public IEnumerator _coroutine;
		public bool _isNextStart;
		public System.Action<string> _errorAction;
	}

	/// <summary>
	/// The running request, or null when Update may start the next one; Download and
	/// LoadAssetBundleMap pass it to ErrorResponse.
	/// </summary>
	private AccessContainer _request = null;
	private System.Collections.Generic.Queue<AccessContainer> _requestList = new System.Collections.Generic.Queue<AccessContainer>();
	/// <summary>
	/// Set by LoadManifest; LoadAssetBundle reads dependencies from it, so LoadStart must run
	/// first.
	/// </summary>
	private AssetBundleManifest _manifest;
	private Map _assetBundleMap;

	/// <summary>
	/// Bundles downloaded so far, keyed by the name given to Download; a present key makes Download
	/// return without a request.
	/// </summary>
	readonly System.Collections.Generic.Dictionary<string, AssetBundle> _loadedBundle = new System.Collections.Generic.Dictionary<string, AssetBundle>();

	/// <summary>
	/// シーン遷移時にAssetLoderを保持
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(this);
	}

	private void Update()
	{
		if (_requestList == null)
		{
			return;
		}

		// At most one request starts per frame, and only when none is active, so requests run in
		// queue order.
		if (_request == null)
		{
			if (_requestList.Count > 0)
			{
				_request = _requestList.Dequeue();
				Access(_request);
			}
		}
		else if (_request._isNextStart)
		{
			// The next request starts on a later frame, not this one.
			_request = null;
			// Hidden once the last request is done, not when it starts.
			if (_requestList.Count == 0)
			{
				GameManager.Instance.NetWorkHideConnecting();
			}
		}
	}

	//コルーチン起動
	public void Access(AccessContainer container)
	{
		GameManager.Instance.NetWorkDisplayConnecting();
		try
		{
			// StartCoroutine runs the coroutine up to its first yield at once, so an exception
			// thrown before then lands here and is only logged.
			StartCoroutine(container._coroutine);
		}
		catch (System.Exception e)
		{
			ACDebug.Log(e.Message);
		}
	}

	public void AddRequest(AccessContainer container)
	{
		// Only queues; nothing starts until an Update finds no active request.
		_requestList.Enqueue(container);
	}

	//同期
	private void SuccessResponse()
	{
		_request._isNextStart = true;
	}

	//エラー時
	void ErrorResponse(UnityWebRequest www, AccessContainer container)
	{
		// This also stops the coroutine that called it, so code after the failed download never
		// runs.
		StopAllCoroutines();
		string errorCode = www.responseCode.ToString();
		ACDebug.LogError("ErrorCode : " + errorCode + " : " + www.error);
		GameManager.Instance.NetWorkHideConnecting();
		container._errorAction(errorCode);
		// Pending requests are dropped along with the failed one and must be added again.
		_requestList.Clear();
		_request = null;
	}

	//リソースキャッシュ削除
	public void DeleteCach()
	{
		// The Exists checks keep a missing folder from throwing; Delete with true removes each
		// folder with its contents.
		Caching.ClearCache();

		if (Directory.Exists(Application.persistentDataPath + "/Master/"))
		{
			Directory.Delete(Application.persistentDataPath + "/Master/", true);
		}
		if (Directory.Exists(Application.persistentDataPath + "/Text/"))
		{
			Directory.Delete(Application.persistentDataPath + "/Text/", true);
		}
		if (Directory.Exists(Application.persistentDataPath + "/Unity/"))
		{
			Directory.Delete(Application.persistentDataPath + "/Unity/", true);
		}
	}

	//初回アクセス時実行
	public IEnumerator LoadStart(string path, string manifestname)
	{
		yield return new WaitUntil(() => Caching.ready);

		// アセットバンドルのマニフェストダウンロード
		yield return LoadManifest(path, manifestname);
		// The manifest bundle is reused from _loadedBundle, but the map JSON is downloaded again
		// on every GetAsset and GetAllAsset call.
		yield return LoadAssetBundleMap(path, "AssetBundleMap.json");
	}

	//アセット単体取得
	public IEnumerator GetAsset<T>(string path, string manifestname, string assetname, System.Action<T> callback) where T : Object
	{
		yield return LoadStart(path, manifestname);
		// Returns null when no map entry has this asset name.
		string assetBundleName = GetAssetBundleName(path, assetname);
		yield return LoadAssetBundle(path, assetBundleName);
		// If a download failed, ErrorResponse has already stopped this coroutine, so this line is
		// reached only with the bundle loaded.
		T asset = _loadedBundle[assetBundleName].LoadAsset<T>(assetname);

		callback(asset);
		SuccessResponse();
		UnLoadAssetBundle(path, assetBundleName, true);
	}

	//アセットすべて取得
	public IEnumerator GetAllAsset<T>(string path, string manifestname, string assetname, System.Action<T[]> callback) where T : Object
	{
		yield return LoadStart(path, manifestname);
		// Here assetname is used directly as the bundle name, without the map, and every asset of
		// type T in it is returned.
		yield return LoadAssetBundle(path, assetname);
		T[] assets = _loadedBundle[assetname].LoadAllAssets<T>();

		callback(assets);
		SuccessResponse();
		UnLoadAssetBundle(path, assetname, true);
	}

	//マニフェストダウンロードコルーチン
	IEnumerator LoadManifest(string path, string manifestname)
	{
		yield return Download(path, manifestname);
		_manifest = _loadedBundle[manifestname].LoadAsset<AssetBundleManifest>("assetbundlemanifest");
	}

	IEnumerator LoadAssetBundleMap(string path, string mapname)
	{
		// Path.Combine adds no separator when path already ends with a slash, as the sound URLs
		// do.
		UnityWebRequest www = UnityWebRequest.Get(Path.Combine(path, mapname));

		using (www)
		{
			//ダウンロード時間設定
			www.timeout = TIME_OUT_SECOND;
			yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				ErrorResponse(www, _request);
			}
			else
			{
				//jsonをMapの型へ
				_assetBundleMap = JsonUtility.FromJson<Map>(www.downloadHandler.text);
			}
		}
	}

	//アセットバンドルダウンロードコルーチン
	IEnumerator LoadAssetBundle(string path, string bundlename)
	{
		// Dependencies are downloaded before the bundle itself so its references can resolve.
		foreach (string dep in _manifest.GetAllDependencies(bundlename))
		{
			yield return Download(path, dep);
		}
		yield return Download(path, bundlename);
	}

	public IEnumerator UnLoadAssetBundle(string url, string bundlename, bool unloadflg)
	{
		yield return LoadAssetBundle(url, bundlename);
		_loadedBundle[bundlename].Unload(unloadflg);
	}

	//ファイルパスとアセットバンドル名からダウンロード
	IEnumerator Download(string path, string bundlename, bool withhash = false)
	{
		// Names already in _loadedBundle are skipped.
		if (_loadedBundle.ContainsKey(bundlename))
		{
			yield break;
		}

		string url = Path.Combine(path, bundlename);
		UnityWebRequest www;
		// With withhash, the manifest hash versions the request and other cached versions of the
		// bundle are cleared.
		if (withhash)
		{
			Hash128 hash = _manifest.GetAssetBundleHash(bundlename);
			www = UnityWebRequest.GetAssetBundle(url, hash, 0);
			Caching.ClearAllCachedVersions(bundlename);
		}
		else
		{
			www = UnityWebRequest.GetAssetBundle(url);
		}

		using (www)
		{
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				ErrorResponse(www, _request);
			}
			else
			{
				_loadedBundle[bundlename] = DownloadHandlerAssetBundle.GetContent(www);
			}
		}
	}

	//指定アセットのアセットバンドル名を取得
	string GetAssetBundleName(string path, string assetname)
	{
		// If the map holds duplicate asset names, the first entry wins.
		Entry entry = _assetBundleMap.data.FirstOrDefault(e => e.assetName == assetname);
		return entry == null ? null : entry.assetBundleName;
	}
}
