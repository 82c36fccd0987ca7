/*
 * Tests Miko's skills and the interruptions during play in a started stage. The tests force skill
 * gauges into their charged state and press the skill buttons through GameUIController, then
 * follow enemy states, positions, Miko's attack and the barrier's scale. Cool times are read from
 * the screen dump and from a private field. The first test covers the fan and the pause. The
 * second runs three shikigami in turn. The third covers the continue's rewarded ad, with the ad
 * result overridden and then restored, up to a second death that fails the stage.
 */
using System.Linq;
using TALLENEX.Debug;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class GameSkillTests
    {
        static GameState State => GameController.Instance.gameState.GetCurrentState();
        static GameUIController UI => GameController.Instance.gameUIController;

        /// <summary>
        /// Enemies in WAIT count too, since they stand on the field and can be hit.
        /// </summary>
        static Enemy[] Moving() => Object.FindObjectsOfType<Enemy>()
            .Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE || e.State.GetCurrentState() == Enemy.EnemyState.WAIT).ToArray();

        /// <summary>Plays until a moving enemy is within distance of Miko.</summary>
        static Enemy[] WaitForEnemiesNear(TestGame game, float distance)
        {
            var near = new Enemy[0];
            // near is assigned inside the condition, so it holds the enemies found on the check
            // that ended the wait.
            game.Until(() => (near = Moving().Where(e => Vector3.Distance(e.transform.position, Miko.Instance.transform.position) < distance).ToArray()).Length > 0, "enemies near");
            return near;
        }

        /// <summary>
        /// Reads the fill of the fan's cool-time image from the screen dump, parsed with the
        /// invariant culture so the decimal point is a dot.
        /// </summary>
        static float OgiFill(string screen) =>
            float.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"ogi \[CoolTime\]\n\s+coolTimeImg \[Image\] fill=([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Seconds the shikigami gauge has counted since its cool time began, read from its private
        /// field.
        /// </summary>
        static float CoolTimeElapsed() => GameRuleTests.Field<float>(UI.shikigami, "time");

        static void Until(TestGame game, CoolTime gauge, CoolTime.SkillState state) => game.Until(() => gauge.skillState == state, gauge.name + " " + state);

        [Fact]
        public void TheFanBlowsAwayNearbyEnemiesAndRefillsAndPauseFreezesThePlayUntilClosedOrLeftForTheMenu()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            GameTests.StartStage(game);
            Until(game, UI.ogi, CoolTime.SkillState.CHARGE_COMP);
            var near = WaitForEnemiesNear(game, 10);
            // Skill 2 is the fan: Miko enters SKILL_OGI and is invincible, and the gauge goes into
            // cool time.
            game.Run("call GameUIController.OnPushSkill 2", "wait 0.1");
            Assert.Equal(Miko.MikoState.SKILL_OGI, Miko.Instance.currentMikoState);
            Assert.True(Miko.Instance.isInvincibleTime);
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.ogi.skillState);
            game.Until(() => near.All(e => e.State.GetCurrentState() != Enemy.EnemyState.MOVE), "the near enemies blown away");
            Assert.Equal(1, GameController.Instance.gameScore.OgiUseCount);
            // Blown-away enemies count as kills, so the kill total is at least the number that
            // were near.
            Assert.True(GameController.Instance.gameScore.GetEnemyDethCount() >= near.Length);
            float fill = OgiFill(game.Run("screen"));
            // A rise in the fill on the screen shows the fan's gauge refilling after use.
            game.Until(() => OgiFill(game.Run("screen")) > fill, "the fan's gauge filling on the screen");

            var token = GameManager.Instance.GameToken;
            game.Run("call GameUIController.OnPushPause");
            game.Until("ModalPause");
            Assert.Equal(GameState.GAME_PAUSING, State);
            // While paused, enemy positions must not change for a second and the fan's gauge must
            // stay in cool time.
            var enemies = Moving();
            var at = enemies.Select(e => e.transform.position).ToArray();
            game.Run("wait 1");
            Assert.Equal(at, enemies.Select(e => e.transform.position));
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.ogi.skillState);
            game.Run("call ModalPause.DestroyModal");
            game.Until("ModalPause", false);
            // Closing the pause modal resumes play under a new game token.
            game.Until(() => State == GameState.GAME_PLAYING && token != GameManager.Instance.GameToken, "the play again with a new game token");
            Until(game, UI.ogi, CoolTime.SkillState.CHARGE_COMP);

            // Sending the app to the background and back brings up the pause modal; its scene
            // button 1 leads to the menu.
            game.Run("pause on", "wait 0.5", "pause off");
            game.Until("ModalPause");
            Assert.Equal(GameState.GAME_PAUSING, State);
            game.Run("call ModalPause.OnPushLoadScene 1");
            game.Until(TestGame.Any<MenuController>, "the menu");
        }

        [Fact]
        public void EachShikigamiStopsTimeForItsCutInThenActsByItsType()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            // Shikigami 3 is granted and selected, then saved with a request the test waits on,
            // before the stage starts.
            DebugApi.CallDebugGetShikigamiApi(false, 3);
            GameManager.Instance.UserData.shikigami_id = 3;
            game.Request(cb => Api.CallCustomSaveApi(cb));
            GameTests.StartStage(game);
            GameTests.Playing(game);
            Assert.Equal(3, Shikigami.Instance.ShikigamiInfo.ShikigamiType);
            // Invincibility keeps enemies from ending the play while the three skills run.
            Miko.Instance.isInvincibleTime = true;

            // Tiger: three strikes hit the enemies on the field.
            WaitForEnemiesNear(game, 30);
            // The gauge is forced to charged so the skill can be used without waiting.
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            game.Run("call GameUIController.OnPushSkill 1", "wait 0.1");
            Assert.Equal(GameState.GAME_SKILL_PRODUCT, State);
            Assert.True(GameController.Instance.IsTimeStop);
            var enemies = Moving();
            var at = enemies.Select(e => e.transform.position).ToArray();
            // During the cut-in the state is GAME_SKILL_PRODUCT with time stopped, so enemy
            // positions stay exactly the same.
            game.Run("call ShikigamiCutinProduct.MoveFrameDecoration", "wait 0.5", "call ShikigamiCutinProduct.StopFrameDecoration");
            Assert.Equal(at, enemies.Select(e => e.transform.position));
            // After the blast particle the play resumes, and the banner shows the tiger's
            // description text.
            var banner = game.Run("wait 0.5", "call ShikigamiEntryProduct.StartBlastParticle", "screen");
            Assert.Equal(GameState.GAME_PLAYING, State);
            Assert.Contains("txtShikigamiInfo [Text] text=\"雷の爪で妖をまとめて切り裂く\"", banner);
            int kills = GameController.Instance.gameScore.GetEnemyDethCount();
            game.Run("wait 1.2", "call ShikigamiEntryProduct.PlayIdleAnimation");
            Assert.True(Shikigami.Instance.IsShikigamiActive);
            game.Until(() => GameController.Instance.gameScore.GetEnemyDethCount() > kills, "the tiger's kills");
            Until(game, UI.shikigami, CoolTime.SkillState.COOL_TIME);

            // Fox: the attack rises for the effect time.
            game.Run("call Shikigami.SetShikigamiInfo 1", "wait 1.5");
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            int basic = Miko.Instance.basicAttack;
            game.Run("call GameUIController.OnPushSkill 1");
            // The fox's attack is the basic attack times 1.5, truncated (10 gives 15), and it goes
            // back to the basic value when the effect ends.
            game.Until(() => Miko.Instance.CurrentAttack == (int)(basic * 1.5f), "the fox's attack");
            game.Until(() => Miko.Instance.CurrentAttack == basic, "the attack back");
            Until(game, UI.shikigami, CoolTime.SkillState.COOL_TIME);

            // Carp: the barrier spreads around Miko, then folds away.
            game.Run("call Shikigami.SetShikigamiInfo 2", "wait 1.5");
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            game.Run("call GameUIController.OnPushSkill 1");
            var barrier = Object.FindObjectsOfType<SpriteRenderer>().First(s => s.CompareTag("Barrier"));
            // The barrier is the sprite tagged Barrier; its scale grows to 6 and then shrinks to
            // almost 0.
            game.Until(() => Mathf.Abs(barrier.transform.localScale.x - 6) < 0.05f, "the barrier spread");
            game.Until(() => barrier.transform.localScale.x < 0.05f, "the barrier folded");
            Until(game, UI.shikigami, CoolTime.SkillState.COOL_TIME);
            // The skill ends once: the cool time then runs on from its start, not restarted again.
            float coolStart = Time.time - CoolTimeElapsed();
            game.Run("wait 1");
            Assert.InRange(Time.time - coolStart - CoolTimeElapsed(), -0.05f, 0.05f);
            // Each of the three skills counts as one shikigami use.
            Assert.Equal(3, GameController.Instance.gameScore.ShikigamiUseCount);
        }

        [Fact]
        public void AtTheFirstDeathASkippedAdShowsTheErrorAndAWatchedAdRevivesMikoThenASecondDeathFails()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            GameTests.StartStage(game);
            game.Until(() => State == GameState.CONTINUE_MODAL, "the continue", 120);
            // The ad result override is cleared in finally, so the forced results do not carry
            // past this test even when an assert fails.
            try
            {
                // A skipped ad shows the error text; after closing it the continue modal stays
                // open, in the same state.
                Advertisement.ResultOverride = ShowResult.Skipped;
                game.Run("call ModalContinue.ShowRewardedAd");
                game.Until("txtMessage [Text] text=\"広告の再生を完了してください\"");
                game.Run("click btnClose");
                Assert.Contains("ModalContinue", game.Until("広告の再生を完了してください", false));
                Assert.Equal(GameState.CONTINUE_MODAL, State);

                Advertisement.ResultOverride = ShowResult.Finished;
                game.Run("call ModalContinue.ShowRewardedAd");
                game.Until("PatronPower(Clone)");
                Assert.Equal(GameState.GAME_PLAYING, State);
                // A watched ad revives Miko with 3 HP.
                Assert.Equal(3, Miko.Instance.hp);

                // Hit while the lives refill (the last icon back, the next growing), then once more: one life shown.
                var hit = typeof(Miko).GetMethod("ReceiveDamage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                game.Until(() => GameTests.Lives(game.Run("screen")) == 2, "the lives refilling");
                hit.Invoke(Miko.Instance, new object[] { 1 });
                game.Run("wait 1");
                hit.Invoke(Miko.Instance, new object[] { 1 });
                game.Run("wait 0.5");
                Assert.Equal(1, Miko.Instance.hp);
                Assert.Equal(1, GameTests.Lives(game.Run("screen")));
                game.Until("ModalContinue", false);
            }
            finally
            {
                Advertisement.ResultOverride = null;
            }
            // The continue does not come back, so the second death goes straight to the failed
            // result.
            game.Until(() => State != GameState.GAME_PLAYING, "the second death", 120);
            Assert.Equal(GameState.RESULT_FAILED_PRODUCT, State);
        }
    }
}
