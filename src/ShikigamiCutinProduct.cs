/*
 * Drives the cut-in decoration: a frame ornament restarts from its local origin and scrolls
 * endlessly in 0.1-second loops until stopped, plus a text sound.
 */
using UnityEngine;
using DG.Tweening;

public class ShikigamiCutinProduct : MonoBehaviour {

	[SerializeField] Transform trCutinFrameDecoration;

	public void MoveFrameDecoration () {
		trCutinFrameDecoration.localPosition = Vector3.zero;
		trCutinFrameDecoration.DOLocalMoveX(1386f, 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
	}

	public void StopFrameDecoration () {
		// Passing false kills the tweens without completing them, so the ornament stays wherever
		// it was.
		trCutinFrameDecoration.DOKill(false);
	}

	/// <summary>
	/// カットインテキスト内に存在する飾りパーツの表示SE再生
	/// とても小さな音なので、聞き取れない場合があるのは仕様
	/// また、プレビュー用シーンではSEの再生が行われない、これも仕様
	/// </summary>
	public void PlayCutinTextAppearance () {
		AudioManager.Instance.PlaySE( "SE_shikigami_ui_text" , 0f);
	}
}
