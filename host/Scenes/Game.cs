// scene_LoadGame and scene_Game, and the stage modal that leads there. scene_Game: the controllers, the
// UI, Miko with her arm and bow, the pools (arrows, enemies, damage numbers), the waves, the ground;
// host-made prefab assets under "Game/" (an arrow, an enemy) that the pools clone; the blast of a bursting
// enemy; Miko's animator graph.
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Miko;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        const int GameWaves = 5;

        static partial void RegisterGame()
        {
            RegisterGameSkills();
            RegisterGameBosses();
            RegisterGameEndless();
            Engine.SetLength(typeof(ModalStage), "difficultyButton", 4);
            Engine.SetLength(typeof(ModalStage), "backSprite", 6);
            prefabSetups["Prefabs/ModalStage"] = p =>
            {
                foreach (var b in p.GetComponentsInChildren<DifficultyButton>(true))
                {
                    Set(b, "flower", null, f => ((Component)f).gameObject.SetActive(false));
                    b.gameObject.SetActive(false);
                }
            };

            Engine.SetLength(typeof(GameStartEndProduction), "imageBefore", 4);
            Engine.SetLength(typeof(GameStartEndProduction), "imageAftter", 4);
            Engine.SetLength(typeof(ScoreController), "numberArray", 8);
            Engine.SetLength(typeof(PlayerLife), "lifeImage", 3);
            Engine.SetLength(typeof(PlayerLife), "effCure", 3);
            Engine.SetLength(typeof(PlayerLife), "effDamage", 3);
            Engine.SetLength(typeof(DamageDisplay), "numberList", 4);
            Engine.SetLength(typeof(Bow), "trSimulateDots", 10);
            Engine.SetLength(typeof(BossProduction), "textImage", 4);
            Engine.PrefabTypes["Game/Arrow"] = "Arrow";
            Engine.PrefabTypes["Game/Enemy"] = "Enemy";
            Engine.PrefabTypes["Game/DamageDisplay"] = "DamageDisplay";
            Engine.PrefabTypes["Prefabs/Smoke"] = "DestroyParticle";
            prefabSetups["Prefabs/Smoke"] = p => p.AddComponent<ParticleSystem>();
            Engine.PrefabTypes["Prefabs/ExplosionEffect"] = "ExplosionEffectGenerate";
            prefabSetups["Prefabs/Explosion"] = SetupExplosion;
            Engine.SetLength(typeof(ModalResult), "stampSprite", 4);
            prefabSetups["Prefabs/ModalResult"] = p =>
            {
                var result = p.GetComponent<ModalResult>();
                Set(result, "levelGaugeTime", 0.5f);
                foreach (var f in new[] { "expScore", "attackScore", "addScore" }) Set(result, f, Child<ScoreController>(p.transform, f));
                Engine.Fill(p, false);
                foreach (var f in new[] { "totalScore", "expScore", "attackScore", "addScore" })
                    Set(result, f, null, o => Score((ScoreController)o));
                foreach (var f in new[] { "addScore", "totalScoreText", "expText", "attackText", "stampImage", "toNextLevel" })
                    Set(result, f, null, o => ((Component)o).gameObject.SetActive(false));
                Set(result, "buttonObj", null, o => ((GameObject)o).SetActive(false));
            };
            prefabSetups["Game/Arrow"] = SetupArrow;
            prefabSetups["Game/Enemy"] = SetupEnemy;
            prefabSetups["Game/DamageDisplay"] = p =>
            {
                var d = p.GetComponent<DamageDisplay>();
                Set(d, "atlas", Resources.Load<SpriteAtlas>("Texture/Number"));
                Set(d, "_endValue", 2f);
                Set(d, "_duration", 0.6f);
                p.SetActive(false);
            };
        }

        static partial void BuildLoadGame()
        {
            Root<LoadGameController>();
            Root<LoadGameCanvas>();
        }

        static partial void BuildGame()
        {
            var camera = Engine.Roots.Select(r => r.GetComponent<Camera>()).First(c => c != null);
            camera.orthographicSize = 16;
            camera.transform.position = new Vector3(0, 0, -10);

            var game = Root<GameController>();
            var ui = Root<GameUIController>();
            BuildGameUI(ui);
            var player = Root<PlayerController>();
            Prefab(Root<ArrowPool>(), "Game/Arrow");
            BuildMiko(Root<Miko>());

            var enemies = Root<EnemyPool>();
            Prefab(enemies, "Game/Enemy");
            var stage = Root<StageManager>();
            Set(stage, "_collisionDamage", 10);
            var waves = new List<WaveController>();
            for (int i = 0; i < GameWaves; i++)
            {
                var wave = new GameObject("wave" + i).AddComponent<WaveController>();
                wave.transform.SetParent(stage.transform);
                wave.gameObject.SetActive(false);
                waves.Add(wave);
            }
            Set(stage, "_waveList", waves);

            Root<Shikigami>();
            var damage = Root<DamageController>();
            Set(damage, "_interval", 0.05f);
            var damagePool = new GameObject("_damagePool").AddComponent<DamagePool>();
            damagePool.transform.SetParent(damage.transform);
            Prefab(damagePool, "Game/DamageDisplay");
            Set(damage, "_damagePool", damagePool);

            var ground = Root<ArrowHitField>();
            ground.transform.position = new Vector3(0, -15, 0);
            var field = ground.gameObject.AddComponent<BoxCollider2D>();
            field.size = new Vector2(80, 4);
            field.isTrigger = true;

            Root<MikoAnimatorGraph>();
            BuildGameSkills(game, ui);
            BuildGameBosses(stage, waves);
            BuildGameEndless(stage);
        }

        // The parts of the game scene for the skills, bosses and endless mode.
        static partial void RegisterGameSkills();
        static partial void RegisterGameBosses();
        static partial void RegisterGameEndless();
        static partial void BuildGameSkills(GameController game, GameUIController ui);
        static partial void BuildGameBosses(StageManager stage, List<WaveController> waves);
        static partial void BuildGameEndless(StageManager stage);

        static void BuildGameUI(GameUIController ui)
        {
            var shikigami = Child<CoolTime>(ui, "shikigami");
            Set(shikigami, "skillType", SKILL.SHIKIGAMI);
            var ogi = Child<CoolTime>(ui, "ogi");
            Set(ogi, "skillType", SKILL.OGI);
            ui.shikigami = shikigami;
            ui.ogi = ogi;
            Engine.Fill(ui.gameObject, true);
            foreach (var cool in new[] { shikigami, ogi }) Set(cool, "coolTime", 20f);
            Score(ui.totalScoreDisplay);
            Set(ui.playerLife, "maxLife", 3);
            ui.imgShikigamiTigerAttack.gameObject.SetActive(false);
            var production = ui.startEndProduction;
            Set(production, "coolTime", 1f);
            Set(production, "sliderBase", null, o => ((GameObject)o).SetActive(false));
            Set(production, "endObj", null, o => ((GameObject)o).SetActive(false));
            foreach (var f in new[] { "clearImage", "failedImage", "clearFrame1", "clearFrame2" })
                Set(production, f, null, o => ((Component)o).gameObject.SetActive(false));
            Set(production, "tapButton", null, b =>
            {
                ((Button)b).gameObject.SetActive(false);
                ((Button)b).onClick.AddListener(ui.OnPushResult);
            });
            Set(ui.bossProduction, "bossObj", null, o => ((GameObject)o).SetActive(false));
            ui.bossLife.gameObject.SetActive(false);
        }

        /// <summary>A score display: seven digits drawn from the number atlas.</summary>
        static void Score(ScoreController score)
        {
            Set(score, "inGameMaxDigit", 7);
            Set(score, "atlas", Resources.Load<SpriteAtlas>("Texture/Number"));
        }

        static void BuildMiko(Miko miko)
        {
            miko.transform.position = new Vector3(-22, -8, 0);
            var col = miko.gameObject.AddComponent<BoxCollider2D>();
            col.size = new Vector2(3, 6);
            Set(miko, "colMiko", col);
            var arm = new GameObject("arm").transform;
            arm.SetParent(miko.transform);
            arm.localPosition = new Vector3(0, 1, 0);
            Set(miko, "arm", arm);
            var bow = Child<Bow>(arm, "bow");
            bow.transform.localPosition = new Vector3(1.5f, 0, 0);
            miko.bow = bow;
            Set(miko, "patronPrefab", Resources.Load<GameObject>("Prefabs/PatronPower"));
            Engine.Fill(miko.gameObject, true);
            miko.target.localPosition = new Vector3(0, -2, 0);
            foreach (var f in new[] { "trBowTop", "trBowBottom" })
                Set(bow, f, null, t => ((Transform)t).localPosition = new Vector3(0, f == "trBowTop" ? 2.5f : -2.5f, 0));
            Set(bow, "objSimulateLine", null, o => ((GameObject)o).SetActive(false));
        }

        /// <summary>The arrow: body, trigger box and sprite on its root, tag Arrow, four effects.</summary>
        static void SetupArrow(GameObject p)
        {
            var arrow = p.GetComponent<Arrow>();
            p.tag = "Arrow";
            var body = p.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            var box = p.AddComponent<BoxCollider2D>();
            box.size = new Vector2(2, 0.4f);
            box.isTrigger = true;
            box.enabled = false;
            foreach (var f in new[] { "rd", "colBoxCollider2D", "srArrow", "parent" })
                Set(arrow, f, null, o => Drop((Component)o));
            Set(arrow, "rd", body);
            Set(arrow, "colBoxCollider2D", box);
            Set(arrow, "srArrow", p.AddComponent<SpriteRenderer>());
            Set(arrow, "parent", null);
            p.SetActive(false);
        }

        /// <summary>The enemy: body, capsule and status on its root, entry commands by AppearanceType and
        /// death commands by EnemyType on the root too, an HP bar.</summary>
        static void SetupEnemy(GameObject p)
        {
            var enemy = p.GetComponent<Enemy>();
            p.tag = "Enemy";
            foreach (var f in new[] { "_status", "_movable", "_charachterCollider" })
                Set(enemy, f, null, o => Drop((Component)o));
            var body = p.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            var capsule = p.AddComponent<CapsuleCollider2D>();
            capsule.size = new Vector2(3, 3);
            var movable = p.AddComponent<Movable>();
            Set(movable, "_rd2D", body);
            Set(movable, "_moveForceMultiplier", 3f);
            Set(enemy, "_movable", movable);
            Set(enemy, "_charachterCollider", capsule);
            Set(enemy, "_status", p.AddComponent<EnemyStatus>());
            Set(enemy, "_returnTime", 0.5f);
            var entries = new EnemyCommandBace[] { p.AddComponent<NormalEntry>(), p.AddComponent<FlashEntry>(), p.AddComponent<DigEntry>() };
            var deaths = new EnemyCommandBace[] { p.AddComponent<NormalDead>(), p.AddComponent<ExplosionDead>(), p.AddComponent<ShellDead>() };
            Set(enemy, "_entryCommands", entries);
            Set(enemy, "_deadCommands", deaths);
            Set(p.GetComponent<EnemyStatus>(), "_hpIndeicate", Child<EnemyHpIndicate>(p.transform, "hp"));
            Set(p.GetComponent<ShellDead>(), "_rb2D", body);
            Engine.Fill(p, false);
            Set(deaths[2], "_arrow", null, o => ((GameObject)o).SetActive(false));
            Set(entries[0], "_duration", 0.5f);
            Set(entries[1], "_waitTime", 0.5f);
            Set(entries[2], "_duration", 0.5f);
            Set(entries[2], "_endValue", 2f);
            Set(entries[2], "_waitTime", 0.5f);
            Set(deaths[0], "_duration", 0.5f);
            Set(deaths[1], "_duration", 0.5f);
            foreach (var (f, v) in new[] { ("_duration", 0.5f), ("_rotateSpeed", 0.05f), ("_angle", 6f), ("_Force", 25f), ("_deleteTime", 3f), ("_shotTime", 2f) })
                Set(deaths[2], f, v);
            p.SetActive(false);
        }

        /// <summary>The blast of a bursting enemy: a growing trigger circle on its root, tag Explosion; it kills
        /// the enemies it reaches.</summary>
        static void SetupExplosion(GameObject p)
        {
            var explosion = p.GetComponent<Explosion>();
            p.tag = "Explosion";
            Set(explosion, "_collider2d", null, o => Drop((Component)o));
            var circle = p.AddComponent<CircleCollider2D>();
            circle.radius = 0.5f;
            circle.isTrigger = true;
            Set(explosion, "_collider2d", circle);
            explosion._speed = 10;
            explosion._range = 3;
            explosion._damage = 1;
            explosion._velocity = 5;
        }

        static void Prefab<T>(ComponentPool<T> pool, string path) where T : Component
        {
            pool.prefabObject = Resources.Load<GameObject>(path);
            pool.prefabComponent = pool.prefabObject.GetComponent<T>();
        }

        /// <summary>Takes a child that Fill made out of a prefab asset.</summary>
        static void Drop(Component c)
        {
            if (c != null) c.transform.SetParent(null);
        }

        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }
    }

    /// <summary>Stand-in for Miko's animator controllers (art): "idle" is the entry state, one-shot motions
    /// go back to idle when their clip ends, and the looping motions' triggers go to their state.</summary>
    public class MikoAnimatorGraph : MonoBehaviour
    {
        void Update()
        {
            var player = PlayerController.Instance;
            if (player == null) return;
            foreach (var animator in player.GetComponentsInChildren<Animator>(true))
            {
                if (!animator.enabled) continue;
                var state = animator.GetCurrentStateName(0);
                foreach (var m in MikoMotion.dicMotionData.Values)
                    if (m.isLoop && animator.ConsumeTrigger(m.animationName)) animator.Play(m.animationName);
                if (state == null || (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1
                    && MikoMotion.dicMotionData.Values.Any(m => !m.isLoop && m.animationName == state)))
                    animator.Play(MikoMotion.dicMotionData[MikoMotion.MotionType.IDLE].animationName);
            }
        }
    }
}
