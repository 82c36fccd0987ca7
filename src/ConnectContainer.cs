/*
 * Holds the settings for one request: URL, GET or POST protocol, category, argument and common
 * parameter tables, headers, callbacks and a random per-request token. Both constructors run
 * InitBase first, which defaults to POST and the API category. CreateToken also supplies the UUID
 * that Api generates for a first login.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class ConnectContainer {

    private const float TIME_OUT_API = 40f;     // タイムアウト
    private const float TIME_OUT_RESOURCE = 120f;     // タイムアウト

    public Category category;   // CommonParams追加用。ほぼAPIのみ

    public Protocol protocol;   // GETかPOST

    private string _url;         // URL ドメインは直接指定

    public Dictionary<string, object> argParams;    // 引数

    public Dictionary<string, object> commonParams; // 非表示にする共通引数

    public Dictionary<string, string> wwwHeaders;   // ヘッダーに付与する文字列

    public Action<object, object> successedCallBack;  // 成功コールバック

    public Func<object, object, bool> errorCallBack;   // エラーコールバック

    public string token;    // 通信処理の確認用トークン

    public object args;     // 遷移時に保存しておける引数

    public enum Category {
        API,    // API
        LOW_PROFILE,    // 低負荷
    }

    public enum Protocol {
        GET,
        POST,
    }

    public ConnectContainer()
    {
        // 初期化
        this.InitBase();
    }

    /// <summary>
    /// InitBase runs before the URL is assigned, so the defaults apply and only the url is set by
    /// this constructor.
    /// </summary>
    public ConnectContainer(string url)
    {
        this.InitBase();

        this.url = url;
    }

    /// <summary>
    /// URLのゲッター&セッター
    /// </summary>
    public string url {
        get { return this._url; }
        set { this._url = value; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void InitBase()
    {
        this.argParams = new Dictionary<string, object>();
        this.commonParams = new Dictionary<string, object>(); ;
        this.successedCallBack = null;
        this.errorCallBack = null;
        this.category = Category.API;
        this.protocol = Protocol.POST;
        this.args = null;
        // Each container gets its own new token when it is constructed.
        this.token = CreateToken();
    }

    // トークンを生成
    public static string CreateToken(int tokenLength = 32)
    {
        // tokenLength counts random bytes, not characters: each byte becomes two lowercase hex
        // digits, so the default 32 gives 64 characters, and byte 10 becomes 0a.
        var stringBase = new byte[tokenLength];
        using (var rand = new RNGCryptoServiceProvider())
        {
            rand.GetBytes(stringBase);
        }

        var hashStr = new StringBuilder();
        for(var i = 0; i < stringBase.Length; i++) {
            hashStr.AppendFormat("{0:x2}", stringBase[i]);
        }

        return hashStr.ToString();
    }
}
