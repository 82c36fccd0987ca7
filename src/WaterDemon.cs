/*
 * A boss run by the Boss state machine; Update applies transitions and runs the current state's
 * update unless the game is paused or time is stopped. In WAIT it attacks on a timer, throwing
 * ThrowNumber items one every AttackInterval through the shooter. On a longer timer it charges,
 * then uses its skill to fire _skillNumber items at once. Every fired item goes into the base item
 * list, and animation events start the actual throws. On death it reports one of two subjugated
 * states, depending on the map type.
 */
using System.Collections;
using UnityEngine;

public class WaterDemon : Boss
{
	[SerializeField]
	private Shooter _shooter;
	[SerializeField]
	private float _minShootRange;
	[SerializeField]
	private float _maxShootRange;
	private int _skillNumber;

	private void Awake()
	{
		base.StateAdd(Boss.State.IDLE, this.StartIdle, null, null);
		base.StateAdd(Boss.State.ENTRY, null, null, this.ExitEntry);
		base.StateAdd(Boss.State.WAIT, null, this.UpdateWait, null);
		base.StateAdd(Boss.State.CHARGE, this.StartCharge, this.UpdateCharge, this.ExitCharge);
		base.StateAdd(Boss.State.ATTACK, this.StartAttack, null, null);
		base.StateAdd(Boss.State.SKILL, this.StartSkill, null, this.ExitSkill);
		base.StateAdd(Boss.State.DAMAGE, this.StartDamage, null, null);
		base.StateAdd(Boss.State.FLINCH, this.StartFlinch, null, this.ExitFlinch);
		base.StateAdd(Boss.State.DEAD, this.StartDead, null, null);
	}

	private void Update()
	{
		GameState gameState = SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState();
		// In these game states the boss neither changes state nor updates.
		if (gameState == GameState.GAME_PAUSING || gameState == GameState.GAME_SKILL_PRODUCT || gameState == GameState.CONTINUE_MODAL || gameState == GameState.DEBUG_MENU)
		{
			return;
		}
		base.ChangeState();
		if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
		{
			return;
		}
		base.StateUpdate();
		base.AfterDamaged();
	}

	private IEnumerator ShootCoroutine(int shootnum)
	{
		int currentnum = 0;
		while (shootnum > currentnum)
		{
			// Each shot aims at the target from the attack point with a random range between
			// _minShootRange and _maxShootRange.
			GameObject item = this._shooter.Shoot(this._target.position, this._attackPoint.position, UnityEngine.Random.Range(this._minShootRange, this._maxShootRange));
			this._itemList.Add(item);
			currentnum++;
			yield return new WaitForSeconds(this._bossInfo.AttackInterval);
		}
		yield break;
	}

	private IEnumerator SkillCoroutine(int shootnum)
	{
		// Fires every shot in the same frame, unlike ShootCoroutine.
		for (int i = 0; i < shootnum; i++)
		{
			GameObject item = this._shooter.Shoot(this._target.position, this._attackPoint.position, UnityEngine.Random.Range(this._minShootRange, this._maxShootRange));
			this._itemList.Add(item);
		}
		yield break;
	}

	private void StartIdle()
	{
		this._animator.SetTrigger("Appearance");
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_kappa_start", 0.8f);
	}

	public void ExitEntry()
	{
		SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PLAYING);
		this._transitionChargeTime = Time.timeSinceLevelLoad + this._bossInfo.TransitionChageTime;
	}

	private void UpdateWait()
	{
		this._currentTime += Time.deltaTime;
		if (Time.timeSinceLevelLoad > this._transitionChargeTime)
		{
			base.RequestChangeState(Boss.State.CHARGE);
		}
		// Both timers are checked independently, so charge and attack can be requested in the same
		// frame.
		if (this._currentTime > this._bossInfo.AttackTime)
		{
			base.RequestChangeState(Boss.State.ATTACK);
		}
	}

	private void StartCharge()
	{
		this._totalDamage = 0;
		this._currentTime = 0f;
		this._isCharge = false;
		this._animator.SetTrigger("Charge");
	}

	private void UpdateCharge()
	{
		// Timing starts only after the charge animation event sets _isCharge.
		if (!this._isCharge)
		{
			return;
		}
		this._currentTime += Time.deltaTime;
		if (this._currentTime > this._bossInfo.ChargeTime)
		{
			base.RequestChangeState(Boss.State.SKILL);
		}
	}

	private void ExitCharge()
	{
		this._psCharge.Stop();
		this._psCharge.Clear();
		// The flinch collider is on only while a charge is active, from the animation event until
		// this exit.
		FlinchCollision.SetActive(false);
		this._transitionChargeTime = Time.timeSinceLevelLoad + this._bossInfo.TransitionChageTime;
		this._isCharge = false;
		this._currentTime = 0f;
	}

	private void ReceiveAnimationStartCharge()
	{
		if (this.CurrentState != Boss.State.CHARGE)
		{
			return;
		}
		this._psCharge.Play();
		this._isCharge = true;
		FlinchCollision.SetActive(true);
	}

	private void StartAttack()
	{
		this._currentTime = 0f;
        // The attack animation triggers only when coming from WAIT; ATTACK reached through DAMAGE
        // does not trigger it again.
        if (PreState == State.WAIT)
        {
            _animator.SetTrigger("Attack");
        }
	}

	private void ReceiveAnimationAttack()
	{
		if (this.CurrentState == Boss.State.DEAD)
		{
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_throw", 0f);
		// Fires ThrowNumber shots, one every AttackInterval seconds.
		base.StartCoroutine(this.ShootCoroutine(this._bossInfo.ThrowNumber));
	}

	private void StartSkill()
	{
		this._animator.SetTrigger("Skill");
		this._currentTime = 0f;
	}

	private void ExitSkill()
	{
		this._totalDamage = 0;
		// After the skill, charge damage is cleared and the next charge is scheduled
		// TransitionChageTime seconds later.
		this._transitionChargeTime = Time.timeSinceLevelLoad + this._bossInfo.TransitionChageTime;
	}

	private void ReceiveAnimationSkill()
	{
		if (this.CurrentState == Boss.State.DEAD)
		{
			return;
		}
		base.StartCoroutine(this.SkillCoroutine(this._skillNumber));
	}

	private void StartDamage()
	{
		this._animator.SetTrigger("Damage");
		// Damage passes straight on to ATTACK.
		base.RequestChangeState(Boss.State.ATTACK);
	}

	private void StartFlinch()
	{
		FlinchCollision.SetActive(true);
		this._animator.SetTrigger("Flinch");
	}

	private void ExitFlinch()
	{
		FlinchCollision.SetActive(false);
		this._animator.SetBool("Difence", false);
		this._currentWeakCount = 0;
	}

	private void StartDead()
	{
		this._animator.SetTrigger("Dead");
		// Stops any shooting coroutines so no items are fired after death.
		base.StopAllCoroutines();
		// MapType 5 reports BOSS_NOMAL_SUBJURED instead of BOSS_SUBJURED.
		if (SingletonMonoBehaviour<GameManager>.Instance.StageInfo.MapType != 5)
		{
			SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_SUBJURED);
		}
		else
		{
			SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_NOMAL_SUBJURED);
		}
		SingletonMonoBehaviour<GameController>.Instance.AddScore(this._status.Exp);
		SingletonMonoBehaviour<GameController>.Instance.gameScore.AddEnemyDethCount(this._bossInfo.EnemyID);
		FlinchCollision.DeleteArrow();
		this._weakPoint.DeleteArrow();
		this._status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);
	}

	public override void Initialize(Master.BossInfo bossinfo, Master.EnemyInfo enemyinfo, Transform parent)
	{
		base.Initialize(bossinfo, enemyinfo, parent);
		// GeneralParam01 sets how many items the skill fires at once.
		this._skillNumber = (int)bossinfo.GeneralParam01;
	}
}
