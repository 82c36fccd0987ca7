namespace TALLENEX.Prefs
{
    /// <summary>
    /// The numbers are grouped by hundreds per data area. Keep existing numbers unchanged, because
    /// saved data is looked up by these keys.
    /// </summary>
    public enum PrefsType
    {
        // ConfigData
        /// <summary> BGMの音量 </summary>
        VOLUME_BGM = 101,
        /// <summary> SEの音量 </summary>
        VOLUME_SE = 102,
        /// <summary> VOICEの音量 </summary>
        VOLUME_VOICE = 103,

        // NovelData
        /// <summary> ノベルのゲーム後にノベルためのリストID </summary>
        NOVEL_GAME_AFTER_ID = 201,
        /// <summary> ノベルのモーダル後にノベルするためのリストID </summary>
        NOVEL_MODAL_AFTER_ID = 202,

        // Revard Data
        /// <summary> カスタムページの表示数 </summary>
        REWARD_CUSTOM = 301,
        /// <summary>
        /// More reward keys in the 300 group.
        /// </summary>
        REWARD_CUSTOM_ACHIEVEMENT = 302,
        REWARD_CUSTOM_SHIKIGAMI = 303,
        REWARD_CUSTOM_BOW = 304,
        REWARD_ENEMY_BOOK = 401,

        // bitDeriveKey
        /// <summary> bitDerive-AESキーkey </summary>
        TOKEN_AES_KEY = 501,
        /// <summary> bitDerive-AESキーIv </summary>
        TOKEN_AES_IV = 502,
        /// <summary> ステージのクリア状態 </summary>
        STAGE_CLEAR = 601
    }
}
