using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetWorkController : MonoBehaviour
{
    protected AccessContainer request;
    private int downloadCounter = 0;
    private bool isTimeOut = false;
    private float connectingTime = 0.0f;

    private const float CONNECT_TIME_OUT = 30.0f;

    private const string TIME_OUT_MESSAGE = "通信がタイムアウトしました\nタイトルに戻ります";
    private const string TIME_OUT_ERROR_CODE = "408";

    [SerializeField] private Animation aniNowConnecting;
    private const float CONNECTTING_TIME_DISPLAY = 1.5f;

    protected Queue<AccessContainer> requestList = new Queue<AccessContainer>();

    private void NetWorkDebugLog(string str)
    {
#if UNITY_EDITOR
        Debug.Log("NetWorkDebugLog>>" + str);
#endif
    }

    private void Update()
    {
        if (requestList != null)
        {
            if (request == null)
            {
                if (requestList.Count > 0)
                {
                    request = requestList.Dequeue();
                    Access(request);
                    if (requestList.Count == 0)
                    {
                        downloadCounter = 0;
                    }
                }
            }
            else
            {
                if (CheckTimeOut())
                {
                    return;
                }

                // 通信終了フラグがONならNULL
                if (request.isNextStart)
                {
                    request = null;
                }
            }
        }
    }

    public int RequestCount()
    {
        return requestList.Count;
    }

    public void RequestJsonData(AccessContainer container)
    {
        container.accessOrder = downloadCounter;
        requestList.Enqueue(container);
        downloadCounter++;
    }

    private void Access(AccessContainer container)
    {
        GameManager.Instance.isConnecting = true;
        InitTimeOut();
        try
        {
            ACDebug.LogOrange("HTTP通信(Access):" + container.container.url);

            switch (container.container.protocol)
            {
                case ConnectContainer.Protocol.POST:
                    StartCoroutine(Post(container, false));
                    break;
                case ConnectContainer.Protocol.GET:
                    StartCoroutine(Get(container, false));
                    break;
                default:
                    break;
            }
        }
        catch (System.Exception e)
        {
            ACDebug.Log(e.Message, 1);
        }
    }

    #region Http
    private IEnumerator Post(AccessContainer container, bool isCache = true)
    {
        string url = container.GetUrl();
        string param = container.GetRequestFormat();
        string param_encrypt = param;
        using (UnityWebRequest www = UnityWebRequest.Post(url, param_encrypt))
        {
            container.CreateHeaderInfo(www, container, param);
            if (!isCache)
            {
                www.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
                www.SetRequestHeader("Pragma", "no-cache");
            }

            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(param_encrypt);

            // The handler Post made is released before it is replaced.
            www.uploadHandler.Dispose();
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.disposeUploadHandlerOnDispose = true;
            www.disposeDownloadHandlerOnDispose = true;
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            NetWorkDebugLog("POST >> " + url + " -> " + param);
#endif
            www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }
            HideConnecting();

            if (isTimeOut)
            {
                yield break;
            }

            if (www.isNetworkError)
            {
                FailureResponse(www, container);
            }
            else
            {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
                NetWorkDebugLog("正常 >> " + www.downloadHandler.text);
#endif
                HttpCode(www, container);
            }
            yield break;
        }
    }

    private IEnumerator Get(AccessContainer container, bool isCache = true)
    {
        string url = container.GetUrl();
        UnityWebRequest webRequest = (container.container.category == ConnectContainer.Category.LOW_PROFILE) ? UnityWebRequest.Get(url) : UnityWebRequest.Get(url);
        webRequest.disposeDownloadHandlerOnDispose = true;
        container.CreateHeaderInfo(webRequest, container, string.Empty);

#if DEVELOPMENT_BUILD || UNITY_EDITOR
        NetWorkDebugLog("GET >> " + url);
#endif
        webRequest.SendWebRequest();

        while (!webRequest.isDone)
        {
            if (webRequest.isNetworkError || container.isError)
            {
                webRequest.Abort();
                break;
            }

            yield return null;
        }
        HideConnecting();

        if(isTimeOut)
        {
            webRequest.Dispose();
            yield break;
        }

        if (webRequest.isNetworkError || container.isError)
        {
            FailureResponse(webRequest, container);
        }
        else
        {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            NetWorkDebugLog("正常 >> " + webRequest.downloadHandler.text);
#endif
            HttpCode(webRequest, container);
        }

        webRequest.Dispose();
        webRequest = null;
        yield return null;
    }

    /// <summary>
    /// Httpステータスコード
    /// </summary>
    public bool HttpCode(UnityWebRequest www, AccessContainer container)
    {
        int.TryParse(www.responseCode.ToString(), out container.errorCode);
        if (www.responseCode == 200)
        {
            SuccessResponse(www, container);
            return false;
        }
        else
        {
            ACDebug.LogError("ErrorCode:" + www.responseCode);
            ErrorResponse(www, container);
            return true;
        }
    }

    /// <summary>
    /// 正常レスポンスが返ってきた場合の処理
    /// </summary>
    private void SuccessResponse(UnityWebRequest www, AccessContainer container)
    {
        ConnectContainer connectContainer = container.container;
        try
        {
            bool isEnd = false;
            string json = www.downloadHandler.text;

            ACDebug.LogGreen("HTTP通信(SuccessResponse):" + www.downloadHandler.text);

            isEnd = container.SuccessResponse(json);
            if (isEnd)
            {
                request = null;
            }
        }
        catch (System.Exception e)
        {
            ACDebug.LogError(e.Message);
            // A reply that could not be handled fails like a lost one, and the queue goes on.
            FailureResponse(www, container);
        }
        finally
        {

        }
    }

    /// <summary>
    /// エラーレスポンスが返ってきた場合の処理
    /// </summary>
    private void ErrorResponse(UnityWebRequest www, AccessContainer container)
    {
        string str = www.downloadHandler.text;

        container.ErrorResponse(str);

        request = null;

        ACDebug.LogError("HTTP通信(ErrorResponse):" + www.downloadHandler.text);
        GameObject modal = Instantiate(Resources.Load("Prefabs/ModalNetworkError")) as GameObject;
        ModalNetworkError modalNetworkError = modal.GetComponent<ModalNetworkError>();
        modalNetworkError.InitModal(www.responseCode.ToString(), "通信エラーが発生しました。\nタイトルに戻ります。");
    }

    /// <summary>
    /// 失敗レスポンスが返ってきた場合の処理
    /// </summary>
    private void FailureResponse(UnityWebRequest www, AccessContainer container)
    {
        request = null;

        ACDebug.LogError("通信失敗");
        ACDebug.LogError("HTTP通信(FailureResponse):" + www.downloadHandler.text);

        GameObject modal = Instantiate(Resources.Load("Prefabs/ModalNetworkError")) as GameObject;
        ModalNetworkError modalNetworkError = modal.GetComponent<ModalNetworkError>();
        modalNetworkError.InitModal("500", "通信エラーが発生しました。\nタイトルに戻ります。");
    }
    #endregion


    /// <summary>
    /// 通信を強制的にフィンさせる
    /// </summary>
    public void Cancel()
    {
        if (request != null)
        {
            request.isNextStart = true;
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void Exit(string sceneName = null)
    {
        requestList.Clear();
        request = null;
    }

    #region TimeOut
    private bool CheckTimeOut()
    {
        connectingTime += Time.deltaTime;
        if (connectingTime > CONNECTTING_TIME_DISPLAY)
        {
            DisplayConnecting();
        }
        if (connectingTime > CONNECT_TIME_OUT)
        {
            ACDebug.LogError("タイムアウト", "red");
            isTimeOut = true;

            Exit();

            GameObject modal = Instantiate(Resources.Load("Prefabs/ModalNetworkError")) as GameObject;
            ModalNetworkError modalNetworkError = modal.GetComponent<ModalNetworkError>();
            modalNetworkError.InitModal(TIME_OUT_ERROR_CODE, TIME_OUT_MESSAGE);

            return true;
        }
        return false;
    }

    private void InitTimeOut()
    {
        connectingTime = 0.0f;
        isTimeOut = false;
    }
    #endregion
    #region UI
    public void DisplayConnecting()
    {
        if (!aniNowConnecting.gameObject.activeSelf)
        {
            aniNowConnecting.gameObject.SetActive(true);
            aniNowConnecting.Play();
        }
    }

    public void HideConnecting()
    {
        GameManager.Instance.isConnecting = false;
        if (aniNowConnecting.gameObject.activeSelf)
        {
            aniNowConnecting.gameObject.SetActive(false);
        }
    }
    #endregion

    public static void CallErrorModal(string errorNo, string errorMessage)
    {
        GameObject modal = Instantiate(Resources.Load("Prefabs/ModalNetworkError")) as GameObject;
        ModalNetworkError modalNetworkError = modal.GetComponent<ModalNetworkError>();
        modalNetworkError.InitModal(errorNo, errorMessage);
    }
}
