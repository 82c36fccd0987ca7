using System.Linq;
using TALLENEX.Debug;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BossTests
    {
        static GameState State => GameController.Instance.gameState.GetCurrentState();

        /// <summary>A new user (rank 1: arrows of 10) with the stories read and the stage opened (debug grant), logged in
        /// again, started on the stage of that map button and difficulty button.</summary>
        static TestGame BossStage(int stageId, int map, int difficulty)
        {
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                foreach (var id in new[] { 200, 1, 2, 3 }) Api.CallNovelReadEndApi(id);
                DebugApi.CallDebuGetStageApi(false, stageId);
                first.Run("wait 0.5");
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            game.Run("wait 5", "call TitleController.TapStart", "wait 2");
            for (int i = 0; i < 40 && Object.FindObjectsOfType<MenuController>().Length == 0; i++) game.Run("wait 0.25");
            game.Run("wait 1", "call MenuController.OnPushStage " + map, "wait 0.5");
            GameTests.StartStage(game, difficulty);
            return game;
        }

        /// <summary>Setup: the normal waves (played in GameTests) go down through the enemies' own damage, until the boss production.</summary>
        static void ClearNormalWaves(TestGame game)
        {
            for (int i = 0; i < 480 && State != GameState.BOSS_APPEARANCE_UI; i++)
            {
                foreach (var e in Object.FindObjectsOfType<Enemy>().Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE || e.State.GetCurrentState() == Enemy.EnemyState.WAIT))
                    e.TakeDamage(999);
                game.Run("wait 0.25");
            }
        }

        static Boss Boss => Object.FindObjectOfType<Boss>();
        static int Hp => Boss.GetComponent<EnemyStatus>().Hp;
        static float Bar => Boss.GetComponent<EnemyStatus>().HpIndeicate.LifeCurrentAmount;

        /// <summary>Shoots at the weak point (the eye opened first when it has one) until the arrow lands or misses.</summary>
        static void ShootWeak(TestGame game, string name)
        {
            if (Boss is FirstBoy) game.Run("call FirstBoy.ReceiveAnimationOppenEye");
            int hp = Hp;
            GameTests.Shoot(game, Object.FindObjectOfType<WeakCollision>().transform.position);
            for (int i = 0; i < 12 && Hp == hp; i++) game.Run("wait 0.05");
        }

        /// <summary>Once Miko's encounter motion is over (she shoots only from idle), the boss's entry events; its exit starts the play.</summary>
        static void Enter(TestGame game, string name)
        {
            for (int i = 0; i < 20 && Boss == null; i++) game.Run("wait 0.5");
            Assert.Equal(global::Boss.State.IDLE, Boss.CurrentState);
            for (int i = 0; i < 60 && PlayerController.Instance.animator.GetCurrentStateName(0) != "idle"; i++) game.Run("wait 0.1");
            game.Run("call " + name + ".ReceiveAnimationSetState ENTRY", "wait 0.1", "call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.Equal(GameState.GAME_PLAYING, State);
        }

        /// <summary>Brings the boss down to one arrow's worth by its own damage (no weak hit), then the killing arrow on the
        /// weak point and the death events: the wave is released.</summary>
        static void Defeat(TestGame game, string name)
        {
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            Boss.TakeDamage(Boss.GetComponent<EnemyStatus>().Hp - 1);
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.1");
            for (int i = 0; i < 3 && Boss.CurrentState != global::Boss.State.DEAD; i++) ShootWeak(game, name);
            Assert.Equal(global::Boss.State.DEAD, Boss.CurrentState);
            Assert.True(Hp <= 0);
            game.Run("wait 0.5", "call " + name + ".ReceiveAnimationDeadEffect", "call " + name + ".ReceiveAnimationDeadItem", "call " + name + ".ReceiveAnimationExitDead", "wait 0.5");
        }

        /// <summary>Back to WAIT by the animation events: a charge runs its course to the skill, a fan (the Braggart's
        /// storm) to its end.</summary>
        static void Settle(TestGame game, string name)
        {
            if (Boss.CurrentState == global::Boss.State.CHARGE)
            {
                game.Run("call " + name + ".ReceiveAnimationStartCharge");
                Until(game, Boss is Demon ? global::Boss.State.RUSH : global::Boss.State.SKILL, 5);
            }
            if (Boss.CurrentState == global::Boss.State.FUN) game.Run("call Braggart.ReceiveAnimationStartFun", "wait 4.2", "call Braggart.ReceiveAnimationExitFun");
            game.Run("call " + name + ".ReceiveAnimationSetState WAIT", "wait 0.05");
        }

        /// <summary>Until the boss is in that state (at most seconds).</summary>
        static void Until(TestGame game, global::Boss.State state, double seconds = 4)
        {
            for (double t = 0; t < seconds && Boss.CurrentState != state; t += 0.1) game.Run("wait 0.1");
            Assert.Equal(state, Boss.CurrentState);
        }

        /// <summary>The stage ending with that boss played from its normal waves to the boss's entry.</summary>
        static TestGame ToBoss(int stageId, int map, string name)
        {
            var game = BossStage(stageId, map, 1);
            game.Run("wait 4");
            ClearNormalWaves(game);
            Assert.Contains("bossObj", game.Run("wait 0.5", "screen"));
            game.Run("wait 4.5");
            Assert.Equal(GameState.BOSS_APPEARANCE_OBJECT, State);
            Enter(game, name);
            return game;
        }

        /// <summary>Weak-point arrows (the boss settled in WAIT before each) lower the HP bar until it flinches; once dead
        /// and its exit event called, the stage clears and the result shows.</summary>
        static void FlinchAndDefeat(TestGame game, string name)
        {
            int max = Hp;
            for (int i = 0; i < 24 && Boss.CurrentState != global::Boss.State.FLINCH; i++)
            {
                Settle(game, name);
                ShootWeak(game, name);
            }
            Assert.Equal(global::Boss.State.FLINCH, Boss.CurrentState);
            Assert.True(Hp < max);
            Assert.True(Bar < max);
            Defeat(game, name);
            for (int i = 0; i < 10 && State != GameState.RESULT_CLEAR_PRODUCT; i++) game.Run("wait 0.3");
            Assert.Equal(GameState.RESULT_CLEAR_PRODUCT, State);
            Assert.Contains("clearImage", game.Run("wait 1", "screen"));
            Assert.Contains("ModalResult", game.Run("call GameUIController.OnPushResult", "wait 8", "screen"));
        }

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void WeakHitsPastTheFlinchCountFlinchTheFlinchZoneTakesArrowsAtOnePointTwoElseAHundredthAndBelowThirtyPercentTheChargeIsThePinchOneWhoseSummonsGoWhenKilled()
        {
            using var game = BossStage(17, 4, 0);
            Enter(game, "FirstBoy");
            var boy = Boss;
            var status = boy.GetComponent<EnemyStatus>();
            Assert.Equal(3, Master.Boss.Instance.GetBoss(8).FlinchCount);
            boy.TakeDamage(1);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.WAIT, boy.CurrentState);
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
            game.Run("wait 0.5");
            Assert.Equal(195 - (int)(attack * 1.2f), status.Hp);
            game.Run("call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.05");
            int hp = status.Hp;
            GameTests.Shoot(game, body.transform.position);
            game.Run("wait 0.5");
            Assert.Equal(hp - (int)(attack * 0.01f), status.Hp);
            Assert.Contains(Object.FindObjectsOfType<Arrow>(), a => a.IsFlip);

            var animator = Field<Animator>(boy, "_animator");
            boy.RequestChangeState(global::Boss.State.CHARGE);
            game.Run("wait 0.05");
            Assert.Contains("NormalCharge", animator.GetSetTriggers());
            boy.TakeDamage(status.Hp - 59);
            game.Run("wait 0.05");
            Assert.Equal(global::Boss.State.FLINCH, boy.CurrentState);
            game.Run("call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.05");
            animator.ConsumeTrigger("NormalCharge");
            boy.RequestChangeState(global::Boss.State.CHARGE);
            game.Run("wait 0.05");
            Assert.Contains("PinchCharge", animator.GetSetTriggers());
            Assert.DoesNotContain("NormalCharge", animator.GetSetTriggers());
            game.Run("call FirstBoy.ReceiveAnimationStartSkill", "wait 1.2");
            var summons = Field<System.Collections.Generic.List<Enemy>>(boy, "_enemylist");
            Assert.Equal(3, summons.Count);
            for (int i = 0; i < 30 && summons.Any(e => e.State.GetCurrentState() == Enemy.EnemyState.ENTRY); i++) game.Run("wait 0.1");
            foreach (var e in summons) e.TakeDamage(999);
            Assert.DoesNotContain("No WaveController", game.Run("wait 3"));
            Assert.All(summons, e => Assert.False(e.gameObject.activeSelf));
        }

        [Fact]
        public void FirstBoyEntersThrowsAtMikoFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(2, 0, "FirstBoy");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call FirstBoy.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<HitotsumeItem>());
            game.Run("wait 3.6", "call FirstBoy.ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.True(Miko.Instance.hp < 3);
            FlinchAndDefeat(game, "FirstBoy");
        }

        [Fact]
        public void WaterDemonThrowsKappaItemsAtMikoFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(6, 1, "WaterDemon");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call WaterDemon.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<KappaItem>());
            game.Run("wait 3.5", "call WaterDemon.ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.True(Miko.Instance.hp < 3);
            FlinchAndDefeat(game, "WaterDemon");
        }

        [Fact]
        public void MouthCleftWomanThrowsKuchisakeItemsAtMikoFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(10, 2, "MouthCleftWoman");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call MouthCleftWoman.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<KuchisakeItem>());
            game.Run("wait 3.5", "call MouthCleftWoman.ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.True(Miko.Instance.hp < 3);
            FlinchAndDefeat(game, "MouthCleftWoman");
        }

        [Fact]
        public void BraggartsStormTurnsArrowsBackItsLeavesHitMikoItFlinchesAfterWeakHitsAndItsDefeatClearsTheStage()
        {
            using var game = ToBoss(14, 3, "Braggart");
            Until(game, global::Boss.State.FUN, 5);
            int hp = Hp;
            game.Run("call Braggart.ReceiveAnimationStartFun", "wait 0.1");
            ShootWeak(game, "Braggart");
            Assert.Equal(hp, Hp);
            Assert.Contains(Object.FindObjectsOfType<Arrow>(), a => a.IsFlip);
            game.Run("wait 3.5", "call Braggart.ReceiveAnimationExitFun", "call Braggart.ReceiveAnimationSetState WAIT");
            for (int i = 0; i < 50 && Boss.CurrentState != global::Boss.State.ATTACK; i++) { Settle(game, "Braggart"); game.Run("wait 0.1"); }
            Assert.Equal(global::Boss.State.ATTACK, Boss.CurrentState);
            game.Run("call Braggart.ReceiveAnimationAttack", "wait 0.1");
            Assert.NotEmpty(Object.FindObjectsOfType<TenguItem>());
            game.Run("wait 3.5", "call Braggart.ReceiveAnimationSetState WAIT", "wait 0.1");
            Assert.True(Miko.Instance.hp < 3);
            FlinchAndDefeat(game, "Braggart");
        }

        [Fact]
        public void TheMap5StagesBossesComeOneAfterTheOtherThenTheDemonsCloudAndSummonsComeItFlinchesAndItsDefeatClearsTheStage()
        {
            using var game = BossStage(17, 4, 0);
            foreach (var (name, next) in new[] { ("FirstBoy", GameState.BOSS_NOMAL_APPEARANCE), ("WaterDemon", GameState.BOSS_APPEARANCE_UI) })
            {
                Enter(game, name);
                Defeat(game, name);
                Assert.Equal(next, State);
            }
            Assert.Contains("bossObj", game.Run("wait 0.5", "screen"));
            game.Run("wait 4.5");
            Enter(game, "Demon");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call Demon.ReceiveAnimationAttack", "wait 0.1");
            Assert.Contains(Object.FindObjectsOfType<Lightning>(), l => l.gameObject.activeInHierarchy);
            game.Run("call Demon.ReceiveAnimationSetState WAIT", "wait 0.1");
            Until(game, global::Boss.State.ATTACK);
            game.Run("call Demon.ReceiveAnimationAttack", "wait 0.1");
            Assert.Single(Field<System.Collections.Generic.List<Enemy>>(Boss, "_enemyList"));
            game.Run("wait 2", "call Demon.ReceiveAnimationSetState WAIT");
            Assert.True(Miko.Instance.hp < 3);
            FlinchAndDefeat(game, "Demon");
        }
    }
}
