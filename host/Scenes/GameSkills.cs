// scene_Game's skills: the fan's wind (host-made "Game/Ogi" and "Game/DustStorm", growing circles
// tagged Explosion and Patron), Prefabs/PatronPower (a Patron push around Miko), and the shikigami: cut-in
// canvas, entry, barrier and tiger attack area. Cut-in and entry clips last 1 s; their animation events
// (ShikigamiCutinProduct.*, ShikigamiEntryProduct.*) come by `call`.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterGameSkills()
        {
            // All three prefabs are registered under the Explosion type, and Wind expects an
            // Explosion component on each of them.
            Engine.PrefabTypes["Game/Ogi"] = "Explosion";
            Engine.PrefabTypes["Game/DustStorm"] = "Explosion";
            Engine.PrefabTypes["Prefabs/PatronPower"] = "Explosion";
            // The arguments are tag, range, damage and velocity. Ogi is tagged Explosion with
            // range 12 and damage 1. DustStorm (range 20, velocity -15) and PatronPower (range 8,
            // velocity -10) are tagged Patron and carry zero damage.
            prefabSetups["Game/Ogi"] = p => Wind(p, "Explosion", 12, 1, 0);
            prefabSetups["Game/DustStorm"] = p => Wind(p, "Patron", 20, 0, -15);
            prefabSetups["Prefabs/PatronPower"] = p => Wind(p, "Patron", 8, 0, -10);
        }

        /// <summary>A circle trigger that grows to range in half a second, then goes.</summary>
        static void Wind(GameObject p, string tag, float range, float damage, float velocity)
        {
            var e = p.GetComponent<Explosion>();
            p.tag = tag;
            // Any collider already held in _collider2d is passed to Drop, and then a new trigger
            // circle of radius 0 replaces it.
            Set(e, "_collider2d", null, o => Drop((Component)o));
            var circle = p.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0;
            Set(e, "_collider2d", circle);
            e._range = range;
            // Speed is twice the range, so growth takes half a second at any range: Ogi grows to
            // 12 at 24 a second, and DustStorm grows to 20 at 40.
            e._speed = range * 2;
            e._damage = damage;
            e._velocity = velocity;
        }

        static partial void BuildGameSkills(GameController game, GameUIController ui)
        {
            // Each existing prefab reference on the UI is destroyed and then replaced with the
            // host-made resource of the matching name.
            foreach (var f in new[] { "_ogiPrefab", "_dustStorm" })
            {
                Set(ui, f, null, o => Object.Destroy((GameObject)o));
                Set(ui, f, Resources.Load<GameObject>(f == "_ogiPrefab" ? "Game/Ogi" : "Game/DustStorm"));
            }
            Set(ui.ogi, "coolTime", 10f);

            var shikigami = Engine.Roots.Select(r => r.GetComponent<Shikigami>()).First(s => s != null);
            var canvas = Child<ShikigamiCanvas>(shikigami, "shikigamiCanvas");
            canvas.gameObject.AddComponent<ShikigamiCutinProduct>();
            canvas.animationClip = new AnimationClip { name = "cutin" };
            var entry = Child<ShikigamiEntryProduct>(shikigami, "shikigamiEntry");
            foreach (var f in new[] { "clipEntry", "clipExit", "clipIdleFox", "clipIdleCarp", "clipIdleTiger" })
                Set(entry, f, new AnimationClip { name = f.Substring(4).ToLowerInvariant() });
            // Canvas and entry are assigned before Engine.Fill runs on the shikigami object.
            Set(shikigami, "shikigamiCanvas", canvas);
            Set(shikigami, "shikigamiEntry", entry);
            Engine.Fill(shikigami.gameObject, true);
            Set(shikigami, "expansionTime", 1f);
            Set(shikigami, "barrierScale", new Vector3(6, 6, 1));
            // The barrier starts invisible (alpha 0) and scaled to nothing at Miko's position,
            // with a non-trigger circle collider of radius 1; First throws if no root has a Miko.
            Set(shikigami, "srBarrier", null, o =>
            {
                var barrier = (SpriteRenderer)o;
                barrier.gameObject.tag = "Barrier";
                barrier.color = new Color(1, 1, 1, 0);
                barrier.transform.position = Engine.Roots.Select(r => r.GetComponent<Miko>()).First(m => m != null).transform.position;
                barrier.transform.localScale = new Vector3(0, 0, 1);
                barrier.gameObject.AddComponent<CircleCollider2D>().radius = 1;
            });
            Set(shikigami, "objTigerAttackArea", null, o =>
            {
                var area = (GameObject)o;
                area.tag = "ShikigamiTigerAttack";
                var box = area.AddComponent<BoxCollider2D>();
                // A 50 by 34 trigger box; the attack area is left inactive after setup.
                box.size = new Vector2(50, 34);
                box.isTrigger = true;
                area.SetActive(false);
            });
        }
    }
}
