/*
 * Bow detail popup that either applies an owned bow at once or, after SetAd or SetNotAds clears
 * acquisition, plays a rewarded video first. A finished ad goes through Api.CallAdApi, whose
 * delegate restores the saved text, fades the button out and runs the callback without closing the
 * modal. A skipped, failed or unavailable ad opens a ModalAdsErrorMessage. SetImage loads an image
 * prefab chosen by id under the panel, and SetButtonInteractable can disable the button and darken
 * the details image.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ModalCustomBow : ModalBase
{
	[SerializeField]
	private Text title;

	[SerializeField]
	private Text fraverText;

	[SerializeField]
	private Image detailsImage;

	[SerializeField]
	private Button cangeButton;

	[SerializeField]
	private Text buttonText;

	[SerializeField]
	private Image buttonImage;

	private Action callback;

	/// <summary>
	/// Holds the text from SetFraverText so it can be restored after SetAd replaces it.
	/// </summary>
	private string reserveFraverText;

	/// <summary>
	/// True means the button runs the callback and closes; false sends the button to the ad.
	/// </summary>
	private bool acquisition = true;

	public void ChangeData()
	{
		if (!acquisition)
		{
			ACDebug.Log("持っていない", 1);
			ShowRewardedAd();
			return;
		}
		if (callback != null)
		{
			ACDebug.Log("持っている", 1);
			callback();
		}
		// Decision closes the modal whether or not a callback is set.
		Decision();
	}

	public void SetTitle(string str)
	{
		title.text = str;
	}

	public void SetFraverText(string str)
	{
		fraverText.text = str;
		reserveFraverText = str;
	}

	public void SetImage(int id)
	{
		// The path is built from id, so id 3 loads "Prefabs/CustomBow/BowImages_3". The instance
		// is a child of the panel, so it scales with the panel.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/CustomBow/BowImages_" + id), panel.transform);
	}

	public void SetCallBack(Action callback)
	{
		this.callback = callback;
	}

	public void SetButtonInteractable(bool interactable)
	{
		cangeButton.interactable = interactable;
		if (!interactable)
		{
			// The dark tint is only applied here; setting interactable back to true does not
			// remove it.
			detailsImage.color = new Color(0f, 0f, 0f, 0.8f);
		}
	}

	public void SetNotAds()
	{
		cangeButton.gameObject.SetActive(false);
		acquisition = false;
	}

	public void SetAd()
	{
		fraverText.text = "<color=red>広告を見て\n称号の手がかりを入手しますか？</color>";
		buttonText.text = "広告を見る";
		acquisition = false;
	}

	public void ShowRewardedAd()
	{
		if (Advertisement.IsReady())
		{
			ShowOptions showOptions = new ShowOptions();
			showOptions.resultCallback = HandleShowResult;
			Advertisement.Show("rewardedVideo", showOptions);
		}
		else
		{
			ACDebug.LogRed("再生できる広告がありません");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ModalAdsErrorMessage") as GameObject).GetComponent<ModalAdsErrorMessage>().OpenModal(ModalAdsErrorMessage.ErrorType.DONT_PLAY);
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			// The text restore, the button fade and the callback all wait until CallAdApi invokes
			// this delegate.
			Api.CallAdApi(delegate
			{
				Debug.Log("The ad was successfully shown.");
				fraverText.text = reserveFraverText;
				ButtonOff();
				if (callback != null)
				{
					ACDebug.Log("広告見ました", 1);
					callback();
				}
			});
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ModalAdsErrorMessage") as GameObject).GetComponent<ModalAdsErrorMessage>().OpenModal(ModalAdsErrorMessage.ErrorType.ADS_SKIP);
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ModalAdsErrorMessage") as GameObject).GetComponent<ModalAdsErrorMessage>().OpenModal(ModalAdsErrorMessage.ErrorType.ADS_FAILED);
			break;
		}
	}

	private void ButtonOff()
	{
		// The image and the label fade out over 0.2 s, and the button object is turned off when
		// the label fade completes.
		DOTween.Sequence().Append(buttonImage.DOFade(0f, 0.2f)).Join(buttonText.DOFade(0f, 0.2f)
			.OnComplete(delegate
			{
				cangeButton.gameObject.SetActive(false);
			}));
	}
}
