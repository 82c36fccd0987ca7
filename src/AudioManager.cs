/*
 * Plays BGM, one-shot SE, looping SE and voice through four AudioSources, looking each clip up by
 * name first in the per-scene dictionaries and then in the common ones. Common clips are loaded
 * from Resources in Awake; SetSceneDic loads a scene's clips, from Resources for most scenes or,
 * for scene_Game, through AssetLoder requests whose callbacks fill the dictionaries later.
 * IsLoading and IsError report that asynchronous load, cleared by the voice load or set by an
 * error callback. Volumes start from ACPrefs values, and a BGM fade-out runs in Update frame by
 * frame until the volume reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALLENEX.Prefs;

/// <summary>
/// Unity上でBGM、SEを管理、再生します
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	/// <summary>
	/// LoopSE shares the SE volume, so ChangeVolume ignores it and GetVolume returns 0 for it.
	/// </summary>
	public enum AudioType
	{
		BGM,
		SE,
		LoopSE,
		Voice,
	}

	//フォルダ名の指定
	const string path = "Sounds/{0}/{1}";

	/// <summary>
	/// Last requested names, serialized so they show in the Inspector; PlaySE and PlayLoopSE both
	/// write playSEName.
	/// </summary>
	[SerializeField] private string playSEName;
	[SerializeField] private string PlayLoopSEName;
	[SerializeField] private string playVoiceName;

	/// <summary>
	/// True from SetSceneDic until the scene's voice clips have loaded.
	/// </summary>
	[SerializeField] private bool isLoading;
	/// <summary>
	/// Set by an AssetLoder error callback together with errorCode; SetSceneDic resets isError but
	/// not errorCode.
	/// </summary>
	private bool isError;
	private string errorCode;
	/// <summary>
	/// Fade length in seconds, replaced on every FadeOutBGM call.
	/// </summary>
	private float bgmFadeTime = 1f;

	[SerializeField] private AudioSource asBGM;
	private bool isFadeOut;
	/// <summary>
	/// Called once when a fade finishes, after the volume has been restored.
	/// </summary>
	private System.Action fadeBGMCallback;

	[SerializeField] private AudioSource asSE;
	[SerializeField] private AudioSource asLoopSE;

	[SerializeField] private AudioSource asVoice;

	private Dictionary<string, AudioClip> dicCommonClipBGM = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> dicCommonClipSE = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> dicCommonClipVoice = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Scene dictionaries are checked before the common ones, so a scene clip shadows a common clip
	/// with the same name.
	/// </summary>
	private Dictionary<string, AudioClip> dicSceneClipBGM = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> dicSceneClipSE = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> dicSceneClipVoice = new Dictionary<string, AudioClip>();

	/// <summary>
	/// シーンの音声をロード中かどうか
	/// </summary> 
	public bool IsLoading { get { return isLoading; } }

	public bool IsError { get { return isError; } }

	public string ErrorCode { get { return errorCode; } }

	/// <summary>
	/// The AudioSource fields must be assigned in the Inspector, since Awake sets loop and volume
	/// on them at once.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);

		//ループ可能にする
		asBGM.loop = true;
		// The one-shot SE and voice sources do not loop; they play through PlayOneShot.
		asLoopSE.loop = true;

		//定数で指定された場所からAudioClipを登録
		SetDicClip(dicCommonClipBGM, "Common", "BGM");
		// Common never equals scene_Game, so all three load synchronously from Resources, for
		// example from Sounds/Common/SE.
		SetDicClip(dicCommonClipSE, "Common", "SE");
		SetDicClip(dicCommonClipVoice, "Common", "Voice");

		//音量の初期値を設定
		SetVolumes();
	}

	//フェード用メソッド
	private void Update()
	{
		// Each frame lowers the volume by deltaTime times the saved BGM volume over the fade time:
		// with saved volume 1 and bgmFadeTime 2, a 0.016 second frame removes 0.008, so a
		// full-volume track reaches zero in about 2 seconds.
		if (!isFadeOut) { return; }

		//Timeクラスのdeltaはnewで生成したタイマーよりも精度が良いらしい
		asBGM.volume -= Time.deltaTime * (ACPrefs.GetFloat(PrefsType.VOLUME_BGM, 1) / bgmFadeTime);

		//音量が0以下になったらBGMを停止し音量を戻す
		if (asBGM.volume <= 0)
		{
			asBGM.Stop();
			// The saved BGM volume is restored after stopping, so the next track starts at normal
			// level.
			ChangeVolumeBGM(ACPrefs.GetFloat(PrefsType.VOLUME_BGM, 1));
			isFadeOut = false;
			if (fadeBGMCallback != null) { fadeBGMCallback(); }
		}
	}

	/// <summary>
	/// 全ての音量変更処理
	/// </summary>
	public void SetVolumes()
	{
		ChangeVolumeBGM(ACPrefs.GetFloat(PrefsType.VOLUME_BGM, 1));
		ChangeVolumeSE(ACPrefs.GetFloat(PrefsType.VOLUME_SE, 1));
		ChangeVolumeVoice(ACPrefs.GetFloat(PrefsType.VOLUME_VOICE, 1));
	}

	public void ChangeVolume(AudioType audioType, float volume)
	{
		// LoopSE falls to default and changes nothing, because ChangeVolumeSE already sets the
		// loop source.
		switch (audioType)
		{
			case AudioType.BGM: ChangeVolumeBGM(volume); break;
			case AudioType.SE: ChangeVolumeSE(volume); break;
			case AudioType.Voice: ChangeVolumeVoice(volume); break;
			default: break;
		}
	}

	/// <summary>
	/// 音量Prefs保存（保留）
	/// </summary>
	public void SaveVolumes()
	{
		// Called during a fade, this would store the partly faded BGM volume.
		ACPrefs.SetFloat(PrefsType.VOLUME_BGM, asBGM.volume);
		ACPrefs.SetFloat(PrefsType.VOLUME_SE, asSE.volume);
		ACPrefs.SetFloat(PrefsType.VOLUME_VOICE, asVoice.volume);
	}

	/// <summary>
	/// 現在の音量を返す
	/// </summary>
	public float GetVolume(AudioType audioType)
	{
		switch (audioType)
		{
			case AudioType.BGM: return asBGM.volume;
			case AudioType.SE: return asSE.volume;
			case AudioType.Voice: return asVoice.volume;
			default: return 0;
		}
	}

	/// <summary>
	/// シーンに合わせたBGMを再生
	/// </summary>
	public void PlaySceneBGM(string sceneName)
	{
		PlayBGM(GetSceneBGMClipName(sceneName));
	}

	/// <summary>
	/// 遷移した先のシーンのBGM名と今流れているBGMが同じ場合TRUEを返す
	/// </summary>
	public bool CheckNextSceneBGM(string sceneName)
	{
		// False when no clip has ever been assigned.
		if (asBGM.clip == null) { return false; }
		return asBGM.clip.name == GetSceneBGMClipName(sceneName);
	}

	//ゲーム内のBGMが少ないので、数増えるまではこちらのメソッドを使えば共通曲を使えるように
	/// <summary>
	/// BGM名を返す
	/// </summary>
	private string GetSceneBGMClipName(string sceneName)
	{
		//強引に全て処理で対応＆判定追加
		//ゲーム内背景が増える(いくつかに分割される)場合は大幅な修正が必要
		if (sceneName == "scene_Game")
		{
			// In scene_Game the name depends on the stage's MapType: 5 gives
			// BGM_scene_Game_Graduation, 6 gives BGM_scene_Game_Endress, anything else
			// BGM_scene_Game.
			switch (GameManager.Instance.StageInfo.MapType)
			{
				case 5:
					return "BGM_" + sceneName + "_Graduation";
				case 6:
					return "BGM_" + sceneName + "_Endress";
				default:
					return "BGM_" + sceneName;
			}
		}
		else if (sceneName == "scene_Menu" || sceneName == "scene_Config")
		{
			// Menu and Config share one name, so CheckNextSceneBGM returns true between them while
			// that track plays.
			return "BGM_scene_Menu_Config";
		}
		else
		{
			return "BGM_" + sceneName;
		}
	}

	/// <summary>
	/// BGMを再生
	/// </summary>
	public void PlayBGM(string bgmName)
	{
		//もし同じ曲の再生だった場合中断
		AudioClip bgm = null;

		//まずシーン内の楽曲が含まれているか検索
		if (dicSceneClipBGM.ContainsKey(bgmName))
		{
			bgm = dicSceneClipBGM[bgmName];
		}
		else if (dicCommonClipBGM.ContainsKey(bgmName))
		{
			bgm = dicCommonClipBGM[bgmName];
		}
		else
		{
			// An unknown name leaves the current BGM playing untouched.
			ACDebug.LogRed("「" + bgmName + "」という名前のBGMがありません");
			return;
		}

		//今流れているssBGMが再生されていないor違うものだった場合BGM再生
		if (asBGM.isPlaying == false || asBGM.clip.name != bgmName)
		{
			// The track restarts only when nothing plays or the clip differs, so asking for the
			// current track does not restart it; when nothing plays, the name check is skipped and
			// a null clip is not read.
			asBGM.clip = bgm;
			asBGM.Play();
		}
	}

	/// <summary>
	/// 現在、BGMが再生されているかを返す
	/// </summary>
	public bool CheckPlayingBGM()
	{
		return asBGM.isPlaying;
	}

	/// <summary>
	/// BGM音量管理メソッド
	/// </summary>
	public void ChangeVolumeBGM(float vol)
	{
		asBGM.volume = vol;
	}

	/// <summary>
	/// BGMを停止する
	/// </summary>
	public void StopBGM()
	{
		asBGM.Stop();
	}

	/// <summary>
	/// フェードアウト処理を行います
	/// (呼び出した時に時間を指定する場合　→　引数有り)
	/// ２秒フェードアウトしたい時はこっち使ってください
	/// FadeOutBGM(2);
	/// </summary>
	public void FadeOutBGM(float bgmFadeTime = 1f, System.Action callback = null)
	{
		// A new fade replaces any earlier callback, so only the latest one runs.
		this.bgmFadeTime = bgmFadeTime;
		isFadeOut = true;
		fadeBGMCallback = callback;
	}

	/// <summary>
	/// SE(単発)を再生
	/// </summary>
	public void PlaySE(string seName, float delay = 0f)
	{
		AudioClip se = null;
		playSEName = seName;

		//まずシーン内の楽曲が含まれているか検索
		if (dicSceneClipSE.ContainsKey(playSEName))
		{
			se = dicSceneClipSE[playSEName];
		}
		else if (dicCommonClipSE.ContainsKey(playSEName))
		{
			se = dicCommonClipSE[playSEName];
		}
		else
		{
			ACDebug.LogRed("「" + seName + "」という名前のSEがありません");
			return;
		}

		// A delay of exactly 0 plays at once; any other value waits that many seconds in a
		// coroutine.
		if (delay == 0f)
		{
			PlaySE(asSE, se);
		}
		else
		{
			StartCoroutine(DelayPlay(asSE,se,delay));
		}
	}

	/// <summary>
	/// Se(連発)を無作為に再生する
	/// </summary>
	public void PlayRandomSE(bool isCommonClip = true)
	{
		// Scene names come first, then common ones; a name in both appears twice, but PlaySE
		// resolves either to the scene clip.
		var clips = new List<string>(dicSceneClipSE.Keys);
		if (isCommonClip == true)
		{
			clips.AddRange(new List<string>(dicCommonClipSE.Keys));
		}
		if (clips.Count == 0)
		{
			return;
		}
		// Random.Range with int arguments excludes the upper bound, so the index stays within 0 to
		// Count minus 1.
		PlaySE(clips[UnityEngine.Random.Range(0, clips.Count)]);
	}

	/// <summary>
	/// SE音量管理メソッド
	/// </summary>
	public void ChangeVolumeSE(float vol)
	{
		asSE.volume = vol;
		// The loop source shares the SE volume.
		asLoopSE.volume = vol;
	}

	/// <summary>
	/// SEを停止する
	/// </summary>
	public void StopSE()
	{
		asSE.Stop();
	}

	/// <summary>
	/// SE用ループ
	/// </summary>
	public void PlayLoopSE(string seName)
	{
		AudioClip se = null;
		playSEName = seName;

		//まずシーン内の楽曲が含まれているか検索
		if (dicSceneClipSE.ContainsKey(playSEName))
		{
			se = dicSceneClipSE[playSEName];
		}
		else if (dicCommonClipSE.ContainsKey(playSEName))
		{
			se = dicCommonClipSE[playSEName];
		}
		else
		{
			ACDebug.LogRed("「" + seName + "」という名前のSEがありません");
			return;
		}

		// Replaces any clip already looping on asLoopSE.
		asLoopSE.clip = se;
		asLoopSE.Play();
	}

	/// <summary>
	/// SE用ループ停止
	/// </summary>
	public void StopLoopSE()
	{
		asLoopSE.Stop();
	}

	/// <summary>
	/// ボイス再生
	/// </summary>
	public void PlayVoice(string voiceName, float delay = 0f)
	{
		AudioClip voice = null;
		playVoiceName = voiceName;
		
		//まずシーン内の楽曲が含まれているか検索
		if (dicSceneClipVoice.ContainsKey(playVoiceName))
		{
			voice = dicSceneClipVoice[playVoiceName];
		}
		else if (dicCommonClipVoice.ContainsKey(playVoiceName))
		{
			voice = dicCommonClipVoice[playVoiceName];
		}
		else
		{
			ACDebug.LogRed("「" + voiceName + "」という名前のVoiceがありません");
			return;
		}

		if (delay == 0f)
		{
			// Voices go through PlayOneShot, so a new voice overlaps one still playing instead of
			// cutting it.
			PlaySE(asVoice, voice);
		}
		else
		{
			StartCoroutine(DelayPlay(asVoice, voice, delay));
		}
	}

	/// <summary>
	/// ボイスをランダムで再生
	/// </summary>
	public void PlayRandomVoice(bool isCommonClip = true)
	{
		var clips = new List<string>(dicSceneClipVoice.Keys);
		if (isCommonClip)
		{
			clips.AddRange(new List<string>(dicCommonClipVoice.Keys));
		}
		PlayVoice(clips[UnityEngine.Random.Range(0, clips.Count)]);
	}

	/// <summary>
	/// Voice音量管理メソッド
	/// </summary>
	public void ChangeVolumeVoice(float vol)
	{
		asVoice.volume = vol;
	}

	/// <summary>
	/// Voice停止メソッド
	/// </summary>
	public void StopVoice()
	{
		asVoice.Stop();
	}

	/// <summary>
	/// フォルダから楽曲を読み込んでDicに格納するメソッド
	/// </summary>
	void SetDicClip(Dictionary<string, AudioClip> dic,string folder, string type,bool loadCheck=false)
	{
		// Only scene_Game is fetched as asset bundles; every other folder is read synchronously
		// from Resources at Sounds/{folder}/{type}.
		if(folder!="scene_Game")
		{
			var songDataList = Resources.LoadAll(string.Format(path, folder, type));
			foreach (var song in songDataList)
			{
				// Dictionary.Add throws on a name already present, so a scene dictionary must be
				// cleared before it is loaded again.
				dic.Add(song.name, (AudioClip)song);
			}
			if(loadCheck==true)
			{
				isLoading = false;
			}
		}
		else
		{
			var container = new AssetLoder.AccessContainer();
			// For scene_Game with type se, this requests the bundle bundle_se with manifest
			// manifest_scene_Game under SOUND_BACE_URL plus scene_Game/.
			container._coroutine = AssetLoder.Instance.GetAllAsset<Object>(ResourceManager.Sound.SOUND_BACE_URL + folder + "/", "manifest_" + folder, "bundle_" + type,
				(assets) =>
				{
					// The AudioClip loop variable casts each Object, so a non-audio asset in the
					// bundle throws InvalidCastException.
					foreach (AudioClip song in assets)
					{
						dic.Add(song.name, song);
					}
					// Only the voice load passes loadCheck; requests run in queue order, so BGM
					// and SE have been handled before this clears isLoading.
					if (loadCheck == true)
					{
						isLoading = false;
					}
				});
			container._errorAction = (code) =>
			{
				// isLoading stays true after an error, so callers must check IsError as well.
				isError = true;
				errorCode = code;
			};
			AssetLoder.Instance.AddRequest(container);
		}
	}

	IEnumerator DelayPlay(AudioSource audio, AudioClip clip, float delay)
	{
		// WaitForSeconds uses scaled time, so a timeScale of 0 holds the sound back.
		yield return new WaitForSeconds(delay);
		PlaySE(audio, clip);
	}

	/// <summary>
	/// AudioSourceとAudioClipを引数に受け取り再生するメソッド
	/// </summary>
	void PlaySE(AudioSource audio, AudioClip clip)
	{
		audio.PlayOneShot(clip);
	}

	/// <summary>
	/// ゲーム終了時、音声情報を開放
	/// </summary>
	void OnApplicationQuit()
	{
		dicCommonClipBGM.Clear();
		dicCommonClipSE.Clear();
		dicCommonClipVoice.Clear();
		ClearSceneDic();
	}

	/// <summary>
	/// シーン用の音声情報を開放
	/// </summary>
	public void ClearSceneDic()
	{
		dicSceneClipBGM.Clear();
		dicSceneClipSE.Clear();
		dicSceneClipVoice.Clear();
	}

	/// <summary>
	/// シーン遷移した際にBGM、SE、Voiceを設定する
	/// </summary>
	/// <param name="sceneName"></param>
	public void SetSceneDic(string sceneName)
	{
		// For these two scenes nothing is loaded and IsLoading is left as it was.
		if (sceneName == "scene_Menu" || sceneName == "scene_LoadGame")
		{
			return;
		}

		// For scenes other than scene_Game, SetDicClip runs synchronously and resets isLoading
		// before this method returns.
		isLoading = true;
		isError = false;

		//シーン内のBGM、SE、Voiceをロードする
		SetDicClip(dicSceneClipBGM, sceneName, "bgm");
		SetDicClip(dicSceneClipSE, sceneName, "se");
		// Voice goes last and alone carries loadCheck, so its load is the one that clears
		// isLoading.
		SetDicClip(dicSceneClipVoice, sceneName, "voice", true);
	}
}
