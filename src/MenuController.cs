/*
 * Drives the main menu scene: on start it sets the camera and canvas scaling for the current
 * resolution, shows the user's name, rank, title and experience gauge, and places randomly chosen
 * enemies that the user has met into the menu's enemy slots. It then runs a callback chain:
 * after-game story, then the reward modal, then the after-modal story, then the stage buttons are
 * rebuilt. The experience gauge is shared state: SetRank sets isChangeRank, SetExp reads it and
 * sets the target fill, and Update animates the fill toward that target. The button handlers go
 * through ButtonExecuteEvent, and isPush keeps a second request from starting while a scene change
 * or stage push is under way.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using TALLENEX.Color;
using TALLENEX.Kanji;
using TALLENEX.Novel;
using TALLENEX.Prefs;
using Master;
using static Master.Novel;
using UnityEngine.UI;
using DG.Tweening;

public class MenuController : SingletonMonoBehaviour<MenuController>
{
    [SerializeField]
    [Header("メインカメラ")]
    private Camera mainCamera = null;

    [SerializeField]
    [Header("キャンバススケーラー")]
    protected CanvasScaler canvasScaler = null;

    [SerializeField]
    private MenuStage stage = null;

    /// <summary>
    /// Enemy display slots. Start removes each slot it fills, so this list is shorter after Start.
    /// </summary>
    [SerializeField]
    private List<MenuEnemy> enemy = null;

    [Header("ユーザーデータ")]

    [SerializeField]
    private Text level = null;

    [SerializeField]
    private Text userName = null;

    [SerializeField]
    private Text achieve = null;

    [SerializeField]
    private Text nextExp = null;

    [SerializeField]
    private Image levelGauge = null;

    [SerializeField]
    private float levelGaugeTime = 0f;

    [SerializeField]
    private Image imgReleaseCustom = null;

    [SerializeField]
    private Image imgReleaseBook = null;

    /// <summary>
    /// Indexed by enemy ID minus one, so enemy ID 1 maps to element 0.
    /// </summary>
    [Header("敵テクスチャ")]

    [SerializeField]
    private Sprite[] enemyImage = null;

    /// <summary>
    /// Set by SetExp and cleared by Update once the gauge animation has run for levelGaugeTime
    /// seconds.
    /// </summary>
    private bool isLevelGauge = false;

    /// <summary>
    /// Seconds elapsed in the gauge animation. SetExp resets it only when the rank label changed.
    /// </summary>
    private float time = 0f;

    /// <summary>
    /// Target fill from 0 to 1 that Update interpolates toward, computed by SetExp.
    /// </summary>
    private float valuelevelGauge = 0f;

    /// <summary>
    /// Written by SetRank and read by SetExp, so SetRank has to run first, as it does in Start.
    /// </summary>
    private bool isChangeRank = false;

    /// <summary>
    /// Blocks repeat requests from the stage and scene-change buttons. Only OnPushStage and
    /// OnPushEndless clear it again.
    /// </summary>
    private bool isPush = false;

    void Start()
    {
        //BGM再生
        SingletonMonoBehaviour<GameManager>.Instance.PlaySceneBGM(SceneName.MENU);

        //カメラ設定
        float matchSale = 0f;
        // Standard resolution matches the canvas to width (0) and sets a fixed orthographic size
        // of 19. Any other type matches height (1) and keeps the camera size from the scene.
        if (SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.STANDERD)
        {
            matchSale = 0f;
            mainCamera.orthographicSize = 19f;
        }
        else
        {
            matchSale = 1f;
        }
        canvasScaler.matchWidthOrHeight = matchSale;

        //1話アニメーション再生確認
        CheckFirstStoryAndTutorial();

        //ゲームエンド後に流すストーリー再生
        CheckGameAfterStory(() =>
        {
            //報酬モーダル起動
            CheckReward();
        });

        //ユーザー名
        DisplayUserName();

        //ランクセット
        SetRank();

        //称号セット
        achieve.text = Achievement.Instance.GetAchievement(SingletonMonoBehaviour<GameManager>.Instance.UserData.achievement_id).Name;

        //経験値セット
        SetExp();

        //敵テクスチャセット
        int enemyNum = Random.Range(1, enemy.Count);
        // This is the same list object as enemy, not a copy, so the RemoveAt below also shrinks
        // enemyList.
        List<MenuEnemy> enemyList = enemy;
        if (SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary != null && SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.UserEnemyDictionaryList.Count != 0)
        {
            List<UserEnemyDictionaryInfo> userEnemyDictionaryList = SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.UserEnemyDictionaryList;

            // Random.Range with ints excludes the maximum, so enemyNum runs from 1 to Count-1. For
            // example, with 4 slots at most 3 are filled, and the list never runs empty inside the
            // loop. Each pass picks a random enemy the user has met, and repeats are possible.
            for (int i = 0; i < enemyNum; i++)
            {
                int enemyTexNumber = userEnemyDictionaryList[Random.Range(0, userEnemyDictionaryList.Count)].EnemyID;
                int enemyPosNum = Random.Range(0, enemyList.Count);
                Sprite sprite = enemyImage[enemyTexNumber - 1];
                enemy[enemyPosNum].InitMenuEnemy(sprite);
                enemy.RemoveAt(enemyPosNum);
            }
        }

        // Fades both unlock badges to half transparency over one second and back, looping forever.
        imgReleaseCustom.DOColor(ACColor.halfTransparent, 1f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
        imgReleaseBook.DOColor(ACColor.halfTransparent, 1f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
    }

    void Update()
    {
        // The fill goes from 0 at time 0 to the target. For example, with a 2 second duration and
        // a target of 0.4, the fill is 0.2 after 1 second. Lerp clamps the rate, so once time
        // passes the duration the fill stays at the target.
        if (isLevelGauge)
        {
            time += Time.deltaTime;
            float rate = time / levelGaugeTime;
            levelGauge.fillAmount = Mathf.Lerp(0f, valuelevelGauge, rate);

            if (time > levelGaugeTime)
            {
                isLevelGauge = false;
            }
        }
    }

    /// <summary>
    /// 一話アニメーション再生確認
    /// </summary>
    private void CheckFirstStoryAndTutorial()
    {
        //一話ストーリーを話しているかチェック
        if (!SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(NovelID.SYSTEM_STORY_MIKO_WORLD))
        {
            //一話ストーリー再生
            NovelLoad.Story(NovelID.SYSTEM_STORY_MIKO_WORLD, () =>
            {
                // The training tutorial only follows the first story when the tutorial has not
                // been read yet.
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(NovelID.TUTO_TRAINING))
                {
                    NovelLoad.Tutorial(NovelID.TUTO_TRAINING, () =>
                    {
                        // Both stories are reported as read only on the path where the tutorial
                        // was also played.
                        Api.CallNovelReadEndApi(NovelID.SYSTEM_STORY_MIKO_WORLD, null);
                        Api.CallNovelReadEndApi(NovelID.TUTO_TRAINING, null);
                    });
                }
            });
        }
    }

    /// <summary>
    /// ゲームエンド後のストーリー再生チェック
    /// </summary>
    private void CheckGameAfterStory(System.Action callback)
    {
        // A saved ID of 0 means there is no pending story. Any other value is played once and its
        // key is then deleted, so it will not replay on the next menu visit.
        int noveiId = ACPrefs.GetInt(PrefsType.NOVEL_GAME_AFTER_ID);

        //0の場合は再生対象がない
        if (noveiId == 0)
        {
            callback?.Invoke();
        }
        else
        {
            // The callback, which Start uses to open the reward check, runs only after the story
            // has been handled, so the reward modal never overlaps the story.
            NovelLoad.CheckNovelRead(noveiId, () =>
            {
                //演出再生フラグを解除
                ACPrefs.Delete(PrefsType.NOVEL_GAME_AFTER_ID);

                callback?.Invoke();
            });
        }
    }

    /// <summary>
    /// 報酬モーダルを更新前チェック
    /// </summary>
    private void CheckModalAfterStory(System.Action callback)
    {
        int novelId = ACPrefs.GetInt(PrefsType.NOVEL_MODAL_AFTER_ID);

        //0の場合は再生対象がない
        if (novelId == 0)
        {
            callback?.Invoke();
        }
        else
        {
            NovelLoad.CheckNovelRead(novelId, () =>
            {
                //演出再生フラグを解除
                ACPrefs.Delete(PrefsType.NOVEL_MODAL_AFTER_ID);

                // Only STORY_1_1 has a follow-up. Any other ID just continues the chain.
                switch (novelId)
                {
                    // Sets the dress type locally and saves it before showing a message-only modal
                    // about the new outfit.
                    case (int)NovelID.STORY_1_1:
                        //装備を変更
                        SingletonMonoBehaviour<GameManager>.Instance.UserData.dress_type = (int)CustomDressType.MIKO;
                        Api.CallCustomSaveApi();

                        //弓巫女服報酬モーダルを表示
                        GameObject rewardModalObj = Instantiate(Resources.Load("Prefabs/ModalReward"), gameObject.transform) as GameObject;
                        ModalReward rewardModal = rewardModalObj.GetComponent<ModalReward>();
                        rewardModal.SetIsNotReward();
                        rewardModal.SetCamera(mainCamera);
                        // When no callback is given, none is set on the modal, so closing it ends
                        // the chain.
                        if (callback != null)
                        {
                            rewardModal.SetCallback(() =>
                            {
                                callback?.Invoke();
                            });
                        }
                        rewardModal.SetMessage("弓巫女学園から<color=red>弓巫女服</color>が支給されました\n\n<color=red>弓巫女服</color>に着替えました\n<size=22>(以後、装備画面で衣装を変更できます)</size>", false);
                        break;
                    default:
                        callback?.Invoke();
                        break;
                }
            });
        }
    }

    private void CheckReward()
    {
        // UserReward is set to null only in the modal callback below, so the same rewards are not
        // shown again once the chain finishes.
        if (SingletonMonoBehaviour<GameManager>.Instance.UserReward != null)
        {
            GameObject modalRewardObj = Instantiate(Resources.Load("Prefabs/ModalReward"), gameObject.transform) as GameObject;
            ModalReward modalReward = modalRewardObj.GetComponent<ModalReward>();

            //文言の設定
            StringBuilder stringBuilder = new StringBuilder(string.Empty);
            // Each non-empty category adds one line to the message, clears its list and sets its
            // unlock flag. Title, bow and shikigami rewards also set REWARD_CUSTOM, which lights
            // the custom badge. Enemy rewards set only the enemy book flag.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardAchievementList.Count != 0)
            {
                stringBuilder.Append("称号\n");
                SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardAchievementList.Clear();
                ACPrefs.SetBool(PrefsType.REWARD_CUSTOM_ACHIEVEMENT, true);
                if (ACPrefs.GetBool(PrefsType.REWARD_CUSTOM) == false)
                {
                    ACPrefs.SetBool(PrefsType.REWARD_CUSTOM, true);
                }
            }
            if (SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardBowList.Count != 0)
            {
                stringBuilder.Append("弓\n");
                SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardBowList.Clear();
                ACPrefs.SetBool(PrefsType.REWARD_CUSTOM_BOW, true);
                if (ACPrefs.GetBool(PrefsType.REWARD_CUSTOM) == false)
                {
                    ACPrefs.SetBool(PrefsType.REWARD_CUSTOM, true);
                }
            }
            if (SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardEnemyList.Count != 0)
            {
                stringBuilder.Append("あやかし図鑑\n");
                SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardEnemyList.Clear();
                ACPrefs.SetBool(PrefsType.REWARD_ENEMY_BOOK, true);
            }
            if (SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardShikigamiList.Count != 0)
            {
                stringBuilder.Append("式神\n");
                SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardShikigamiList.Clear();
                ACPrefs.SetBool(PrefsType.REWARD_CUSTOM_SHIKIGAMI, true);
                if (ACPrefs.GetBool(PrefsType.REWARD_CUSTOM) == false)
                {
                    ACPrefs.SetBool(PrefsType.REWARD_CUSTOM, true);
                }
            }
            // Stage rewards are labelled by difficulty: 1 adds "修行場所" and 2 or more adds "難易度",
            // each at most once. The loop stops once both lines exist. For example, stages of
            // difficulty 1, 1 and 3 give "修行場所\n難易度\n". This list is not cleared here.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardStageList.Count != 0)
            {
                bool isSetChalng = false;
                bool isSetDiff = false;
                foreach (UserRewardInfo info in SingletonMonoBehaviour<GameManager>.Instance.UserReward.RewardStageList)
                {
                    if (Master.Stage.Instance.GetStage(info.RewardID).Difficulty == 1)
                    {
                        if (isSetChalng == false)
                        {
                            isSetChalng = true;
                            stringBuilder.Append("修行場所\n");
                        }
                    }
                    else if (Master.Stage.Instance.GetStage(info.RewardID).Difficulty >= 2)
                    {
                        if (isSetDiff == false)
                        {
                            isSetDiff = true;
                            stringBuilder.Append("難易度\n");
                        }
                    }

                    if (isSetChalng && isSetDiff)
                    {
                        break;
                    }
                }
            }

            modalReward.SetMessage(stringBuilder.ToString(), true);
            modalReward.SetCamera(mainCamera);
            // After the modal's callback, any after-modal story plays before the stage buttons are
            // rebuilt and the rewards are dropped.
            modalReward.SetCallback(() =>
            {
                CheckModalAfterStory(() =>
                {
                    //再読込してボタン配置
                    stage.Init();

                    //取得済み報酬の削除
                    SingletonMonoBehaviour<GameManager>.Instance.UserReward = null;
                });
            });
        }
        else
        {
            // With no rewards the chain still checks for an after-modal story before rebuilding
            // the stage buttons.
            CheckModalAfterStory(() =>
            {
                //再読込してボタン配置
                stage.Init();
            });
        }

        //解除状況をセット
        imgReleaseCustom.gameObject.SetActive(ACPrefs.GetBool(PrefsType.REWARD_CUSTOM));
        // This runs right after the flags above are written, so a newly unlocked badge shows at
        // once, before the modal is closed.
        imgReleaseBook.gameObject.SetActive(ACPrefs.GetBool(PrefsType.REWARD_ENEMY_BOOK));
    }

    /// <summary>
    /// The rank counts as changed when the label differs from the kanji numeral for the current
    /// level, including the first call if the label starts with other text.
    /// </summary>
    public void SetRank()
    {
        if (level.text != ChineseNumeral.toKanjiNumeral(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv))
        {
            isChangeRank = true;
            level.text = ChineseNumeral.toKanjiNumeral(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv);
        }
        else
        {
            isChangeRank = false;
        }
    }

    /// <summary>
    /// Above max rank the text reads "あと0" and the target is full, but this call does not start the
    /// Update animation. Example: previous rank total 100, next 250, user total 160, giving "あと90"
    /// and a fill of 60/150 = 0.4.
    /// </summary>
    public void SetExp()
    {
        //最大ランクの場合終了
        if (SingletonMonoBehaviour<GameManager>.Instance.UserData.lv >= PlayerLv.Instance.GetMaxRank())
        {
            nextExp.text = "あと0";
            valuelevelGauge = 1.0f;
            return;
        }

        //経験値を取得
        int totalExp = SingletonMonoBehaviour<GameManager>.Instance.UserData.total_exp;                                             //トータル経験値
        // Level rows hold cumulative totals, so the gauge is the progress inside the current rank
        // band.
        int beforeExp = PlayerLv.Instance.GetPlayerLv(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv).TotalExp;          //前のランク経験値
        int nextExP = PlayerLv.Instance.GetPlayerLv(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv + 1).TotalExp;        //次のランク経験値

        //テキストセット
        nextExp.text = "あと" + (nextExP - totalExp).ToString();

        //ゲージセット
        valuelevelGauge = (float)(totalExp - beforeExp) / (nextExP - beforeExp);
        // Without a rank change, time keeps its old value. If the last animation had finished, the
        // next Update jumps straight to the new target and stops.
        if (isChangeRank == true)
        {
            time = 0f;
        }
        isLevelGauge = true;
    }

    public void OnPushEnemyBook()
    {
        // The isPush check runs inside the deferred request, so a second tap queued before the
        // scene change is ignored.
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush == true)
            {
                return;
            }
            isPush = true;

            // The tap sound and the scene load both wait for the enemy dictionary API callback.
            Api.CallEnemyDictionaryGetApi(() =>
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
                SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.ENEMY_BOOK);
            });

        });
    }

    public void OnPushCustomPlayer()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush == true)
            {
                return;
            }
            isPush = true;

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
            Api.CallCustomGetApi(() =>
            {
                SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.CUSTOM_PLAYER);
            });
        });
    }

    public void OnPushGallery()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
        // The gallery opens as a modal in this scene, so it has no isPush gate and can be opened
        // repeatedly.
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            GameObject modalGalleryObj = Instantiate(Resources.Load("Prefabs/ModalGallery")) as GameObject;
            ModalGalley modalGallery = modalGalleryObj.GetComponent<ModalGalley>();
            modalGallery.SetNovelType(NovelType.STORY);
            modalGallery.InitModal();
        });
    }

    public void OnPushConfig()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush == true)
            {
                return;
            }
            isPush = true;

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
            SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.CONFIG);
        });
    }

    public void OnPushBackTitle()
    {
        // Returning to the title has no isPush gate.
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
            SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.TITLE);
        });
    }

    public void DisplayUserName()
    {
        userName.text = SingletonMonoBehaviour<GameManager>.Instance.UserData.name;
    }

    public void OnPushStage(int id)
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush == true)
            {
                return;
            }
            isPush = true;

            // isPush is cleared right after the stage handles the press, so the stage buttons stay
            // usable.
            stage.OnPushStage(id);
            isPush = false;
        });
    }

    public void OnPushEndless()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush == true)
            {
                return;
            }
            isPush = true;

            stage.OnPushEndless();
            isPush = false;
        });
    }
}
