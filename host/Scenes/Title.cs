// scene_Title: the title, its menu (opened by contractButton once the terms are accepted) and its
// modals: terms (shared with the config's credits), cache deletion, agreement.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterTitle()
        {
            prefabSetups["Prefabs/ModalScrollSentence"] = p => Set(p.GetComponent<ModalScrollSentence>(), "titleStr", new[] { "利用規約", "クレジット" });
            Engine.PrefabTypes["Prefabs/ModalAgreement"] = "ModalBase";
        }

        static partial void BuildTitle()
        {
            var title = Root<TitleController>();
            Root<TitleCanvas>();
            var menu = Root<ModalTitleMenu>();
            Engine.Fill(title.gameObject, true);
            menu.gameObject.SetActive(false);
            Set(title, "contractButton", null, b => ((GameObject)b).AddComponent<Button>().onClick.AddListener(menu.InitModal));
        }
    }
}
