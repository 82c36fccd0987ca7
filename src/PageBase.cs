/*
 * Base for equipment pages. Each page keeps a list of buttons and the index of the equipped one,
 * and derived pages override initialisation and the detail modal.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject controller;
    
    [SerializeField]
    // ページ内のボタンの集まり
    protected List<CustomButton> button;

    [SerializeField]
    // ページで使用する画像
    protected Sprite[] sprite;

    // 装備している物のID
    protected int equipId;

    public virtual void InitPage() {}

    // ボタンを押した時にモーダルを表示
    public virtual void SetModal(int id) {}

    // 各ページを再度開いた時に、装備している画像を表示する
    // id : ID
    public virtual void SetEquipData(int id) {
        // equipId starts at 0, so the first call clears index 0's highlight before marking id;
        // buttons and ids share the same 0-based index.
        button[equipId].SetEquipImage(false);
        button[id].SetEquipImage(true);
        equipId = id;
    }

    // 装備しているものの名前を返す
    public virtual string GetEquipString() {
        return button[equipId].GetButtonName();
    }

    public int GetEquipId() {
        return equipId;
    }
}
