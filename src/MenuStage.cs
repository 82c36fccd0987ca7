/*
 * Fills the menu's stage buttons. Init first plays pending reward unlocks, indexing buttons by map
 * type, and clears that list so they run once. It then configures button i from the master data of
 * the player's i-th stage. The order matters: ReleaseStage in the first pass marks a button as
 * animating, so SetStage in the second pass leaves that button's cloud to the animation. Tapping a
 * stage or the endless entry opens the matching modal under the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuStage : MonoBehaviour
{
    [SerializeField]
    MenuController controller;

    [SerializeField]
    StageButton[] button;

    [SerializeField]
    Camera mainCamera;

    public void Init()
    {
        // リワード表示されていないものを登録
        if (SingletonMonoBehaviour<GameManager>.Instance.UserReward != null && SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardStageList.Count != 0)
        {
            // リワード
            List<UserRewardInfo> list = SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardStageList;

            for (int i = 0; i < list.Count; i++)
            {
                // MapType counts from 1, so map type 3 drives button[2].
                int mapNum = list[i].StageInfo.MapType - 1;
                // 最終ステージ
                if (list[i].StageInfo.MapType == 5 || list[i].StageInfo.MapType == 6)
                {
                    button[mapNum].SetButton();
                }
                else if (list[i].StageInfo.Difficulty == 1)
                {
                    button[mapNum].IsRelease = true;
                    button[mapNum].ReleaseStage();
                }
            }

            SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardStageList.Clear();
        }

        // マスターデータ登録
        List<UserStageInfo> stagelist = SingletonMonoBehaviour<GameManager>.Instance.UserStage.UserMapList;

        // Here the button index is the list position, so both passes reach the same button only
        // when UserMapList runs in map type order starting from 1.
        for (int i = 0; i < stagelist.Count; i++)
        {
            // 所持ステージデータ
            Master.StageInfo sinfo = SavableSingletonBase<Master.Stage>.Instance.GetStage(stagelist[i].ID);

            // ステージ情報入力
            button[i].Id = i;
            button[i].StageName = sinfo.Name;
            button[i].FraverText = sinfo.MapProfile;
            button[i].MaxDifficulty = sinfo.Difficulty;

            // 制空魔王妖 or 最終ステージ
            if (sinfo.MapType == 5 || sinfo.MapType == 6)
            {
                button[i].SetButton();
            }
            else
            {
                //　ステージ初期化
                button[i].SetStage();

                // 妖巣クリアマークチェック
                button[i].CheckClearMark(sinfo.MapType);

                // 名前付き妖・魔神ステージアイコンチェック
                if (sinfo.Difficulty == 4)
                {
                    button[i].SetDemonDisplay();
                }
            }
        }
    }

    /// <summary>
    /// ステージボタンイベント
    /// </summary>
    public void OnPushStage(int buttonId)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");

        var modalObj = Instantiate(Resources.Load("Prefabs/ModalStage"), controller.gameObject.transform) as GameObject;
        var modal = modalObj.GetComponent<ModalStage>();
        // buttonId also indexes button, so it must be a valid array index.
        modal.SetStageText(buttonId, button[buttonId].StageName);
        modal.SetReleaseDifficulty();
        modal.SetBackImage(buttonId);
        modal.SetCanvas(mainCamera);
        modal.InitModal();
    }

    /// <summary>
    /// 無尽モードイベント
    /// </summary>
    public void OnPushEndless()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");

        var modalObj = Instantiate(Resources.Load("Prefabs/ModalEndless"), controller.gameObject.transform) as GameObject;
        var modal = modalObj.GetComponent<ModalEndless>();
        modal.SetCanvas(mainCamera);
        modal.InitModal();
    }
}
