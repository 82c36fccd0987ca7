/*
 * Menu-scene debug panel that asks the server to grant items or change the user's rank. On the
 * first enable it fills the dropdowns from master-data name lists and builds a rank list from 1 to
 * the maximum. Each button first flags the canvas to go back to the title when the menu closes. It
 * then logs the request and calls DebugApi with either a 1-based id (dropdown index + 1) or the
 * all/max flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuScene : MonoBehaviour
{
    /// <summary> DebugMenuScene にアタッチしている DebugCanvasController </summary>
    [SerializeField] private DebugCanvasController debugCanvasController;
    [SerializeField] private Dropdown addBowSelectDropdown;
    [SerializeField] private Dropdown addShikigamiSelectDropdown;
    [SerializeField] private Dropdown addEnemySelectDropdown;
    [SerializeField] private Dropdown addAchievementSelectDropdown;
    [SerializeField] private Dropdown addStageSelectDropdown;
    [SerializeField] private Dropdown changeUserRankDropdown;


    /// <summary>
    /// AddOptions appends, so this guard keeps repeated enables from adding the same options again.
    /// </summary>
    bool isSetOptions = false;

    private void OnEnable()
    {
        if (isSetOptions) return;

        isSetOptions = true;
        addBowSelectDropdown.AddOptions(Master.Bow.Instance.GetBowNames());
        addShikigamiSelectDropdown.AddOptions(Master.Shikigami.Instance.GetShikigamiNames());
        addEnemySelectDropdown.AddOptions(Master.Enemy.Instance.GetEnemyNames());
        addAchievementSelectDropdown.AddOptions(Master.Achievement.Instance.GetAchievementNames());
        addStageSelectDropdown.AddOptions(Master.Stage.Instance.GetStageNames());

        var userRankDropdown = new List<string>();
        // Ranks are 1-based. A max of 50 gives the options "1" to "50", and a max below 1 leaves
        // the list empty.
        for (int i = 1; i <= Master.PlayerLv.Instance.GetMaxRank(); i++)
        {
            userRankDropdown.Add(i.ToString());
        }
        changeUserRankDropdown.AddOptions(userRankDropdown);
        // Index is rank minus 1, so lv 1 selects the first entry, "1".
        changeUserRankDropdown.value = SingletonMonoBehaviour<GameManager>.Instance.UserData.lv - 1;
    }

    #region 巫女
    public void OnAddBowSelectButtonDown()
    {
        // Flagged before the request, so closing the menu reloads from the title after the server
        // changes user data.
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        // Treats the master list order as id order starting at 1: index 0 sends id 1, index 4
        // sends id 5.
        int id = addBowSelectDropdown.value + 1;
        ACDebug.LogRed($"request get bow id : {id}");
        TALLENEX.Debug.DebugApi.CallDebugGetBowApi(false, id);
    }

    public void OnAddAllBowButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request get all bow");
        // With isAll true the id keeps its default 0 and is not sent.
        TALLENEX.Debug.DebugApi.CallDebugGetBowApi(true);
    }
    #endregion

    #region 式神
    public void OnAddShikigamiSelectButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        int id = addShikigamiSelectDropdown.value + 1;
        // Here the request goes out before the log line, unlike the bow handler.
        TALLENEX.Debug.DebugApi.CallDebugGetShikigamiApi(false, id);
        ACDebug.LogRed($"request get shikigami id : {id}");
    }

    public void OnAddAllShikigamiButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request get all shikigami");
        TALLENEX.Debug.DebugApi.CallDebugGetShikigamiApi(true);
    }
    #endregion

    #region 図鑑
    public void OnAddEnemySelectButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        int id = addEnemySelectDropdown.value + 1;
        ACDebug.LogRed($"request get enemy id : {id}");
        // Enemies go to the dictionary endpoint, which takes the id under enemy_id.
        TALLENEX.Debug.DebugApi.CallDebugGetDictionaryApi(false, id);
    }

    public void OnAddAllEnemyButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request get all enemy");
        TALLENEX.Debug.DebugApi.CallDebugGetDictionaryApi(true);
    }
    #endregion

    #region 実績
    public void OnAddAchievementSlelectButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        int id = addAchievementSelectDropdown.value + 1;
        ACDebug.LogRed($"request get achievement id : {id}");
        TALLENEX.Debug.DebugApi.CallDebugGetAchievementApi(false, id);
    }

    public void OnAddAllAchievementButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request get all achievement");
        TALLENEX.Debug.DebugApi.CallDebugGetAchievementApi(true);
    }
    #endregion

    #region ステージ
    public void OnAddStageSelectButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        int id = addStageSelectDropdown.value + 1;
        // Stage id is built the same way: dropdown index + 1.
        TALLENEX.Debug.DebugApi.CallDebuGetStageApi(false, id);
        ACDebug.LogRed($"request get stage id : {id}");
    }

    public void OnAddAllStageSelectButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request get all stage");
        TALLENEX.Debug.DebugApi.CallDebuGetStageApi(true);
    }
    #endregion

    #region ユーザー
    public void OnChangeUserRankButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        // Index + 1 matches the 1-based list built in OnEnable: index 9 sets rank 10.
        int rank = changeUserRankDropdown.value + 1;
        ACDebug.LogRed($"request set user rank : {rank}");
        TALLENEX.Debug.DebugApi.CallDebugSetUserRankApi(false, rank);
    }

    public void OnChangeUserRankMaxButtonDown()
    {
        debugCanvasController.SetCloseDebugMenuToTitleScene();
        ACDebug.LogRed($"request set user rank max");
        // Max mode sends no rank, only the is_all flag set to true.
        TALLENEX.Debug.DebugApi.CallDebugSetUserRankApi(true);
    }
    #endregion
}
