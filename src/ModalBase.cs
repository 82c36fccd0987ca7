/*
 * Shared open and close behaviour for the popups. InitModal activates the object, scales the panel
 * up from zero and darkens the background. DestroyModal reverses both animations and then destroys
 * the object. The optional initCB and destroyCB hooks run when the matching animation ends.
 * Decision and Cancel each play their sound and then close.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModalBase : MonoBehaviour
{
	[SerializeField]
	[Header("キャンバス")]
	protected Canvas canvas;

	[Header("キャンバススケーラー")]
	[SerializeField]
	protected CanvasScaler canvasScaler;

	[Header("背景")]
	[SerializeField]
	protected Image bg;

	[SerializeField]
	[Header("モーダルのパネル")]
	protected GameObject panel;

	protected System.Action initCB;

	protected System.Action destroyCB;

	protected float durationTime = 0.25f;

	public virtual void InitModal()
	{
		// Standard resolution matches on width (0) and any other type matches on height (1).
		canvasScaler.matchWidthOrHeight = ((SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.STANDERD) ? 0 : 1);
		base.gameObject.SetActive(true);
		panel.transform.localScale = new Vector3(0f, 0f, 1f);
		// The panel scale and the background fade run in parallel over durationTime (0.25 s), and
		// initCB fires when the background tween completes.
		DOTween.Sequence().Append(panel.transform.DOScale(new Vector3(1f, 1f, 1f), durationTime).SetEase(Ease.Linear)).Join(bg.DOColor(new Color(0f, 0f, 0f, 0.5f), durationTime)
			.OnComplete(delegate
			{
				if (initCB != null)
				{
					initCB();
				}
			}));
	}

	public virtual void Cancel()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_cancel_button");
		DestroyModal();
	}

	public virtual void Decision()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
		DestroyModal();
	}

	public virtual void DestroyModal()
	{
		// destroyCB runs at the end of the fade to full transparency, just before the GameObject
		// is destroyed.
		DOTween.Sequence().Append(panel.transform.DOScale(new Vector3(0f, 0f, 1f), durationTime).SetEase(Ease.Linear)).Join(bg.DOColor(new Color(0f, 0f, 0f, 0f), durationTime)
			.OnComplete(delegate
			{
				if (destroyCB != null)
				{
					destroyCB();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}));
	}

	[EnumAction(typeof(SceneName))]
	public virtual void OnPushLoadScene(int type)
	{
		// This int overload lets a UI event pass a SceneName as its numeric value.
		SceneName name = (SceneName)type;
		SingletonMonoBehaviour<GameManager>.Instance.LoadScene(name);
	}

	public virtual void OnPushLoadScene(SceneName name)
	{
		SingletonMonoBehaviour<GameManager>.Instance.LoadScene(name);
	}

	public void SetCanvas(Camera uiCam)
	{
		canvas.worldCamera = uiCam;
	}

	public void SetDestryCB(Action callback)
	{
		destroyCB = callback;
	}

	public void SetInitCB(Action callback)
	{
		initCB = callback;
	}
}
