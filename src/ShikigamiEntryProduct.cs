using UnityEngine;
using System.Collections;

public class ShikigamiEntryProduct : MonoBehaviour {

	[SerializeField] AnimationClip clipEntry;
	[SerializeField] AnimationClip clipExit;
	[SerializeField] Animator animator;

	// 外道丸
	[SerializeField] ParticleSystem psBlast;	// 生成
	[SerializeField] AnimationClip clipIdleFox;
	[SerializeField] AnimationClip clipIdleCarp;
	[SerializeField] AnimationClip clipIdleTiger;
	// 文殊菩薩
	[SerializeField] ParticleSystem psCarpRipple;
	// 玉藻前
	[SerializeField] ParticleSystem psFoxFire;

	/// <summary>
	/// 外道丸の生成パーティクルの再生を行う
	/// </summary>
	public void StartBlastParticle () {
		psBlast.Play();
		// SE再生
		AudioManager.Instance.PlaySE("SE_shikigami_blast", 0f);
	}

	/// <summary>
	/// 式神のエントリーアニメーションを再生する
	/// </summary>
	public void StartShikigamiEntry () {
		// The state must be named like clipEntry, because GetClipLength reports that clip's
		// length.
		animator.Play (clipEntry.name);
	}

	/// <summary>
	/// 式神のエグジットアニメーションを再生し、再生終了時に引数のActionを呼び出す
	/// </summary>
	/// <param name="callback">アニメーション再生終了時に呼ばれる関数</param>
	public void StartShikigamiExit (System.Action callback) {
		animator.Play (clipExit.name);
		// The state is named like clipExit, so its length is that clip's (the animator still reports
		// the previous clip until it updates). Scaled time is used, so a pause delays the callback.
		StartCoroutine (WaitCroutine(clipExit.length, () => {
			callback.Invoke();
		}));
	}

	/// <summary>
	/// シーンに存在するエントリーアニメーションの再生時間を返す
	/// </summary>
	/// <returns>再生時間</returns>
	public float GetClipLength () {
		return clipEntry.length;
	}

	/// <summary>
	/// エントリー終了時の待機状態を再生する
	/// </summary>
	public void PlayIdleAnimation () {
		// Called from the entry animation; it relies on Shikigami already having set its info.
		switch (SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.ShikigamiType) {
			case (int)ShikigamiType.SHIKIGAMI_FOX: {
				animator.Play(clipIdleFox.name);
				psFoxFire.Play();
			}	break;

			case (int)ShikigamiType.SHIKIGAMI_CARP: {
				animator.Play(clipIdleCarp.name);
			}	break;

			case (int)ShikigamiType.SHIKIGAMI_TIGER: {
				animator.Play(clipIdleTiger.name);
			}	break;
		}
	}

	/// <summary>
	/// 文殊菩薩のリングパーティクルを再生する
	/// </summary>
	public void StartCarpRippleParticle () {
		psCarpRipple.Play();
		// SE再生
		AudioManager.Instance.PlaySE("SE_shikigami_water", 0f);
	}

	/// <summary>
	/// 待機処理
	/// </summary>
	/// <returns>The wait croutine.</returns>
	/// <param name="waitTime">Wait time.</param>
	/// <param name="action">Action.</param>
	private IEnumerator WaitCroutine (float waitTime, System.Action action) {
		// Uses scaled time, unlike Shikigami.Wait, so it halts while timeScale is zero.
		yield return new WaitForSeconds(waitTime);
		action();
	}
}
