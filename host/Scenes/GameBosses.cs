// scene_Game's bosses: one BossPool per boss in enemy-id order (FirstBoy, WaterDemon, MouthCleftWoman,
// Braggart, Demon) shared by the stage and every wave, and the host-made boss prefabs "Game/<Boss>": on the root
// the boss, its status, animator and a kinematic body; children: a body zone (FlinchCollision, tag Boss), a weak
// point (WeakCollision) above it, an attack point, an HP bar (BossHpIndicate; the Demon uses the UI's
// KishinHpIndicate), an item pool. The items, lightning, lightning balls and balloon are prefabs too. Animation
// events (Boss.ReceiveAnimation*, ...) come by `call`.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static readonly string[] BossNames = { "FirstBoy", "WaterDemon", "MouthCleftWoman", "Braggart", "Demon" };

        static partial void RegisterGameBosses()
        {
            foreach (var n in BossNames.Concat(new[] { "HitotsumeItem", "KappaItem", "KuchisakeItem", "TenguItem", "Lightning", "LightningBall" }))
                Engine.PrefabTypes["Game/" + n] = "";
            Engine.PrefabTypes["Game/Balloon"] = "Balloon";
            foreach (var n in new[] { "Smoke_Boss", "Eff_Boss_Hit", "Eff_Boss_Damage" })
            {
                Engine.PrefabTypes["Prefabs/" + n] = "DestroyParticle";
                prefabSetups["Prefabs/" + n] = p => p.AddComponent<ParticleSystem>();
            }
            Engine.SetLength(typeof(Demon), "_CloudPoints", 2);
            Engine.SetLength(typeof(KishinDrum), "_points", 3);
            Engine.SetLength(typeof(LightningPoint), "_particles", 1);
            Engine.SetLength(typeof(Lightning), "_lightningBolts", 1);
            Engine.SetLength(typeof(LightningBall), "_particles", 1);

            prefabSetups["Game/HitotsumeItem"] = p => Set(Item<HitotsumeItem>(p), "_rotateSpeed", 10f);
            prefabSetups["Game/KappaItem"] = p => Set(Item<KappaItem>(p), "_rotateSpeed", 10f);
            prefabSetups["Game/KuchisakeItem"] = p => { var i = Item<KuchisakeItem>(p); Set(i, "_rotateSpeed", 10f); Set(i, "_arrivalTime", 1f); };
            prefabSetups["Game/TenguItem"] = p => Item<TenguItem>(p);
            prefabSetups["Game/Lightning"] = SetupLightning;
            prefabSetups["Game/LightningBall"] = SetupLightningBall;

            prefabSetups["Game/FirstBoy"] = p =>
            {
                var boss = p.AddComponent<FirstBoy>();
                var head = Zone<FlinchCollision>(boss, "head", new Vector2(-2.2f, 3), new Vector2(1.2f, 4), "Boss");
                Set(boss, "_headCollision", head);
                Set(boss, "_enemyPool", EnemyPoolOf(boss));
                Boss(boss, "Game/HitotsumeItem");
                Set(boss, "_summonsPoint", null, t => ((Transform)t).localPosition = new Vector3(-4, -6, 0));
                Shots(boss);
            };
            prefabSetups["Game/WaterDemon"] = p => Shots(Boss(p.AddComponent<WaterDemon>(), "Game/KappaItem"));
            prefabSetups["Game/MouthCleftWoman"] = p =>
            {
                var boss = p.AddComponent<MouthCleftWoman>();
                Set(boss, "_balloonPrefab", Resources.Load<GameObject>("Game/Balloon"));
                Shots(Boss(boss, "Game/KuchisakeItem"));
            };
            prefabSetups["Game/Braggart"] = p =>
            {
                var boss = p.AddComponent<Braggart>();
                var leaf = p.AddComponent<LeafCutter>();
                Set(boss, "_leafCutter", leaf);
                var storm = Zone<StormCollider>(boss, "storm", Vector2.zero, Vector2.zero, "Untagged", true);
                storm.enabled = false;
                Set(storm.GetComponent<StormCollider>(), "_circleCollider", storm);
                Set(storm.GetComponent<StormCollider>(), "_maxRadius", 18f);
                Set(storm.GetComponent<StormCollider>(), "_speed", 0.1f);
                Set(boss, "_stromCollider", storm.GetComponent<StormCollider>());
                Boss(boss, "Game/TenguItem");
                Set(leaf, "_itemPool", boss.GetComponentsInChildren<ItemPool>(true)[0]);
                Set(leaf, "_leafSpeed", 20f);
                Set(leaf, "_waitSecond", 0.5f);
                foreach (var (f, v) in new[] { ("_minLeafSpeed", 8f), ("_maxLeafSpeed", 12f), ("_minShootAngle", -30f), ("_maxShootAngle", 30f) }) Set(boss, f, v);
            };
            prefabSetups["Game/Demon"] = p =>
            {
                var boss = p.AddComponent<Demon>();
                Set(boss, "_enemyPool", EnemyPoolOf(boss));
                Set(boss, "_lightningPool", PoolOf<LightningPool, Lightning>(boss, "Game/Lightning"));
                Set(boss, "_lightningBallPool", PoolOf<LightningBallPool, LightningBall>(boss, "Game/LightningBall"));
                Boss(boss, null, false);
                var points = (Transform[])typeof(Demon).GetField("_CloudPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(boss);
                points[0].localPosition = new Vector3(0, 12, 0);
                points[1].localPosition = new Vector3(-12, 12, 0);
                var drum = p.GetComponentInChildren<KishinDrum>(true);
                var lp = drum.GetComponentsInChildren<LightningPoint>(true);
                for (int i = 0; i < lp.Length; i++) lp[i].transform.localPosition = new Vector3(-3 + 3 * i, 5 + (i % 2) * 2, 0);
            };
        }

        /// <summary>The common boss parts (see the file's head); itemPath null: an empty item pool.</summary>
        static T Boss<T>(T boss, string itemPath, bool ownLife = true) where T : Boss
        {
            var p = boss.gameObject;
            p.SetActive(false);
            p.AddComponent<Rigidbody2D>().isKinematic = true;
            var status = p.AddComponent<EnemyStatus>();
            Set(boss, "_status", status);
            if (ownLife)
            {
                var hp = Child<BossHpIndicate>(boss, "hp");
                hp.transform.localPosition = new Vector3(0, 8, 0);
                Set(status, "_hpIndeicate", hp);
            }
            Set(boss, "_animator", p.AddComponent<Animator>());
            var body = Zone<FlinchCollision>(boss, "body", new Vector2(0, -4), new Vector2(6, 8), "Boss");
            var flinch = body.GetComponent<FlinchCollision>();
            Set(flinch, "_isFlinch", true);
            var weak = Zone<WeakCollision>(boss, "weak", new Vector2(0, 3), new Vector2(3, 3), "Untagged").GetComponent<WeakCollision>();
            Set(boss, "_weakPoint", weak);
            var attack = new GameObject("_attackPoint").transform;
            attack.SetParent(boss.transform);
            attack.localPosition = new Vector3(-3, 2, 0);
            Set(boss, "_attackPoint", attack);
            var items = Child<ItemPool>(boss, "items");
            if (itemPath != null) Prefab(items, itemPath);
            else
            {
                items.prefabObject = new GameObject("none");
                items.prefabObject.transform.SetParent(items.transform);
                items.prefabObject.SetActive(false);
            }
            Set(boss, "_itemPool", items);
            Engine.Fill(p, false);
            Set(boss, "_target", null, t => Drop((Transform)t));
            Set(boss, "_target", null);
            if (!ownLife) Set(status, "_hpIndeicate", null, h => Drop((Component)h));
            if (!ownLife) Set(status, "_hpIndeicate", null);
            return boss;
        }

        /// <summary>A trigger box (or circle) child holding T, with T's _collider/_boss/_ItemDamage and a FlinchCollision's tags.</summary>
        static Collider2D Zone<T>(Boss boss, string name, Vector2 center, Vector2 size, string tag, bool circle = false) where T : MonoBehaviour
        {
            var zone = Child<T>(boss, name);
            zone.transform.localPosition = center;
            zone.gameObject.tag = tag;
            Collider2D col;
            if (circle) col = zone.gameObject.AddComponent<CircleCollider2D>();
            else col = zone.gameObject.AddComponent<BoxCollider2D>();
            if (!circle) ((BoxCollider2D)col).size = size;
            else ((CircleCollider2D)col).radius = 10;
            col.isTrigger = true;
            if (zone is StormCollider) return col;
            Set(zone, "_collider", col);
            Set(zone, "_boss", boss);
            Set(zone, "_ItemDamage", 20);
            if (zone is FlinchCollision)
            {
                Set(zone, "_normalTag", "Boss");
                Set(zone, "_flinchTag", "Untagged");
            }
            return col;
        }

        static void Shots(Boss boss)
        {
            Set(boss, "_minShootRange", 35f);
            Set(boss, "_maxShootRange", 50f);
        }

        static EnemyPool EnemyPoolOf(Boss boss) => PoolOf<EnemyPool, Enemy>(boss, "Game/Enemy");

        static P PoolOf<P, T>(Boss boss, string path) where P : ComponentPool<T> where T : Component
        {
            var pool = Child<P>(boss, path.Substring(5) + "Pool");
            Prefab(pool, path);
            return pool;
        }

        /// <summary>A thrown item: dynamic body and a solid circle on its root (Miko is hit by collision), a sprite child.</summary>
        static T Item<T>(GameObject p) where T : ItemBase
        {
            p.SetActive(false);
            var item = p.AddComponent<T>();
            var col = p.AddComponent<CircleCollider2D>();
            col.radius = 0.8f;
            Set(item, "_rb2D", p.AddComponent<Rigidbody2D>());
            Set(item, "_collider", col);
            Set(item, "_itemSprite", Child<SpriteRenderer>(item, "sprite"));
            Set(item, "_onActiveTime", 0.3f);
            Set(item, "_deleteTime", 6f);
            return item;
        }

        /// <summary>The thunder cloud: a kinematic root moving with the cloud (Cloud, taking arrows) and the bolt below it
        /// (Bolt, tag Lightning, reaching down to Miko's height).</summary>
        static void SetupLightning(GameObject p)
        {
            p.SetActive(false);
            var lightning = p.AddComponent<Lightning>();
            p.AddComponent<Rigidbody2D>().isKinematic = true;
            var cloud = Child<Cloud>(lightning, "cloud");
            var cloudBox = cloud.gameObject.AddComponent<BoxCollider2D>();
            cloudBox.size = new Vector2(6, 3);
            cloudBox.isTrigger = true;
            Set(cloud, "_lightning", lightning);
            var bolt = Child<Bolt>(lightning, "bolt");
            bolt.gameObject.tag = "Lightning";
            bolt.transform.localPosition = new Vector3(0, -11, 0);
            var boltBox = bolt.gameObject.AddComponent<BoxCollider2D>();
            boltBox.size = new Vector2(2, 18);
            boltBox.isTrigger = true;
            Set(bolt, "_lightning", lightning);
            Set(bolt, "_collider", boltBox);
            Set(lightning, "_lightningCollision", boltBox);
            Set(lightning, "_lifeNumber", 2);
            Set(lightning, "_arrivalMiddleTime", 1f);
            Set(lightning, "_arrivalEndTime", 2f);
            Engine.Fill(p, false);
        }

        /// <summary>The lightning ball: a dynamic, gravity-free root whose circle takes arrows, and a child circle tagged BoltBall for Miko.</summary>
        static void SetupLightningBall(GameObject p)
        {
            p.SetActive(false);
            var ball = p.AddComponent<LightningBall>();
            var body = p.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            var col = p.AddComponent<CircleCollider2D>();
            col.radius = 1;
            col.isTrigger = true;
            var hit = new GameObject("ball") { tag = "BoltBall" };
            hit.transform.SetParent(p.transform);
            var hitCol = hit.AddComponent<CircleCollider2D>();
            hitCol.isTrigger = true;
            Set(ball, "_rb2D", body);
            Set(ball, "_lifeNumber", 1);
            Engine.Fill(p, false);
            Set(ball, "_particles", null, ps => { foreach (var s in (ParticleSystem[])ps) s.gameObject.AddComponent<ParticleSystemRenderer>(); });
        }

        static partial void BuildGameBosses(StageManager stage, List<WaveController> waves)
        {
            var pools = BossNames.Select(n =>
            {
                var pool = Child<BossPool>(stage, n + "Pool");
                Prefab(pool, "Game/" + n);
                return pool;
            }).ToList();
            Set(stage, "_bossPool", pools);
            foreach (var wave in waves) Set(wave, "_bossPools", pools.ToArray());
            var life = Engine.Roots.Select(r => r.GetComponent<GameUIController>()).First(u => u != null).bossLife;
            life.gameObject.SetActive(true);
            life.SetColor(Color.clear);
        }
    }
}
