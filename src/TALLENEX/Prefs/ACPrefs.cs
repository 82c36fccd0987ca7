/*
 * Wraps PlayerPrefs behind the PrefsType enum. Each method looks up the type's string key in
 * dicPrefsKeys and reads, writes or deletes that key. Bools are stored as the ints 1 and 0.
 * STAGE_CLEAR is the only type stored per stage, and its key gets an underscore and the stage ID
 * appended.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TALLENEX.Prefs
{
	/// <summary>
	/// PlayerPrefsにデータを保存するためのクラス
	/// 型ごとにメソッドを用意してるので、キャストの手間を省けるよ
	/// </summary>
	public class ACPrefs
	{
		/// <summary>
		/// Prefsのキー値
		/// </summary>
		private static Dictionary<PrefsType, string> dicPrefsKeys = new Dictionary<PrefsType, string>()
		{
			// BGMのボリューム
			{ PrefsType.VOLUME_BGM, "KEY_VOLUME_BGM" },
			// SEのボリューム
			{ PrefsType.VOLUME_SE, "KEY_VOLUME_SE" },
			// 音声のボリューム
			{ PrefsType.VOLUME_VOICE, "KEY_VOLUME_VOICE" },
			// ノベルが終了時に呼んだときのノベルデータのID
			{ PrefsType.NOVEL_GAME_AFTER_ID, "KEY_NOVEL_GAME_AFTER_ID" },
			// ノベルがゲーム画面以外で呼んだときのノベルデータのID
			{ PrefsType.NOVEL_MODAL_AFTER_ID, "KEY_NOVEL_MODAL_AFTER_ID" },
			// カスタム解放報酬を受け取ったかのフラグ
			{ PrefsType.REWARD_CUSTOM, "KEY_REWARD_CUSTOM" },
			// カスタム解放：実績の報酬を受け取ったかのフラグ
			{ PrefsType.REWARD_CUSTOM_ACHIEVEMENT, "KEY_REWARD_CUSTOM_ACHIEVEMENT" },
			// カスタム解放：式神の報酬を受け取ったかのフラグ
			{ PrefsType.REWARD_CUSTOM_SHIKIGAMI, "KEY_REWARD_CUSTOM_SHIKIGAMI" },
			// カスタム解放：弓の報酬を受け取ったかのフラグ
			{ PrefsType.REWARD_CUSTOM_BOW, "KEY_REWARD_CUSTOM_BOW" },
			// 敵図鑑報酬を受け取ったかのフラグ
			{ PrefsType.REWARD_ENEMY_BOOK, "KEY_REWARD_ENEMY_BOOK" },
			// トークン暗号化の鍵
			{ PrefsType.TOKEN_AES_KEY, "KEY_TOKEN_AES_KEY" },
			// トークン暗号化の初期化ベクトル
			{ PrefsType.TOKEN_AES_IV, "KEY_TOKEN_AES_IV" },
			// ステージクリアのフラグ（ステージIDごと）
			{ PrefsType.STAGE_CLEAR, "KEY_STAGE_CREAR" },
		};

		/// <summary>
		/// BOOL値をPlayerPrefsに書き込む
		/// </summary>
		public static void SetBool( PrefsType type, bool value, int stageId = -1 )
		{
			if ( type == PrefsType.STAGE_CLEAR )
			{
				// -1 is the parameter's default and means no stage was given; the write is skipped
				// after the error is logged.
				if ( stageId == -1 )
				{
					ACDebug.LogError( "stageIdが不正な値です", "white" );
					return;
				}
				// For example, stage 3 writes the key "KEY_STAGE_CREAR_3".
				PlayerPrefs.SetInt( dicPrefsKeys[type] + "_" + stageId, value ? 1 : 0 );
			}
			else
			{
				// Every PrefsType passed in must have an entry in dicPrefsKeys; a missing one
				// makes the lookup throw KeyNotFoundException.
				PlayerPrefs.SetInt( dicPrefsKeys[type], value ? 1 : 0 );
			}
		}

		/// <summary>
		/// int値をPlayerPrefsに書き込む
		/// </summary>
		public static void SetInt( PrefsType type, int value )
		{
			PlayerPrefs.SetInt( dicPrefsKeys[type], value );
		}

		/// <summary>
		/// float値をPlayerPrefsに書き込む
		/// </summary>
		public static void SetFloat( PrefsType type, float value )
		{
			PlayerPrefs.SetFloat( dicPrefsKeys[type], value );
		}

		/// <summary>
		/// string値をPlayerPrefsに書き込む
		/// </summary>
		public static void SetString( PrefsType type, string value )
		{
			PlayerPrefs.SetString( dicPrefsKeys[type], value );
		}

		/// <summary>
		/// BOOL値をPlayerPrefsから取得
		/// </summary>
		public static bool GetBool( PrefsType type, bool defaultValue = false, int stageId = -1 )
		{
			bool result = false;
			if ( type == PrefsType.STAGE_CLEAR )
			{
				if ( stageId == -1 )
				{
					ACDebug.LogError( "stageIdが不正な値です", "white" );
					// Returns false here even when defaultValue is true.
					return false;
				}
				// The default is turned into 1 or 0, so a missing key yields defaultValue; any
				// stored value other than 1 reads as false.
				result = PlayerPrefs.GetInt( dicPrefsKeys[type] + "_" + stageId, defaultValue ? 1 : 0 ) == 1;
			}
			else
			{
				result = PlayerPrefs.GetInt( dicPrefsKeys[type], defaultValue ? 1 : 0 ) == 1;
			}
			return result;
		}

		/// <summary>
		/// int値をPlayerPrefsから取得
		/// </summary>
		public static int GetInt( PrefsType type, int defaultValue = 0 )
		{
			return PlayerPrefs.GetInt( dicPrefsKeys[type], defaultValue );
		}

		/// <summary>
		/// float値をPlayerPrefsから取得
		/// </summary>
		public static float GetFloat( PrefsType type, float defaultValue = 0f )
		{
			return PlayerPrefs.GetFloat( dicPrefsKeys[type], defaultValue );
		}

		/// <summary>
		/// string値をPlayerPrefsから取得
		/// </summary>
		public static string GetString( PrefsType type, string defaultValue = "" )
		{
			return PlayerPrefs.GetString( dicPrefsKeys[type], defaultValue );
		}

		/// <summary>
		/// PlayerPrefsの指定Key要素を削除
		/// </summary>
		/// <param name="type"></param>
		public static void Delete( PrefsType type )
		{
			// For STAGE_CLEAR this removes only the base key, not the per-stage keys that SetBool
			// writes.
			PlayerPrefs.DeleteKey( dicPrefsKeys[type] );
		}

	}
}
