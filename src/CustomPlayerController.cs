/*
 * Runs the player customization screen. On start it fits the canvas and camera to the resolution
 * type, fills the central TopPage with the saved achievement, shikigami and bow, and initialises
 * the three detail pages. Page buttons fade the current page out and the chosen page in; going
 * back to the central page copies the item equipped on the detail page into TopPage. The shared
 * isPush flag blocks new requests until a transition or the name modal finishes. Leaving the
 * screen writes TopPage's name and equipment into UserData, saves them and loads the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TALLENEX.Prefs;
using TALLENEX.Miko;
using DG.Tweening;
using TALLENEX.Novel;
using static Master.Novel;

public class CustomPlayerController : SingletonMonoBehaviour<CustomPlayerController>
{
    // どのページに表示されているかの種類
    private enum CustomData {
        TOTAL_KILL,
        ACHIEVEMENT,
        SHIKIGAMI,
        BOW
    }

    [SerializeField]
    [Header("キャンバススケーラー")]
    protected CanvasScaler canvasScaler;
    
    [SerializeField]
    [Header("メインカメラ")]
    private Camera mainCamera;

    [SerializeField]
    // ボタンを押した時に表示するページ
    private GameObject[] page;

    [SerializeField]
    // ボタンを押した時に表示するページ名
    private GameObject[] pageName;

    [SerializeField]
    // ボタンを押した時に表示するページのCanvasGroup
    private CanvasGroup[] pageCanvas;
    
    [SerializeField]
    // ユーザー名
    private Text userName;

    [SerializeField]
    // トップページ
    private TopPage top;

    [SerializeField]
    // 勲章ページ
    private AchievementPage achievementPage;

    [SerializeField]
    // 式神ページ
    private ShikigamiPage shikigamiPage;

    [SerializeField]
    // 弓ページ
    private BowPage bowPage;

    // 現在選択されているページ
    private int currentPageId;

    [SerializeField]
    // 巫女Animator
    private Animator animator;

    [SerializeField]
    // 巫女ボタンGameObject
    private GameObject objMikoButton;

    [SerializeField]
    // 巫女(通常・衣装)
    private Animator aniNomal;

    [SerializeField]
    // 巫女(無限モード)
    private Animator aniEndless;

    [SerializeField]
    // 巫女衣装を変えるボタン
    private Button btnChangeMikoDress;

    [SerializeField]
    // 巫女衣装を変えるボタンに表示されているテキスト
    private Text txtChangeButton;
    [SerializeField]
    // 巫女衣装を変えるボタンに表示されている画像
    private Image imgChangeDress;

    [SerializeField]
    // 巫女衣装を変える際に再生するエフェクト
    private ParticleSystem psChangeDressEffect;

    // 弓巫女衣装を使用中のテキスト
    private const string MIKO_DRESS_INFO_NOMAL = "弓巫女衣装を使用";

    // 学生服を使用中のテキスト
    private const string MIKO_DRESS_INFO_ENDLESS = "学生服を使用";

    /// <summary>
    /// Guard shared by the back, rename and page buttons. It is set when a request starts and
    /// cleared only when the page fade-in completes or the name modal is destroyed.
    /// </summary>
    private bool isPush;

    void Start()
    {
        GameManager.Instance.PlaySceneBGM(SceneName.CUSTOM_PLAYER);

        float comapreRatio;

        // STANDERD layouts weight the canvas 0.4 toward height and set the orthographic camera
        // size to 19; other types match height fully and keep the scene's camera size.
        if (GameManager.Instance.ResolutionType == ResolutionType.STANDERD) {
            comapreRatio = 0.4f;
            mainCamera.orthographicSize =19.0f;
        } else {
            comapreRatio = 1f;
        }

        canvasScaler.matchWidthOrHeight = comapreRatio;

        // Start on the central page (index 0).
        currentPageId = 0;
        top.InitPage();

        // 中央ページにそれぞれ設定画面で選択している武器などを表示する
        top.SetData((int)CustomData.ACHIEVEMENT, GameManager.Instance.UserData.achievement_id - 1, Master.Achievement.Instance.GetAchievement(GameManager.Instance.UserData.achievement_id).Name);
        // UserData ids are 1-based, while TopPage and the pages store 0-based indices, hence the
        // -1 here and the +1 when saving; for example, bow_id 3 is stored as index 2.
        top.SetData((int)CustomData.SHIKIGAMI, GameManager.Instance.UserData.shikigami_id - 1, Master.Shikigami.Instance.GetShikigami(GameManager.Instance.UserData.shikigami_id).Name);
        top.SetData((int)CustomData.BOW, GameManager.Instance.UserData.bow_id - 1, Master.Bow.Instance.GetBow(GameManager.Instance.UserData.bow_id).Name);

        // Each page unlocks its own buttons from the items the user owns; SetData later moves the
        // equip highlight when that page is opened.
        achievementPage.InitPage();
        shikigamiPage.InitPage();
        bowPage.InitPage();

        //着せ替え解放演出小説出現
        NovelLoad.CheckNovelRead(NovelID.TUTO_EQUIPMENT, NovelType.TUTORIAL, null);

        // 報酬未受け取りチェック
        CheckReward();

        // Only MIKO selects the normal animator; any other dress_type shows the endless,
        // school-uniform animator.
        bool isMikoDress = GameManager.Instance.UserData.dress_type == (int)CustomDressType.MIKO;

        // 弓巫女衣装・学生服チェンジ
        ChangeMikoDress(isMikoDress);

        txtChangeButton.text = isMikoDress ? MIKO_DRESS_INFO_NOMAL : MIKO_DRESS_INFO_ENDLESS;

        // The dress button is given its action and shown only once the endless stage is open.
        if (GameManager.Instance.UserStage.CheckOpenningStage(StageManager.StageType.ENDLESS)) {
            btnChangeMikoDress.SetAction(OnChangeMikoDressButtonDown);
            btnChangeMikoDress.gameObject.SetActive(true);
        }
    }

    // 戻るボタンを押した時の処理
    public void OnPushBack() {
        // Work is queued through ButtonExecuteEvent. isPush is not reset on this path, so later
        // presses are ignored while the save and the scene load run.
        ButtonExecuteEvent.Instance.SetRequestEvent(() => {
            if (isPush) {
                return;
            }
            isPush = true;

            AudioManager.Instance.PlaySE("SE_cancel_button", 0f);
            GameManager.Instance.UserData.name = top.GetUserName();
            // TopPage's 0-based slot indices are turned back into 1-based master ids before
            // saving.
            GameManager.Instance.UserData.achievement_id = top.GetDataId((int)CustomData.ACHIEVEMENT) + 1;
            GameManager.Instance.UserData.shikigami_id = top.GetDataId((int)CustomData.SHIKIGAMI) + 1;
            GameManager.Instance.UserData.bow_id = top.GetDataId((int)CustomData.BOW) + 1;

            // The menu scene is loaded from the first callback passed to the save call.
            Api.CallCustomSaveApi(() => {
                GameManager.Instance.LoadScene(SceneName.MENU);
            }, null);
        });
    }

    // 名前を変えるボタンを押した時の処理
    public void OnPushChangeUserName() {
        ButtonExecuteEvent.Instance.SetRequestEvent(() => {
            if (isPush) {
                return;
            }
            isPush = true;
        
            AudioManager.Instance.PlaySE("SE_ui_tap", 0f);

            // The modal is created under this controller. isPush stays set until the modal's
            // destroy callback clears it, so page buttons are blocked while the modal is open.
            GameObject modal = Instantiate(Resources.Load("Prefabs/ModalUserName"), gameObject.transform) as GameObject;
            ModalUserName modalUserName = modal.GetComponent<ModalUserName>();
            modalUserName.SetDestryCB(() => {
                isPush = false;
            });
            modalUserName.SetTextObject(userName);
            modalUserName.InitModal();
        });
    }

    // 各ページに移動するボタンを押した際の処理
    // pageId : 押されたボタンのページ番号
    public void OnPushChangePage(int pageId) {
        // 巫女が表示中なら、待機中アニメーション以外の時は処理しない
        if (animator.gameObject.activeSelf) {
            // 待機中
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.IDLE].animationName)) {
                // Taps during a reaction motion are dropped before anything is queued, so they
                // never set isPush.
                return;
            }
        }

        ButtonExecuteEvent.Instance.SetRequestEvent(() => {
            if (isPush) {
                return;
            }
            isPush = true;

            // Going back to the central page plays the cancel sound; opening a detail page plays
            // the tap sound.
            AudioManager.Instance.PlaySE(pageId == (int)CustomData.TOTAL_KILL ? "SE_cancel_button" : "SE_ui_tap", 0f);

            // 中央ページのUIを一時的に消す
            ChangeDisplayMiko(false);

            // Two 0.3 s fades run in order: the current page fades out, the pages are swapped when
            // that fade ends, and then the target page fades in.
            Sequence seq = DOTween.Sequence();
            // currentPageId still holds the page being left here, because it is updated only after
            // the fade-in.
            seq.Append(pageCanvas[currentPageId].DOFade(0, 0.3f).OnStepComplete(() => {
                page[currentPageId].gameObject.SetActive(false);
                pageName[currentPageId].gameObject.SetActive(false);

                // When leaving a detail page for the centre, copy its equipped item into TopPage,
                // show the miko again, and recompute the reward flags, because equipping a
                // shikigami clears its flag.
                if (pageId == (int)CustomData.TOTAL_KILL) {
                    SetTopText(currentPageId);
                    CheckReward();
                } else {
                    // When opening a detail page, move its equip highlight to the index TopPage
                    // holds for that slot.
                    SetData(pageId);
                }

                page[pageId].gameObject.SetActive(true);
                pageName[pageId].gameObject.SetActive(true);
            }));

            seq.Append(pageCanvas[pageId].DOFade(1, 0.3f).OnComplete(() => {
                // Only now is the transition complete and further button requests accepted.
                currentPageId = pageId;
                isPush = false;
            }));
        });
    }

    // 各ページを押した際に、再度詳細を開いて確認する時に、その時点で装備しているデータを表示するために使用する
    // pageId : ページ番号
    private void SetData(int pageId) {
        // TopPage holds a 0-based index for each slot; TOTAL_KILL matches no case, so nothing
        // happens for it.
        int id = top.GetDataId(pageId);

        switch (pageId) {
            case (int)CustomData.ACHIEVEMENT :
                achievementPage.SetEquipData(id);
                break;

            case (int)CustomData.SHIKIGAMI :
                shikigamiPage.SetEquipData(id);
                break;

            case (int)CustomData.BOW :
                bowPage.SetEquipData(id);
                break;
        }
    }

    // 中央ページの表示を設定する
    // id : 設定を押した時に表示しているページ番号
    private void SetTopText(int id) {
        // Shows the miko again, since it was hidden at the start of the transition.
        ChangeDisplayMiko(true);

        // The slot takes the page's equipId and the name of the button at that index.
        switch (id) {
            case (int)CustomData.ACHIEVEMENT :
                top.SetData(id, achievementPage.GetEquipId(), achievementPage.GetEquipString());
                break;

            case (int)CustomData.SHIKIGAMI :
                top.SetData(id, shikigamiPage.GetEquipId(), shikigamiPage.GetEquipString());
                break;

            case (int)CustomData.BOW :
                top.SetData(id, bowPage.GetEquipId(), bowPage.GetEquipString());
                break;
        }
    }

    // 中央の巫女の描画を切り替える
    // isDisplay : Onなら表示するように戻す、Offなら表示しないようにする
    private void ChangeDisplayMiko(bool isDisplay) {
        // The animator field points at whichever dress animator is active, so only that one is
        // hidden or shown.
        animator.gameObject.SetActive(isDisplay);
        objMikoButton.SetActive(isDisplay);

        // The dress button follows the miko's visibility only when the endless stage is open, the
        // same condition Start used to enable it.
        if (GameManager.Instance.UserStage.CheckOpenningStage(StageManager.StageType.ENDLESS)) {
            btnChangeMikoDress.gameObject.SetActive(isDisplay);
        }
    }

    // 中央の巫女を触った時のイベントを決定する
    public void OnMikoButtonDown() {
        // After a random motion is played, a trigger whose name equals the idle animation name is
        // set.
        MikoMotion.MotionType motion = MikoMotion.GetRandomMotion();
        
        animator.Play(TALLENEX.Miko.MikoMotion.dicMotionData[motion].animationName);
        animator.SetTrigger(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.IDLE].animationName);
    }

    // 巫女の演出を切り替え
    // isNomalDless : Trueなら通常の巫女、Falseならエンドレスの学生衣装の巫女
    private void ChangeMikoDress(bool isNomalDless) {
        // Reassigning animator makes every later Play, SetTrigger and state check act on the dress
        // that is now shown.
        animator = isNomalDless ? aniNomal : aniEndless;
        aniNomal.gameObject.SetActive(isNomalDless);
        aniEndless.gameObject.SetActive(!isNomalDless);
    }

    // 巫女の演出を切り替えるボタンを触った時に実行されるメソッド
    private void OnChangeMikoDressButtonDown() {
        //ゲーム終了時のポーズへの切り替えが再生中に押された時は行わないようにする
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.IDLE].animationName)) {
            return;
        }

        AudioManager.Instance.PlaySE("SE_ui_tap", 0f);

        //再生中でもゲーム終了時のポーズを瞬時に見られるように停止
        animator.Play(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.IDLE].animationName, 0, 0);

        //巫女の衣装切り替えアニメーションの開始
        StartCoroutine(WaitOneFrame(() => {
            //エフェクトと巫女の切り替え
            psChangeDressEffect.Play();
            // The icon spins a full turn in 0.2 s; FastBeyond360 makes the -360 target rotate
            // instead of resolving to no change.
            imgChangeDress.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.2f, RotateMode.FastBeyond360);
            //切り替わるデザインを踏まえて反転
            bool isMikoDress = GameManager.Instance.UserData.dress_type == (int)CustomDressType.MIKO;
            // isMikoDress holds the state before the toggle: MIKO becomes SCHOOL_UNIFORM, and any
            // other value becomes MIKO.
            GameManager.Instance.UserData.dress_type = (isMikoDress ? (int)CustomDressType.SCHOOL_UNIFORM : (int)CustomDressType.MIKO);
            ChangeMikoDress(!isMikoDress);
            // The label uses the old value, so a MIKO dress before the toggle produces the
            // school-uniform label.
            txtChangeButton.text = isMikoDress ? MIKO_DRESS_INFO_ENDLESS : MIKO_DRESS_INFO_NOMAL;
            //切り替え時のアニメーション再生&IDLEに戻す
            animator.Play(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.GAME_END].animationName);
            animator.SetTrigger(TALLENEX.Miko.MikoMotion.dicMotionData[TALLENEX.Miko.MikoMotion.MotionType.IDLE].animationName);
        }));
    }

    /// <summary>
    /// Resumes on the next frame and then runs the action.
    /// </summary>
    private System.Collections.IEnumerator WaitOneFrame(System.Action action)
    {
        yield return null;
        action();
    }

    // 報酬未受け取りチェック
    private void CheckReward()
    {
        // 着せ替え項目のどれかが未受け取りであればReward_Customをtrueにする
        if(ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_ACHIEVEMENT) ||
           ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_SHIKIGAMI) ||
           ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_BOW))
        {
            // REWARD_CUSTOM sums up the three category flags: it is true if any one of them is set
            // and false only when all three are cleared.
            ACPrefs.SetBool(PrefsType.REWARD_CUSTOM, true);
        }
        else
        {
            ACPrefs.SetBool(PrefsType.REWARD_CUSTOM, false); // 全部受け取ったのでoff
        }

        // 報酬通知じるし
        top.DisplayOpeningIcon();
    }
}
