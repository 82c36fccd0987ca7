/*
 * Yes/no dialog. SetText fills the labels, and SetAction wraps the caller's actions so that each
 * one first closes the dialog. InitModal binds the wrapped actions to the buttons, so SetAction
 * must be called before InitModal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalConfirmation : ModalBase
{
	[SerializeField]
	private Text txtTitle;

	[SerializeField]
	private Text txtMessage;

	[SerializeField]
	private Button btnYes;

	[SerializeField]
	private Button btnNo;

	[SerializeField]
	private Text txtYesButton;

	[SerializeField]
	private Text txtNoButton;

	private Action yesAction;

	private Action noAction;

	public override void InitModal()
	{
		// If SetAction was never called, these fields are still null when they are bound.
		btnYes.SetAction(yesAction);
		btnNo.SetAction(noAction);
		base.InitModal();
	}

	public void SetText(string title, string message, string yes = "はい", string no = "いいえ")
	{
		txtTitle.text = title;
		txtMessage.text = message;
		txtYesButton.text = yes;
		txtNoButton.text = no;
	}

	public void SetAction(Action yesAction, Action noAction = null)
	{
		this.yesAction = delegate
		{
			// The closing animation and its sound start before the caller's yes action runs.
			Decision();
			if (yesAction != null)
			{
				yesAction();
			}
		};
		this.noAction = delegate
		{
			Cancel();
			if (noAction != null)
			{
				noAction();
			}
		};
	}
}
