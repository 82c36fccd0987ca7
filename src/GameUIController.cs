/*
 * Connects the in-game HUD to the game's singletons. It loads the stage background, runs skill and
 * pause taps through game-state checks, forwards life, score and gauge updates to their display
 * components, and hands the start, end and boss effects to their production classes. SetEnd stores
 * whether the stage was cleared; OnPushResult then calls GameController.GameEnd and builds the
 * result modal from ResultData in its callback. StopGameTime and ReStartGameTime pause and resume
 * the HUD tweens and both skill gauges as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TALLENEX.Miko;
using Master;

public class GameUIController : MonoBehaviour
{
	#region inspectorパラメータ
	[SerializeField, Header("背景")]
	private Image background;
	[SerializeField] private Image flontBackground;

	[Header("スコアコントローラ[合計]")]
	public ScoreController totalScoreDisplay;

	[Header("クールタイム[式神]")]
	public CoolTime shikigami;

	[Header("クールタイム[扇]")]
	public CoolTime ogi;

	[Header("プレイヤーの体力")]
	public PlayerLife playerLife;

	[Header("ボスの体力")]
	public KishinHpIndicate bossLife;

	[Header("ステージ開始終了処理")]
	public GameStartEndProduction startEndProduction; //<ステージ開始終了処理実行クラス

	[Header("ステージ開始終了処理")]
	public BossProduction bossProduction; //<ボス演出実行クラス

	[HeaderAttribute("メインカメラ"), SerializeField]
	private Camera mainCamera;

	[HeaderAttribute("ボタン")]
	[SerializeField]
	private Button pauseButton;
	[SerializeField]
	private Button shikigamiButton;
	[SerializeField]
	private Button ogiButton;

	[Header("扇関連")]
	[SerializeField] private GameObject _ogiPrefab;
	[SerializeField] private GameObject _dustStorm;

	[Header("式神「虎」攻撃演出用Image")]
	public Image imgShikigamiTigerAttack;

	/// <summary>
	/// Set by SetEnd and read later by OnPushResult, so SetEnd must run before the result button is
	/// tapped.
	/// </summary>
	private bool isGameClear;

	[SerializeField] private RectTransform rtShikigamiInfo;
	[SerializeField] private Text txtShikigamiInfo;

	[SerializeField] private RectTransform rtMikoAttackInfo;
	[SerializeField] private Text txtMikoAttackINfo;

	[SerializeField] private Image imgShikigamiInfoBack;
	[SerializeField] private Image imgMikoAttackInfoBack;
	[SerializeField] private Sprite spScopeBackImage;
	#endregion

	#region プライベート変数
	/// <summary>
	/// Off-screen x for the info panels. The Display methods snap a panel here before sliding it
	/// in, and the Erase methods slide it back here.
	/// </summary>
	private float effectDisplayFirstPositionX = -340;
	/// <summary>
	/// Stays true while a GameEnd request is pending; OnPushResult ignores taps until the request's
	/// callback clears it.
	/// </summary>
	private bool isRequestApi;
	private float effectDisplayMovePositionX;
	private GameScore _resultData;
	#endregion

	void Start()
	{
		Master.StageInfo stageInfo = SavableSingletonBase<Master.Stage>.Instance.GetStage(SingletonMonoBehaviour<GameManager>.Instance.StageID);
		// Map type 6 reuses map 5's art, so MapType 6 loads "Texture/Background/haikei_5_back" and
		// "haikei_5_front".
		var mapType = stageInfo.MapType == 6 ? 5 : stageInfo.MapType;
		background.sprite = Resources.Load<Sprite>("Texture/Background/haikei_" + mapType + "_back");
		flontBackground.sprite = Resources.Load<Sprite>("Texture/Background/haikei_" + mapType + "_front");
		// At the scope resolution, both info panels get the scope back sprite and their texts are
		// centred on their parents.
		if (SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.SCOPE)
		{
			imgShikigamiInfoBack.sprite = spScopeBackImage;
			imgMikoAttackInfoBack.sprite = spScopeBackImage;
			txtShikigamiInfo.transform.localPosition = Vector3.zero;
			txtMikoAttackINfo.transform.localPosition = Vector3.zero;
		}
	}

	public GameScore ResultData { get => _resultData; set => _resultData = value; }

	public void SetTotalScore(int totalScore)
	{
		totalScoreDisplay.SetScore(totalScore, false);
	}

	public void OnPushSkill(int skillNum)
	{
		// The skill is queued with ButtonExecuteEvent rather than run here. Game state and gauge
		// are checked only when the queued delegate runs, so a state change in between cancels the
		// skill. Values of skillNum that match neither case do nothing.
		SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(
			delegate
			{
				switch ((SKILL)skillNum)
				{
					case SKILL.SHIKIGAMI:
						if (SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState() != GameState.GAME_PLAYING) { return; }
						// Only a fully charged gauge fires; the use is counted, the shikigami
						// starts, and the gauge moves to SKILL_ACTIVE.
						if (shikigami.skillState == CoolTime.SkillState.CHARGE_COMP)
						{
							SingletonMonoBehaviour<GameController>.Instance.gameScore.AddShikigamiUseCount();  //<式神の使った数をカウントする
							SingletonMonoBehaviour<Shikigami>.Instance.StartShikigami();// <式神スタート
							shikigami.ChangeSkillState(CoolTime.SkillState.SKILL_ACTIVE);
						}
						break;
					case SKILL.OGI:
						if (SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState() != GameState.GAME_PLAYING) { return; }
						if (ogi.skillState == CoolTime.SkillState.CHARGE_COMP)
						{
							InvocationOgi();
						}
						break;
				}
			});
	}

	public void InvocationOgi()
	{
		// The miko stays in SKILL_OGI and invincible until the fan motion's callback returns her
		// to WAIT and clears invincibility. The gauge moves to COOL_TIME at once.
		SingletonMonoBehaviour<Miko>.Instance.ChangeMikoState(Miko.MikoState.SKILL_OGI);
		SingletonMonoBehaviour<Miko>.Instance.isInvincibleTime = true;
		ogi.ChangeSkillState(CoolTime.SkillState.COOL_TIME);
		SingletonMonoBehaviour<GameController>.Instance.gameScore.AddOgiUseCount();  //<扇の使った数をカウントする
		SingletonMonoBehaviour<PlayerController>.Instance.PlayMikoMotion(MikoMotion.MotionType.FAN, () =>
		{
			SingletonMonoBehaviour<Miko>.Instance.ChangeMikoState(Miko.MikoState.WAIT);
			SingletonMonoBehaviour<Miko>.Instance.isInvincibleTime = false;
		});

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_skill", 0f);
		// The wind sound and the two effect objects come 0.5 seconds later, placed at the miko's
		// position at that moment. WaitForSeconds runs on scaled time, and the coroutine belongs
		// to this component.
		StartCoroutine(WaitCoroutine(0.5f, () =>
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ogi_wind", 0f);

			Instantiate(_ogiPrefab, SingletonMonoBehaviour<Miko>.Instance.transform.position, Quaternion.identity);
			Instantiate(_dustStorm, SingletonMonoBehaviour<Miko>.Instance.transform.position, _dustStorm.transform.rotation);
		}));
	}


	public void SetPlayerLifeUi(int life)
	{
		playerLife.PlayerDamage(life);
	}

	public void SetPlayerLifeCure(int life)
	{
		playerLife.PlayerCure(life);
	}

	public void SetStart()
	{
		startEndProduction.SetStart();
		// Each stage start sets the shikigami gauge's cool time from the master data entry found
		// by the user's shikigami_id.
		this.shikigami.SetCoolTime(SavableSingletonBase<Master.Shikigami>.Instance.GetShikigami(SingletonMonoBehaviour<GameManager>.Instance.UserData.shikigami_id).RecastTime);
	}

	public void SetEnd(bool isGameClear)
	{
		this.isGameClear = isGameClear;
		if (isGameClear)
		{
			startEndProduction.SetClear();
		}
		else
		{
			startEndProduction.SetFailed();
		}
	}

	public void SetBoss()
	{
		bossProduction.SetBossProduction();
	}

	public void AddShikigamiGauge(float addRate)
	{
		shikigami.AddGaugeRate(addRate);
	}

	public void OnOffButton()
	{
		// Each button flips on its own, so two calls restore the earlier states; buttons that were
		// out of step stay out of step.
		pauseButton.interactable = !pauseButton.interactable;
		shikigamiButton.interactable = !shikigamiButton.interactable;
		ogiButton.interactable = !ogiButton.interactable;
	}

	public void OnPushPause()
	{
		// Pause works only during play. The state is switched to GAME_PAUSING before the modal is
		// created.
		if (SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState() != GameState.GAME_PLAYING) { return; }
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap", 0f);
		SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PAUSING);
		CreatePauseModal();
	}

	public void CreatePauseModal()
	{
		// The modal is parented under the GameController's transform and given the main camera
		// before InitModal.
		GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalPause"), SingletonMonoBehaviour<GameController>.Instance.transform) as GameObject;
		ModalPause modalController = modalObj.GetComponent<ModalPause>();
		modalController.SetCanvas(mainCamera);
		modalController.InitModal();
	}


	public void OnPushResult()
	{
		if (isRequestApi)
		{
			return;
		}
		isRequestApi = true;
		// Non-endless stages read level, attack and total exp before GameEnd, so the modal
		// receives the values from before the call. ResultData must be set by the time the
		// callback runs.
		if (SingletonMonoBehaviour<GameManager>.Instance.StageID != StageManager.StageType.ENDLESS)
		{
			var totalExp = SingletonMonoBehaviour<GameManager>.Instance.UserData.total_exp;
			var level = SingletonMonoBehaviour<GameManager>.Instance.UserData.lv;
			var power = SingletonMonoBehaviour<GameManager>.Instance.UserData.user_attack;
			SingletonMonoBehaviour<GameController>.Instance.GameEnd(this.isGameClear, () =>
			{
				GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalResult"), SingletonMonoBehaviour<GameController>.Instance.transform) as GameObject;
				ModalResult modalController = modalObj.GetComponent<ModalResult>();
				modalController.SetCanvas(mainCamera);
				modalController.SetBeforeStatus(level, power);
				modalController.SetBeforeExp(totalExp);
				modalController.SetTotalScore(ResultData.BaseScore, ResultData.BonusScore, this.isGameClear);
				modalController.SetEvaluation(ResultData.Grade, ResultData.Message);
				modalController.InitModal();
				isRequestApi = false;
			});
		}
		else
		{
			// Endless stages always end as cleared. The best score is read before GameEnd and
			// passed to the modal along with the new base score.
			var currentBestScore = SingletonMonoBehaviour<GameManager>.Instance.UserStage.GetUserStageScore(SingletonMonoBehaviour<GameManager>.Instance.StageID);
			SingletonMonoBehaviour<GameController>.Instance.GameEnd(true, () =>
			{
				// A base score above 100000 checks novel 212; the callback given to
				// CheckAlreadyReadNovel stores 212 under NOVEL_GAME_AFTER_ID.
				if (ResultData.BaseScore > 100000)
				{
					var novelData = SingletonMonoBehaviour<GameManager>.Instance.UserNovel;
					novelData.CheckAlreadyReadNovel(212, () =>
					{
						TALLENEX.Prefs.ACPrefs.SetInt(TALLENEX.Prefs.PrefsType.NOVEL_GAME_AFTER_ID, 212);
					});
				}

				GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalEndlessResult"), SingletonMonoBehaviour<GameController>.Instance.transform) as GameObject;
				ModalEndlessResult modalController = modalObj.GetComponent<ModalEndlessResult>();

				modalController.SetCanvas(mainCamera);
				modalController.SetScore(ResultData.BaseScore, currentBestScore);
				modalController.SetComment(ResultData.Message);
				modalController.InitModal();
				isRequestApi = false;
			});

		}
	}

	// 式神「虎」演出
	public void DisplayShikigamiTigerAttack(Action action)
	{
		// The tiger image fades its alpha to 0 over 0.7 seconds. It then gets its starting colour
		// back, is hidden, and calls action, which must not be null.
		var beforeColor = imgShikigamiTigerAttack.color;
		imgShikigamiTigerAttack.gameObject.SetActive(true);
		imgShikigamiTigerAttack.DOColor(new Color(beforeColor.r, beforeColor.g, beforeColor.b, 0f), 0.7f).OnComplete(() =>
		{
			imgShikigamiTigerAttack.color = beforeColor;
			imgShikigamiTigerAttack.gameObject.SetActive(false);
			action();
		});
	}

	// 式神 テキスト表示
	public void DisplayShikigamiInfoText(string text)
	{
		txtShikigamiInfo.text = text;
		// The panel is snapped to x -340 first, keeping its y and z, so each call replays the
		// elastic slide from off screen.
		rtShikigamiInfo.localPosition = new Vector3(effectDisplayFirstPositionX, rtShikigamiInfo.localPosition.y, rtShikigamiInfo.localPosition.z);
		rtShikigamiInfo.DOLocalMoveX(effectDisplayMovePositionX, 0.5f).SetEase(Ease.OutElastic);
	}

	// 式神 テキスト非表示
	public void EraseShikigamiInfoText()
	{
		rtShikigamiInfo.DOLocalMoveX(effectDisplayFirstPositionX, 0.5f).SetEase(Ease.OutElastic);
	}

	// 巫女 テキスト表示
	public void DisplayMikoAttackInfo(string text)
	{
		txtMikoAttackINfo.text = text;
		rtMikoAttackInfo.localPosition = new Vector3(effectDisplayFirstPositionX, rtMikoAttackInfo.localPosition.y, rtMikoAttackInfo.localPosition.z);
		rtMikoAttackInfo.DOLocalMoveX(effectDisplayMovePositionX, 0.5f).SetEase(Ease.OutElastic);
	}

	// 巫女 テキスト非表示
	public void EraseMikoAttackInfo()
	{
		rtMikoAttackInfo.DOLocalMoveX(effectDisplayFirstPositionX, 0.5f).SetEase(Ease.OutElastic);
	}

	private IEnumerator WaitCoroutine(float waitTime, Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	public void StopGameTime()
	{
		// Pauses the tiger fade and the shikigami info slide by their targets, then freezes both
		// skill gauges; ReStartGameTime resumes the same set.
		imgShikigamiTigerAttack.DOPause();
		rtShikigamiInfo.DOPause();
		shikigami.StopGameTime();
		ogi.StopGameTime();
	}

	public void ReStartGameTime()
	{
		// The paused tweens resume where they were paused.
		imgShikigamiTigerAttack.DOPlay();
		rtShikigamiInfo.DOPlay();
		shikigami.ReStartGameTime();
		ogi.ReStartGameTime();
	}
}
