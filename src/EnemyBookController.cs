/*
 * Drives the enemy book screen. Start plays the BGM, sets canvas matching, sets up one button for
 * each enemy the user has met, and clears the enemy-book reward flag. Update then fills a slider
 * over coolTime seconds before revealing the scroll. DisplayBook fades the cover image and starts
 * the tutorial check, whose callback hides the touch blocker. isPush is shared by the back button
 * and the entry buttons, so neither press handler runs while the other holds it.
 */
using System.Runtime.CompilerServices;
using System;
using TALLENEX.Novel;
using DG.Tweening;
using Master;
using static Master.Novel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵図鑑画面の制御クラス
/// </summary>
public class EnemyBookController : MonoBehaviour
{
    //デフォルト値
    [SerializeField]
    [Header("キャンバススケーラー")]
    protected CanvasScaler canvasScaler;
    [SerializeField]
    [Header("メインカメラ")]
    private Camera mainCamera = null;
    [SerializeField]
    [Header("<巻物展開処理>")]
    private Slider slider;
    [SerializeField]
    private GameObject bookScroll;
    [SerializeField]
    private Image fillMakimono;
    [SerializeField]
    private Scrollbar scrollbar;
    [SerializeField]
    private CompRate compRateText;
    [SerializeField]
    [Header("表示するまでの時間")]
    private float coolTime;
    /// <summary>
    /// Seconds since the slider animation started; reset to 0 when it finishes.
    /// </summary>
    private float time;     
    /// <summary>
    /// Set true at the end of Start; Update animates only while it is true.
    /// </summary>
    private bool isStart;

    private bool isPush;
    [SerializeField]
    [Header("<図鑑処理>")]
    private EnemyBookButton[] button;
    [SerializeField]
    private GameObject objFingerDontTouchErea;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        SingletonMonoBehaviour<GameManager>.Instance.PlaySceneBGM(SceneName.ENEMY_BOOK);

        // 0 matches the canvas to width and 1 to height; STANDERD resolution uses width.
        canvasScaler.matchWidthOrHeight = SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.STANDERD ? 0 : 1;

        InitEnemyBook();
        isStart = true;

        if (TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.REWARD_ENEMY_BOOK))
        {
            TALLENEX.Prefs.ACPrefs.SetBool(TALLENEX.Prefs.PrefsType.REWARD_ENEMY_BOOK, false);
        }
    }

    /// <summary>
    /// 図鑑初期化処理
    /// </summary>
    private void InitEnemyBook()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary != null)
        {
            // With no entries, the rate shows 0 unlocked and no buttons are set up.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.UserEnemyDictionaryList.Count == 0)
            {
                // 図鑑の解放率を設定
                compRateText.SetRate(Master.Enemy.Instance.GetEnemyList.Count, 0);
                return;
            }
            // 図鑑の解放率を設定
            compRateText.SetRate(Master.Enemy.Instance.GetEnemyList.Count, SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.UserEnemyDictionaryList.Count);
            foreach (UserEnemyDictionaryInfo userEnemy in SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.UserEnemyDictionaryList)
            {
                // EnemyID starts at 1, so enemy 1 uses button[0]; the array must be at least as
                // long as the largest EnemyID.
                int index = userEnemy.EnemyID - 1;

                // The button's id is its array index, and OnPushModalEnemyBook adds 1 to turn it
                // back into an EnemyID.
                button[index].SetButton(index);
                button[index].SetButtonName(Master.Enemy.Instance.GetEnemy(userEnemy.EnemyID).Name);
                button[index].SetCallback(OnPushModalEnemyBook);
            }
        }
        else
        {
            compRateText.SetRate(Master.Enemy.Instance.GetEnemyList.Count, 0);
        }
    }

    /// <summary>
    /// アニメーション処理
    /// </summary>
    void Update()
    {
        if (isStart)
        {
            time += Time.deltaTime;
            // For example, with coolTime 2 and 1 second elapsed the rate is 0.5 and the slider is
            // half full; Mathf.Lerp clamps rates past 1.
            float tempLerpRate = time / coolTime;
            slider.value = Mathf.Lerp(0.0f, 1.0f, tempLerpRate);

            if (tempLerpRate >= 1)
            {
                time = 0;
                isStart = false;
                bookScroll.gameObject.SetActive(true);
                fillMakimono.gameObject.SetActive(true);      
                DisplayBook();
                scrollbar.value = 0f;
            }
        }
    }

    /// <summary>
    /// 表示処理
    /// </summary>
    private void DisplayBook()
    {
        Sequence tempSequence = DOTween.Sequence();
        // A 0.5-second pause comes before the 1-second linear fade, so the cover is gone 1.5
        // seconds after the slider fills.
        tempSequence.AppendInterval(0.5f);

        tempSequence.Append(fillMakimono.DOColor(new Color(1, 1, 1, 0), 1).SetEase(Ease.Linear).OnComplete(() => {
            fillMakimono.gameObject.SetActive(false);
            // チュートリアル起動
            NovelLoad.CheckNovelRead(NovelID.TUTO_ENEMY_BOOK, NovelType.TUTORIAL, () => {
                // Touches reach the book only after the tutorial check finishes.
                objFingerDontTouchErea.SetActive(false);
                isPush = false;
            });
        }));
    }

    /// <summary>
    /// 戻るボタンが押されときの命令
    /// </summary>
    public void OnPushBack()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            // Stays true because the scene changes, so repeated taps load the menu once.
            isPush = true;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_cancel_button");
            SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.MENU);
        });
    }

    /// <summary>
    /// 敵図鑑モーダルを出すためのボタンが押されたとき
    /// </summary>
    public void OnPushModalEnemyBook(int id)
    {
        if (isPush)
        {
            return;
        }
        isPush = true;

        // The modal is parented to this screen's object.
        GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalEnemyBook"), gameObject.transform) as GameObject;
        ModalEnemyBook modalEnemyBook = modalObj.GetComponent<ModalEnemyBook>();

        modalEnemyBook.SetCanvas(mainCamera);
        modalEnemyBook.SetName(button[id].GetButtonName());
        // id + 1 turns the button index back into the EnemyID used by the master data and the user
        // dictionary.
        modalEnemyBook.SetFraverText(Master.Enemy.Instance.GetEnemy(id + 1).Profile);
        modalEnemyBook.SetKillNumText(SingletonMonoBehaviour<GameManager>.Instance.UserEnemyDictionary.GetUserEnemyDictionaryInfo(id + 1).PopTimes);
        modalEnemyBook.SetImage(button[id].GetSprite());
        modalEnemyBook.CheckRarity(button[id].Rarity);
        modalEnemyBook.InitModal();
        // Cleared before returning, so it blocks re-entry only during setup, not while the modal
        // is open.
        isPush = false;
    }
}
