/*
 * Tests a stage's wave, damage and clear rules in the game scene by calling StageManager and Enemy
 * methods directly. StageManager's private wave queue and latest wave are read by reflection.
 * Until advances frames and fires any enemy waiting as a shell; Kill waits for enemies to finish
 * entering, then deals each its remaining HP. The first test covers boosted arrow damage, kill
 * score and gauge rates, and the clear condition. The second seeds the random draw that inserts a
 * wave, then checks burst and shell kills and that the boss waits until no wave is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules a stage rests on, driven in a built game scene through StageManager's and Enemy's own methods.</summary>
    public class GameRuleTests
    {
        static StageManager Stage => StageManager.Instance;

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null, and the
        /// call then throws.
        /// </summary>
        internal static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>The wave ids still queued.</summary>
        static int[] Queue() => Field<List<Master.WaveInfo>>(Stage, "_waveDataList").Select(w => w.WaveId).ToArray();

        /// <summary>
        /// The most recently spawned wave; earlier waves may still be active while it plays.
        /// </summary>
        static WaveController Latest => Field<WaveController>(Stage, "_currentLastWave");

        static Enemy[] Enemies(WaveController wave) => wave.GetComponentsInChildren<Enemy>();

        static int[] Ids(WaveController wave) => Enemies(wave).Select(e => Field<int>(e, "enemyId")).ToArray();

        static Enemy.EnemyState StateOf(Enemy e) => e.State.GetCurrentState();

        /// <summary>Runs frames until done; a shell waiting to be shot is shot, as an arrow on it does, unless launch is off.</summary>
        static void Until(TestGame game, Func<bool> done, bool launch = true)
        {
            game.Until(() =>
            {
                // Setting IsShot on PreShell enemies stands in for an arrow hit; with launch off
                // they are left to act by themselves.
                if (launch) foreach (var e in UnityEngine.Object.FindObjectsOfType<Enemy>()) if (e.CompareTag("PreShell")) e.IsShot = true;
                return done();
            }, "the waves' state");
        }

        /// <summary>Once they have come in, deals each enemy its remaining HP.</summary>
        static void Kill(TestGame game, params Enemy[] enemies)
        {
            // Only enemies in MOVE or WAIT take damage, so enemies already dying are not hit or
            // counted twice.
            Until(game, () => enemies.All(e => StateOf(e) != Enemy.EnemyState.ENTRY));
            foreach (var e in enemies)
                if (StateOf(e) == Enemy.EnemyState.MOVE || StateOf(e) == Enemy.EnemyState.WAIT) e.TakeDamage(e.Status.Hp);
        }

        static void Play(TestGame game, int map, int difficulty)
        {
            GameTests.OpenStage(game, map);
            GameTests.StartStage(game, difficulty);
            Until(game, () => GameTests.State == GameState.GAME_PLAYING);
        }

        [Fact]
        public void AFoxBoostedArrowHitAndAKillPayTheirRatesAndTheStageClearsOnlyWithTheQueueEmptyAndNoWaveLeft()
        {
            using var game = new TestGame();
            Play(game, 0, 0);
            var first = Latest;
            // The first wave's enemy ids, in child order, are 2, 3, 1.
            Assert.Equal(new[] { 2, 3, 1 }, Ids(first));
            var enemies = Enemies(first);
            Until(game, () => enemies.All(e => StateOf(e) == Enemy.EnemyState.MOVE));

            Miko.Instance.ChangeMikoAttackState(Miko.ChangeAttackType.UP);
            // After the UP change the attack is 15.
            Assert.Equal(15, Miko.Instance.CurrentAttack);
            var hp = enemies.Select(e => e.Status.Hp).ToArray();
            // Up to three shots are fired at the middle enemy, stopping as soon as any HP changes,
            // so a miss is retried.
            for (int i = 0; i < 3 && enemies.Select(e => e.Status.Hp).SequenceEqual(hp); i++)
                GameTests.Shoot(game, enemies[1].transform.position + new Vector3(-1.5f, 0));
            // The middle enemy drops from 16 to 1 (16 − 15), and the other two are untouched.
            Assert.Equal(new[] { 14, 1, 10 }, enemies.Select(e => e.Status.Hp));
            Assert.Equal(1, GameController.Instance.gameScore.ArrowHitCount);
            Until(game, () => enemies[1].Status.HpIndeicate.LifeCurrentAmount == 1);
            Assert.Equal(16, enemies[1].Status.MaxHp);

            var gauge = GameController.Instance.gameUIController.shikigami;
            float time = Field<float>(gauge, "time");
            // 10 damage kills the id-1 enemy. The asserts expect PREDEAD, a total score of 45, a
            // kill count at index 0, and the shikigami gauge time multiplied by 1.05.
            enemies[2].TakeDamage(10);
            Assert.Equal(Enemy.EnemyState.PREDEAD, StateOf(enemies[2]));
            Assert.Equal(45, GameController.Instance.totalScore);
            Assert.Equal(new[] { 1, 0, 0 }, GameController.Instance.gameScore.EnemyDethCount.Take(3));
            Assert.Equal(time * 1.05f, Field<float>(gauge, "time"), 4);

            // The two remaining queued waves are each killed as they arrive, while the first wave
            // is kept alive.
            Until(game, () => Queue().Length == 2);
            foreach (var left in new[] { 1, 0 })
            {
                Kill(game, Enemies(Latest));
                Until(game, () => Queue().Length == left);
            }
            var last = Latest;
            Kill(game, Enemies(last));
            Until(game, () => !last.gameObject.activeSelf);
            game.Run("wait 0.1");
            // With the queue empty and the last wave gone, the first wave still being active keeps
            // the play going. The stage clears only once that wave is killed as well.
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(GameState.GAME_PLAYING, GameTests.State);
            Kill(game, Enemies(first));
            Until(game, () => GameTests.State != GameState.GAME_PLAYING);
            Assert.Equal(GameState.RESULT_CLEAR_PRODUCT, GameTests.State);
        }

        [Fact]
        public void ADrawnRandomWaveGoesMidQueueBurstsAndShellsKillAndTheBossWaitsUntilNoWaveIsLeft()
        {
            using var game = new TestGame();
            Play(game, 2, 1);
            // Map 2 at difficulty 1 is stage 10.
            Assert.Equal(10, GameManager.Instance.StageID);
            foreach (var (draw, queue) in new[] { (50, new[] { 202, 203, 204, 205, 601 }), (49, new[] { 202, 206, 203, 204, 205, 601 }) })
            {
                // Searches for the first seed whose first Range(0, 100) gives draw, then reseeds
                // with it. Per the asserted queues, a draw of 50 leaves the queue as it was, and
                // 49 puts wave 206 in second place.
                int seed = Enumerable.Range(0, 1000).First(s => { UnityEngine.Random.InitState(s); return UnityEngine.Random.Range(0, 100) == draw; });
                UnityEngine.Random.InitState(seed);
                Stage.StartWave();
                Assert.Equal(queue, Queue());
            }
            // Reseeding from the tick count keeps the rest of the play off the fixed seed.
            UnityEngine.Random.InitState(Environment.TickCount);
            Kill(game, UnityEngine.Object.FindObjectsOfType<Enemy>());
            Until(game, () => Queue().Length == 5);
            Assert.Equal(new[] { 4, 5, 6, 1 }, Ids(Latest));
            var e = Enemies(Latest);
            Until(game, () => e.All(x => StateOf(x) == Enemy.EnemyState.MOVE));
            var kills = GameController.Instance.gameScore.EnemyDethCount.ToArray();
            // Killing e[0] (id 4) also kills e[3] (id 1): the kill counts rise by 1 at indexes 0
            // and 3, while e[1] keeps moving.
            Kill(game, e[0]);
            Until(game, () => StateOf(e[3]) != Enemy.EnemyState.MOVE);
            Assert.Equal(new[] { 1, 0, 0, 1, 0 }, GameController.Instance.gameScore.EnemyDethCount.Zip(kills, (n, k) => n - k).Take(5));
            Assert.Equal(Enemy.EnemyState.MOVE, StateOf(e[1]));
            Kill(game, e);

            Until(game, () => Queue().Length == 4);
            Assert.Equal(new[] { 6, 1, 6 }, Ids(Latest));
            e = Enemies(Latest);
            Kill(game, e[0]);
            // Killed, the id-6 enemy becomes PreShell. With launch off it turns into a Shell by
            // itself and ends in PREDEAD.
            Assert.Equal("PreShell", e[0].tag);
            Until(game, () => e[0].CompareTag("Shell"), false);
            Assert.Equal(Enemy.EnemyState.PREDEAD, StateOf(e[0]));
            Kill(game, e);
            Until(game, () => Queue().Length == 3);
            Assert.Equal(new[] { 5, 6, 1, 3 }, Ids(Latest));
            Kill(game, Enemies(Latest));
            Until(game, () => Queue().Length == 2);
            Assert.Equal(new[] { 6, 1, 3, 4, 5 }, Ids(Latest));
            // This wave is kept alive while the next one is played, and launch stays off for it.
            var held = Latest;

            Until(game, () => Queue().Length == 1, false);
            var last = Latest;
            Kill(game, Enemies(last));
            Until(game, () => !last.gameObject.activeSelf);
            game.Run("wait 0.1");
            // Wave 601 is still queued, but with the held wave active the play goes on. Once it is
            // killed, the boss appearance follows.
            Assert.Equal(new[] { 601 }, Queue());
            Assert.Equal(GameState.GAME_PLAYING, GameTests.State);
            Kill(game, Enemies(held));
            Until(game, () => GameTests.State != GameState.GAME_PLAYING);
            Assert.Equal(GameState.BOSS_APPEARANCE_UI, GameTests.State);
        }
    }
}
