// scene_EnemyBook: the scroll (slider, scrollbar, makimono cover), one button per enemy in id order
// (locked until met), the enemy modal; and the tutorial window prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        const int EnemyBookButtons = 12;
        const int RareEnemyButton = 6;   // enemy 7, the master's rare one

        static partial void RegisterEnemyBook()
        {
            Engine.SetLength(typeof(EnemyBookController), "button", EnemyBookButtons);
            prefabSetups["Prefabs/ModalEnemyBook"] = p => Set(p.GetComponent<ModalEnemyBook>(), "effRare", null, e => ((ParticleSystem)e).gameObject.SetActive(false));
        }

        static partial void BuildEnemyBook()
        {
            var c = Root<EnemyBookController>();
            Set(c, "coolTime", 1f);
            Engine.Fill(c.gameObject, true);
            Set(c, "bookScroll", null, o => ((GameObject)o).SetActive(false));
            Set(c, "fillMakimono", null, o => ((Image)o).gameObject.SetActive(false));
            Set(c, "button", null, list =>
            {
                var buttons = (EnemyBookButton[])list;
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].SetButtonImage(Resources.Load<Sprite>("Texture/EnemyBook/enemy_" + (i + 1)));
                    var button = buttons[i];
                    Set(button, "button", null, b =>
                    {
                        ((Button)b).interactable = false;
                        ((Button)b).AddPersistentListener(button, "OnPushButton");
                    });
                    Set(buttons[i], "nameBase", null, n => ((Image)n).gameObject.SetActive(false));
                    Set(buttons[i], "buttonImage", null, img => ((Image)img).color = Color.black);
                    Set(buttons[i], "actionNum", i % 3);
                }
                Set(buttons[RareEnemyButton], "rarity", true);
            });
        }

        /// <summary>The tutorial window (Prefabs/Novel/Tutorial) the menu, the book and the custom screen open:
        /// its page dot and picture templates are hidden images.</summary>
        static void RegisterTutorial()
        {
            Engine.PrefabTypes["Prefabs/Novel/Tutorial"] = "TutorialController";
            Engine.SetLength(typeof(TutorialController), "spTutoCharaArray", 1);
            prefabSetups["Prefabs/Novel/Tutorial"] = p =>
            {
                var t = p.GetComponent<TutorialController>();
                Set(t, "pointButton", null, b => HiddenImage(((Button)b).gameObject));
                Set(t, "imgSetter", null, s => Set((Component)s, "objTutoImage", null, o => HiddenImage((GameObject)o)));
            };
        }

        static void HiddenImage(GameObject template)
        {
            if (template.GetComponent<Image>() == null) template.AddComponent<Image>();
            template.SetActive(false);
        }
    }
}
