/*
 * Scrollable text popup. The scrollbar is set to 1 both when the modal opens and again when the
 * opening animation ends. isPush lets only the first call to SetYes or Callback take effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalContract : ModalBase
{
	[SerializeField]
	private Text dataText;

	[SerializeField]
	private Scrollbar scroll;

	private Action callback;

	/// <summary>
	/// Nothing resets this, so after the first press both actions are ignored for the life of the
	/// modal.
	/// </summary>
	private bool isPush;

	private void Start()
	{
		SetInitCB(delegate
		{
			scroll.value = 1f;
		});
	}

	public override void InitModal()
	{
		base.InitModal();
		scroll.value = 1f;
	}

	public void SetCallback(Action callback)
	{
		this.callback = callback;
	}

	public void SetYes(SceneName name)
	{
		if (!isPush)
		{
			isPush = true;
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
			OnPushLoadScene(name);
		}
	}

	public void Callback()
	{
		if (callback != null && !isPush)
		{
			isPush = true;
			callback();
		}
	}

	public void SetText(string data)
	{
		dataText.text = data;
	}
}
