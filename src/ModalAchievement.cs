/*
 * Shows an achievement popup that either confirms at once or, after SetAd or SetNotAds, makes the
 * player watch a rewarded video first. Both of those setters clear acquisition, so
 * ChangeAchivement calls ShowRewardedAd instead of running the callback and closing. A finished ad
 * goes through Api.CallAdApi, whose delegate restores the text saved by SetFraverText, fades the
 * button out and runs the callback, and the modal stays open. A skipped, failed or unavailable ad
 * opens a ModalAdsErrorMessage instead.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ModalAchievement : ModalBase
{
	[SerializeField]
	private Text achieveName;

	[SerializeField]
	private Text fraverText;

	[SerializeField]
	private Text buttonText;

	[SerializeField]
	private Button button;

	[SerializeField]
	private Image buttonImage;

	/// <summary>
	/// Keeps the last text passed to SetFraverText so it can be restored after SetAd overwrites the
	/// visible text.
	/// </summary>
	private string reserveFraverText;

	private Action callback;

	/// <summary>
	/// While true the button runs the callback and closes; SetAd and SetNotAds set it false so the
	/// button plays an ad instead.
	/// </summary>
	private bool acquisition = true;

	public void ChangeAchivement()
	{
		if (!acquisition)
		{
			ShowRewardedAd();
		}
		else
		{
			if (callback != null)
			{
				callback();
			}
			Decision();
		}
	}

	public void SetAchieveName(string str)
	{
		achieveName.text = str;
	}

	public void SetFraverText(string str = null)
	{
		fraverText.text = str;
		// Call this before SetAd, or there is no saved text to restore after the ad finishes.
		reserveFraverText = str;
	}

	public void SetCallBack(Action callback)
	{
		this.callback = callback;
	}

	public void SetNotAds()
	{
		button.gameObject.SetActive(false);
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
			// The callback runs only when CallAdApi invokes this delegate, and nothing here closes
			// the modal.
			Api.CallAdApi(delegate
			{
				Debug.Log("The ad was successfully shown.");
				fraverText.text = reserveFraverText;
				ButtonOff();
				if (callback != null)
				{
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
		// The image and the label fade out together over 0.2 s, and the button object is turned
		// off when the label tween completes.
		DOTween.Sequence().Append(buttonImage.DOFade(0f, 0.2f)).Join(buttonText.DOFade(0f, 0.2f)
			.OnComplete(delegate
			{
				button.gameObject.SetActive(false);
			}));
	}
}
