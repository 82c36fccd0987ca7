/*
 * Builds the achievement list page from the master achievement table, mapping each achievement key
 * k to button k-1, then marks the ones the user has obtained and updates the completion rate.
 * Tapping a button opens an achievement modal through SetModal, which uses id+1 to get back to the
 * master key. The modal's callback either equips the title shown in equipText or records that the
 * hint ad was watched. SetEquipData is the outside path for setting the equipped title and also
 * clears the custom achievement reward flag.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class AchievementPage : PageBase
{
    [SerializeField]
    private Text equipText;

    [SerializeField]
    private CustomButton achievePrefab;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private CompRate compRate;

    public override void InitPage()
    {
        var table = Master.Achievement.Instance.AchievementDictionary;

        if(table.Count == 0)
        {
            return;
        }

        // This method only adds buttons and never removes them, so the list grows to the table
        // size; for example 3 existing buttons and 5 achievements create 2 more under content.
        if (button.Count < table.Count)
        {
            int disparity = table.Count - button.Count;
            for (int i = 0; i < disparity; i++)
            {
                var newButton = Instantiate(achievePrefab, content.gameObject.transform);
                button.Add(newButton);
            }
        }

        foreach (var data in table)
        {
            // Keys are treated as 1-based and contiguous: key 1 uses button[0].
            int idx = data.Key - 1;

            button[idx].Id = idx;
            button[idx].SetButtonName(data.Value.Name, false);
            button[idx].SetCallback(SetModal);
            button[idx].IsAds = data.Value.IsHint;
        }

        //取得してる実績リストを拾ってきてループを回す
        var list = GameManager.Instance.UserAchievement.UserAchievementList;

        // With no obtained achievements the method returns here, so compRate.SetRate is not
        // called.
        if (list.Count == 0)
        {
            return;
        }

        foreach (var data in list)
        {
            int idx = data.AchievementID - 1;

            button[idx].SetButton(idx);
        }

        compRate.SetRate(
            Master.Achievement.Instance.AchievementDictionary.Count,
            GameManager.Instance.UserAchievement.UserAchievementList.Count
        );
    }

    public override void SetModal(int id)
    {
        var modal = Resources.Load("Prefabs/ModalAchievement");
        GameObject modalObj = Instantiate(modal, controller.gameObject.transform) as GameObject;
        ModalAchievement modalAchieve = modalObj.GetComponent<ModalAchievement>();

        modalAchieve.SetAchieveName(button[id].GetButtonName());
        modalAchieve.SetFraverText(Master.Achievement.Instance.GetAchievement(id + 1).Profile);

        if(button[id].GetIsRelease() == true)
        {
            // Equips by setting equipText and equipId directly rather than through SetEquipData,
            // so the reward prefs flag is left as it is.
            modalAchieve.SetCallBack(() =>
            {
                equipText.text = button[id].GetButtonName();
                equipId = id;
            });
        }// 広告フラグ立ってる　かつ　広告を見てない　かつ リリースしていない
        else if(button[id].IsAds && button[id].IsShowAds == false && button[id].GetIsRelease() == false)
        {
            modalAchieve.SetAd();
            modalAchieve.SetCallBack(() =>
            {
                button[id].IsShowAds = true;
            });
        }
        else
        {
            modalAchieve.SetNotAds();
        }
        // InitModal runs last, after the name, text and mode have been set.
        modalAchieve.InitModal();
    }

    public override void SetEquipData(int id)
    {
        equipId = id;
        equipText.text = button[equipId].GetButtonName();

        if (TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_ACHIEVEMENT, false))
        {
            TALLENEX.Prefs.ACPrefs.SetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_ACHIEVEMENT, false);
        }
    }

    public override string GetEquipString()
    {
        return equipText.text;
    }
}
