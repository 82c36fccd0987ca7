using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 式神のカットイン処理を管理したクラス
/// </summary>
public class ShikigamiCanvas : MonoBehaviour {

	[Header ("設定用変数")]
	[SerializeField] public AnimationClip animationClip;

	[SerializeField] Animator animator;

	/// <summary>
	/// カットインを開始する
	/// </summary>
	public void StartCutin () {
		// The state is played by the clip's name, so the Animator state must share that name.
		animator.Play(animationClip.name);
	}

	/// <summary>
	/// 再生するアニメーションの長さを返す
	/// </summary>
	/// <returns>アニメーションの長さ</returns>
	public float GetClipLength () {
		// The caller waits this long, so the clip length sets when the game state is restored.
		return animationClip.length;
	}
}
