// Endless mode: the menu's endless modal (start and ranking pages, 19 ranking rows and the
// user's row), the endless result modal, and the game scene's wave stock and "finish" sprite.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterGameEndless()
        {
            // The ranking page is taken below as entry 1 of pageCanvas, so this array needs at
            // least two canvas groups; data gets 19 entries.
            Engine.SetLength(typeof(ModalEndless), "pageCanvas", 2);
            Engine.SetLength(typeof(ModalEndless), "data", 19);
            prefabSetups["Prefabs/ModalEndless"] = p =>
            {
                var modal = p.GetComponent<ModalEndless>();
                Transform ranking = null;
                // The lambda receives pageCanvas as a CanvasGroup array and keeps the transform of
                // its second entry; if the lambda is not invoked, ranking stays null and the next
                // line throws.
                Set(modal, "pageCanvas", null, o => ranking = ((CanvasGroup[])o)[1].transform);
                ranking.gameObject.SetActive(false);
                // Passing true includes inactive rows. Every RankingData is moved under the
                // ranking page, every row except the one named userData is hidden, and each row's
                // myRankMark is hidden.
                foreach (var row in p.GetComponentsInChildren<RankingData>(true))
                {
                    row.transform.SetParent(ranking);
                    if (row.name != "userData") row.gameObject.SetActive(false);
                    Set(row, "myRankMark", null, o => ((Component)o).gameObject.SetActive(false));
                }
            };
            prefabSetups["Prefabs/ModalEndlessResult"] = p =>
            {
                var result = p.GetComponent<ModalEndlessResult>();
                // Only bestScore and killScore are bound by name to the child ScoreController of
                // the same name, and this happens before Engine.Fill runs; stageScore gets no
                // explicit binding here.
                foreach (var f in new[] { "bestScore", "killScore" }) Set(result, f, Child<ScoreController>(p.transform, f));
                Engine.Fill(p, false);
                foreach (var f in new[] { "stageScore", "bestScore", "killScore" })
                    Set(result, f, null, o => Score((ScoreController)o));
                foreach (var f in new[] { "scoreText", "bestScoreText", "killScoreText", "stampImage", "comment" })
                    Set(result, f, null, o => ((Component)o).gameObject.SetActive(false));
                foreach (var f in new[] { "buttonObj", "cracker" })
                    Set(result, f, null, o => ((GameObject)o).SetActive(false));
            };
        }

        static partial void BuildGameEndless(StageManager stage)
        {
            Set(stage, "_endlessStartStock", 3);
            Set(stage, "_endlessStock", 3);
            Set(stage, "_prepareCount", 3);
            // First throws if no root object carries a GameUIController.
            var ui = Engine.Roots.Select(r => r.GetComponent<GameUIController>()).First(c => c != null);
            Set(ui.startEndProduction, "finishSprite", Resources.Load<Sprite>("Texture/Game/finish"));
        }
    }
}
