/*
 * Builds the base URLs for sound asset bundles from a resource root that the GAME_RESOURCE_URL
 * environment variable can override. BASE_URL always appends the Android folder, and
 * Sound.SOUND_BACE_URL adds Sounds/, which AudioManager extends with the scene folder name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager
{
	public static readonly string RESOURCE_URL = System.Environment.GetEnvironmentVariable("GAME_RESOURCE_URL") ?? "http://cdn.example/g2-pj18-b-resource/";
	public const string RESOURCE_NAME = "Assets/";
	public const string IOS_PATH = "iOS/";
	public const string ANDROID_PATH = "Android/";
	/// <summary>
	/// Static readonly fields initialize in textual order, so RESOURCE_URL is set before this line
	/// reads it.
	/// </summary>
	public static readonly string BASE_URL = RESOURCE_URL + RESOURCE_NAME + ANDROID_PATH;

	//サウンドアセットバンドル情報
	#region Sound
	public class Sound
	{
		public const string END_NAME = "Sounds/";
		public static readonly string SOUND_BACE_URL = BASE_URL + END_NAME;
		#region PlayScene
		/// <summary>
		/// GameMain and Menu only derive their own folder URLs; their name prefixes all hold the
		/// same values.
		/// </summary>
		public class GameMain
		{
			public const string END_NAME = "GameMain/";
			public static readonly string SOUND_GAMESCENE_URL = SOUND_BACE_URL + END_NAME;

			public const string MANIFEST_NAME = "mainifest_";
			public const string BUNDLE_BGM_NAME = "bundle_";
			public const string BUNDLE_SE_NAME = "bundle_";
			public const string BUNDLE_VOICE_NAME = "bundle_";
		}
		#endregion

		#region Menu
		public class Menu
		{
			public const string END_NAME = "Menu/";
			public static readonly string SOUND_GAMESCENE_URL = SOUND_BACE_URL + END_NAME;

			public const string MANIFEST_NAME = "mainifest_";
			public const string BUNDLE_BGM_NAME = "bundle_";
			public const string BUNDLE_SE_NAME = "bundle_";
			public const string BUNDLE_VOICE_NAME = "bundle_";
		}
		#endregion
	}
	#endregion
}
