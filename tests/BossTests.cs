/*
 * Drives whole boss fights through the TestGame harness, which runs text commands such as "call
 * Name.Method arg", "wait seconds" and "screen" against the running game. BossStage prepares a
 * user in one session, then plays in a second session on the same data path. Each test steps the
 * boss's state machine forward by calling the animation-event receivers that its clips would fire.
 * The Boss, Hp and Bar properties search the scene on every read, so they follow whichever boss is
 * live as one replaces another. Enter must come before any shooting, and Defeat or FlinchAndDefeat
 * ends a fight.
 */
using System.Linq;
using TALLENEX.Debug;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BossTests
    {
        /// <summary>
        /// Read afresh on every access, so loops that poll it see the game state change as time is
        /// advanced.
        /// </summary>
        static GameState State => GameController.Instance.gameState.GetCurrentState();

        /// <summary>A new user (rank 1: arrows of 10) with the stories read and the stage opened (debug grant), logged in
        /// again, started on the stage of that map button and difficulty button.</summary>
        static TestGame BossStage(int stageId, int map, int difficulty)
        {
            string dataPath;
            // The first session is disposed before the second opens the same data path, so the
            // relogin reads only what the first one saved. Only the stage grant goes through
            // Request, which waits for its callback.
            using (var first = new TestGame())
            {
                first.ToMenu();
                foreach (var id in new[] { 200, 1, 2, 3 }) Api.CallNovelReadEndApi(id);
                first.Request(cb => DebugApi.CallDebuGetStageApi(false, stageId, cb));
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            game.Relogin();
            GameTests.OpenMap(game, map);
            GameTests.StartStage(game, difficulty);
            return game;
        }

        /// <summary>Setup: the normal waves (played in GameTests) go down through the enemies' own damage, until the boss production.</summary>
        static void ClearNormalWaves(TestGame game)
        {
            game.Until(() =>
            {
                // Each poll hits every enemy that is moving or waiting. Enemies still in their
                // entry are left for a later poll, and the loop ends only once the boss production
                // state is reached.
                foreach (var e in Object.FindObjectsOfType<Enemy>().Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE || e.State.GetCurrentState() == Enemy.EnemyState.WAIT))
                    e.TakeDamage(999);
                return State == GameState.BOSS_APPEARANCE_UI;
            }, "the boss production", 240);
        }

        /// <summary>
        /// Each of these looks the boss up again. Hp and Bar therefore need a boss in the scene, or
        /// the lookup yields null before the component access.
        /// </summary>
        static Boss Boss => Object.FindObjectOfType<Boss>();
        static int Hp => Boss.GetComponent<EnemyStatus>().Hp;
        static float Bar => Boss.GetComponent<EnemyStatus>().HpIndeicate.LifeCurrentAmount;

        /// <summary>Shoots at the weak point (the eye opened first when it has one) until the arrow lands or misses.</summary>
        static void ShootWeak(TestGame game, string name)
        {
            // FirstBoy's eye is opened through its animation event before aiming, so the weak
            // point is there to hit.
            if (Boss is FirstBoy) game.Run("call FirstBoy.ReceiveAnimationOppenEye");
            int hp = Hp;
            GameTests.Shoot(game, Object.FindObjectOfType<WeakCollision>().transform.position);
            // Polls in 0.05-second game steps until the HP changes or three seconds of real time,
            // measured by the stopwatch, have passed. A missed arrow simply ends the wait without
            // failing.
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); Hp == hp && clock.Elapsed.TotalSeconds < 3;) game.Run("wait 0.05");
        }

        /// <summary>Once Miko's encounter motion is over (she shoots only from idle), the boss's entry events; its exit starts the play.</summary>
        static void Enter(TestGame game, string name)
        {
            game.Until(() => Boss != null, name);
            // A boss that has just spawned must still be IDLE. Its entry is then driven by the two
            // state events below.
            Assert.Equal(global::Boss.State.IDLE, Boss.CurrentState);
            // Waiting for Miko's idle clip first makes sure that later shots are not swallowed by
            // her encounter motion.
            game.Until(() => PlayerController.Instance.animator.GetCurrentStateName(0) == "idle", "Miko's idle");
            // The ENTRY then WAIT events stand in for the boss's entry clip. Once they have run,
            // the stage must be back in GAME_PLAYING.
            game.Run("call " + name + ".ReceiveAnimationSetState ENTRY", "wait 0.1", "call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.Equal(GameState.GAME_PLAYING, State);
        }

        /// <summary>Brings the boss down to one arrow's worth by its own damage (no weak hit; a charge due runs its course
        /// first), then the killing arrow on the weak point and the death events: the wave is released.</summary>
        static void Defeat(TestGame game, string name)
        {
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            // A charge or fan already under way is run to its end first, so the damage below lands
            // on a boss in WAIT.
            Settle(game, name);
            // Leaves exactly one HP: for example, 200 HP takes 199, leaving 1, so any weak-point
            // hit kills the boss.
            Boss.TakeDamage(Boss.GetComponent<EnemyStatus>().Hp - 1);
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            // Up to three shots, because ShootWeak gives up after three seconds if an arrow
            // misses.
            for (int i = 0; i < 3 && Boss.CurrentState != global::Boss.State.DEAD; i++) ShootWeak(game, name);
            Assert.Equal(global::Boss.State.DEAD, Boss.CurrentState);
            Assert.True(Hp <= 0);
            // The death events fire in the same order the death clip would fire them: effect,
            // item, then exit, which releases the wave.
            game.Run("wait 0.5", "call " + name + ".ReceiveAnimationDeadEffect", "call " + name + ".ReceiveAnimationDeadItem", "call " + name + ".ReceiveAnimationExitDead", "wait 0.5");
        }

        /// <summary>Back to WAIT by the animation events: a charge runs its course to the skill, a fan (the Braggart's
        /// storm) to its end.</summary>
        static void Settle(TestGame game, string name)
        {
            if (Boss.CurrentState == global::Boss.State.CHARGE)
            {
                game.Run("call " + name + ".ReceiveAnimationStartCharge");
                // A charge leads the Demon into RUSH and every other boss into SKILL. The test
                // waits for that state before forcing WAIT.
                Until(game, Boss is Demon ? global::Boss.State.RUSH : global::Boss.State.SKILL);
            }
            // The 4.2-second wait lets the fan run before its exit event is sent.
            if (Boss.CurrentState == global::Boss.State.FUN) game.Run("call Braggart.ReceiveAnimationStartFun", "wait 4.2", "call Braggart.ReceiveAnimationExitFun");
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.05");
        }

        static void Until(TestGame game, global::Boss.State state) => game.Until(() => Boss.CurrentState == state, state.ToString());

        /// <summary>Runs the boss's attack until it hits Miko (thrown items that all missed are thrown again), then its
        /// clip's end.</summary>
        static void HitMiko(TestGame game, string name, bool rethrow = true)
        {
            game.Until(() =>
            {
                // A hit is recognised once Miko's hp drops below 3.
                if (Miko.Instance.hp < 3) return true;
                // When no thrown item is active, because all of them missed or none were thrown,
                // the boss is made to throw again if it is still attacking. Otherwise it is
                // settled so that it can return to an attack.
                if (rethrow && !Object.FindObjectsOfType<ItemBase>().Any(i => i.gameObject.activeInHierarchy))
                {
                    if (Boss.CurrentState == global::Boss.State.ATTACK) game.Run("call " + name + ".ReceiveAnimationAttack");
                    else Settle(game, name);
                }
                return false;
            }, "a hit on Miko");
            // Forces WAIT so the next helper starts from a known state.
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
        }

        /// <summary>The stage ending with that boss played from its normal waves to the boss's entry.</summary>
        static TestGame ToBoss(int stageId, int map, string name)
        {
            var game = BossStage(stageId, map, 1);
            ClearNormalWaves(game);
            // Waits for "bossObj" to show in the screen dump before waiting on the appearance
            // state.
            game.Until("bossObj");
            game.Until(() => State == GameState.BOSS_APPEARANCE_OBJECT, "the boss's appearance");
            Enter(game, name);
            return game;
        }

        /// <summary>Weak-point arrows (the boss settled in WAIT before each) lower the HP bar until it flinches (unless
        /// another test covers that); once dead and its exit event called, the stage clears and the result shows.</summary>
        static void FlinchAndDefeat(TestGame game, string name, bool flinch = true)
        {
            // The starting HP serves as the baseline for both the loop's exit test and the bar
            // check that follows.
            int max = Hp;
            game.Until(() =>
            {
                Settle(game, name);
                ShootWeak(game, name);
                // With flinch off, the first HP drop ends the loop, for a boss whose flinch
                // another test covers.
                return flinch ? Boss.CurrentState == global::Boss.State.FLINCH : Hp < max;
            }, "the flinch", 180);
            Assert.True(Hp < max);
            Assert.True(Bar < max);
            // A fill shown as 0 followed by two decimals on either the sprite or the image form of
            // the bar means the bar is drawn below full.
            game.Until(s => System.Text.RegularExpressions.Regex.IsMatch(s, @"(_lifeRenderer \[SpriteRenderer\]|_lifeImage \[Image\]) fill=0\.\d\d"), "the HP bar falling on the screen");
            Defeat(game, name);
            game.Until(() => State == GameState.RESULT_CLEAR_PRODUCT, "the clear");
            game.Until("clearImage");
            // Pressing the result button on the clear screen is what brings up the result modal.
            game.Run("call GameUIController.OnPushResult");
            game.Until("ModalResult");
        }

        /// <summary>
        /// Reads a private field by name through GameRuleTests, so the tests can reach the boss's
        /// animator and summon list.
        /// </summary>
        static T Field<T>(object o, string name) => GameRuleTests.Field<T>(o, name);

        [Fact]
        public void WeakHitsPastTheFlinchCountFlinchTheFlinchZoneTakesArrowsAtOnePointTwoElseAHundredthAndBelowThirtyPercentTheChargeIsThePinchOneWhoseSummonsGoWhenKilled()
        {
            using var game = BossStage(17, 4, 0);
            Enter(game, "FirstBoy");
            var boy = Boss;
            var status = boy.GetComponent<EnemyStatus>();
            // FirstBoy's master entry, boss 8, sets the flinch count to three.
            Assert.Equal(3, Master.Boss.Instance.GetBoss(8).FlinchCount);
            // A hit without the weak flag builds no flinch: the boss stays in WAIT.
            boy.TakeDamage(1);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.WAIT, boy.CurrentState);
            // The first three weak hits each send the boss to DAMAGE and are then cleared back to
            // WAIT. The fourth, one past the count, brings on FLINCH. Five one-point hits leave
            // 195.
            for (int i = 0; i < 3; i++)
            {
                boy.TakeDamage(1, true);
                game.Run("wait 0.05");
                Assert.Equal(global::Boss.State.DAMAGE, boy.CurrentState);
                game.Run("call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.05");
            }
            boy.TakeDamage(1, true);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.FLINCH, boy.CurrentState);
            Assert.Equal(195, status.Hp);

            var body = boy.GetComponentsInChildren<FlinchCollision>().First(f => f.name == "body");
            int attack = Miko.Instance.CurrentAttack;
            GameTests.Shoot(game, body.transform.position);
            game.Until(() => status.Hp != 195, "the flinch zone's hit");
            // The flinch zone scales an arrow by 1.2 and truncates. With an attack of 10, (int)12f
            // gives 12 and leaves 183.
            Assert.Equal(195 - (int)(attack * 1.2f), status.Hp);
            game.Run("call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.05");
            int hp = status.Hp;
            GameTests.Shoot(game, body.transform.position);
            game.Until(() => Object.FindObjectsOfType<Arrow>().Any(a => a.IsFlip), "the arrow turned back");
            // Outside the flinch the body turns the arrow back and takes a hundredth. With an
            // attack of 10, (int)0.1f is 0, so the HP does not move.
            Assert.Equal(hp - (int)(attack * 0.01f), status.Hp);

            var animator = Field<Animator>(boy, "_animator");
            boy.RequestChangeState(global::Boss.State.CHARGE);
            game.Run("wait 0.05");
            Assert.Contains("NormalCharge", animator.GetSetTriggers());
            // Leaves 59 HP. The large hit itself brings on a flinch, which is cleared before the
            // next charge.
            boy.TakeDamage(status.Hp - 59);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.FLINCH, boy.CurrentState);
            game.Run("call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.05");
            // Clears the earlier NormalCharge trigger, so the asserts below see only the triggers
            // set by the second charge.
            animator.ConsumeTrigger("NormalCharge");
            boy.RequestChangeState(global::Boss.State.CHARGE);
            game.Run("wait 0.05");
            Assert.Contains("PinchCharge", animator.GetSetTriggers());
            Assert.DoesNotContain("NormalCharge", animator.GetSetTriggers());
            game.Run("call FirstBoy.ReceiveAnimationStartSkill");
            // This holds the boss's own list object, so the waits below see summons added and
            // removed as they happen.
            var summons = Field<System.Collections.Generic.List<Enemy>>(boy, "_enemylist");
            game.Until(() => summons.Count == 3 && summons.All(e => e.State.GetCurrentState() != Enemy.EnemyState.ENTRY), "three summons in");
            foreach (var e in summons) e.TakeDamage(999);
            game.Until(() => summons.All(e => !e.gameObject.activeSelf), "the summons gone");
            // Killing the summons must not make the game log that no WaveController was found.
            Assert.DoesNotContain("No WaveController", game.Output.ToString());
        }

        [Fact]
        public void FirstBoyEntersThrowsAtMikoAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(2, 0, "FirstBoy");
            Until(game, global::Boss.State.ATTACK);
            // The screen dump must show FirstBoy in its PreIdle animator state with an Attack
            // trigger set.
            Assert.Matches(@"FirstBoy\(Clone\) \[[^\n]*pos=\([-\d.]+, [-\d.]+\) state=PreIdle@[\d.]+ triggers=[^\n]*Attack\(0\.\ds\)", game.Run("screen"));
            game.Run("call FirstBoy.ReceiveAnimationAttack", "wait 0.1");
            // The attack event is what spawns the thrown HitotsumeItem objects.
            Assert.NotEmpty(Object.FindObjectsOfType<HitotsumeItem>());
            HitMiko(game, "FirstBoy");
            FlinchAndDefeat(game, "FirstBoy", flinch: false);
        }

        [Fact]
        public void WaterDemonThrowsKappaItemsAtMikoFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(6, 1, "WaterDemon");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call WaterDemon.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<KappaItem>());
            HitMiko(game, "WaterDemon");
            FlinchAndDefeat(game, "WaterDemon");
        }

        [Fact]
        public void MouthCleftWomanThrowsKuchisakeItemsAtMikoFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(10, 2, "MouthCleftWoman");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call MouthCleftWoman.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<KuchisakeItem>());
            HitMiko(game, "MouthCleftWoman");
            FlinchAndDefeat(game, "MouthCleftWoman");
        }

        [Fact]
        public void BraggartsStormTurnsArrowsBackItsLeavesHitMikoItFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(14, 3, "Braggart");
            Until(game, global::Boss.State.FUN);
            int hp = Hp;
            game.Run("call Braggart.ReceiveAnimationStartFun", "wait 0.1");
            ShootWeak(game, "Braggart");
            Assert.Equal(hp, Hp);
            Assert.Contains(Object.FindObjectsOfType<Arrow>(), a => a.IsFlip);
            game.Run("wait 3.5", "call Braggart.ReceiveAnimationExitFun", "call Braggart.ReceiveAnimationSetState WAIT");
            game.Until(() =>
            {
                if (Boss.CurrentState == global::Boss.State.ATTACK) return true;
                Settle(game, "Braggart");
                return false;
            }, "the attack");
            game.Run("call Braggart.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<TenguItem>());
            HitMiko(game, "Braggart");
            FlinchAndDefeat(game, "Braggart");
        }

        [Fact]
        public void TheMap5StagesBossesComeOneAfterTheOtherThenTheDemonsCloudAndSummonsComeItFlinchesAndItsDefeatClearsTheStage()
        {
            using var game = BossStage(17, 4, 0);
            // Stage 17 brings FirstBoy and then WaterDemon, and each defeat leads to the given
            // next state before the Demon's appearance.
            foreach (var (name, next) in new[] { ("FirstBoy", GameState.BOSS_NOMAL_APPEARANCE), ("WaterDemon", GameState.BOSS_APPEARANCE_UI) })
            {
                Enter(game, name);
                Defeat(game, name);
                game.Until(() => State == next, next.ToString());
            }
            game.Until("bossObj");
            Enter(game, "Demon");
            // An arrow's worth of damage off the weak point builds no flinch.
            Boss.TakeDamage(10);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.WAIT, Boss.CurrentState);
            Until(game, global::Boss.State.ATTACK);
            game.Run("call Demon.ReceiveAnimationAttack", "wait 0.1");
            // The Demon's first attack sets off a lightning strike.
            Assert.Contains(Object.FindObjectsOfType<Lightning>(), l => l.gameObject.activeInHierarchy);
            game.Run("call Demon.ReceiveAnimationSetState WAIT", "wait 0.1");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call Demon.ReceiveAnimationAttack", "wait 0.1");
            // The second attack summons exactly one enemy. The field name is spelled as the Demon
            // class has it.
            Assert.Single(Field<System.Collections.Generic.List<Enemy>>(Boss, "_enemyList"));
            // Rethrowing is off because the Demon throws no items, so an empty item list would
            // only repeat its attack.
            HitMiko(game, "Demon", rethrow: false);
            FlinchAndDefeat(game, "Demon");
        }
    }
}
