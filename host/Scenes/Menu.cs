// scene_Menu: the home (rank, title, exp gauge, name), the stage buttons, the menu monsters; and the
// prefabs opened from the menu: the story and tutorial novels, the skip confirmation, rewards, gallery.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Number of menu monsters. It sizes MenuController's enemy field, and BuildMenu gives each
        /// monster its list index as pattern.
        /// </summary>
        const int MenuEnemies = 5;

        static partial void RegisterMenu()
        {
            Engine.SetLength(typeof(MenuController), "enemy", MenuEnemies);
            Engine.SetLength(typeof(MenuController), "enemyImage", 12);
            Engine.SetLength(typeof(MenuStage), "button", 6);
            Engine.SetLength(typeof(StoryController), "spCharaArray", 3);
            Engine.PrefabTypes["Prefabs/Novel/Story"] = "StoryController";
            Engine.PrefabTypes["Prefabs/ModalGallery"] = "ModalGalley";
            // The story prefab's input window is hidden when the prefab is set up.
            prefabSetups["Prefabs/Novel/Story"] = p => Set(p.GetComponent<StoryController>(), "inputWindow", null, w => ((Component)w).gameObject.SetActive(false));
            RegisterTutorial();
            prefabSetups["Prefabs/ModalGallery"] = p =>
            {
                var modal = p.GetComponent<ModalGalley>();
                Set(modal, "objGalleryContent", null, o =>
                {
                    // The gallery content object gets a GalleryButtonContent with its own Button,
                    // and the modal's galleryContentList holds only that one entry.
                    var content = ((GameObject)o).AddComponent<GalleryButtonContent>();
                    Set(content, "button", content.gameObject.AddComponent<Button>());
                    Engine.Fill(content.gameObject, false);
                    Set(modal, "galleryContentList", new List<GalleryButtonContent> { content });
                });
            };
        }

        static partial void BuildMenu()
        {
            var stage = Root<MenuStage>();
            var menu = Root<MenuController>();
            Set(menu, "levelGaugeTime", 0.5f);
            Engine.Fill(stage.gameObject, true);
            Engine.Fill(menu.gameObject, true);
            StageButton[] buttons = null;
            List<MenuEnemy> enemies = null;
            // The lambdas copy out the collections held by the fields; if either lambda is not
            // invoked, the loops below throw on null.
            Set(stage, "button", null, x => buttons = (StageButton[])x);
            Set(menu, "enemy", null, x => enemies = (List<MenuEnemy>)x);
            for (int i = 0; i < buttons.Length; i++)
            {
                // A per-iteration copy of i, so each click listener keeps its own index instead of
                // the loop's final value.
                int id = i;
                var b = buttons[i];
                Set(b, "moveDistance", 300f);
                Set(b, "button", null, x =>
                {
                    ((Button)x).interactable = id >= 4;   // maps 5 and 6 are only shown (SetButton), never released
                    ((Button)x).onClick.AddListener(() => { if (id == 5) menu.OnPushEndless(); else menu.OnPushStage(id); });
                });
                Set(b, "demon", null, x => ((Image)x).gameObject.SetActive(false));
                Set(b, "clearMark", null, x => ((Image)x).gameObject.SetActive(false));
                // Buttons at index 4 and up are deactivated, so only the first four stay visible.
                if (i >= 4) b.gameObject.SetActive(false);
            }
            for (int i = 0; i < enemies.Count; i++)
            {
                Set(enemies[i], "pattern", i);
                // Each enemy gets a Button wired to its own OnPushEnemy and then starts hidden.
                enemies[i].gameObject.AddComponent<Button>().AddPersistentListener(enemies[i], "OnPushEnemy");
                enemies[i].gameObject.SetActive(false);
            }
        }
    }
}
