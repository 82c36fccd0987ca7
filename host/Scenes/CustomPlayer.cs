// scene_CustomPlayer: the top page and the titles, shikigami and bows pages (the objects the controller
// fades), the two Miko outfits with their idle transition, and the item modals.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TALLENEX.Miko;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterCustomPlayer()
        {
            Engine.SetLength(typeof(CustomPlayerController), "pageName", 4);
            Engine.SetLength(typeof(TopPage), "dataText", 4);
            Engine.SetLength(typeof(ShikigamiPage), "button", 3);
            Engine.SetLength(typeof(ShikigamiPage), "particle", 3);
            Engine.SetLength(typeof(BowPage), "button", 4);
            // The titles page's button prefab (an asset the page's achievePrefab field holds).
            prefabSetups["Prefabs/CustomButton"] = p => CustomButton(p.GetComponent<CustomButton>());
            prefabSetups["Prefabs/ModalUserName"] = p =>
            {
                var modal = p.GetComponent<ModalUserName>();
                Set(modal, "errorMessage", null, t => ((Text)t).gameObject.SetActive(false));
                Set(modal, "inputField", null, f => ((InputField)f).AddPersistentListener(modal, "OnValueChanged"));
            };
        }

        static partial void BuildCustomPlayer()
        {
            var c = Root<CustomPlayerController>();
            var top = Root<TopPage>();
            var pages = new Component[] { top, Root<AchievementPage>(), Root<ShikigamiPage>(), Root<BowPage>() };
            Set(c, "page", pages.Select(p => p.gameObject).ToArray());
            Set(c, "pageCanvas", pages.Select(p => p.gameObject.AddComponent<CanvasGroup>()).ToArray());
            Set(pages[1], "achievePrefab", Resources.Load<CustomButton>("Prefabs/CustomButton"));
            Set(top, "levelGaugeTime", 1f);
            foreach (var name in new[] { "aniNomal", "aniEndless" })
            {
                var miko = new GameObject(name).AddComponent<Animator>();
                miko.transform.SetParent(c.transform);
                miko.Play(MikoMotion.dicMotionData[MikoMotion.MotionType.IDLE].animationName);
                miko.gameObject.AddComponent<MikoIdleReturn>();
                Set(c, name, miko);
                if (name == "aniNomal") Set(c, "animator", miko);
            }
            for (int i = 1; i < 4; i++) Set(pages[i], "controller", c.gameObject);
            foreach (var p in pages) Engine.Fill(p.gameObject, false);
            Set(top, "userName", null, name => Set(c, "userName", name));
            Engine.Fill(c.gameObject, true);
            Set(c, "btnChangeMikoDress", null, b => ((Button)b).gameObject.SetActive(false));
            Set(c, "pageName", null, names => { for (int i = 1; i < 4; i++) ((GameObject[])names)[i].SetActive(false); });
            for (int i = 1; i < 4; i++)
            {
                pages[i].gameObject.SetActive(false);
                Set(pages[i], "button", null, list => ((List<CustomButton>)list).ForEach(CustomButton));
            }
            // The shikigami buttons show their pictures, which the detail modal shows too.
            Set(pages[2], "button", null, list =>
            {
                var buttons = (List<CustomButton>)list;
                for (int i = 0; i < buttons.Count; i++) buttons[i].SetButtonImage(Resources.Load<Sprite>("Texture/Custom/shikigami_" + (i + 1)));
            });
            Set(pages[2], "particle", null, ps => { foreach (var p in (ParticleSystem[])ps) p.gameObject.SetActive(false); });
        }

        /// <summary>An item button: its equip mark hidden, pressed through its Button.</summary>
        static void CustomButton(CustomButton button)
        {
            Set(button, "equipMark", null, m => ((Image)m).gameObject.SetActive(false));
            button.gameObject.AddComponent<Button>().AddPersistentListener(button, "OnPushButton");
        }
    }

    /// <summary>The Miko animator controller's transition: a finished motion returns to idle on the idle trigger.</summary>
    public class MikoIdleReturn : MonoBehaviour
    {
        void Update()
        {
            var animator = GetComponent<Animator>();
            var idle = MikoMotion.dicMotionData[MikoMotion.MotionType.IDLE].animationName;
            var state = animator.GetCurrentAnimatorStateInfo(0);
            if (!state.IsName(idle) && state.normalizedTime >= 1f && animator.ConsumeTrigger(idle)) animator.Play(idle);
        }
    }
}
