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

        static Enemy[] Moving() => Object.FindObjectsOfType<Enemy>()
            .Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE || e.State.GetCurrentState() == Enemy.EnemyState.WAIT).ToArray();

        /// <summary>Plays until a moving enemy is within distance of Miko.</summary>
        static Enemy[] WaitForEnemiesNear(TestGame game, float distance)
        {
            for (int i = 0; i < 60; i++)
            {
                var near = Moving().Where(e => Vector3.Distance(e.transform.position, Miko.Instance.transform.position) < distance).ToArray();
                if (near.Length > 0) return near;
                game.Run("wait 0.25");
            }
            return new Enemy[0];
        }

        [Fact]
        public void TheFanBlowsAwayNearbyEnemiesAndRefillsAndPauseFreezesThePlayUntilClosedOrLeftForTheMenu()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            GameTests.StartStage(game);
            game.Run("wait 4");
            Assert.Equal(CoolTime.SkillState.CHARGE_COMP, UI.ogi.skillState);
            var near = WaitForEnemiesNear(game, 10);
            Assert.NotEmpty(near);
            game.Run("call GameUIController.OnPushSkill 2", "wait 0.1");
            Assert.Equal(Miko.MikoState.SKILL_OGI, Miko.Instance.currentMikoState);
            Assert.True(Miko.Instance.isInvincibleTime);
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.ogi.skillState);
            game.Run("wait 1");
            Assert.All(near, e => Assert.NotEqual(Enemy.EnemyState.MOVE, e.State.GetCurrentState()));
            Assert.Equal(1, GameController.Instance.gameScore.OgiUseCount);
            Assert.True(GameController.Instance.gameScore.GetEnemyDethCount() >= near.Length);

            var token = GameManager.Instance.GameToken;
            var paused = game.Run("call GameUIController.OnPushPause", "wait 0.5", "screen");
            Assert.Equal(GameState.GAME_PAUSING, State);
            Assert.Contains("ModalPause", paused);
            var enemies = Moving();
            var at = enemies.Select(e => e.transform.position).ToArray();
            game.Run("wait 1");
            Assert.Equal(at, enemies.Select(e => e.transform.position));
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.ogi.skillState);
            Assert.DoesNotContain("ModalPause", game.Run("call ModalPause.DestroyModal", "wait 1", "screen"));
            Assert.Equal(GameState.GAME_PLAYING, State);
            Assert.NotEqual(token, GameManager.Instance.GameToken);
            game.Run("wait 9");
            Assert.Equal(CoolTime.SkillState.CHARGE_COMP, UI.ogi.skillState);

            Assert.Contains("ModalPause", game.Run("pause on", "wait 0.5", "pause off", "wait 0.3", "screen"));
            Assert.Equal(GameState.GAME_PAUSING, State);
            Assert.Contains("[scene] scene_Menu", game.Run("call ModalPause.OnPushLoadScene 1", "wait 2"));
        }

        [Fact]
        public void EachShikigamiStopsTimeForItsCutInThenActsByItsType()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            DebugApi.CallDebugGetShikigamiApi(false, 3);
            game.Run("wait 0.5");
            GameManager.Instance.UserData.shikigami_id = 3;
            Api.CallCustomSaveApi();
            game.Run("wait 0.5");
            GameTests.StartStage(game);
            game.Run("wait 4");
            Assert.Equal(3, Shikigami.Instance.ShikigamiInfo.ShikigamiType);
            Miko.Instance.isInvincibleTime = true;

            // Tiger: three strikes hit the enemies on the field.
            WaitForEnemiesNear(game, 30);
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            game.Run("call GameUIController.OnPushSkill 1", "wait 0.1");
            Assert.Equal(GameState.GAME_SKILL_PRODUCT, State);
            Assert.True(GameController.Instance.IsTimeStop);
            var enemies = Moving();
            var at = enemies.Select(e => e.transform.position).ToArray();
            game.Run("call ShikigamiCutinProduct.MoveFrameDecoration", "wait 0.5", "call ShikigamiCutinProduct.StopFrameDecoration");
            Assert.Equal(at, enemies.Select(e => e.transform.position));
            var banner = game.Run("wait 0.5", "call ShikigamiEntryProduct.StartBlastParticle", "screen");
            Assert.Equal(GameState.GAME_PLAYING, State);
            Assert.Contains("txtShikigamiInfo [Text] text=\"雷の爪で妖をまとめて切り裂く\"", banner);
            int kills = GameController.Instance.gameScore.GetEnemyDethCount();
            game.Run("wait 1.2", "call ShikigamiEntryProduct.PlayIdleAnimation");
            Assert.True(Shikigami.Instance.IsShikigamiActive);
            game.Run("wait 4");
            Assert.True(GameController.Instance.gameScore.GetEnemyDethCount() > kills);
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.shikigami.skillState);

            // Fox: the attack rises for the effect time.
            game.Run("call Shikigami.SetShikigamiInfo 1", "wait 1.5");
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            int basic = Miko.Instance.basicAttack;
            game.Run("call GameUIController.OnPushSkill 1", "wait 2.3");
            Assert.Equal((int)(basic * 1.5f), Miko.Instance.CurrentAttack);
            game.Run("wait 10");
            Assert.Equal(basic, Miko.Instance.CurrentAttack);
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.shikigami.skillState);

            // Carp: the barrier spreads around Miko, then folds away.
            game.Run("call Shikigami.SetShikigamiInfo 2", "wait 1.5");
            UI.shikigami.ChangeSkillState(CoolTime.SkillState.CHARGE_COMP);
            game.Run("call GameUIController.OnPushSkill 1", "wait 3.5");
            var barrier = Object.FindObjectsOfType<SpriteRenderer>().First(s => s.CompareTag("Barrier"));
            Assert.Equal(6, barrier.transform.localScale.x, 1);
            game.Run("wait 8");
            Assert.Equal(0, barrier.transform.localScale.x, 1);
            Assert.Equal(CoolTime.SkillState.COOL_TIME, UI.shikigami.skillState);
            Assert.Equal(3, GameController.Instance.gameScore.ShikigamiUseCount);
        }

        [Fact]
        public void AtTheFirstDeathASkippedAdShowsTheErrorAndAWatchedAdRevivesMikoThenASecondDeathFails()
        {
            using var game = new TestGame();
            GameTests.OpenStage(game);
            GameTests.StartStage(game);
            for (int i = 0; i < 40 && State != GameState.CONTINUE_MODAL; i++) game.Run("wait 1");
            Assert.Equal(GameState.CONTINUE_MODAL, State);
            try
            {
                Advertisement.ResultOverride = ShowResult.Skipped;
                var skipped = game.Run("call ModalContinue.ShowRewardedAd", "wait 0.5", "screen");
                Assert.Contains("txtMessage [Text] text=\"広告の再生を完了してください\"", skipped);
                Assert.Contains("ModalContinue", game.Run("click btnClose", "wait 0.5", "screen"));
                Assert.Equal(GameState.CONTINUE_MODAL, State);

                Advertisement.ResultOverride = ShowResult.Finished;
                var revived = game.Run("call ModalContinue.ShowRewardedAd", "wait 0.3", "screen");
                Assert.Equal(GameState.GAME_PLAYING, State);
                Assert.Equal(3, Miko.Instance.hp);
                Assert.Contains("PatronPower(Clone)", revived);
                Assert.DoesNotContain("ModalContinue", game.Run("wait 0.5", "screen"));
            }
            finally
            {
                Advertisement.ResultOverride = null;
            }
            for (int i = 0; i < 40 && State == GameState.GAME_PLAYING; i++) game.Run("wait 1");
            Assert.Equal(GameState.RESULT_FAILED_PRODUCT, State);
        }
    }
}
