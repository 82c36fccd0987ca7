// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements, legacy 3.x API): an ad is always ready and
// "showing" one calls the result callback at once with the result the setting GAME_ADS_RESULT names
// (Finished by default, Skipped or Failed), or ResultOverride when a test sets it.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>For tests: the result every Show gives, instead of GAME_ADS_RESULT.</summary>
        public static ShowResult? ResultOverride { get; set; }

        public static bool IsReady() => true;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = ResultOverride ?? SettingResult();
            Debug.Log($"[ads] {placementId ?? "default"}: {result}");
            showOptions?.resultCallback?.Invoke(result);
        }

        static ShowResult SettingResult()
        {
            var value = Environment.GetEnvironmentVariable("GAME_ADS_RESULT");
            return !string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out ShowResult r) && Enum.IsDefined(typeof(ShowResult), r)
                ? r : ShowResult.Finished;
        }
    }
}
