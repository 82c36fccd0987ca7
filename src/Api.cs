/*
 * Wraps each server endpoint in a static method that builds a ConnectContainer through
 * createConnectContainer, adds endpoint arguments, and hands it to
 * GameManager.Instance.AccessRequest with a success lambda and, in all but CallMasterApi, an error
 * lambda. Success lambdas treat the response as a MiniJSON dictionary. They re-serialize each
 * known sub-object and parse it with JsonUtility into the matching GameManager field, or load and
 * save a Master table. Most then call checkUpdateExist, and when the server flags a master or
 * resource update they open the title-return modal instead of running the caller's callback.
 * Values stored here, such as AuthToken and GameToken, are read back by later requests built in
 * this class.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using TALLENEX.Constants;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Used here only through static members; createTitleTransitionModal relies on the static
/// Instantiate it inherits from Object.
/// </summary>
public class Api : MonoBehaviour
{
    /// <summary>
    /// 認証APIのリクエスト
    /// </summary>
    public static void CallAuthLoginUserApi(Action successCB = null)
    {
        // createConnectContainer already adds the locally saved master and resource versions, and
        // the auth token when one is held, so the login request carries those alongside the UUID.
        var container = createConnectContainer(ApiUrl.AUTH_LOGIN);

        var uuid = UserAuth.Instance.Uuid;
        //UUIDが保存されていなかった
        var isFarst = false;
        // An empty stored UUID is treated as a first launch: a new 64-character hex string from
        // CreateToken becomes the UUID, and isFarst marks that it still has to be saved once the
        // server answers.
        if (string.IsNullOrEmpty(uuid)) {
            uuid = ConnectContainer.CreateToken();
            isFarst = true;
        }
        // The UUID is the only argument specific to this endpoint; on a first launch the server
        // receives the new value before it is stored on the device.
        container.argParams.Add(ColumnName.UUID, uuid);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                //認証情報レスポンスを格納
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.AUTH_TOKEN)) {
                    // Stored before any follow-up request is built, so setDefaultParamater
                    // attaches this token to the CallMasterApi request made further down in this
                    // same callback.
                    GameManager.Instance.AuthToken = (string)convertToDictionary[ColumnName.AUTH_TOKEN];
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_DATA)) {
                    // MiniJSON returns nested objects as dictionaries, so each one is written back
                    // to JSON text and parsed by JsonUtility into the typed class; a missing key
                    // leaves the previous GameManager value untouched.
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_DATA] as Dictionary<string, object>);
                    GameManager.Instance.UserData = JsonUtility.FromJson<UserData>(format);
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_STAGE)) {
                    // Each block is independent of the others, so a response carrying only some of
                    // these keys replaces only the matching GameManager fields and keeps the rest.
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_STAGE] as Dictionary<string, object>);
                    GameManager.Instance.UserStage = JsonUtility.FromJson<UserStage>(format);
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_REWARD))
                {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_REWARD] as Dictionary<string, object>);
                    GameManager.Instance.UserReward = JsonUtility.FromJson<UserReward>(format);
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_NOVEL))
                {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_NOVEL] as Dictionary<string, object>);
                    GameManager.Instance.UserNovel = JsonUtility.FromJson<UserNovel>(format);
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_ENEMY_DICTIONARY))
                {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_ENEMY_DICTIONARY] as Dictionary<string, object>);
                    GameManager.Instance.UserEnemyDictionary = JsonUtility.FromJson<UserEnemyDictionary>(format);
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.RESOURCE_VERSION)) {
                    // Serialized without a dictionary cast because the value goes to the Master
                    // loader rather than JsonUtility; it is loaded and saved before CallMasterApi
                    // below builds its container, which reads
                    // Master.ResourceVersion.Instance.AllVersion.
                    var format = Json.Serialize(convertToDictionary[ColumnName.RESOURCE_VERSION]);
                    Master.ResourceVersion.LoadFromJSON(format);
                    Master.ResourceVersion.Instance.Save();
                }

                //リソースが更新されている
                if (convertToDictionary.ContainsKey(ColumnName.IS_RESOURCE_UPDATE) && Convert.ToBoolean(convertToDictionary[ColumnName.IS_RESOURCE_UPDATE])) {
                    // Convert.ToBoolean accepts a JSON bool or a number, so 1 counts as true and 0
                    // as false; on true the persistentDataPath/Text folder is removed with all its
                    // contents.
                    deleteFolder("Text");
                }

                //UUIDを保存
                if(isFarst) {
                    // The UUID is saved only here, inside the success callback, so a failed first
                    // login stores nothing and the next attempt generates a different UUID. The
                    // JSON is built by concatenation, so a uuid of ab12 gives { "uuid": "ab12"}.
                    var addUuidFormat = "{ \"uuid\": \"" + uuid + "\"}";
                    UserAuth.LoadFromJSON(addUuidFormat);
                    UserAuth.Instance.Save();
                }

                //マスター情報更新アップデートのAPIを叩いてくれる
                if (convertToDictionary.ContainsKey(ColumnName.IS_MASTER_UPDATE) && Convert.ToBoolean(convertToDictionary[ColumnName.IS_MASTER_UPDATE])) {
                    // With a master update flagged, the caller's callback is held back until the
                    // full master set has been downloaded and saved; otherwise it runs straight
                    // away in the else branch.
                    CallMasterApi(
                        TableName.MASTER_ALL, () => {
                            if (successCB != null) {
                                successCB();
                            }
                        });
                } else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }
            }, (action, args) => {
                // Logs and returns false to AccessRequest; successCB is not run on this path, and
                // a new UUID from this attempt is not stored.
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// マスター情報の取得APIをコール
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="successCB"></param>
    public static void CallMasterApi(string tableName = TableName.MASTER_ALL, Action successCB = null)
    {
        var container = createConnectContainer(ApiUrl.MASTER_DOWNLOAD);
        // tableName selects which master set the server returns; the default MASTER_ALL is what
        // the login flow requests after a master update.
        container.argParams.Add(ColumnName.MASTER_NAME, tableName);

        // Only a success callback is supplied here; the error argument is null.
        GameManager.Instance.AccessRequest(
            container, (act, arg) => {
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_ACHIEVEMENT))
                {
                    // Each table is optional in the response: a present key is serialized back to
                    // text, loaded into its Master class and saved, while an absent key leaves
                    // that table's stored data as it was.
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_ACHIEVEMENT]);
                    Master.Achievement.LoadFromJSON(format);
                    Master.Achievement.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_BOW))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_BOW]);
                    Master.Bow.LoadFromJSON(format);
                    Master.Bow.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_WAVE))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_WAVE]);
                    Master.Wave.LoadFromJSON(format);
                    Master.Wave.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_ENEMY))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_ENEMY]);
                    Master.Enemy.LoadFromJSON(format);
                    Master.Enemy.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_STAGE)) {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_STAGE]);
                    Master.Stage.LoadFromJSON(format);
                    Master.Stage.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_SHIKIGAMI)) {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_SHIKIGAMI]);
                    Master.Shikigami.LoadFromJSON(format);
                    Master.Shikigami.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_WAVE_ENEMY))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_WAVE_ENEMY]);
                    Master.WaveEnemy.LoadFromJSON(format);
                    Master.WaveEnemy.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_PLAYER_LV)) {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_PLAYER_LV]);
                    Master.PlayerLv.LoadFromJSON(format);
                    Master.PlayerLv.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_BOSS))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_BOSS]);
                    Master.Boss.LoadFromJSON(format);
                    Master.Boss.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_ENDLESS)) {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_ENDLESS]);
                    Master.EndlessStage.LoadFromJSON(format);
                    Master.EndlessStage.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(TableName.MASTER_WAVE_DIFFICULTY)) {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_WAVE_DIFFICULTY]);
                    Master.WaveDifficulty.LoadFromJSON(format);
                    Master.WaveDifficulty.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASETR_NOVEL))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASETR_NOVEL]);
                    Master.Novel.LoadFromJSON(format);
                    Master.Novel.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_TUTORIAL))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_TUTORIAL]);
                    Master.Tutorial.LoadFromJSON(format);
                    Master.Tutorial.Instance.Save();
                }

                if (convertToDictionary.ContainsKey(TableName.MASTER_STORY))
                {
                    var format = Json.Serialize(convertToDictionary[TableName.MASTER_STORY]);
                    Master.Story.LoadFromJSON(format);
                    Master.Story.Instance.Save();
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.MASTER_VERSION)) {
                    // The master version is handled after every table, so it is saved only once
                    // all earlier blocks of this callback have run; this callback does not call
                    // checkUpdateExist, so successCB runs after the loads.
                    var format = Json.Serialize(convertToDictionary[ColumnName.MASTER_VERSION]);
                    Master.MasterVersion.LoadFromJSON(format);
                    Master.MasterVersion.Instance.Save();
                }

                //マスターAPIの後処理
                if (successCB != null) {
                    //遷移処理
                    successCB();
                }
            }, null);
    }

    /// <summary>
    /// ゲーム開始時のAPIをリクエスト
    /// </summary>
    public static void CallGameStartApi(Action successCB = null)
    {
        // Sends only the default version and auth parameters; the game token this returns is the
        // one CallGameEndApi sends back at the end of play.
        var container = createConnectContainer(ApiUrl.GAME_START);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                //認証情報レスポンスを格納
                var convertToDictionary = act as Dictionary<string, object>;

                if (convertToDictionary.ContainsKey(ColumnName.GAME_TOKEN)) {
                    GameManager.Instance.GameToken = (string)convertToDictionary[ColumnName.GAME_TOKEN];
                } else {
                    // Without a game token in the response the earlier GameToken stays in place,
                    // and that older value is what the end-of-game request will send.
                    Debug.LogError("game_token not found");
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_DATA] as Dictionary<string, object>);
                    GameManager.Instance.UserData = JsonUtility.FromJson<UserData>(format);
                } else {
                    Debug.LogError("user_data not found");
                }

                //アップデートがあった場合
                if (checkUpdateExist(convertToDictionary)) {
                    // An update flag replaces the normal continuation: the title-return modal
                    // opens and successCB is not called for this response.
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }

            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// マイデータ画面、スコア画面開く時の
    /// 陰陽師/式神/弓のデータ取得API
    /// </summary>
    public static void CallCustomGetApi(System.Action successCB = null)
    {
        // Fetches the achievement, bow and shikigami collections; a missing key is only logged and
        // does not stop the other keys, the update check or the callback.
        var container = createConnectContainer(ApiUrl.CUSTOM_GET);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_ACHIEVEMENT)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_ACHIEVEMENT] as Dictionary<string, object>);
                    GameManager.Instance.UserAchievement = JsonUtility.FromJson<UserAchievement>(format);
                } else {
                    Debug.LogError("user_data not found");
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_BOW)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_BOW] as Dictionary<string, object>);
                    GameManager.Instance.UserBow = JsonUtility.FromJson<UserBow>(format);
                }
                else {
                    Debug.LogError("user_bow not found");
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_SHIKIGAMI)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_SHIKIGAMI] as Dictionary<string, object>);
                    GameManager.Instance.UserShikigami = JsonUtility.FromJson<UserShikigami>(format);
                } else {
                    Debug.LogError("user_shikigami not found");
                }

                //リソースアップデートチェック
                if (checkUpdateExist(convertToDictionary)) {
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }
            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// マイデータ系の変更をする
    /// </summary>
    /// <param name="successCB"></param>
    public static void CallCustomSaveApi(Action successCB = null , Action<string> faildCB = null)
    {
        var container = createConnectContainer(ApiUrl.CUSTOM_SAVE);
        // All arguments are read from the current GameManager.Instance.UserData, so callers set
        // name, achievement, shikigami, bow and dress type there before calling this.
        container.argParams.Add(ColumnName.USER_NAME, GameManager.Instance.UserData.name);
        container.argParams.Add(ColumnName.USER_ACHIEVEMENT, GameManager.Instance.UserData.achievement_id);
        container.argParams.Add(ColumnName.USER_SHIKIGAMI, GameManager.Instance.UserData.shikigami_id);
        container.argParams.Add(ColumnName.USER_BOW, GameManager.Instance.UserData.bow_id);
        container.argParams.Add(ColumnName.USER_DRESS_TYPE, GameManager.Instance.UserData.dress_type);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_DATA] as Dictionary<string, object>);
                    // UserData and UserReward are replaced before the NG_MESSAGE check, so a
                    // rejected save still updates them whenever the server includes them.
                    GameManager.Instance.UserData = JsonUtility.FromJson<UserData>(format);
                } else {
                    Debug.LogError("user_data not found");
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_REWARD)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_REWARD] as Dictionary<string, object>);
                    GameManager.Instance.UserReward = JsonUtility.FromJson<UserReward>(format);
                }

                // An NG_MESSAGE ends the callback early: faildCB receives the text, and neither
                // the update check nor successCB runs for this response.
                if (convertToDictionary.ContainsKey(ColumnName.NG_MESSAGE)) {
                    // The as cast gives null when the value is not a string, and that null is what
                    // gets logged and passed to faildCB.
                    var message = convertToDictionary[ColumnName.NG_MESSAGE] as string;
                    Debug.LogError(message);
                    if(faildCB != null) {
                        faildCB(message);
                    }

                    return;
                }

                //リソースアップデートチェック
                if (checkUpdateExist(convertToDictionary)) {
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }

            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// 図鑑から各種パラメーターが見られる
    /// </summary>
    /// <param name="successCB"></param>
    public static void CallEnemyDictionaryGetApi(Action successCB = null) {
        // Only the default parameters are sent; the response supplies the whole enemy dictionary
        // for the user.
        var container = createConnectContainer(ApiUrl.ENEMY_DICTIONARY);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                var convertToDictionary = act as Dictionary<string, object>;

                if (convertToDictionary.ContainsKey(ColumnName.USER_ENEMY_DICTIONARY)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_ENEMY_DICTIONARY] as Dictionary<string, object>);
                    // MiniJSON writes a null object as the text null, which happens when the key
                    // is present but its value is null or not an object; the stored
                    // UserEnemyDictionary is then left unchanged.
                    if (format == "null") {
                        Debug.LogError("まだエネミーを持っていない");
                    } else {
                        GameManager.Instance.UserEnemyDictionary = JsonUtility.FromJson<UserEnemyDictionary>(format);
                    }
                } else {
                    Debug.LogError("user_dictionary not found");
                }

                //リソースアップデートチェック
                if (checkUpdateExist(convertToDictionary)) {
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }
            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// ゲーム終了時のAPIをリクエスト
    /// </summary>
    public static void CallGameEndApi(bool isClear, GameScore gameScore, System.Action successCB = null)
    {
        var container = createConnectContainer(ApiUrl.GAME_END);

        // GameToken is the value stored by CallGameStartApi, so that call has to succeed before
        // this one for a fresh token to be sent.
        container.argParams.Add(ColumnName.GAME_TOKEN, GameManager.Instance.GameToken);
        // The counters are copied from the GameScore as they stand at call time; the server
        // response later replaces the displayed result with its own GameScore.
        container.argParams.Add(ColumnName.BOW_ATTACK_TIMES, gameScore.ArrowAttackCount);
        container.argParams.Add(ColumnName.BOW_HIT_TIMES, gameScore.ArrowHitCount);
        container.argParams.Add(ColumnName.FAN_ATTACK_TIMES, gameScore.OgiUseCount);
        container.argParams.Add(ColumnName.SHIKIGAMI_ATTACK_TIMES, gameScore.ShikigamiUseCount);
        container.argParams.Add(ColumnName.STAGE_ID, gameScore.StageId);
        container.argParams.Add(ColumnName.ENEMY_IDS, gameScore.EnemyDethCount);
        container.argParams.Add(ColumnName.IS_SUCCESS, isClear);
        // Life is read from Miko.Instance and the continue flag from
        // GameController.Instance.ShowAds, so both instances have to exist when this is called.
        container.argParams.Add(ColumnName.USER_LIFE, Miko.Instance.hp);
        container.argParams.Add(ColumnName.IS_CONTINUE, GameController.Instance.ShowAds);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_DATA] as Dictionary<string, object>);
                    GameManager.Instance.UserData = JsonUtility.FromJson<UserData>(format);
                } else {
                    Debug.LogError("user_data not found");
                }

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.USER_REWARD)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_REWARD] as Dictionary<string, object>);
                    GameManager.Instance.UserReward = JsonUtility.FromJson<UserReward>(format);
                }

                if (convertToDictionary.ContainsKey(ColumnName.RESULT_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.RESULT_DATA]);
                    // The result block is serialized without a dictionary cast and parsed as a
                    // GameScore into gameUIController.ResultData.
                    GameController.Instance.gameUIController.ResultData = JsonUtility.FromJson<GameScore>(format);
                }

                if (convertToDictionary.ContainsKey(ColumnName.USER_STAGE))
                {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_STAGE] as Dictionary<string, object>);
                    GameManager.Instance.UserStage = JsonUtility.FromJson<UserStage>(format);
                }

                // This callback does not call checkUpdateExist, so successCB runs whenever the
                // request succeeds, even if an update has been flagged.
                if (successCB != null) {
                    successCB();
                }
            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// ランキング取得APIを呼び出す
    /// </summary>
    public static void CallRankingGetApi(int rankingBottom, int rankingTop ,System.Action successCB = null)
    {
        var container = createConnectContainer(ApiUrl.RANKING_GET);

        // Both bounds are sent exactly as passed; note that the method takes rankingBottom first
        // while rankingTop is added first, which has no effect on dictionary keys.
        container.argParams.Add(ColumnName.RANKING_TOP, rankingTop);
        container.argParams.Add(ColumnName.RANKING_BOTTOM, rankingBottom);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                //認証情報レスポンスを格納
                var convertToDictionary = act as Dictionary<string, object>;

                //取得したAPIをインスタンスに格納する処理
                if (convertToDictionary.ContainsKey(ColumnName.RANKING_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.RANKING_DATA] as Dictionary<string, object>);
                    // Ranking data is replaced only when the key is present; otherwise the
                    // previous RankingData stays and only an error is logged.
                    GameManager.Instance.RankingData = JsonUtility.FromJson<Ranking.Ranking>(format);
                } else {
                    Debug.LogError("rankingData not found");
                }

                //リソースアップデートチェック
                if (checkUpdateExist(convertToDictionary)) {
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }
            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// 通常報酬を受け取るAPIをリクエスト
    /// </summary>
    public static void CallRewardReceiveApi(System.Action successCB = null)
    {
        // Nothing from this response is stored here; only the update check decides between the
        // modal and successCB.
        var container = createConnectContainer(ApiUrl.REWARD_RECEIVE);

        //接続通信処理
        GameManager.Instance.AccessRequest(container
                                           , (act, args) => {
                                               //認証情報レスポンスを格納
                                               var convertToDictionary = act as Dictionary<string, object>;


                                               //リソースアップデートチェック
                                               if (checkUpdateExist(convertToDictionary)) {
                                                   createTitleTransitionModal();
                                               }
                                               else {
                                                   //認証情報の後処理
                                                   if (successCB != null) {
                                                       //遷移処理or任意で後処理を登録してもらう
                                                       successCB();
                                                   }
                                               }
                                           }
                                           , (action, args) => {
                                               Debug.LogError("失敗しました。");
                                               return false;
                                           });
    }

    /// <summary>
    /// リワード広告視聴後に報酬が加算される
    /// </summary>
    public static void CallAdApi(System.Action successCB = null)
    {
        var container = createConnectContainer(ApiUrl.AD);

        //接続通信処理
        GameManager.Instance.AccessRequest(container, (act, args) => {
            var convertToDictionary = act as Dictionary<string, object>;

            // The reward is parsed only when the key is present, its value is not null and its
            // text form is not empty, so a null or empty-string reward leaves UserReward
            // unchanged.
            if (convertToDictionary.ContainsKey(ColumnName.USER_REWARD) && convertToDictionary[ColumnName.USER_REWARD] != null && !string.IsNullOrEmpty(convertToDictionary[ColumnName.USER_REWARD].ToString())) {
                var format = Json.Serialize(convertToDictionary[ColumnName.USER_REWARD] as Dictionary<string, object>);
                GameManager.Instance.UserReward = JsonUtility.FromJson<UserReward>(format);
            }

            //リソースアップデートチェック
            if (checkUpdateExist(convertToDictionary)) {
                createTitleTransitionModal();
            } else
            {
                //認証情報の後処理
                if (successCB != null) {
                    //遷移処理or任意で後処理を登録してもらう
                    successCB();
                }
            }
        }, (action, args) => {
            Debug.LogError("失敗しました。");
            return false;
        });
    }

    public static void CallNovelReadEndApi(Master.Novel.NovelID novelType, Action scb = null)
    {
        // Casts the enum to its int value and delegates, so both overloads send the same NOVEL_ID
        // argument.
        CallNovelReadEndApi((int)novelType, scb);
    }

    public static void CallNovelReadEndApi(int novelId, Action successCB = null)
    {
        var container = createConnectContainer(ApiUrl.NOVEL_READ_END);

        // The novel id is the only endpoint-specific argument; the response can return the updated
        // UserNovel.
        container.argParams.Add(ColumnName.NOVEL_ID, novelId);
        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                //認証情報レスポンスを格納
                var convertToDictionary = act as Dictionary<string, object>;

                if (convertToDictionary.ContainsKey(ColumnName.USER_NOVEL)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_NOVEL] as Dictionary<string, object>);
                    GameManager.Instance.UserNovel = JsonUtility.FromJson<UserNovel>(format);
                }

                //リソースアップデートチェック
                if (checkUpdateExist(convertToDictionary)) {
                    createTitleTransitionModal();
                }
                else {
                    //認証情報の後処理
                    if (successCB != null) {
                        //遷移処理or任意で後処理を登録してもらう
                        successCB();
                    }
                }


            }, (action, args) => {
                Debug.LogError("失敗しました。");
                return false;
            });
    }

    /// <summary>
    /// Reports experience gained and the level held before the response, rather than raw totals, to
    /// scb.
    /// </summary>
    public static void CallAddExperience(Action<int, int> scb = null)
    {
        var container = createConnectContainer(ApiUrl.ADD_EXPERIENCE);

        //接続通信処理
        GameManager.Instance.AccessRequest(
            container, (act, args) => {
                //認証情報レスポンスを格納
                var convertToDictionary = act as Dictionary<string, object>;

                // Snapshot taken before UserData is replaced: total_exp 120 before and 180 after
                // gives scb(60, level before the call). Without USER_DATA in the response the
                // difference is 0.
                var beforeExp = GameManager.Instance.UserData.total_exp;
                var currentLv = GameManager.Instance.UserData.lv;

                if (convertToDictionary.ContainsKey(ColumnName.USER_DATA)) {
                    var format = Json.Serialize(convertToDictionary[ColumnName.USER_DATA] as Dictionary<string, object>);
                    GameManager.Instance.UserData = JsonUtility.FromJson<UserData>(format);
                }

                //認証情報の後処理
                if (scb != null) {
                    scb(GameManager.Instance.UserData.total_exp - beforeExp ,currentLv);
                }

            }, (action, args) => {
                Debug.LogError("失敗しました");
                return false;
            });
    }

    // 指定フォルダ削除
    public static bool deleteFolder(string folderName = "Master") {
        // The folder is resolved under Application.persistentDataPath, so the default argument
        // points at persistentDataPath/Master.
        var path = string.Format("{0}/{1}", Application.persistentDataPath, folderName);

        if (!System.IO.Directory.Exists(path)) {
            // A missing folder returns false rather than throwing, so callers can call this
            // without checking first.
            return false;
        }

        // Passing true deletes every file and subfolder inside as well as the folder itself.
        System.IO.Directory.Delete(path, true);
        return true;
    }

    public static ConnectContainer createConnectContainer(string url)
    {
        var container = new ConnectContainer(url);
        // Every request in this class goes through here, so all of them send the master and
        // resource versions and, when set, the auth token.
        container = setDefaultParamater(container);

        return container;
    }

    public static ConnectContainer setDefaultParamater(ConnectContainer container)
    {
        container.argParams.Add(ColumnName.MASTER_VERSION, Master.MasterVersion.Instance.AllVersion);
        container.argParams.Add(ColumnName.RESOURCE_VERSION, Master.ResourceVersion.Instance.AllVersion);

        // When AuthToken is empty the key is left out entirely rather than sent blank.
        if (!string.IsNullOrEmpty(GameManager.Instance.AuthToken.ToString())) {
            container.argParams.Add(ColumnName.AUTH_TOKEN, GameManager.Instance.AuthToken);
        }

        return container;
    }

    /// <summary>
    /// リソースアップデートの存在チェック
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static bool checkUpdateExist(Dictionary<string, object> action) {
        // Either flag alone makes the result true, for example master false and resource 1 returns
        // true; missing keys count as false.
        var result = false;
        //マスターが更新されている
        if (action.ContainsKey(ColumnName.IS_MASTER_UPDATE) && Convert.ToBoolean(action[ColumnName.IS_MASTER_UPDATE])) {
            //マスターが更新されています。
            result = true;
        }
        //リソースが更新されている
        if (action.ContainsKey(ColumnName.IS_RESOURCE_UPDATE) && Convert.ToBoolean(action[ColumnName.IS_RESOURCE_UPDATE])) {
            //リソースが更新されています。
            result = true;
        }

        return result;
    }

    public static void createTitleTransitionModal() {
        // Resources.Load looks up Prefabs/ModalNetworkError inside a Resources folder, and
        // Instantiate places a copy of it in the current scene.
        var prefab = Instantiate(Resources.Load("Prefabs/ModalNetworkError")) as GameObject;
        var cs = prefab.GetComponent<ModalNetworkError>();

        // Shows code 410 with a message that resources have been updated and the app returns to
        // the title.
        cs.InitModal("410", "リソース更新があります。\nタイトルへ戻ります。");
    }
}
