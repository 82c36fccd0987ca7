/*
 * Checks that the enemy book opens only the enemies a stage killed, showing the counts the server
 * kept. PlayStageOne takes the place of play: it posts game/start and then game/end directly to
 * the API with the logged-in user's auth token. The test then opens the book, looks at two
 * entries' modals and a button's press animation, and goes back to the menu.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class EnemyBookTests
    {
        /// <summary>Test setup in place of playing stage 1: game/start then game/end with these kill counts
        /// (index = enemy id - 1), sent with HttpClient and the user's auth token; the server keeps the book from it.</summary>
        static void PlayStageOne(params int[] kills)
        {
            using var http = new HttpClient();
            // Post wraps the action, with the token added, in an envelope that also holds an empty
            // common object, blocks on the reply, and returns the reply's action node.
            JsonNode Post(string path, JsonObject action)
            {
                action["auth_token"] = GameManager.Instance.AuthToken;
                var body = new JsonObject { ["action"] = action, ["common"] = new JsonObject() }.ToJsonString();
                var reply = http.PostAsync(TestGame.ApiUrl + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                return JsonNode.Parse(reply.Content.ReadAsStringAsync().Result)["action"];
            }
            // The game token from game/start must be sent back with game/end for the same stage.
            var token = (string)Post("game/start", new JsonObject { ["stage_id"] = 1 })["game_token"];
            // Exactly 12 counts are always sent, and any missing ones are padded with 0. Here (0,
            // 3, 0, 0, 0, 0, 5) records 3 kills of enemy 2 and 5 of enemy 7.
            var ids = new JsonArray(Enumerable.Range(0, 12).Select(i => (JsonNode)(i < kills.Length ? kills[i] : 0)).ToArray());
            Post("game/end", new JsonObject { ["game_token"] = token, ["stage_id"] = 1, ["enemy_ids"] = ids, ["is_success"] = false });
        }

        [Fact]
        public void AfterAStageTheBookOpensExactlyTheEnemiesKilledWithTheServersCounts()
        {
            using var game = new TestGame();
            game.ToMenu();
            PlayStageOne(0, 3, 0, 0, 0, 0, 5);
            game.Run("call MenuController.OnPushEnemyBook");
            var book = game.ReadTutorial();
            // Two of the twelve kinds are opened: 2/12 is about 16.7, and the book shows it as
            // 16%. Exactly two entries carry a name plate.
            Assert.Contains("text=\"16%\"", book);
            Assert.Equal(2, book.Split("nameBase [Image]").Length - 1);
            Assert.Contains("buttonName [Text] text=\"豆狸\"", book);
            Assert.Contains("buttonName [Text] text=\"金色狐火\"", book);

            // Buttons 1 and 6 match the kill indexes 1 and 6, so the modals show 3 and 5 kills,
            // and only the second has the rare effect.
            var modal = game.Run("click button@1", "wait 0.5", "screen");
            Assert.Contains("nameText [Text] text=\"豆狸\"", modal);
            Assert.Contains("fraverText [Text] text=\"地面を駆ける小さな狸。大妖に呼ばれてよく現れる。\"", modal);
            Assert.Contains("killText [Text] text=\"3\"", modal);
            Assert.DoesNotContain("effRare", modal);
            var rare = game.Run("call ModalEnemyBook.Cancel", "wait 0.5", "click button@6", "wait 0.5", "screen");
            Assert.Contains("killText [Text] text=\"5\"", rare);
            Assert.Contains("effRare", rare);

            var tanuki = UnityEngine.Object.FindObjectsOfType<EnemyBookButton>().First(b => b.name == "button[1]");
            // OnPointerDown is called directly; 0.2 seconds later the button image has moved away
            // from zero, which shows the press animation ran.
            tanuki.OnPointerDown(new PointerEventData(EventSystem.current));
            game.Run("wait 0.2");
            Assert.NotEqual(Vector3.zero, tanuki.transform.Find("buttonImage").localPosition);

            game.Run("call ModalEnemyBook.Cancel", "wait 0.5", "call EnemyBookController.OnPushBack");
            game.Until(TestGame.Any<MenuController>, "the menu");
        }
    }
}
