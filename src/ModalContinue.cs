/*
 * Continue prompt where the player either gives up or watches a rewarded video. Giving up runs the
 * failure callback and closes. A finished ad runs the continue callback and closes. A skipped,
 * failed or unavailable ad opens a ModalAdsErrorMessage and leaves this modal open for another
 * try.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class ModalContinue : ModalBase
{
	private Action faildCb;

	private Action continueCb;

	public void SetContinueCallback(Action callback)
	{
		continueCb = callback;
	}

	public void SetFaildCallback(Action callback)
	{
		faildCb = callback;
	}

	public void FaildStage()
	{
		// If no failure callback is set, nothing happens and the modal stays open.
		if (faildCb != null)
		{
			faildCb();
			Cancel();
		}
	}

	public void ShowRewardedAd()
	{
		if (Advertisement.IsReady())
		{
			ShowOptions showOptions = new ShowOptions();
			showOptions.resultCallback = HandleShowResult;
			// The outcome arrives later through HandleShowResult.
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
			// The modal closes here only when a continue callback is set.
			if (continueCb != null)
			{
				continueCb();
				Decision();
			}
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
}
