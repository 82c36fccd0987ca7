/*
 * Runs a stage as a state machine of game phases. Start creates the GameScore, registers each
 * state's start, update and exit handlers and enters the opening UI state, and Update ticks the
 * machine every frame. StopGameTime and ReStartGameTime fan out to the player, stage, shikigami
 * and UI singletons, while isTimeStop tells other scripts such as arrows to hold still. Life
 * reaching zero opens a one-time continue offer, and after that failed results. GameScore tallies
 * shots, hits, skill uses and per-enemy kills and is passed to the game end API call.
 */
using DG.Tweening;
using Master;
using AC.Player;
using TALLENEX.Prefs;
using TALLENEX.Novel;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// ゲームのメインになるスクリプト
/// </summary>
public class GameController : SingletonMonoBehaviour<GameController>
{
	//メインカメラ
	[SerializeField]
	Camera mainCamera;
	//エフェクト用カメラ
	[SerializeField]
	Camera effectCamera;
	//ゲーム画面上に表示されるUIに関するスクリプト
	public GameUIController gameUIController;
	//ゲームの進行状態
	public StateMachine<GameState> gameState = new StateMachine<GameState>();

  /// <summary>
  /// Raised by AddScore; Update pushes it to the UI whenever it differs from beforeScore.
  /// </summary>
  [SerializeField, Header("トータルスコア")]
  public int totalScore;

  /// <summary>
  /// Last score sent to the UI. It starts at 0, so any nonzero total is shown on the first frame
  /// without time stop.
  /// </summary>
  int beforeScore;
  
  public bool ShowAds{
    get{ return this.showAds;}
  }
  /// <summary>
  /// Set true at the first death and never cleared here, so the continue offer appears at most once
  /// per GameController.
  /// </summary>
  bool showAds = false;

  public GameScore gameScore;

  /// <summary>ゲームタイムストップフラグ</summary>
  [SerializeField]
  private bool isTimeStop;
  /// <summary>ゲームタイムストップフラグ</summary>
  public bool IsTimeStop
  {
    get { return this.isTimeStop; }
  }

	/// <summary>
	/// ゲーム開始
	/// </summary>
	void Start()
	{
    // The kill array is sized from the enemy count when this runs, so GameScore is built at game
    // start.
    this.gameScore = new GameScore(SingletonMonoBehaviour<GameManager>.Instance.StageID);
		//ステート設定
		this.SetStateMethod();
		//ステートを開始状態にし、静止中です
		this.gameState.SetState(GameState.START_PRODUCT_UI);

		//カメラの設定
		if (SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.STANDERD)
		{
			// For STANDERD resolution both cameras get size 21 together, so the game view and the
			// effects share one scale; other types keep their serialized sizes.
			this.mainCamera.orthographicSize = 21;
			this.effectCamera.orthographicSize = 21;
		}
	}

	/// <summary>
	/// ステートを常時処理されるようにactionを設定する。
	/// </summary>
	void Update()
	{
		// The state machine ticks even during time stop, so state update handlers such as the BGM
		// checks keep running; only the score refresh below is held.
		this.gameState.Update();
		//タイムストップ
		if (this.isTimeStop)
		{
			return;
		}

    if(this.beforeScore != this.totalScore) {
      this.gameUIController.SetTotalScore(this.totalScore);
      this.beforeScore = this.totalScore;
    }
  }

	/// <summary>
	/// ゲーム画面上のミコライフの変更
	/// </summary>
	/// <param name="life"></param>
	public void SetPlayerLifeUi(int life)
	{
		this.gameUIController.SetPlayerLifeUi(life);
    // The UI is updated first, and only a life of exactly 0 triggers death handling.
    if (life == 0){
      this.MikoDead();
    }
	}

	/// <summary>
	/// ゲーム画面上の式神ゲージを増減させる
	/// </summary>
	/// <param name="addRate"></param>
	public void AddShikigamiGauge(float addRate)
	{
		this.gameUIController.AddShikigamiGauge(addRate);
	}

  public void AddScore(int score)
  {
    // The cast truncates toward zero: 3 gives 13.5, stored as 13, and -3 gives -13.
    this.totalScore += (int)(score * 4.5f);
  }

  /// <summary>
  /// callback runs when the API's completion fires and may be null.
  /// </summary>
  public void GameEnd(bool isClear, Action callback){
    Api.CallGameEndApi(isClear, this.gameScore, () => {
      callback?.Invoke();
    });
  }

  /// <summary>
  /// The boss path stops only the flag and UI, leaving the player, stage and shikigami running.
  /// Otherwise shikigami stops only when Miko's motion does.
  /// </summary>
  public void StopGameTime(bool isStopMikoMotion = true, bool isContinue = false, bool isBossAppearance = false){
    this.isTimeStop = true;
    if(!isBossAppearance){
      SingletonMonoBehaviour<PlayerController>.Instance.StopGameTime(isStopMikoMotion);
      SingletonMonoBehaviour<StageManager>.Instance.StopGameTime(isContinue);
      if(isStopMikoMotion){
        SingletonMonoBehaviour<Shikigami>.Instance.StopGameTime();
      }
    }
    this.gameUIController.StopGameTime();
    
  }

  /// <summary>
  /// Player and shikigami restart on every call. The stage is skipped when isBossAppearance is
  /// true, matching StopGameTime's boss path, which never stopped it.
  /// </summary>
  public void ReStartGameTime(bool isBossAppearance = false){
    this.isTimeStop = false;
    SingletonMonoBehaviour<PlayerController>.Instance.ReStartGameTime();
    if(!isBossAppearance){
      SingletonMonoBehaviour<StageManager>.Instance.ReStartGameTime();
    }
    this.gameUIController.ReStartGameTime();
    SingletonMonoBehaviour<Shikigami>.Instance.ReStartGameTime();
  }

  /// <summary>
  /// 巫女さんが死んでしまった時の処理
  /// </summary>
  void MikoDead()
  {
    // First death switches to CONTINUE_MODAL, whose start handler stops time, then builds the
    // continue modal with callbacks for refusal and for a watched ad. A later death goes straight
    // to failed results.
    if (this.showAds == false)
    {
      this.showAds = true;
      this.gameState.SetState(GameState.CONTINUE_MODAL);

      //広告流れる事にする
      //loadはmodalがやってくれてます
      GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalContinue"), SingletonMonoBehaviour<GameController>.Instance.transform) as GameObject;
      // The modal is given the main camera for its canvas, and InitModal runs last, after both
      // callbacks are set.
      ModalContinue script = modalObj.GetComponent<ModalContinue>();
      script.SetCanvas(this.mainCamera);
      script.SetFaildCallback
      (
        () =>
        {
          //広告流れなかった時
          this.gameState.SetState(GameState.RESULT_FAILED_PRODUCT);
        }
      );
      script.SetContinueCallback
      (
        () =>
        {
          //広告流れた時
          Api.CallAdApi
          (
            () =>
            {
              //ライフ復活
              this.gameState.SetState(GameState.GAME_PLAYING);
              // Life is refilled to 3 only after the switch back to GAME_PLAYING; the UI cure and
              // a revive effect at Miko's position follow.
              SingletonMonoBehaviour<Miko>.Instance.hp = 3;
              this.gameUIController.SetPlayerLifeCure(3);
              Instantiate(Resources.Load("Prefabs/PatronPower"), SingletonMonoBehaviour<Miko>.Instance.transform.position, Quaternion.identity);
            }
          );
        }
      );
      //モーダル作成
      script.InitModal();
    }
    else
    {
      //再開後すぐに被弾した場合はリザルトへ
      SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.RESULT_FAILED_PRODUCT);
    }
  }

	/// <summary>
	/// 各ステートの処理のセット
	/// </summary>
	void SetStateMethod()
	{
		// Each entry gives start, update and exit handlers in that order, with null for none, and
		// MOVE_NEXT_SCENE has no handlers. Pausing, skill product, boss appearance, continue modal
		// and debug menu stop time on entry and restart it on exit. BOSS_APPEARANCE_UI and both
		// result states stop time with no exit handler.
		this.gameState.Add(GameState.START_PRODUCT_UI, this.StartProductUIStart, this.StartProductUIUpdate, null);
		this.gameState.Add(GameState.START_PRODUCT_MIKO, this.StartProductMikoStart, this.StartProductMikoUpdate, this.StartProductMikoExit);
		this.gameState.Add(GameState.GAME_PLAYING, this.GamePlayingStart, this.GamePlayingUpdate, this.GamePlayingExit);
		this.gameState.Add(GameState.GAME_PAUSING, this.GamePausingStart, null, this.GamePausingExit);
		this.gameState.Add(GameState.GAME_SKILL_PRODUCT, this.GameSkillProductStart, null, this.GameSkillProductExit);
		this.gameState.Add(GameState.BOSS_APPEARANCE_UI, this.BossAppearanceUIStart, null, null);
		this.gameState.Add(GameState.BOSS_APPEARANCE_OBJECT, this.BossAppearanceObjectStart, null, this.BossAppearanceObjectExit);
		this.gameState.Add(GameState.BOSS_SUBJURED, this.BossSubjuredStart, null, null);
    this.gameState.Add(GameState.BOSS_NOMAL_APPEARANCE, this.BossRushNomalBossAppearanceStart, null, this.BossRushNomalBossAppearanceExit);
		this.gameState.Add(GameState.BOSS_NOMAL_SUBJURED, this.BossRushNomalBossSubjuredStart, null, null);
		this.gameState.Add(GameState.RESULT_CLEAR_PRODUCT, this.ResultClearProductStart, null, null);
		this.gameState.Add(GameState.RESULT_FAILED_PRODUCT, this.ResultFailedProductStart, null, null);
		this.gameState.Add(GameState.MOVE_NEXT_SCENE, null, null, null);
		this.gameState.Add(GameState.CONTINUE_MODAL, this.ContinueModalStart, null, this.ContinueModalExit);
		this.gameState.Add(GameState.DEBUG_MENU, this.DebugMenuStart, null, this.DebugMenuExit);
	}

	/// <summary>
	/// ゲームの開始演出開始
	/// </summary>
	void StartProductUIStart()
	{
		this.gameUIController.SetStart();
	}

	/// <summary>
	/// ゲーム開始演出中
	/// </summary>
	void StartProductUIUpdate()
	{
		//BGM再生
		if (!SingletonMonoBehaviour<AudioManager>.Instance.CheckPlayingBGM())
		{
			// BGM starts only when none is playing, so this per-frame check starts it once.
			SingletonMonoBehaviour<GameManager>.Instance.PlaySceneBGM(SceneName.GAME);
		}
	}

	/// <summary>
	/// ミコモーションスタート
	/// </summary>
	void StartProductMikoStart()
	{
    // The steps form a callback chain: the start motion finishes, then the tutorial novel check
    // completes, and then the wave starts.
    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_miko_start", 0);
    //miko起動
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.GAME_START, () =>
		{
      //チュートリアルの途中だったら再生する
      NovelLoad.CheckNovelRead(Master.Novel.NovelID.TUTO_OPERATION, Master.Novel.NovelType.TUTORIAL, () => {
        //waveのスタート
        SingletonMonoBehaviour<StageManager>.Instance.StartWave();
        //ステージ6じゃないとき
        if(SingletonMonoBehaviour<GameManager>.Instance.StageInfo.MapType != 5){
          //ゲーム中モードに移行
          this.gameState.SetState(GameState.GAME_PLAYING);
        }
      });
				
		});
	}

	/// <summary>
	/// miko開始演出中
	/// </summary>
	void StartProductMikoUpdate()
	{
		//BGM再生
		if (!SingletonMonoBehaviour<AudioManager>.Instance.CheckPlayingBGM())
		{
			SingletonMonoBehaviour<GameManager>.Instance.PlaySceneBGM(SceneName.GAME);
		}
	}

	void StartProductMikoExit()
	{
		//初期スキル状態
		this.gameUIController.shikigami.ChangeSkillState(CoolTime.SkillState.COOL_TIME);
		this.gameUIController.ogi.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
	}


	/// <summary>
	/// mikoの動作開始
	/// </summary>
	void GamePlayingStart()
	{
		// GAME_PLAYING's start and exit bracket Miko's running, so any switch away from play,
		// pausing included, calls StopMiko.
		SingletonMonoBehaviour<Miko>.Instance.StartMiko();
	}

	/// <summary>
	/// ゲーム中
	/// </summary>
	void GamePlayingUpdate()
	{
    
	}

  /// <summary>
  /// mikoの動作停止
  /// </summary>
  void GamePlayingExit()
	{
		SingletonMonoBehaviour<Miko>.Instance.StopMiko();
	}

	/// <summary>
	/// ゲーム中断
	/// </summary>
	void GamePausingStart()
	{
		//ゲームタイムストップ
		this.StopGameTime(true, false, false);
	}

	/// <summary>
	/// ゲーム中断解除
	/// </summary>
	void GamePausingExit()
	{
		//ゲームタイムスタート
		this.ReStartGameTime(false);
	}

	/// <summary>
	/// スキル生成演出開始
	/// </summary>
	void GameSkillProductStart()
	{
		//ゲームタイムストップ
		this.StopGameTime(true, false, false);
	}

	/// <summary>
	/// スキル生成演出終了
	/// </summary>
	void GameSkillProductExit()
	{
		//ゲームタイムスタート
		this.ReStartGameTime(false);
	}

	/// <summary>
	/// ボス出現開始
	/// </summary>
	void BossAppearanceUIStart()
	{
    this.StopGameTime(true, false,true);
		//最初の処理巫女さん動いちゃうから無理矢理動作させる
		SingletonMonoBehaviour<PlayerController>.Instance.animator.enabled = true;
		this.gameUIController.SetBoss();
		//BGM切り替え | ボスでかい絵のSE出して3秒たったらボスが音楽出すから
		AudioManager.Instance.FadeOutBGM(3, () =>
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_scene_Game_Boss");
		});
	}

	/// <summary>
	/// オブジェクトのボス出現開始
	/// </summary>
	void BossAppearanceObjectStart()
	{
    
		// Uses the same boss stop as the UI step. The exit restarts with the boss flag, so the
		// stage, which was never stopped, is not restarted.
		this.StopGameTime(true, false,true);
		//bossのオブジェクト出現とHPゲージの点灯
		SingletonMonoBehaviour<StageManager>.Instance.SetBossNextWave();
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.BOSS_ENCOUNTER, null);
	}


	/// <summary>
	/// オブジェクトのボス出現演出終了
	/// </summary>
	void BossAppearanceObjectExit()
	{
		//ゲームタイムスタート
		this.ReStartGameTime(true);
	}

	/// <summary>
	/// Same sequence as BossAppearanceObjectStart, registered for BOSS_NOMAL_APPEARANCE.
	/// </summary>
	void BossRushNomalBossAppearanceStart()
	{
    
		this.StopGameTime(true, false,true);
		//bossの出現とHPゲージの点灯
		SingletonMonoBehaviour<StageManager>.Instance.SetBossNextWave();
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.BOSS_ENCOUNTER, null);
	}

	void BossRushNomalBossAppearanceExit()
	{
		//ゲームタイムスタート
		this.ReStartGameTime(true);
	}


	void BossRushNomalBossSubjuredStart()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.animator.enabled = true;
	}


	/// <summary>
	/// Only re-enables the player animator and fades the BGM over 0.5 s; time is not stopped here.
	/// </summary>
	void BossSubjuredStart()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.animator.enabled = true;
		//BGM停止
		AudioManager.Instance.FadeOutBGM(0.5f, null);
	}

	/// <summary>
	/// ゲームクリア演出開始
	/// </summary>
	void ResultClearProductStart()
	{
    // Passes false to the player's stop and leaves shikigami running. The GAME_END motion then
    // chains into looping LOOP_HAPPY.
    this.StopGameTime(false);
    //クリア時のSE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_game_clear", 0);
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_miko_game_clear", 0);
		//リザルトモード時のモーション再生
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.GAME_END, () =>
		{
			SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.LOOP_HAPPY, null);
		});

		this.gameUIController.SetEnd(true);
    this.gameUIController.OnOffButton();
    // Novel follow-ups are queued only on a clear.
    this.CheckStageClearNovel();
	}

	void ResultFailedProductStart()
	{
    // Same stop as on a clear; FAILED then chains into looping LOOP_SAD.
    this.StopGameTime(false);
    //ゲームオーバー時のSE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_game_over", 0);

		//リザルトモード時のモーション再生
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.FAILED, () =>
		{
			SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.LOOP_SAD, null);
		});
		this.gameUIController.SetEnd(false);
	}

	void ContinueModalStart()
	{
    this.StopGameTime(false);
    // The DAMAGE motion plays after a stop that leaves Miko's motion running.
    SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(TALLENEX.Miko.MikoMotion.MotionType.DAMAGE, null);
	}

	void ContinueModalExit()
  {
    //ゲームタイムスタート
    this.ReStartGameTime(false);
  }

	void DebugMenuStart(){
    // The defaults stop everything, as pausing does.
    this.StopGameTime();
  }

	void DebugMenuExit()
  {
    //ゲームタイムスタート
    this.ReStartGameTime();
  }

  /// <summary> 
  /// ゲーム起動中断で発火
  /// </summary>
  void OnApplicationPause(bool isPause){
    // Only an app pause during GAME_PLAYING switches to GAME_PAUSING and opens the pause modal.
    // Returning to the app only logs and does not change the state.
    if (isPause){
      if(this.gameState.GetCurrentState() == GameState.GAME_PLAYING){
        ACDebug.LogRed("ゲームを中断します");
        this.gameState.SetState(GameState.GAME_PAUSING);
        gameUIController.CreatePauseModal();
        
      }
    } else {
      if(this.gameState.GetCurrentState() == GameState.GAME_PAUSING){
        ACDebug.LogRed("ゲームを再開します");
      }
    }
  }

  void CheckStageClearNovel(){
    StageInfo info = SingletonMonoBehaviour<GameManager>.Instance.StageInfo;
    // When the stage has a clear novel, prefs are written inside the CheckAlreadyReadNovel
    // callback. STORY_1_1 sets only the modal-after key, IDs 203 and 211 set the game-after key
    // plus a fixed modal-after ID, and any other ID sets only the game-after key.
    if(SavableSingletonBase<Master.Novel>.Instance.CheckStageClearNovel(info.ID)){
      NovelInfo stageClearNovelInfo = SavableSingletonBase<Master.Novel>.Instance.GetNovelInfoForStageId(info.ID);
      if(stageClearNovelInfo.NovelID == (int)Master.Novel.NovelID.STORY_1_1){
        SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(stageClearNovelInfo.NovelID, () =>{
          ACPrefs.SetInt(PrefsType.NOVEL_MODAL_AFTER_ID, stageClearNovelInfo.NovelID);
        });
      } else if(stageClearNovelInfo.NovelID == 203){
        SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(stageClearNovelInfo.NovelID, () =>{
          ACPrefs.SetInt(PrefsType.NOVEL_GAME_AFTER_ID, stageClearNovelInfo.NovelID);
          ACPrefs.SetInt(PrefsType.NOVEL_MODAL_AFTER_ID, 210);
        });
      } else if(stageClearNovelInfo.NovelID == 211){
        SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(stageClearNovelInfo.NovelID, () =>{
          ACPrefs.SetInt(PrefsType.NOVEL_GAME_AFTER_ID, stageClearNovelInfo.NovelID);
          ACPrefs.SetInt(PrefsType.NOVEL_MODAL_AFTER_ID, 107);
        });
      } else {
        SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(stageClearNovelInfo.NovelID, () =>{
          ACPrefs.SetInt(PrefsType.NOVEL_GAME_AFTER_ID, stageClearNovelInfo.NovelID);
        });
      }
    }
  }
}

/// <summary>
/// ゲーム中のスコアクラス
/// </summary>
[System.Serializable]
public class GameScore
{
  /// <summary>矢の撃った数</summary>
  [SerializeField]
  private int arrowAttackCount;
  /// <summary>矢の撃った数</summary>
  public int ArrowAttackCount
  {
    get { return this.arrowAttackCount; }
  }

  /// <summary>矢の命中した数</summary>
  [SerializeField]
  private int arrowHitCount;
  /// <summary>矢の命中した数</summary>
  public int ArrowHitCount
  {
    get { return this.arrowHitCount; }
  }

  /// <summary>皇天招来使用回数</summary>
  [SerializeField]
  private int ogiUseCount;
  /// <summary>皇天招来使用回数</summary>
  public int OgiUseCount
  {
    get { return this.ogiUseCount; }
  }

  /// <summary>式神招来使用回数</summary>
  [SerializeField]
  private int shikigamiUseCount;
  /// <summary>式神招来使用回数</summary>
  public int ShikigamiUseCount
  {
    get { return this.shikigamiUseCount; }
  }

  /// <summary>
  /// ステージID
  /// </summary>
  [SerializeField]
  private int stageId;
  /// <summary>
  /// ステージID
  /// </summary>
  public int StageId
  {
    get { return this.stageId; }
  }

  /// <summary>エネミー討伐数の一覧</summary>
  [SerializeField]
  private int[] enemyDethCount;
  /// <summary>エネミー討伐数の一覧</summary>
  public int[] EnemyDethCount
  {
    get { return this.enemyDethCount; }
  }

  /// <summary>トータルスコア</summary>
  [SerializeField]
  private int totalScore;
  /// <summary>トータルスコア</summary>
  public int TotalScore
  {
    get { return this.totalScore; }
  }

  /// <summary>ベーススコア</summary>
  [SerializeField]
  private int baseScore;
  /// <summary>ベーススコア</summary>
  public int BaseScore
  {
    get { return this.baseScore; }
  }

  /// <summary>ボーナススコア</summary>
  [SerializeField]
  private int bonusScore;
  /// <summary>ボーナススコア</summary>
  public int BonusScore
  {
    get { return this.bonusScore; }
  }

  /// <summary>ランク</summary>
  [SerializeField]
  private int grade;
  /// <summary>ランク</summary>
  public int Grade
  {
    get { return this.grade; }
  }

  /// <summary>メッセージ</summary>
  [SerializeField]
  private string message;
  /// <summary>メッセージ</summary>
  public string Message
  {
    get { return this.message; }
  }

  /// <summary>
  /// Counters start at 0, with one kill slot for each enemy in Master.Enemy.
  /// </summary>
  public GameScore(int stageId){
    this.arrowAttackCount = 0;
    this.arrowHitCount = 0;
    this.ogiUseCount = 0;
    this.shikigamiUseCount = 0;
    this.stageId = stageId;
    this.enemyDethCount = new int[SavableSingletonBase<Master.Enemy>.Instance.GetEnemyCount()];
  }

  public void AddArrowAttackCount(){
    this.arrowAttackCount++;
  }

  public void AddArrowHitCount(){
    this.arrowHitCount++;
  }

  public void AddOgiUseCount(){
    this.ogiUseCount++;
  }

  public void AddShikigamiUseCount(){
    this.shikigamiUseCount++;
  }

  /// <summary>
  /// Enemy IDs are 1-based: ID 1 uses slot 0, and ID 0 or anything above the enemy count throws
  /// IndexOutOfRangeException.
  /// </summary>
  public void AddEnemyDethCount(int enemyId){
    this.enemyDethCount[enemyId - 1]++;
  }

  /// <summary>
  /// Sums kills over all enemies, e.g. counts 2, 0 and 3 give 5; an empty array gives 0.
  /// </summary>
  public int GetEnemyDethCount(){
    int amount = 0;
    for(int i = 0, max = this.enemyDethCount.Length; i < max; i++){
      amount = amount + this.enemyDethCount[i];
    }
    return amount;
  }
}
