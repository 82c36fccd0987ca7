/*
 * A boss run by the Boss state machine. Awake registers start, update and exit callbacks for each
 * state, and LateUpdate applies transitions and runs updates each frame unless the game is paused.
 * From WAIT it picks one of three attacks: a lightning cloud, a pooled enemy, or lightning balls
 * thrown from drum positions. It stores the choice in one AttackCommand that an animation event
 * later runs. On a separate timer it charges and then rushes horizontally, and enough damage
 * during a charge, or enough weak-point hits, makes it flinch. Spawned enemies, balls and the
 * cloud are tracked so death, time stop and restart can reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Demon : Boss
{
	/// <summary>
	/// Holds the attack chosen in UpdateWait. StartAttack triggers the animation named by
	/// _animationPath, and ReceiveAnimationAttack invokes _action when that animation's event
	/// fires.
	/// </summary>
	public class AttackCommand
	{
		public Action _action;

		public string _animationPath;
	}

	[SerializeField]
	private EnemyPool _enemyPool;
	[SerializeField]
	private LightningPool _lightningPool;
	[SerializeField]
	private LightningBallPool _lightningBallPool;
	[SerializeField]
	private KishinDrum _kishinDrum;
	/// <summary>
	/// CommandCloud reads indexes 0 and 1, so at least two points must be assigned.
	/// </summary>
	[SerializeField]
	private Transform[] _CloudPoints;
	/// <summary>
	/// Initialize overwrites these four values from the boss info's general parameters, so the
	/// inspector values only apply until then.
	/// </summary>
	[SerializeField]
	private float _rushTime;
	[SerializeField]
	private float _throwSpeed;
	[SerializeField]
	private int _ayakashiNumber;
	[SerializeField]
	private int _createCloudTurnNumber;
	/// <summary>
	/// The rush moves from _rushStartPosition to _rushEndPosition. _rushCurrentPosition records
	/// where a flinch began so UpdateFlich can slide back from there.
	/// </summary>
	private Vector3 _rushStartPosition;
	private Vector3 _rushCurrentPosition;
	private Vector3 _rushEndPosition;
	/// <summary>
	/// _currentAyakashiNumber counts enemy attacks since the last electrical attack.
	/// _currentIdleCount counts WAIT entries while the existing cloud is inactive.
	/// </summary>
	private int _currentAyakashiNumber;
	private int _currentIdleCount;
	/// <summary>
	/// True only while rush movement runs, from the pre-rush animation event until arrival or the
	/// ads interruption in LateUpdate.
	/// </summary>
	private bool _isRush;
	/// <summary>
	/// The cloud from the latest CommandCloud; it stays null until the first attack, which
	/// UpdateWait forces to be a cloud.
	/// </summary>
	private Lightning _lightning;
	private string ANIMATION_CREATE_ENEMY = "CreateEnemy";
	private string ANIMATION_CREATE_CLOUD = "CreateCloud";
	private string ANIMATION_CREATE_ELECTRICAL = "CreateElectrical";
	/// <summary>
	/// One shared instance, rewritten before every request for ATTACK.
	/// </summary>
	private Demon.AttackCommand _attackCommand = new Demon.AttackCommand();
	/// <summary>
	/// Nothing here removes entries, so ReceiveAnimationDeadItem skips any that are inactive.
	/// </summary>
	private List<Enemy> _enemyList = new List<Enemy>();
	private List<LightningBall> _lightningBallList = new List<LightningBall>();

	private void Awake()
	{
		base.StateAdd(Boss.State.IDLE, this.StartIdle, null, null);
		base.StateAdd(Boss.State.ENTRY, null, null, this.ExitEntry);
		base.StateAdd(Boss.State.WAIT, this.StartWait, this.UpdateWait, null);
		base.StateAdd(Boss.State.CHARGE, this.StartCharge, this.UpdateCharge, this.ExitCharge);
		base.StateAdd(Boss.State.ATTACK, this.StartAttack, null, null);
		base.StateAdd(Boss.State.RUSH, this.StartRush, this.UpdateRush, this.ExitRush);
		base.StateAdd(Boss.State.DAMAGE, null, null, null);
		// UpdateFlich only moves the boss when the flinch interrupted a rush.
		base.StateAdd(Boss.State.FLINCH, this.StartFlinch, this.UpdateFlich, this.ExitFlich);
		base.StateAdd(Boss.State.DEAD, this.StartDead, null, null);
	}

	private void LateUpdate()
	{
		GameState gameState = SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState();
		// In these game states the boss neither changes state nor updates.
		if (gameState == GameState.GAME_PAUSING || gameState == GameState.GAME_SKILL_PRODUCT || gameState == GameState.CONTINUE_MODAL || gameState == GameState.DEBUG_MENU)
		{
			return;
		}
		// Pending transitions still apply while time is stopped; only the per-state update is
		// skipped.
		base.ChangeState();
		if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
		{
			return;
		}
		// If ads show during a rush, this runs once, guarded by _isContinue. It plays the return
		// animation directly and clears _isRush, so UpdateRush stops moving the boss.
		if (!this._isContinue && SingletonMonoBehaviour<GameController>.Instance.ShowAds && this.CurrentState == Boss.State.RUSH)
		{
			this._animator.Play("assult_return");
			this._isContinue = true;
			this._isRush = false;
		}
		base.StateUpdate();
	}

	private void StartIdle()
	{
		this._animator.SetTrigger("Appearance");
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_kishin", 0f);
	}

	public void ExitEntry()
	{
		SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PLAYING);
		// Schedules the first charge TransitionChageTime seconds of level time after the entry
		// ends.
		this._transitionChargeTime = Time.timeSinceLevelLoad + this._bossInfo.TransitionChageTime;
	}

	private void StartWait()
	{
		if (this._lightning == null)
		{
			return;
		}
		// When this count exceeds _createCloudTurnNumber, UpdateWait summons a new cloud.
		if (!this._lightning.gameObject.activeSelf)
		{
			this._currentIdleCount++;
		}
	}

	private void UpdateWait()
	{
		this._currentTime += Time.deltaTime;
		// The charge check and the attack check run independently, so both can be requested in the
		// same frame.
		if (Time.timeSinceLevelLoad > this._transitionChargeTime)
		{
			base.RequestChangeState(Boss.State.CHARGE);
		}
		if (this._currentTime > this._bossInfo.AttackTime)
		{
			// With no cloud yet, the attack is always a cloud and the idle count restarts at 0.
			if (this._lightning == null)
			{
				this._currentIdleCount = 0;
				this._attackCommand._action = this.CommandCloud;
				this._attackCommand._animationPath = this.ANIMATION_CREATE_CLOUD;
				base.RequestChangeState(Boss.State.ATTACK);
				return;
			}
			// Example with _createCloudTurnNumber 3 and _ayakashiNumber 2: an idle count of 4
			// brings a cloud. Otherwise the boss makes two enemy attacks, then one electrical
			// attack that resets the counter, and the cycle repeats.
			if (this._currentIdleCount > this._createCloudTurnNumber)
			{
				Debug.LogError(this._currentIdleCount);
				this._currentIdleCount = 0;
				this._attackCommand._action = this.CommandCloud;
				this._attackCommand._animationPath = this.ANIMATION_CREATE_CLOUD;
			}
			else if (this._ayakashiNumber > this._currentAyakashiNumber)
			{
				this._currentAyakashiNumber++;
				this._attackCommand._action = this.CommandEnemy;
				this._attackCommand._animationPath = this.ANIMATION_CREATE_ENEMY;
			}
			else
			{
				this._currentAyakashiNumber = 0;
				this._attackCommand._action = this.CommandElectrical;
				this._attackCommand._animationPath = this.ANIMATION_CREATE_ELECTRICAL;
			}
			// StartAttack zeroes _currentTime, so the next WAIT waits a full AttackTime again.
			base.RequestChangeState(Boss.State.ATTACK);
		}
	}

	private void StartCharge()
	{
		this._totalDamage = 0;
		this._currentTime = 0f;
		// The charge timer only runs after the animation event ReceiveAnimationStartCharge sets
		// this flag.
		this._isCharge = false;
		this._animator.SetTrigger("Charge");
	}

	private void UpdateCharge()
	{
		if (!this._isCharge)
		{
			return;
		}
		this._currentTime += Time.deltaTime;
		// After ChargeTime seconds of active charging, the boss rushes.
		if (this._currentTime > this._bossInfo.ChargeTime)
		{
			base.RequestChangeState(Boss.State.RUSH);
		}
	}

	private void ExitCharge()
	{
		this._psCharge.Stop();
		this._psCharge.Clear();
		// Every exit from CHARGE, whether to RUSH or to FLINCH, schedules the next charge from
		// this moment.
		this._transitionChargeTime = Time.timeSinceLevelLoad + this._bossInfo.TransitionChageTime;
		this._isCharge = false;
		this._currentTime = 0f;
	}

	private void ReceiveAnimationStartCharge()
	{
		// Animation event. It is ignored once the state has left CHARGE, so the particles do not
		// start after a flinch.
		if (this.CurrentState != Boss.State.CHARGE)
		{
			return;
		}
		this._psCharge.Play();
		this._isCharge = true;
	}

	private void StartAttack()
	{
		this._currentTime = 0f;
		this._animator.SetTrigger(this._attackCommand._animationPath);
	}

	private void ReceiveAnimationAttack()
	{
		// Animation event that runs the stored attack; it does nothing after death.
		if (this.CurrentState == Boss.State.DEAD)
		{
			return;
		}
		this._attackCommand._action();
	}

	private void CommandElectrical()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_Thunderball", 0f);
		// Throws one pooled ball from each drum position returned for the current HP. Each ball
		// aims at the Miko instance's position at throw time.
		List<KishinDrum.DrumInfo> positions = this._kishinDrum.GetPositions(this._status.Hp);
		foreach (KishinDrum.DrumInfo info in positions)
		{
			KeyValuePair<GameObject, LightningBall> inslightning = this._lightningBallPool.GetInstance();
			inslightning.Value.Initialize(info);
			inslightning.Value.Shot(info._position, SingletonMonoBehaviour<Miko>.Instance.transform.position, this._throwSpeed);
			this._lightningBallList.Add(inslightning.Value);
		}
	}

	private void CommandCloud()
	{
		KeyValuePair<GameObject, Lightning> cloud = this._lightningPool.GetInstance();
		Vector3 miko = SingletonMonoBehaviour<Miko>.Instance.transform.position;
		// The cloud's target keeps the Miko instance's x but uses the height of point 1.
		miko.y = this._CloudPoints[1].position.y;
		cloud.Value.Initialize(this._CloudPoints[0].position, this._CloudPoints[1].position, miko);
		// Only the latest cloud is kept; an earlier one is no longer referenced here.
		this._lightning = cloud.Value;
	}

	private void CommandEnemy()
	{
		Master.EnemyInfo enemyInfo = SavableSingletonBase<Master.Enemy>.Instance.GetEnemy(2);
		Master.StageInfo stageInfo = SavableSingletonBase<Master.Stage>.Instance.GetStage(SingletonMonoBehaviour<GameManager>.Instance.StageID);
		Master.WaveDifficultyInfo wave = SavableSingletonBase<Master.WaveDifficulty>.Instance.GetWaveDifficulty(stageInfo.Difficulty);
		KeyValuePair<GameObject, Enemy> enemy = this._enemyPool.GetInstance();
		enemy.Key.transform.position = this._attackPoint.position;
		// The second argument is 2 × SpeedRate, truncated. A rate of 1.4 gives (int)2.8 = 2, and a
		// rate of 1.5 gives 3.
		enemy.Value.Initialize(enemyInfo, (int)(2f * wave.SpeedRate), 0, null, false, false);
		this._enemyList.Add(enemy.Value);
	}

	private void StartRush()
	{
		// The boss stays put with the flinch collider off until ReceiveAnimationExitPreRush
		// enables the collider and starts the movement.
		FlinchCollision.SetActive(false);
		this._animator.SetTrigger("Skill");
		this._animator.SetTrigger("Rush");
		this._currentTime = 0f;
		this._isRush = false;
	}

	private void UpdateRush()
	{
		if (!this._isRush)
		{
			return;
		}
		this._currentTime += Time.deltaTime;
		// Progress is elapsed time divided by _rushTime; with _rushTime 2, the boss is halfway
		// after 1 second. Lerp clamps t, so once t reaches 1 the boss rests at the end point and
		// the return trigger fires once.
		float t = this._currentTime / this._rushTime;
		base.transform.position = Vector3.Lerp(this._rushStartPosition, this._rushEndPosition, t);
		if (t >= 1f)
		{
			this._animator.SetTrigger("Return");
			this._isRush = false;
		}
	}

	private void ExitRush()
	{
		this._currentTime = 0f;
	}

	private void ReceiveAnimationExitPreRush()
	{
		// Animation event at the end of the pre-rush animation.
		FlinchCollision.SetActive(true);
		this._isRush = true;
	}

	private void ReceiveAnimationExitLateRush()
	{
		// Animation event that snaps the boss back to its start position after the return.
		base.transform.position = this._rushStartPosition;
	}

	private void StartFlinch()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_kishinn_damage", 0f);
		// Remembers where the flinch began so UpdateFlich can slide back from there.
		this._rushCurrentPosition = base.transform.position;
		this._animator.SetTrigger("Flinch");
	}

	private void UpdateFlich()
	{
		if (this.PreState == Boss.State.RUSH)
		{
			// The flinch animation's normalized time is the lerp factor, so the boss slides back
			// to the rush start over one play of the animation; Lerp clamps values above 1.
			base.transform.position = Vector3.Lerp(this._rushCurrentPosition, this._rushStartPosition, this._animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
	}

	private void ExitFlich()
	{
		// Clears the flag and counter that TakeDamage sets when it requests a flinch.
		this._isFlinch = false;
		this._currentWeakCount = 0;
	}

	private void StartDead()
	{
		this._animator.SetTrigger("Dead");
		FlinchCollision.SetActive(false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_kishinn_death", 0f);
		// Reports the subjugation, adds the boss's exp to the score and records the kill.
		SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_SUBJURED);
		SingletonMonoBehaviour<GameController>.Instance.AddScore(this._status.Exp);
		SingletonMonoBehaviour<GameController>.Instance.gameScore.AddEnemyDethCount(this._bossInfo.EnemyID);
		FlinchCollision.DeleteArrow();
		this._weakPoint.DeleteArrow();
		// The cloud is deleted here and again in ReceiveAnimationDeadItem.
		if (this._lightning != null)
		{
			this._lightning.Delete();
		}
		this._status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);
	}

	public override void ReceiveAnimationDeadItem()
	{
		// Called from the death animation: active spawned enemies go to PREDEAD, active balls are
		// deleted, and the cloud is deleted.
		foreach (Enemy enemy in this._enemyList)
		{
			if (!enemy.gameObject.activeSelf)
			{
				continue;
			}
			enemy.State.SetState(Enemy.EnemyState.PREDEAD);
		}
		foreach (LightningBall ball in this._lightningBallList)
		{
			if (!ball.gameObject.activeSelf)
			{
				continue;
			}
			ball.Delete();
		}
		if (this._lightning != null)
		{
			this._lightning.Delete();
		}
	}

	public override void Initialize(Master.BossInfo bossinfo, Master.EnemyInfo enemyinfo, Transform parent)
	{
		base.Initialize(bossinfo, enemyinfo, parent);
		// General parameters 01 to 04 set the throw speed, the enemy attacks per cycle, the cloud
		// threshold and the rush duration.
		this._throwSpeed = bossinfo.GeneralParam01;
		this._ayakashiNumber = (int)bossinfo.GeneralParam02;
		this._createCloudTurnNumber = (int)bossinfo.GeneralParam03;
		this._rushTime = bossinfo.GeneralParam04;
		this._kishinDrum.Initialize(enemyinfo.Life);
		this._rushStartPosition = base.transform.position;
		// The rush ends 30 units left of the target at the boss's own height. With the target at x
		// 10 and the boss at y 2, the end point is (-20, 2, target z).
		this._rushEndPosition = this._target.position;
		this._rushEndPosition.y = base.transform.position.y;
		this._rushEndPosition.x = this._rushEndPosition.x - 30f;
		this._currentAyakashiNumber = 0;
		this._currentIdleCount = this._createCloudTurnNumber;
		this._isRush = false;
		FlinchCollision.SetActive(true);
	}

	public override void TakeDamage(int damage, bool isweak = false)
	{
		if (this.CurrentState == Boss.State.DEAD || this.CurrentState == Boss.State.CONTINUE)
		{
			return;
		}
		if (this.CurrentState == Boss.State.CHARGE)
		{
			// A charge halves damage, truncated, so 7 becomes 3; this reduced value is shown and
			// applied.
			damage = (int)(damage * 0.5f);
		}
		SingletonMonoBehaviour<DamageController>.Instance.Add(damage, base.transform.position);
		float life = this._status.Damage(damage);
		if (life > 0f)
		{
			// In these states HP still drops, but no flinch progress is counted.
			if (this.CurrentState == Boss.State.FLINCH || this.CurrentState == Boss.State.DAMAGE || this.CurrentState == Boss.State.ATTACK || this.CurrentState == Boss.State.PINCHIATTACK)
			{
				return;
			}
			if (this.CurrentState == Boss.State.RUSH)
			{
				return;
			}
			// During a charge, accumulated damage above FlinchDamage requests a flinch, and the
			// counters reset only if the request is accepted. With FlinchDamage 100, halved hits
			// of 60 and 50 total 110 and trigger it.
			if (this.CurrentState == Boss.State.CHARGE)
			{
				this._totalDamage += damage;
				if (this._totalDamage > this._bossInfo.FlinchDamage && base.RequestChangeState(Boss.State.FLINCH))
				{
					this._currentWeakCount = 0;
					this._totalDamage = 0;
					this._isFlinch = true;
				}
				return;
			}
			// Only weak-point hits count toward the flinch.
			if (!isweak)
			{
				return;
			}
			this._currentWeakCount++;
			// A flinch needs more than FlinchCount weak-point hits; with FlinchCount 3, the fourth
			// hit requests it.
			if (this._currentWeakCount > this._bossInfo.FlinchCount && base.RequestChangeState(Boss.State.FLINCH))
			{
				this._currentWeakCount = 0;
				this._isFlinch = true;
			}
		}
		else
		{
			// HP at or below zero requests DEAD, and hits in the DEAD state are ignored.
			base.RequestChangeState(Boss.State.DEAD);
		}
	}

	public override void ReStartGameTime()
	{
		// Resumes the base boss, then each active pooled enemy, cloud and lightning ball.
		base.ReStartGameTime();
		List<Enemy> enemylist = this._enemyPool.GetActiveClassList();
		for (int i = 0; i < enemylist.Count; i++)
		{
			enemylist[i].ReStartGameTime();
		}
		List<Lightning> lightinglist = this._lightningPool.GetActiveClassList();
		for (int j = 0; j < lightinglist.Count; j++)
		{
			lightinglist[j].ReStartGameTime();
		}
		List<LightningBall> ballList = this._lightningBallPool.GetActiveClassList();
		for (int k = 0; k < ballList.Count; k++)
		{
			ballList[k].ReStartGameTime();
		}
	}

	public override void StopGameTime(bool isContinue)
	{
		// Pauses the same set and passes isContinue to each object.
		base.StopGameTime(isContinue);
		List<Enemy> enemylist = this._enemyPool.GetActiveClassList();
		for (int i = 0; i < enemylist.Count; i++)
		{
			enemylist[i].StopGameTime(isContinue);
		}
		List<Lightning> lightinglist = this._lightningPool.GetActiveClassList();
		for (int j = 0; j < lightinglist.Count; j++)
		{
			lightinglist[j].StopGameTime(isContinue);
		}
		List<LightningBall> ballList = this._lightningBallPool.GetActiveClassList();
		for (int k = 0; k < ballList.Count; k++)
		{
			ballList[k].StopGameTime(isContinue);
		}
	}
}
