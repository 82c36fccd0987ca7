/*
 * Fills the bow page buttons from the master bow table, marks the bows the user owns, and shows
 * the completion rate. Unlike the achievement page it creates no buttons, so the inherited button
 * list must already hold one button per bow key, with key k at index k-1. The modal opened by
 * SetModal equips an owned bow through SetEquipData, which moves the equip mark and clears the
 * custom bow reward flag.
 */
using System;

using UnityEngine;

using Master;

public class BowPage : PageBase
{
    [SerializeField]
    private CompRate compRate;

    public override void InitPage()
    {
        var table = Bow.Instance.BowDictionary;

        if (table.Count == 0)
        {
            Debug.Log("なし");
            return;
        }

        foreach (var data in table)
        {
            int idx = data.Key - 1;

            button[idx].Id = idx;
            button[idx].SetButtonName(data.Value.Name, true);
            button[idx].SetCallback(SetModal);
            button[idx].IsAds = data.Value.IsHint;
        }

        //ゲットしてる矢リストを拾ってきてループを回す
        var list = GameManager.Instance.UserBow.UserBowList;

        // With no owned bows the method returns before the completion rate is set.
        if (list.Count == 0)
        {
            return;
        }

        foreach (var data in list)
        {
            int idx = data.BowID - 1;

            button[idx].SetButton(idx);
        }

        compRate.SetRate(
            Master.Bow.Instance.BowDictionary.Count,
            GameManager.Instance.UserBow.UserBowList.Count
        );
    }

    public override void SetModal(int id)
    {
        var modal = Resources.Load("Prefabs/ModalCustomBow");
        GameObject modalObj = Instantiate(modal, controller.gameObject.transform) as GameObject;
        ModalCustomBow modalBow = modalObj.GetComponent<ModalCustomBow>();

        modalBow.SetTitle(button[id].GetButtonName());
        modalBow.SetFraverText(Master.Bow.Instance.GetBow(id + 1).Profile);
        modalBow.SetImage(Master.Bow.Instance.GetBow(id + 1).BowType);

        if (button[id].GetIsRelease())
        {
            modalBow.SetCallBack(() =>
            {
                SetEquipData(id);
            });
        }// 広告フラグ立ってる　かつ　広告を見てない　かつ リリースしていない
        else if (button[id].IsAds && button[id].IsShowAds == false)
        {
            // Released bows are handled by the branch above, so this branch only covers unreleased
            // bows whose hint ad has not been watched.
            ACDebug.Log("広告あり設定", 1);
            modalBow.SetAd();
            modalBow.SetCallBack(() =>
            {
                button[id].IsShowAds = true;
            });
        }
        else
        {
            ACDebug.Log("広告無し設定", 1);
            modalBow.SetNotAds();
        }
        modalBow.InitModal();
    }

    public override void SetEquipData(int id)
    {
        // Clearing the old mark before setting the new one keeps the mark shown when id equals
        // equipId.
        button[equipId].SetEquipImage(false);
        button[id].SetEquipImage(true);

        equipId = id;

        if(TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_BOW, false))
        {
            TALLENEX.Prefs.ACPrefs.SetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_BOW, false);
        }
    }
}
