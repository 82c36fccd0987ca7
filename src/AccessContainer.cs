/*
 * Drives one JSON API call described by a shared ConnectContainer. The constructor forces that
 * container to the API category and POST. GetUrl and GetRequestFormat supply the address and a
 * body of the form {"action": ..., "common": {...}}, and CreateHeaderInfo marks that body as JSON.
 * A reply goes to SuccessResponse, which reads the "common" status and routes to an error modal
 * plus the error callback, or to the success callback; a failed transfer goes to ErrorResponse.
 * Every method is virtual, so a subclass can replace one step and keep the rest.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using MiniJSON;

public class AccessContainer
{
    /// <summary>
    /// true => next, false => retry
    /// </summary>
    public bool isNextStart;

    public bool isError;

    public int errorCode;

    public int accessOrder;

    // サーバー接続プロトコル
    private string server_api_url = System.Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://game-api.example/";

    public string errorTitle = string.Empty;

    public string errorMsg = string.Empty;

    // 親となるパラメーター
    public AccessContainer(ConnectContainer container)
    {
        // The caller's container object itself is changed here, so any category or protocol it was
        // given before is replaced.
        this.container = container;
        this.container.category = ConnectContainer.Category.API;
        this.container.protocol = ConnectContainer.Protocol.POST;
    }

    /// <summary>
    /// 通信のコンテナー
    /// </summary>
    public ConnectContainer container { get; protected set; }


    /// <summary>
    /// リクエスト情報解析
    /// </summary>
    /// <returns></returns>
    public virtual string GetRequestFormat()
    {
        string requestData = string.Empty;

        // resquestの内容を解析
        Dictionary<string, object> dic = new Dictionary<string, object>();
        // Each common entry is copied into a new dictionary, and Add throws if a key repeats. For
        // example, argParams {stage_id: 3} with commonParams {uuid: u} serializes to
        // {"action":{"stage_id":3},"common":{"uuid":"u"}}.
        Dictionary<string, object> common = new Dictionary<string, object>();

        // アクションのパラメターを変換
        dic.Add("action", container.argParams);

        // 共通変数を変換
        foreach (KeyValuePair<string, object> kvp in container.commonParams)
        {
            common.Add(kvp.Key, kvp.Value);
        }
        dic.Add("common", common);

        // 送信データを取得
        requestData = Json.Serialize(dic);

        ACDebug.LogOrange("HTTP通信(RequestFormat):" + requestData);

        return requestData;
    }


    /// <summary>
    /// 通信成功時の処理
    /// </summary>
    public virtual bool SuccessResponse(System.Object response)
    {
        var postdata = (string)response;
        Dictionary<string, object> deserializeddata = Json.Deserialize(postdata) as Dictionary<string, object>;

        // ステータスエラー判定
        if (deserializeddata.ContainsKey("common"))
        {
            var cdic = deserializeddata["common"] as Dictionary<string, object>;
            // The code is compared as text, so a numeric 200 and the string "200" both count as
            // success; any other code opens the modal with the server's code and message.
            if (cdic["code"].ToString() != "200")
            {
                NetWorkController.CallErrorModal(cdic["code"].ToString(), cdic["message"].ToString());
                // エラーコールバック呼び出し
                if (container.errorCallBack != null)
                {
                    container.errorCallBack(response, container.args);
                }
            }
            else {

                ResponseCommon(deserializeddata);

                if (container.successedCallBack != null)
                {
                    // Only the "action" part of the reply reaches the callback, and a reply
                    // without an "action" key throws here.
                    container.successedCallBack(deserializeddata["action"], container.args);
                }
            }
        }
        else {
            // Replies with no "common" block call the success callback only when one is set.
            if (container.successedCallBack != null)
            {
                ResponseCommon(deserializeddata);
                container.successedCallBack(deserializeddata["action"], container.args);
            }
        }

        // True is returned on every path that completes, including after a status error.
        return true;
    }


    /// <summary>
    /// HTTPヘッダー情報の付与
    /// </summary>
    public virtual void CreateHeaderInfo(UnityWebRequest www, AccessContainer container, string param)
    {
        if (container.container.protocol == ConnectContainer.Protocol.POST)
        {
            // ContentType をセット
            www.SetRequestHeader("Content-Type", "application/json");
        }

        return;
    }


    /// <summary>
    /// リクエストURLの取得
    /// </summary>
    /// <returns></returns>
    public virtual string GetUrl()
    {
        // No separator is added: a base ending in "/" plus "game/start" gives ".../game/start".
        return server_api_url + container.url;
    }


    /// <summary>
    /// 通信エラーを返す
    /// </summary>
    public virtual void ErrorResponse(System.Object response)
    {
        if (container.errorCallBack != null)
        {
            // A callback that returns true has handled the failure. False only adds a log line,
            // and with no callback the failure passes silently.
            if (container.errorCallBack(response, container.args))
            {
                return;
            }
            else {
                ACDebug.LogError("[ErrorResponse]通信エラー", "white");
            }
        }
    }

    /// <summary>
    /// 共通項目
    /// </summary>
    public virtual bool ResponseCommon(Dictionary<string, object> dic)
    {
        if (dic.ContainsKey("common"))
        {
            return true;
        }
        return false;
    }
}
