/*
 * Endless-mode menu whose pages are CanvasGroups switched by a cross-fade. Opening page 1 first
 * fetches ranking entries 0 to maxRanking through the API, then fills the ranking rows and the
 * player's own row before fading the page in. The start button calls the game start API and then
 * loads the game scene with the endless stage set. isPush blocks other presses until a page change
 * finishes.
 */
using DG.Tweening;
using UnityEngine;

public class ModalEndless : ModalBase
{
	[SerializeField]
	private CanvasGroup[] pageCanvas;

	[SerializeField]
	private RankingData userData;

	[SerializeField]
	private RankingData[] data;

	private int currentPageId;

	private bool isPush;

	private bool rankIn;

	/// <summary>
	/// Used as the upper bound for CallRankingGetApi. Returned entries fill data in order, so data
	/// needs a row for each entry.
	/// </summary>
	private int maxRanking = 19;

	private void Start()
	{
	}

	public void OnPushChangePage(int pageId)
	{
		if (!isPush)
		{
			isPush = true;
			// Page 0 plays the cancel sound and any other page plays the decision sound.
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE((pageId != 0) ? "SE_decision_button" : "SE_cancel_button");
			if (pageId == 1)
			{
				Api.CallRankingGetApi(0, maxRanking, delegate
				{
					SetRankindData();
					OpnePage(pageId);
				});
			}
			else
			{
				OpnePage(pageId);
			}
		}
	}

	public void OnPushStageStart()
	{
		if (!isPush)
		{
			// Nothing on this path clears isPush, so the start button works only once.
			isPush = true;
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_title_tap");
			Api.CallGameStartApi(delegate
			{
				SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.LOAD_GAME);
				SingletonMonoBehaviour<GameManager>.Instance.SetStageID(StageManager.StageType.ENDLESS);
			});
		}
	}

	private void SetRankindData()
	{
		// rankIn records whether the player's user_id was found in the fetched list.
		rankIn = false;
		if (SingletonMonoBehaviour<GameManager>.Instance.RankingData != null && SingletonMonoBehaviour<GameManager>.Instance.RankingData.GetRankingList.Count != 0)
		{
			int index = 0;
			Debug.Log(SingletonMonoBehaviour<GameManager>.Instance.RankingData.GetRankingList.Count);
			foreach (Ranking.RankingInfo item in SingletonMonoBehaviour<GameManager>.Instance.RankingData.GetRankingList)
			{
				// Rank is the entry's 1-based position, so the third entry shows "3".
				data[index].SetRank((index + 1).ToString());
				data[index].SetLevel(item.Lv);
				data[index].SetUserName(item.Name);
				data[index].SetAchievement(item.AchievementName);
				data[index].SetScore(item.Score);
				data[index].gameObject.SetActive(true);
				if (item.UserID == SingletonMonoBehaviour<GameManager>.Instance.UserData.user_id)
				{
					userData.SetRank((index + 1).ToString());
					userData.SetScore(item.Score);
					data[index].SetMyMark();
					rankIn = true;
				}
				index++;
			}
		}
		if (!rankIn)
		{
			// When the player is not in the list, the score comes from their stage records whose
			// master MapType is 6; if several records match, the last one wins.
			userData.SetRank("圏外");
			foreach (UserStageInfo userStageInfo in SingletonMonoBehaviour<GameManager>.Instance.UserStage.UserStageList)
			{
				if (SavableSingletonBase<Master.Stage>.Instance.GetStage(userStageInfo.ID).MapType == 6)
				{
					userData.SetScore(userStageInfo.Score);
				}
			}
		}
		userData.SetLevel(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv);
		userData.SetUserName(SingletonMonoBehaviour<GameManager>.Instance.UserData.name);
		userData.SetAchievement(SavableSingletonBase<Master.Achievement>.Instance.AchievementDictionary[SingletonMonoBehaviour<GameManager>.Instance.UserData.achievement_id].Name);
	}

	private void OpnePage(int pageId)
	{
		// The old page fades out over 0.3 s, the pages swap active state, and the new page fades
		// in over 0.3 s. currentPageId and isPush change only after the fade-in.
		DOTween.Sequence().Append(pageCanvas[currentPageId].DOFade(0f, 0.3f).OnStepComplete(delegate
		{
			pageCanvas[currentPageId].gameObject.SetActive(false);
			pageCanvas[pageId].gameObject.SetActive(true);
		})).Append(pageCanvas[pageId].DOFade(1f, 0.3f).OnStepComplete(delegate
		{
			currentPageId = pageId;
			isPush = false;
		}));
	}
}
