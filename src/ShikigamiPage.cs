/*
 * Shows the shikigami collection. InitPage unlocks a button for each owned shikigami, a button
 * press opens a details modal, and choosing equip there moves the equip highlight and the particle
 * effect to that index.
 */
using UnityEngine;

public class ShikigamiPage : PageBase
{
    [SerializeField]
    // 装備中のエフェクト
    private ParticleSystem[] particle;

    public override void InitPage() {
        // usershikigamiのデータ
        var myItem = GameManager.Instance.UserShikigami.UserShikigamiList;
        // With no owned shikigami, the buttons keep their prefab state and get no callbacks.
        if (myItem.Count == 0) {
            return;
        }

        // 各ボタンを保持しているUserShikigamiInfoの内のshikigamiIdを参照して、さらにMasterShikigamiから
        // 名前や説明文などを格納し、各ボタンに持たせる
        foreach(var info in myItem) {
            // Master ids are 1-based, while the button and particle arrays use 0-based indices;
            // for example, ShikigamiID 4 maps to button 3.
            int id = info.ShikigamiID - 1;

            // ボタンを解放済みにする
            button[id].SetButton(id);

            // 名前
            button[id].SetButtonName(Master.Shikigami.Instance.GetShikigami(info.ShikigamiID).Name, true);

            // ボタンを押した際のアクション登録
            button[id].SetCallback(SetModal);
        }
    }

    // 各ページにあるボタンを押した時に表示されるモーダル
    public override void SetModal(int id) {
        // モーダルを表示する
        GameObject modal = Instantiate(Resources.Load("Prefabs/ModalCustomDetails"), controller.gameObject.transform) as GameObject;
        // The modal is created under the controller object, and its title, image and lock state
        // come from the button at id.
        ModalCustomDetails modalDetails = modal.GetComponent<ModalCustomDetails>();

        // 表示するページの番号を設定する
        modalDetails.SetDataId(id);

        // タイトルを設定する
        modalDetails.SetTitle(button[id].GetButtonName());

        //フレーバーテキストを設定
        modalDetails.SetFraverText(Master.Shikigami.Instance.GetShikigami(id + 1).Profile);

        // 画像を設定する
        modalDetails.SetImage(button[id].GetSprite());

        // モーダルを押した時に、どのデータを表示させるか設定したSetEquipDataの実行
        modalDetails.SetCallBack((dataId) => {
            // The modal reports the chosen index back here, which moves the highlight and the
            // particles.
            SetEquipData(dataId);
        });

        // 解放していないなら装備ボタンを抑制する
        if (!button[id].GetIsRelease()) {
            // Locked entries can still be inspected, but their equip button is disabled.
            modalDetails.SetButtonInteractable(false);
        }

        modalDetails.InitModal();
    }

    // 各ページを再度開いた時に、装備している画像を表示する
    // id : ID
    public override void SetEquipData(int id) {
        button[equipId].SetEquipImage(false);
        button[id].SetEquipImage(true);

        // The old effect is stopped and hidden before the new one is started, so the effect stays
        // on even when id equals equipId, because Play runs last.
        particle[equipId].gameObject.SetActive(false);
        particle[equipId].Stop();

        particle[id].gameObject.SetActive(true);
        particle[id].Play();

        equipId = id;

        // Equipping any shikigami clears this category's reward flag;
        // CustomPlayerController.CheckReward recomputes the overall flag afterwards.
        if(TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_SHIKIGAMI))
        {
            TALLENEX.Prefs.ACPrefs.SetBool(TALLENEX.Prefs.PrefsType.REWARD_CUSTOM_SHIKIGAMI, false);
        }
    }
}
