/*
 * Error popup that maps an ErrorType to a fixed message. Callers instantiate the prefab and call
 * OpenModal, which sets the text, binds the close button to DestroyModal and starts the opening
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalAdsErrorMessage : ModalBase
{
	public enum ErrorType
	{
		DONT_PLAY = 0,
		ADS_SKIP = 1,
		ADS_FAILED = 2
	}

	[SerializeField]
	private Button btnClose;

	[SerializeField]
	private Text txtMessage;

	private Dictionary<ErrorType, string> dicErrorTypeToMessage;

	public ModalAdsErrorMessage()
	{
		Dictionary<ErrorType, string> dictionary = new Dictionary<ErrorType, string>();
		dictionary.Add(ErrorType.DONT_PLAY, "再生できる広告がありません");
		dictionary.Add(ErrorType.ADS_SKIP, "広告の再生を完了してください");
		dictionary.Add(ErrorType.ADS_FAILED, "広告の再生に失敗しました\n広告の再生を完了してください");
		dicErrorTypeToMessage = dictionary;
	}

	public void OpenModal(ErrorType errorType)
	{
		// Each of the three enum values has an entry, so this lookup finds a message for any
		// defined ErrorType.
		txtMessage.text = dicErrorTypeToMessage[errorType];
		btnClose.SetAction(DestroyModal);
		InitModal();
	}
}
