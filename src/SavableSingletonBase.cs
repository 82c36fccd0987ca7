/*
 * Lazily builds one instance of T per type, loaded from an AES-encrypted JSON file and written
 * back by Save. The file sits at persistentDataPath/<T's namespace, or "User">/<SHA1 hex of T's
 * full name>. The AES key and IV live in ACPrefs and are created on first need, so loading and
 * saving both call checkAESKey first. A new T is used when no file exists or the file fails to
 * load.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using TALLENEX.Prefs;

/// <summary>
/// セーブ、ロードが可能なシングルトンクラス
/// </summary>
public abstract class SavableSingletonBase<T> where T :SavableSingletonBase<T>, new()
{
	protected static T instance;

	/// <summary>
	/// Not serialized, since JsonUtility skips private fields without SerializeField; Save does
	/// nothing while it is false.
	/// </summary>
	bool isLoaded = false;

    protected bool isSaving;

    private static string AES_IV;
    private static string AES_Key;

    /// <summary>
    /// データを読み込んでインスタンスを返す
    /// </summary>
    public static T Instance
    {
		get
        {
			if( instance == null )
            {
				var data = File.Exists( GetSavePath() ) ? File.ReadAllText(GetSavePath()) : string.Empty;
                // An empty file is handled as no save data.
                if ( data.Length > 0 )
                {
                    checkAESKey();
                    try
                    {
                        var decrypt = AESCryption.Decrypt( data, AES_IV, AES_Key );
                        LoadFromJSON(decrypt);
                    }
                    catch ( Exception e )
                    {
                        Debug.Log( e.ToString() );
                    }
                }
                // A file that does not decrypt or parse (cut off, another key pair) is taken as
                // no file.
                if ( instance == null )
                {
					// A fresh default is marked loaded so that Save can write the first file.
					instance = new T();
					instance.isLoaded = true;
					instance.PostLoad();
				}
			}

			return instance;
		}
	}

	void OnDestroy()
	{
        Reset();
	}

	/// <summary>
	/// ロード直後のフック
	/// </summary>
	protected virtual void PostLoad()
	{
		// 何もしない。
	}

	/// <summary>
	/// このクラスをセーブする
	/// </summary>
	public void Save()
	{
		// セーブデータがロードされていないならセーブ出来ないので何もしないをする。
		if( !isLoaded )
			return;

		// セーブ中
		isSaving = true;

		// 保存するディレクトリを作っておく
		CreateDirectory( string.Format("{0}/{1}", Application.persistentDataPath, getFolderName()));

		// セーブデータの保存先を取得
		var savePath = GetSavePath();

        // セーブデータをJsonに変換
		var json = JsonUtility.ToJson( this );

        // 暗号化
        checkAESKey();
        var encryptText = AESCryption.Encrypt( json, AES_IV, AES_Key );

        // セーブする
        File.WriteAllText( savePath, encryptText );

		// セーブ終了
		isSaving = false;

	}

	/// <summary>
	/// メモリのデータを消す
	/// </summary>
	public void Reset()
	{
		// Only the static reference and this object's flag are cleared; the file stays, and the
		// next Instance read loads it again.
		instance = null;
		isLoaded = false;
	}

	/// <summary>
	/// セーブデータを消す
	/// </summary>
	public void Clear()
	{
		if ( File.Exists( GetSavePath()))
		{
			File.Delete( GetSavePath());
		}

		// Unlike Reset, this leaves isLoaded as it was on this object.
		instance = null;
	}

	/// <summary>
	/// JsonからDataを生成
	/// </summary>
	public static void LoadFromJSON( string json )
    {
        try
        {
            // A parse failure is only logged. The instance stays null; Instance then starts from a
            // new T.
            instance = JsonUtility.FromJson<T>( json );
            instance.isLoaded = true;
            instance.PostLoad();
        }
        catch ( Exception e )
        {
            Debug.Log( e.ToString() );
        }
    }

    /// <summary>
    /// セーブデータを保存するパスを返す
    /// </summary>
    private static string GetSavePath()
	{
		return string.Format( "{0}/{1}/{2}", Application.persistentDataPath, getFolderName(), GetSaveKey());
	}

	/// <summary>
	/// 引数のクラスからハッシュキー(セーブファイルとして使用)を返す。
	/// </summary>
	private static string GetSaveKey()
	{
		var hash = new SHA1CryptoServiceProvider();
		var saveKey = hash.ComputeHash( Encoding.ASCII.GetBytes( typeof( T ).FullName ));
		// BitConverter.ToString joins upper-case hex pairs with hyphens, so the 20-byte SHA1 hash
		// becomes a 59-character file name.
		return BitConverter.ToString(saveKey);
	}

	public static DirectoryInfo CreateDirectory(string path)
	{
		if (Directory.Exists(path))
			return null;
		return Directory.CreateDirectory(path);
	}

	private static string getFolderName()
	{
		var folderName = typeof( T ).Namespace;

		// For example, Ranking.Ranking saves under "Ranking", while UserAuth, in the global
		// namespace, saves under "User".
		if( string.IsNullOrEmpty( folderName ))
			folderName = "User";

		return folderName;
	}

    public static void checkAESKey()
    {
        var token_key = ACPrefs.GetString( PrefsType.TOKEN_AES_KEY, string.Empty );
        var token_iv  = ACPrefs.GetString( PrefsType.TOKEN_AES_IV, string.Empty );

        // A stored key or IV is reused; an empty one is replaced by
        // ConnectContainer.CreateToken(8) and stored at once, so later loads decrypt with the same
        // pair.
        if ( string.IsNullOrEmpty(token_key) )
        {
            AES_Key = ConnectContainer.CreateToken( 8 );
            ACPrefs.SetString( PrefsType.TOKEN_AES_KEY, AES_Key );
        }
        else
        {
            AES_Key = token_key;
        }

        if ( string.IsNullOrEmpty(token_iv) )
        {
            AES_IV = ConnectContainer.CreateToken( 8 );
            ACPrefs.SetString( PrefsType.TOKEN_AES_IV, AES_IV );
        }
        else
        {
            AES_IV = token_iv;
        }
    }
}
