/*
 * Drives the central customization page. It shows the user's attack, name and rank, animates the
 * experience gauge, keeps one equipped index and label per slot, and toggles blinking reward icons
 * from saved preference flags. InitPage computes the gauge target from the player level table, and
 * Update fills the bar from empty to that target over levelGaugeTime seconds. Other code writes
 * the slots with SetData and reads them back with GetDataId when saving.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TALLENEX.Kanji;
using TALLENEX.Color;
using TALLENEX.Prefs;

public class TopPage : MonoBehaviour
{
    [SerializeField]
    // 装備している物を表示する際のテキスト
    private Text[] dataText;

    [SerializeField]
    // 経験値ゲージ
    private Image levelGauge;

    [SerializeField]
    // 次のレベルまで表示する経験値ゲージ
    private Text nextLevelNumText;

    [SerializeField]
    // プレイヤーの現在のランク
    private Text rank;

    [SerializeField]
    // 経験値ゲージを変化させるまでの時間
    private float levelGaugeTime;

    [SerializeField]
    // ユーザー名
    private Text userName;

    [SerializeField]
    //報酬通知アイコン
    private Image imgOpeningIconAchievement;

    [SerializeField]
    //報酬通知アイコン
    private Image imgOpeningIconShikigami;

    [SerializeField]
    //報酬通知アイコン
    private Image imgOpeningIconBow;

    // 経験値ゲージを変化させているかどうか
    private bool isLevelGaugeTime;

    //　経過時間
    private float time;

    // 変化させる際のバーの数値
    private float valuelevelGauge;

    //　装備スロットで装備している物のデータIDを指定する
    private int[] dataId = new int[4];

    /// <summary>
    /// Slot 0's text shows the attack value. The three reward icons fade to half transparency and
    /// back endlessly, whether they are visible or not.
    /// </summary>
    void Start() {
        dataText[0].text = GameManager.Instance.UserData.user_attack.ToString();
        userName.text = GameManager.Instance.UserData.name;

        imgOpeningIconAchievement.DOColor(ACColor.halfTransparent, 1).SetEase(Ease.InQuad).SetLoops(-1, LoopType.Yoyo);
        imgOpeningIconShikigami.DOColor(ACColor.halfTransparent, 1).SetEase(Ease.InQuad).SetLoops(-1, LoopType.Yoyo);
        imgOpeningIconBow.DOColor(ACColor.halfTransparent, 1).SetEase(Ease.InQuad).SetLoops(-1, LoopType.Yoyo);
    }

    // 初期化
    public void InitPage() {
        // 次の経験値までの表示とゲージはそれぞれの計算からアニメーションを再生するかしないか
        if(GameManager.Instance.UserData.lv != SavableSingletonBase<Master.PlayerLv>.Instance.GetMaxRank()) {
            // Below the top rank, the gauge spans from the current level's total exp to the next
            // level's; at the top rank, next is passed as the current exp, so nothing remains.
            SetExp(GameManager.Instance.UserData.total_exp, SavableSingletonBase<Master.PlayerLv>.Instance.GetPlayerLv(GameManager.Instance.UserData.lv).TotalExp, SavableSingletonBase<Master.PlayerLv>.Instance.GetPlayerLv(GameManager.Instance.UserData.lv + 1).TotalExp, false);
        } else {
            SetExp(GameManager.Instance.UserData.total_exp, SavableSingletonBase<Master.PlayerLv>.Instance.GetPlayerLv(GameManager.Instance.UserData.lv).TotalExp, GameManager.Instance.UserData.total_exp, true);
        }

        // ランクの設定
        SetRank(GameManager.Instance.UserData.lv);

        //報酬通知
        DisplayOpeningIcon();
    }

    // 経験値ゲージの管理
    void Update() {
        // Runs only while an animation started by SetExp is pending.
        if (isLevelGaugeTime) {
            // 経過時間の管理
            time += Time.deltaTime;
            // ratio goes past 1 on the last frame, but Mathf.Lerp clamps it, so the bar ends
            // exactly at valuelevelGauge; for example, levelGaugeTime 1 and a target of 0.25 give
            // 0.125 at 0.5 s.
            float ratio = time / levelGaugeTime;

            // ゲージアニメーションの開始
            levelGauge.fillAmount = Mathf.Lerp(0.0f, valuelevelGauge, ratio);

            // 経験値ゲージアニメーションが終了時間に達したらアニメーション終了
            if (time > levelGaugeTime) {
                isLevelGaugeTime = false;
            }
        }
    }

    // 経験値表示
    // current : 現在の合計経験値
    // before : 今のレベルに必要な合計経験値
    // next : 次のレベルに必要な合計経験値
    // maxLevel : 現在のランクが最高ランクか
    public void SetExp(int current, int before, int next, bool maxLevel) {
        // 表示
        if (maxLevel) {
            // At the top rank the fill target is 1, and no animation is started.
            nextLevelNumText.text = "あと0";
            valuelevelGauge = 1;
        } else {
            nextLevelNumText.text = "あと" + (next - current).ToString();
            // The fill is the progress within the current level: current 150, before 100 and next
            // 300 give 50/200 = 0.25 and the text あと150.
            valuelevelGauge = (float)(current - before) / (float)(next - before);

            //ゲージアニメーションをonにする
            time = 0;
            // Setting time back to 0 lets a repeated call replay the gauge from empty.
            isLevelGaugeTime = true;
        }
    }

    // ランクの表示（数値を漢数字に換算する）
    // num : Masterのランク
    public void SetRank(int num) {
        // Turns the level into kanji numerals and adds 段 for display.
        string str = ChineseNumeral.toKanjiNumeral(num);
        rank.text = str + "段";
    }

    // 中央ページにそれぞれ、設定で選択した装備を表示する
    // pageId : ページ番号
    // id : 装備している武器のId
    // str : 装備している武器の文字
    public void SetData(int pageId, int id, string str) {
        // dataId has four slots, so pageId must be between 0 and 3.
        dataId[pageId] = id;
        dataText[pageId].text = str;
    }

    // 表示している文字を返す
    // pageId : ページ番号
    public string GetDataText(int pageId) {
        return dataText[pageId].text;
    }

    // pageIdに配置されている装備Idを返す
    public int GetDataId(int pageId) {
        return dataId[pageId];
    }

    public string GetUserName() {
        return userName.text;
    }

    public void DisplayOpeningIcon()
    {
        // Each icon is shown only while its category's reward flag is set.
        imgOpeningIconAchievement.gameObject.SetActive(ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_ACHIEVEMENT));
        imgOpeningIconShikigami.gameObject.SetActive(ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_SHIKIGAMI));
        imgOpeningIconBow.gameObject.SetActive(ACPrefs.GetBool(PrefsType.REWARD_CUSTOM_BOW));
    }
}
