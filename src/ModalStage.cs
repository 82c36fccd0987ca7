/*
 * A stage detail popup for one map. SetStageText and SetBackImage fill the banner,
 * SetReleaseDifficulty activates one difficulty button per user stage in that map, and
 * SetStageDifficulty switches the selection and the descriptive texts. Button indices start at 0
 * while master difficulties start at 1, hence the +1 in every stage lookup. OnPushStageStart calls
 * the game start API and, in its callback, loads the game scene and records the chosen stage and
 * difficulty.
 */
using TALLENEX.Prefs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalStage : ModalBase
{
    //---FIELD-----------------------------------------
    [SerializeField] private DifficultyButton[] difficultyButton=null;

    [Header("表示するテキスト")]
    [SerializeField] private Text stageNameText = null;
    [SerializeField] private Text stageFraverText = null;
    [SerializeField] private Text difficultyText = null;
    [SerializeField] private Image backImage = null;
    [SerializeField] private Image startButton = null;
    [SerializeField] private Text startButtonText = null;     
    [SerializeField] private Sprite[] backSprite = null;
    private int selectstage;            //ステージ
    private int currentDifficulty = 0;  //難易度
    private bool isPush = false;        //連打防止

    private int mapType = 0;            //マップのタイプ
    //---METHOD----------------------------------------
    private void Start()
    {
        // Start reads mapType, which stays 0 until SetStageText sets it.
        currentDifficulty = 0;
        difficultyButton[currentDifficulty].SetSelect();

        // 開始ボタンをアクティブ
        startButton.color = Color.white;
        startButtonText.color = Color.white;

        //初期の難易度
        difficultyText.text = Master.Stage.Instance.GetStage(mapType, (currentDifficulty + 1)).DifficultyProfile;
        stageFraverText.text = Master.Stage.Instance.GetStage(mapType, (currentDifficulty + 1)).MapProfile;
    }

    /// <summary>
    /// バナーで使う文字をセットする
    /// </summary>
    /// <param name="buttonId"></param>
    /// <param name="name"></param>
    public void SetStageText(int buttonId,string name)
    {
        //ステージ情報の取得
        //ここmapTypeは１からが入ってるから１を足して。
        mapType = buttonId + 1;
        stageNameText.text = name;
    }

    /// <summary>
    /// 今回選択されたバナーの背景画像をセットする
    /// </summary>
    /// <param name="buttonId"></param>
    public void SetBackImage(int buttonId)
    {
        backImage.sprite = backSprite[buttonId];
    }

    /// <summary>
    /// ステージの解放条件セットする
    /// </summary>
    public void SetReleaseDifficulty()
    {
        // Buttons are matched to list entries by position. Buttons past the list's count are not
        // activated here.
        List<Master.StageInfo> list = GameManager.Instance.UserStage.GetUserMapStageInfoList(mapType);

        // 難易度のボタンを表示する
        // ここ解放数チェックで使われている　Master.Stage.Stage　でなく　Master.UserStage.StageInfo を基にすること
        for (int i = 0; i < list.Count; i++)
        {
            //もし難易度が紅夜（５）だったなら
            if (list[i].Difficulty == 5)
            {
                difficultyButton[i].SetImage();
            }
            difficultyButton[i].gameObject.SetActive(true);

            //もしクリアしていたならクリアフラグをセット
            if (ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, list[i].ID))
            {
                difficultyButton[i].SetClearFlag();
            }
        }
    }

    /// <summary>
    /// ステージの難易度をセットする処理
    /// 表示する文字列等の切り替えもしている
    /// </summary>
    /// <param name="difficulty"></param>
    public void SetStageDifficulty(int difficulty)
    {
        /* 通信前連打防止 */
        if (isPush)
        {
            return;
        }
        // Set and cleared within the same call, so this mostly blocks changes after
        // OnPushStageStart has left isPush true.
        isPush = true;

        AudioManager.Instance.PlaySE("SE_decision_button");

        //前回と同じ難易度でない場合
        if (currentDifficulty != difficulty)
        {
            difficultyButton[currentDifficulty].SetNotSelect();
            difficultyButton[difficulty].SetSelect();
        }

        difficultyText.text = Master.Stage.Instance.GetStage(mapType, (difficulty + 1)).DifficultyProfile;
        stageFraverText.text = Master.Stage.Instance.GetStage(mapType, (difficulty + 1)).MapProfile;
        currentDifficulty = difficulty;

        // 開始ボタンをアクティブ
        startButton.color = Color.white;
        startButtonText.color = Color.white;

        isPush = false;

    }

    /// <summary>
    /// ステージ開始ボタンを押したら
    /// </summary>
    public void OnPushStageStart()
    {
        /* 通信前連打防止 */
        if (isPush)
        {
            return;
        }
        // Never cleared, so after the start press both start and difficulty changes are ignored.
        isPush = true;

        AudioManager.Instance.PlaySE("SE_title_tap");
        Api.CallGameStartApi(() =>
        {
            GameManager.Instance.LoadScene(SceneName.LOAD_GAME);
            // The stage ID is looked up from mapType and the 1-based difficulty, and the same
            // 1-based value is stored as the difficulty ID.
            GameManager.Instance.SetStageID(Master.Stage.Instance.GetStage(mapType, (currentDifficulty + 1)).ID);
            GameManager.Instance.SetDifficultyID(currentDifficulty + 1);
        });
    }
}
