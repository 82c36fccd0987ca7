/*
 * Runs the debug overlay. Opening sets the DebugManager's menuStatus to OPEN and shows only the
 * sub-menu whose scene name matches the active scene. Closing sets it to CLOSE, re-enters the game
 * state machine's previous state in scene_Game, and loads the title if
 * SetCloseDebugMenuToTitleScene flagged it. Toggle and slider handlers copy their values into
 * DebugManager or Miko singletons. CreateDebugLog keeps a bounded list of log rows under
 * trContent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugCanvasController : MonoBehaviour
{
    /// <summary>
    /// Pending flag, set by SetCloseDebugMenuToTitleScene and consumed by the next
    /// OnDebugBackButtonDown.
    /// </summary>
    [SerializeField] private bool isCloseDebugMenuToTitle;

    [SerializeField] private DebugManager debugManager;
    [SerializeField] private GameObject objDebugMenus;
    [SerializeField] private GameObject objDebugRuntimeLog;
    [SerializeField] private Transform trContent;
    [SerializeField] private GameObject objDebugLogBox;
    /// <summary>
    /// Spawned log rows in creation order, so index 0 is always the oldest.
    /// </summary>
    [SerializeField] private List<GameObject> objLogList;
    [SerializeField] private Text txtLogMaxCount;

    /// <summary> ゲームシーンのデバッグメニュー </summary>
    [SerializeField] private GameObject objDebugMenuGameScene;

    /// <summary> タイトルシーンのデバッグメニュー </summary>
    [SerializeField] private GameObject objDebugMenuTitleScene;

    /// <summary> メニューシーンのデバッグメニュー </summary>
    [SerializeField] private GameObject objDebugMenuScene;

    public void OnDebugEnterButtonDown()
    {
        // menuStatus guards against re-entry, so a second press while open does nothing.
        if (debugManager.menuStatus == DebugMenuStatus.OPEN) return;

        debugManager.menuStatus = DebugMenuStatus.OPEN;
        objDebugMenus.SetActive(true);

        string sceneName = SceneManager.GetActiveScene().name;
        // Names are compared exactly, so a scene matching none of the three leaves every sub-menu
        // hidden.
        objDebugMenuGameScene.SetActive(sceneName == "scene_Game");
        objDebugMenuTitleScene.SetActive(sceneName == "scene_Title");
        objDebugMenuScene.SetActive(sceneName == "scene_Menu");
    }



    public void OnDebugBackButtonDown()
    {
        if (debugManager.menuStatus == DebugMenuStatus.CLOSE) return;
        debugManager.menuStatus = DebugMenuStatus.CLOSE;

        objDebugMenus.SetActive(false);

        // ゲームステータスにセット
        if (SceneManager.GetActiveScene().name == "scene_Game")
        {
            StateMachine<GameState> state = SingletonMonoBehaviour<GameController>.Instance.gameState;
            // DebugMenuGameScene sets DEBUG_MENU when its panel opens, so this asks the state
            // machine for the state it records as previous and re-enters it.
            state.SetState(state.GetPreState());
        }

        #region ユーザーデータが更新されたらタイトルに戻る
        if (isCloseDebugMenuToTitle)
        {
            // Cleared before loading so the return to title happens only once per flag.
            isCloseDebugMenuToTitle = false;
            ACDebug.LogMagenta("ユーザーデータを更新したためタイトルに戻ります");

            var manager = SingletonMonoBehaviour<GameManager>.Instance;
            manager.LoadScene(SceneName.TITLE);
        }
        #endregion
    }

    public void SetCloseDebugMenuToTitleScene()
    {
        if (!isCloseDebugMenuToTitle) isCloseDebugMenuToTitle = true;
    }

    public void OnIsRuntimeLogToggleValueChanged(bool isOn)
    {
        debugManager.isRuntimeLog = isOn;
        objDebugRuntimeLog.SetActive(isOn);
    }

    public void OnLogCountSliderValueChanged(float value)
    {
        // Slider value is scaled by 100 and truncated: 0.305 gives 30, 1.0 gives 100.
        SingletonMonoBehaviour<DebugManager>.Instance.logMaxCount = (int)(value * 100f);
        txtLogMaxCount.text = "ログの最大数 : " + SingletonMonoBehaviour<DebugManager>.Instance.logMaxCount;
    }

    public void CreateDebugLog(string log)
    {
        var box = Instantiate(objDebugLogBox, trContent);
        var script = box.GetComponent<DebugLogBox>();
        script.SetLogText(log);

        objLogList.Add(box);
        // One row is dropped per call once Count exceeds the max. With logMaxCount 30, the 31st
        // row destroys the first. With 0, the row just added is destroyed at once.
        if (objLogList.Count > debugManager.logMaxCount)
        {
            Destroy(objLogList[0]);
            objLogList.RemoveAt(0);
        }
    }

    public void OnInvincibleToggleValueChange(bool isInvincible)
    {
        SingletonMonoBehaviour<Miko>.Instance.isInvincibleTime = isInvincible;
    }

    public void OnPushToTitleButton()
    {
        ACDebug.Log("タイトルに戻ります");
        // Closing first resets menuStatus and, in the game scene, the game state before the title
        // scene loads.
        OnDebugBackButtonDown();
        var manager = SingletonMonoBehaviour<GameManager>.Instance;
        manager.LoadScene(SceneName.TITLE);
    }

    /// <summary>
    /// 巫女が攻撃を自動で行うボタン
    /// </summary>
    /// <param name="isAuto"></param>
    public void OnPushAutoShotToggleValueChange(bool isAuto)
    {
        SingletonMonoBehaviour<DebugManager>.Instance.isAutoShot = isAuto;
    }

    /// <summary>
    /// 文章スキップボタンをデバッグで押せるようにするボタン
    /// </summary>
    /// <param name="isSkip"></param>
    public void OnPushNovelSkipButtonToggleValueChange(bool isSkip)
    {
        SingletonMonoBehaviour<DebugManager>.Instance.isNovelSkipButton = isSkip;
    }
} 
