// Stand-in for DOTween's static DOTween class: sequence creation and the filtered/global operations src calls.
namespace DG.Tweening
{
    public static class DOTween
    {
        // A new sequence plays by itself from the next tween update.
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static int KillAll(bool complete = false) => TweenManager.KillAll(complete);

        public static int Kill(object targetOrId, bool complete = false) =>
            TweenManager.ForTarget(targetOrId, t => { TweenManager.Kill(t, complete); return true; });

        public static int Pause(object targetOrId) => TweenManager.ForTarget(targetOrId, TweenManager.Pause);

        public static int Play(object targetOrId) => TweenManager.ForTarget(targetOrId, TweenManager.Play);

        public static int Restart(object targetOrId, bool includeDelay = true) => TweenManager.ForTarget(targetOrId, TweenManager.Restart);
    }
}
