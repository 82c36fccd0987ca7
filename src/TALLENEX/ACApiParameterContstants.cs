/*
 * Holds the string constants the client shares with the server. ApiUrl has request paths relative
 * to a base address, with no leading slash. TableName names the master data tables, and ColumnName
 * gives the JSON keys used in requests and responses, along with keys used inside the app. Each
 * class holds only const fields, so their values are copied into the code that uses them at
 * compile time.
 */
namespace TALLENEX
{
    namespace Constants
    {
        /// <summary>
        /// AC.ApiUrl クラスは、UnityWebRequestのリクエストURLで使用する定数を格納する。
        /// </summary>
        public class ApiUrl
        {
            // ログイン認証
            public const string AUTH_LOGIN = "auth/login";

            // マスター情報ダウンロード
            public const string MASTER_DOWNLOAD = "master";
            // ゲーム開始
            public const string GAME_START = "game/start";
            // ゲーム終了
            public const string GAME_END = "game/end";
            // カスタム取得
            public const string CUSTOM_GET = "custom/get";
            // カスタム保存
            public const string CUSTOM_SAVE = "custom/save";
            // 図鑑取得
            public const string ENEMY_DICTIONARY = "dictionary/get";
            // ランキング取得
            public const string RANKING_GET = "ranking/get";
            // 広告
            public const string AD = "ad";
            // 小説スキップ
            public const string NOVEL_READ_END = "novel/read/end";
            // リワードをサーバーに送信
            public const string REWARD_RECEIVE = "reward/receive";

            /// <summary>
            /// Path for the experience request, written in the same relative form as the others.
            /// </summary>
            public const string ADD_EXPERIENCE = "menu/exp";
        }

        /// <summary>
        /// テーブル名定数
        /// </summary>
        public class TableName
        {
            // データベーステーブル
            public const string MASTER_ACHIEVEMENT = "Achievement";
            public const string MASTER_BOW = "Bow";
            public const string MASTER_BOSS = "Boss";
            public const string MASTER_ENEMY = "Enemy";
            public const string MASTER_PLAYER_LV = "Player_Lv";
            public const string MASTER_REWARD = "Reward";
            public const string MASTER_SHIKIGAMI = "Shikigami";
            public const string MASTER_STAGE = "Stage";
            public const string MASTER_ENDLESS = "Endless_Stage";
            public const string MASTER_WAVE = "Wave";
            public const string MASTER_WAVE_ENEMY = "Wave_Enemy";
            public const string MASTER_WAVE_DIFFICULTY = "Wave_Difficulty";
            public const string MASETR_NOVEL = "Novel";
            public const string MASTER_TUTORIAL = "Tutorial";
            public const string MASTER_STORY = "Story";

            /// <summary>
            /// These have the same text as the ColumnName entries of the same name, so either
            /// reference produces the same key.
            /// </summary>
            public const string MASTER_VERSION = "master_version";
            public const string RESOURCE_VERSION = "resource_version";
            // 全てのマスターデータ
            public const string MASTER_ALL = "all";
        }

        /// <summary>
        /// カラム名定数＆アプリ内使用キー
        /// </summary>
        public class ColumnName
        {
            /* DB共通 */
            public const string UUID = "uuid"; // ユーザー作成時に生成される識別子
            public const string AUTH_TOKEN = "auth_token"; // 作成後から使われる認証キー
            public const string GAME_TOKEN = "game_token"; // 作成後から使われる認証キー
            // レスポンス共通
            public const string RESULT_DATA = "result_data"; //ゲーム結果画面表示用データキー
            // ゲーム開始スタートレスポンス
            public const string USER_DATA = "user_data"; //ユーザー情報
            public const string USER_STAGE = "user_stage"; //開放ステージ
            public const string USER_ACHIEVEMENT = "user_achievement"; //開放称号
            public const string USER_REWARD = "user_reward"; //リワード
            public const string USER_BOW = "user_bow"; //所持弓
            public const string USER_SHIKIGAMI = "user_shikigami"; //所持式神
            public const string USER_ENEMY_DICTIONARY = "user_dictionary"; //妖怪図鑑
            public const string USER_NAME = "user_name"; //ユーザー名
            public const string USER_NOVEL = "user_novel";// 読んだ小説
            public const string USER_DRESS_TYPE = "user_dress_type"; // 巫女装束
            public const string USER_LIFE = "user_life"; // 巫女の体力
            /* ゲーム終了リクエスト */
            public const string ENEMY_IDS = "enemy_ids"; //倒した妖IDリスト
            /// <summary>
            /// Counts of shots and hits sent with the game end request.
            /// </summary>
            public const string BOW_ATTACK_TIMES = "bow_attack_times"; //矢発射回数
            public const string BOW_HIT_TIMES = "bow_hit_times"; //矢ヒット回数
            public const string FAN_ATTACK_TIMES = "fan_attack_times"; //扇発射回数
            public const string SHIKIGAMI_ATTACK_TIMES = "shikigami_attack_times"; //式神発射回数
            public const string STAGE_ID = "stage_id"; //ステージID
            /// <summary>
            /// Total, base and bonus score travel as separate keys.
            /// </summary>
            public const string SCORE = "score"; //スコア
            public const string BASE_SCORE = "base_score"; //ベーススコア
            public const string BONUS_SCORE = "bonus_score"; //ボーナススコア
            public const string LV_UP_QUANTITY = "lv_up_quantity"; //レベルアップ獲得超過分経験値
            public const string IS_SUCCESS = "is_success"; //ステージ成功判定
            public const string IS_CONTINUE = "is_continue"; //攻撃を続けるか中止するか
            /* ランキング取得 */
            public const string RANKING_DATA = "ranking_data"; //ランキングステージ最高点
            /// <summary>
            /// RANKING_TOP and RANKING_BOTTOM split the ranking reply into the top group and the
            /// list leading down to the current player.
            /// </summary>
            public const string RANKING_BOTTOM = "ranking_bottom"; //現在のプレイヤーまでの一覧
            public const string RANKING_TOP = "ranking_top"; //ランキング上位10位まで
            /* マスター更新 */
            public const string MASTER_NAME = "master_name"; //テーブル名
            /// <summary>
            /// MASTER_NAME and UPDATE_DATA pair a table name with its changed data in a master
            /// update.
            /// </summary>
            public const string UPDATE_DATA = "update_data"; //変更データ
            /* ステータスエラー */
            public const string NG_MESSAGE = "ng_message"; //NGメッセージ
            public const string MASTER_VERSION = "master_version";
            public const string RESOURCE_VERSION = "resource_version";
            /// <summary>
            /// Flags telling the client whether resources or master data need updating, sent beside
            /// the version values above.
            /// </summary>
            public const string IS_RESOURCE_UPDATE = "is_resource_update";
            public const string IS_MASTER_UPDATE = "is_master_update";
            public const string NOVEL_ID = "novel_id"; // 小説のID
        }
    }
}
