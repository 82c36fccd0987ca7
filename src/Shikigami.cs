/*
 * Runs the player's chosen shikigami skill, which is one of three types: fox, carp or tiger. Start
 * takes the type from a debug setting or from the user data, and SetShikigamiInfo shows the
 * matching effect, cut-in and form sprite. StartShikigami runs the skill in stages: it switches
 * the game to the skill state and plays the cut-in, then, after the clip, restores the prior state
 * and plays the entry animation, and only after that arms isShikigamiActive and starts the
 * type-specific effect. Update then times the effect in scaled time and ends it, either directly
 * or through endAction. StopGameTime and ReStartGameTime pause and resume the animator, tweens and
 * particles.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Master;

/// <summary>
/// 式神玉の処理
/// </summary>
public class Shikigami : SingletonMonoBehaviour<Shikigami> {

	[Header ("デバッグ用変数")]
	[SerializeField] bool isDebug;
	/// <summary>
	/// When isDebug is set, Start uses this type instead of the user data's shikigami_id.
	/// </summary>
	[SerializeField] ShikigamiType debugShikigamiType;

	[Header ("確認用変数")]
	[SerializeField] ShikigamiInfo shikigamiInfo;
	/// <summary>
	/// Set when the entry animation finishes and cleared only in the exit animation's callback;
	/// Update and the pause methods act on the effects only while it is true.
	/// </summary>
	[SerializeField] bool isShikigamiActive;

	[Header ("設定用変数")]
	[SerializeField] ShikigamiCanvas shikigamiCanvas;
	[SerializeField] ShikigamiEntryProduct shikigamiEntry;

	// 玉藻前
	[SerializeField] ParticleSystem psAttackAura;

	// 文殊菩薩
	[SerializeField] SpriteRenderer srBarrier;
	/// <summary>
	/// Seconds the carp barrier takes to grow to barrierScale.
	/// </summary>
	[SerializeField] float expansionTime;
	[SerializeField] Vector3 barrierScale;

	// 外道丸
	[SerializeField] GameObject objTigerAttackArea;
	[SerializeField] SpriteRenderer srShikigamiTiger;
	[SerializeField] Sprite spShikigamiTigerBefore;
	[SerializeField] Sprite spShikigamiTigerAfter;

	[SerializeField] GameObject objEffShikigamiCarp;
	[SerializeField] GameObject objEffShikigamiFox;
	[SerializeField] GameObject objEffShikigamiTiger;
	[SerializeField] GameObject objShikigamiCutinImageFox;
	[SerializeField] GameObject objShikigamiCutinImageCarp;
	[SerializeField] GameObject objShikigamiCutinImageTiger;
	[SerializeField] SpriteRenderer srForm;
	[SerializeField] Sprite spFormFox;
	[SerializeField] Sprite spFormCarp;
	[SerializeField] Sprite spFormTiger;

	// 外道丸
	[SerializeField] ParticleSystem psEffShikigamiTiger;

	// 玉藻前
	[SerializeField] ParticleSystem psEffShikigamiFox;

	[SerializeField] Animator animator;

	/// <summary>
	/// The type-specific finish that Update invokes once a fox or carp effect outlasts EffectTime;
	/// it is assigned by StartShikigamiFox or StartShikigamiCarp.
	/// </summary>
	System.Action endAction;
	/// <summary>
	/// Scaled seconds since activation, or since the last tiger strike; it is reset to zero
	/// whenever the skill activates.
	/// </summary>
	[SerializeField] float animationTime;
	/// <summary>
	/// Tiger strikes performed so far in this activation, compared against EffectCount.
	/// </summary>
	int effectCount;

	/// <summary>
	/// Raised when the end sequence begins, so Update stops timing and the finish runs only once.
	/// </summary>
	bool isEndAction;

	public ShikigamiInfo ShikigamiInfo { get { return shikigamiInfo; } }
	public bool IsShikigamiActive { get { return isShikigamiActive; } }

	void Start () {
		SetShikigamiInfo(isDebug ? (int)debugShikigamiType : SingletonMonoBehaviour<GameManager>.Instance.UserData.shikigami_id);
	}

	/// <summary>
	/// 設定する式神の情報を設定
	/// </summary>
	/// <param name="id">設定する式神ID</param>
	public void SetShikigamiInfo (int id) {
		shikigamiInfo = Master.Shikigami.Instance.GetShikigami(id);
		// All three sets are hidden before one is shown, so switching type leaves only the new one
		// visible; a type matching no case leaves all of them hidden and srForm unchanged.
		EraseObjs();
		switch (shikigamiInfo.ShikigamiType) {
			case (int)ShikigamiType.SHIKIGAMI_FOX:
				objEffShikigamiFox.SetActive(true);
				objShikigamiCutinImageFox.SetActive(true);
				srForm.sprite = spFormFox;
				break;
			case (int)ShikigamiType.SHIKIGAMI_CARP:
				objEffShikigamiCarp.SetActive(true);
				objShikigamiCutinImageCarp.SetActive(true);
				srForm.sprite = spFormCarp;
				break;
			case (int)ShikigamiType.SHIKIGAMI_TIGER:
				objEffShikigamiTiger.SetActive(true);
				objShikigamiCutinImageTiger.SetActive(true);
				srForm.sprite = spFormTiger;
				break;
		}
	}

	/// <summary>
	/// エフェクトとカットインを非表示
	/// </summary>
	void EraseObjs () {
		objEffShikigamiFox.SetActive(false);
		objEffShikigamiCarp.SetActive(false);
		objEffShikigamiTiger.SetActive(false);
		objShikigamiCutinImageFox.SetActive(false);
		objShikigamiCutinImageCarp.SetActive(false);
		objShikigamiCutinImageTiger.SetActive(false);
	}

	/// <summary>
	/// 式神を行使する
	/// </summary>
	public void StartShikigami () {
		// Captured once, so both nested callbacks restore the same state machine.
		StateMachine<GameState> gameState = SingletonMonoBehaviour<GameController>.Instance.gameState;
		gameState.SetState(GameState.GAME_SKILL_PRODUCT);

		// カットイン開始
		shikigamiCanvas.StartCutin();

		// SE再生
		AudioManager.Instance.PlaySE("SE_cutin", 0f);

		// カットイン終了処理
		StartCoroutine (Wait(shikigamiCanvas.GetClipLength(), () => {
			// ゲーム状態を元に戻す
			gameState.SetState(gameState.GetPreState());

			// 式神バナー表示
			SingletonMonoBehaviour<GameController>.Instance.gameUIController.DisplayShikigamiInfoText(shikigamiInfo.ShikigamiType == (int)ShikigamiType.SHIKIGAMI_FOX ? string.Format(shikigamiInfo.EffectProfile, shikigamiInfo.EffectRate) : shikigamiInfo.EffectProfile);

			// エントリーアニメーションを行う
			shikigamiEntry.StartShikigamiEntry();
			// エントリーアニメーションの終了処理
			StartCoroutine (Wait(shikigamiEntry.GetClipLength(), () => {
				// 式神のスキルフラグを建てる
				isShikigamiActive = true;
				// Cleared because an earlier run that finished leaves it set, which would
				// otherwise block Update.
				isEndAction = false;
				// Restarts the effect timer for this activation.
				animationTime = 0f;

				// 巫女のスキルエフェクトを発動
				Miko.Instance.PlayShikigamiEffect();

				switch (shikigamiInfo.ShikigamiType) {
					case (int)ShikigamiType.SHIKIGAMI_FOX:
						StartShikigamiFox();
						break;

					case (int)ShikigamiType.SHIKIGAMI_CARP:
						StartShikigamiCarp();
						break;

					case (int)ShikigamiType.SHIKIGAMI_TIGER:
						StartShikigamiTiger();
						break;
				}
			}, true));
		}, true));
	}

	void Update () {
		//　ゲームのストップ時は処理しない
		if (GameController.Instance.IsTimeStop) {
			return;
		}

		// 式神のスキルが有効時に更新
		if (!isShikigamiActive) {
			return;
		}

		// 式神のスキルの終了処理が呼ばれていたら以下は処理しない
		if (isEndAction) {
			return;
		}

		// 式神のスキル効果時間の計測
		animationTime += Time.deltaTime;

		// 玉藻前と文殊菩薩はEffectTimeの値まで行使する
		if (shikigamiInfo.ShikigamiType == (int)ShikigamiType.SHIKIGAMI_FOX || shikigamiInfo.ShikigamiType == (int)ShikigamiType.SHIKIGAMI_CARP) {
			// アクション開始時間を超えていたらアクションを起こす
			if (animationTime > shikigamiInfo.EffectTime) {
				// Update keeps invoking endAction every frame until isEndAction is raised; the fox
				// finish raises it through EndShikigami within the same call, and the carp finish
				// raises it at once.
				endAction.Invoke();
			}
		}
		// 外道丸はEffectTimeをEffectCountで割った値の時間後に行使する
		else if (shikigamiInfo.ShikigamiType == (int)ShikigamiType.SHIKIGAMI_TIGER) {
			// Strike interval example: EffectTime 6 and EffectCount 3 strike at 2, 4 and 6
			// seconds; the count check sits inside the interval test, so the skill ends at 8
			// seconds, one interval after the last strike.
			if (animationTime > shikigamiInfo.EffectTime / shikigamiInfo.EffectCount) {
				if (effectCount >= shikigamiInfo.EffectCount) {
					EndShikigami();
					return;
				}

				// The timer is reset here, so the next interval is measured from this strike.
				animationTime = 0f;
				effectCount++;

				// The attack area stays active and the after sprite stays shown until the UI
				// strike display's callback restores them.
				objTigerAttackArea.SetActive(true);
				srShikigamiTiger.sprite = spShikigamiTigerAfter;

				AudioManager.Instance.PlaySE("SE_tora", 0f);
				psEffShikigamiTiger.Play();
				SingletonMonoBehaviour<GameController>.Instance.gameUIController.DisplayShikigamiTigerAttack(() => {
					objTigerAttackArea.SetActive(false);
					srShikigamiTiger.sprite = spShikigamiTigerBefore;
				});
			}
		}
	}

	/// <summary>
	/// 指定した時間後に処理を呼ぶ
	/// </summary>
	/// <returns>The wait.</returns>
	/// <param name="waitTime">Wait time.</param>
	/// <param name="action">Action.</param>
	IEnumerator Wait (float waitTime, System.Action action, bool isRealtime = true) {
		// Real-time waits keep the cut-in and entry delays independent of Time.timeScale; both
		// calls in StartShikigami pass true.
		if (isRealtime) {
			yield return new WaitForSecondsRealtime(waitTime);
		}	else {
			yield return new WaitForSeconds(waitTime);
		}
		action();
	}

	/// <summary>
	/// 式神の発動を終了する
	/// </summary>
	void EndShikigami () {
		// 式神のアクション終了処理を呼ばないフラグを建てる
		isEndAction = true;

		// 式神バナー非表示
		SingletonMonoBehaviour<GameController>.Instance.gameUIController.EraseShikigamiInfoText();
		// エントリーアニメーションを引っ込めて終了
		shikigamiEntry.StartShikigamiExit (() => {
			// 式神のスキルフラグを消す
			isShikigamiActive = false;
		});

		// 式神のアイコンをクールタイムを表示させる
		SingletonMonoBehaviour<GameController>.Instance.gameUIController.shikigami.ChangeSkillState(CoolTime.SkillState.COOL_TIME);

		// 巫女のスキルエフェクトを終了
		SingletonMonoBehaviour<Miko>.Instance.StopShikigamiEffect(false);
		// All three particle systems are stopped regardless of type, since each type's finish
		// calls this same method.
		psAttackAura.Stop ();
		psEffShikigamiFox.Stop ();
		psEffShikigamiTiger.Stop ();
	}

	/// <summary>
	/// 玉藻前の効果発動
	/// </summary>
	void StartShikigamiFox () {
		// The aura is reparented to Miko so it follows her during the attack buff; the finish
		// moves it back under this object.
		psAttackAura.transform.SetParent (Miko.Instance.transform);
		psAttackAura.Play();
		// 攻撃力を増加
		Miko.Instance.ChangeMikoAttackState (Miko.ChangeAttackType.UP, shikigamiInfo.EffectTime, null);

		// Runs from Update once animationTime exceeds EffectTime, the same duration that was
		// handed to Miko's attack-up.
		endAction = ()=> {
			psAttackAura.transform.SetParent (transform);
			psAttackAura.Stop();
			EndShikigami();	
		};
	}

	/// <summary>
	/// 文殊菩薩の効果発動
	/// </summary>
	void StartShikigamiCarp () {
		// バリアを徐々に表示
		srBarrier.DOColor(new Color(srBarrier.color.r, srBarrier.color.g, srBarrier.color.b, 1f), 3f).SetEase(Ease.InOutCubic);
		// バリアを回転
		srBarrier.transform.DORotate(new Vector3(0f, 0f, 360f), 10f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
		// バリアを拡大
		srBarrier.transform.DOScale(barrierScale, expansionTime).SetEase(Ease.InCirc);

		endAction = () => {
			// The end is deferred until the shrink finishes; the flag is raised now so Update does
			// not call this again each frame of the 0.5 s tween.
			isEndAction = true;
			// バリアを消す
			srBarrier.DOColor(new Color(srBarrier.color.r, srBarrier.color.g, srBarrier.color.b, 0.0f), 0.5f);
			// Both shrink tweens last 0.5 s, but only the scale tween's completion leads to
			// EndShikigami.
			srBarrier.transform.DOScale(new Vector3 (0f, 0f, 1f), 0.5f).OnComplete(() => {
				// The endless rotation ends with the barrier.
				srBarrier.transform.DOKill();
				EndShikigami();	
			});
		};
	}

	/// <summary>
	/// 外道丸の効果発動
	/// </summary>
	void StartShikigamiTiger () {
		// Only the strike counter is reset here; the strikes themselves are fired from Update at
		// each interval.
		effectCount = 0;
		SingletonMonoBehaviour<GameController>.Instance.gameUIController.DisplayShikigamiTigerAttack(() => {
			srShikigamiTiger.sprite = spShikigamiTigerBefore;
		});
	}

	/// <summary>
	/// ゲーム上の時間を止める
	/// </summary>
	public void StopGameTime () {
		// The animator is disabled even when no skill is active; the effects are paused only while
		// one is.
		animator.enabled = false;

		if (isShikigamiActive) {
			// Pauses every tween on the barrier renderer and its transform, including the endless
			// rotation.
			srBarrier.DOPause();
			srBarrier.transform.DOPause();

			// Only systems that are playing get paused, so the isPaused checks in ReStartGameTime
			// resume exactly those.
			if (psAttackAura.isPlaying) {
				psAttackAura.Pause();
			}
			if (psEffShikigamiFox.isPlaying) {
				psEffShikigamiFox.Pause();
			}
			if (psEffShikigamiTiger.isPlaying) {
				psEffShikigamiTiger.Pause();
			}
		}
	}
	/// <summary>
	/// ゲーム上の時間を再開する
	/// </summary>
	public void ReStartGameTime () {
		animator.enabled = true;

		if (isShikigamiActive) {
			srBarrier.DOPlay();
			srBarrier.transform.DOPlay();

			if (psAttackAura.isPaused) {
				psAttackAura.Play();

			}
			if (psEffShikigamiFox.isPaused) {
				psEffShikigamiFox.Play();
			}
			if (psEffShikigamiTiger.isPaused) {
				psEffShikigamiTiger.Play();
			}
		}
	}
}
