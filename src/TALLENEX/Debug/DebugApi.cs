/*
 * Builds debug requests to the server. Endpoint paths and parameter names are constants. Each
 * per-type method forwards to CallDebugGetCommonApi with its own path and id column, and the rank
 * call repeats the same steps with lv. Each request carries GameManager's auth token, the id only
 * when not in all mode, and the is_all flag, and is sent through GameManager.AccessRequest.
 * Success runs the optional callback, and failure logs an error and returns false.
 */
using TALLENEX.Constants;
using UnityEngine;

namespace TALLENEX.Debug
{
    public class DebugApiUrl
    {
        /// <summary>
        /// Paths passed to ConnectContainer, one per grant type plus the user level endpoint.
        /// </summary>
        public const string DEBUG_GET_BOW = "admin/debug/bow";
        public const string DEBUG_GET_SHIKIGAMI = "admin/debug/shikigami";
        public const string DEBUG_GET_DICTIONARY = "admin/debug/dictionary";
        public const string DEBUG_GET_ACHIEVEMENT = "admin/debug/achievement";
        public const string DEBUG_GET_STAGE = "admin/debug/stage";
        public const string DEBUG_SET_USER_LV = "admin/debug/user/lv";
    }

    public class DebugColumnName
    {
        public const string DEBUG_BOW_ID = "bow_id";
        public const string DEBUG_SHIKIGAMI_ID = "shikigami_id";
        /// <summary>
        /// Dictionary entries are sent by enemy, so this column is enemy_id.
        /// </summary>
        public const string DEBUG_DICTIONARY_ID = "enemy_id";
        public const string DEBUG_ACHIEVEMENT = "achievement_id";
        public const string DEBUG_STAGE = "stage_id";
        public const string DEBUG_LV = "lv";
        public const string DEBUG_IS_ALL = "is_all";
    }

    public class DebugApi : MonoBehaviour
    {

        /// <summary>
        /// id is read only when isAll is false. With isAll true its default 0 is never sent.
        /// </summary>
        public static void CallDebugGetBowApi(bool isAll, int id = 0, System.Action cb = null)
        {
            CallDebugGetCommonApi(DebugApiUrl.DEBUG_GET_BOW, DebugColumnName.DEBUG_BOW_ID, isAll, id, cb);
        }

        public static void CallDebugGetShikigamiApi(bool isAll, int id = 0, System.Action cb = null)
        {
            CallDebugGetCommonApi(DebugApiUrl.DEBUG_GET_SHIKIGAMI, DebugColumnName.DEBUG_SHIKIGAMI_ID, isAll, id, cb);
        }

        public static void CallDebugGetDictionaryApi(bool isAll, int id = 0, System.Action cb = null)
        {
            CallDebugGetCommonApi(DebugApiUrl.DEBUG_GET_DICTIONARY, DebugColumnName.DEBUG_DICTIONARY_ID, isAll, id, cb);
        }

        public static void CallDebugGetAchievementApi(bool isAll, int id = 0, System.Action cb = null)
        {
            CallDebugGetCommonApi(DebugApiUrl.DEBUG_GET_ACHIEVEMENT, DebugColumnName.DEBUG_ACHIEVEMENT, isAll, id, cb);
        }

        public static void CallDebuGetStageApi(bool isAll, int id = 0, System.Action cb = null)
        {
            CallDebugGetCommonApi(DebugApiUrl.DEBUG_GET_STAGE, DebugColumnName.DEBUG_STAGE, isAll, id, cb);
        }

        public static void CallDebugSetUserRankApi(bool isMax, int rank = 0, System.Action cb = null)
        {
            var connect_container = new ConnectContainer(DebugApiUrl.DEBUG_SET_USER_LV);
            connect_container.argParams.Add(ColumnName.AUTH_TOKEN, SingletonMonoBehaviour<GameManager>.Instance.AuthToken);

            // With isMax true, lv is left out and only is_all true tells the server which case
            // applies.
            if (!isMax) connect_container.argParams.Add(DebugColumnName.DEBUG_LV, rank);

            // is_all is sent in both cases, as true or false.
            connect_container.argParams.Add(DebugColumnName.DEBUG_IS_ALL, isMax);

            SingletonMonoBehaviour<GameManager>.Instance.AccessRequest(
                        connect_container,
                        (act, args) =>
                        {
                            if (cb != null) cb();
                        },
                        (action, args) =>
                        {
                            UnityEngine.Debug.LogError("失敗しました。");
                            // cb runs only on success, so a failed call leaves a caller's callback
                            // unrun.
                            return false;
                        }
            );
        }

        public static void CallDebugGetCommonApi(string apiUrl, string columnName, bool isAll, int id, System.Action cb)
        {
            var connect_container = new ConnectContainer(apiUrl);
            connect_container.argParams.Add(ColumnName.AUTH_TOKEN, SingletonMonoBehaviour<GameManager>.Instance.AuthToken);

            // For example, CallDebugGetBowApi(false, 3) sends the auth token, bow_id=3 and
            // is_all=false, while CallDebugGetBowApi(true) sends only the token and is_all=true.
            if (!isAll) connect_container.argParams.Add(columnName, id);

            connect_container.argParams.Add(DebugColumnName.DEBUG_IS_ALL, isAll);

            SingletonMonoBehaviour<GameManager>.Instance.AccessRequest(
                        connect_container,
                        (act, args) =>
                        {
                            // The callback is optional; a null cb is skipped.
                            if (cb != null) cb();
                        },
                        (action, args) =>
                        {
                            UnityEngine.Debug.LogError("失敗しました。");
                            return false;
                        }
            );
        }
    }
}
