/*
 * Lookup table from motion type to animation name, loop flag and voice name, with helpers that
 * list its keys and pick a random one-shot motion. PlayerController uses animationName to play
 * clips and to test for the idle state, and uses isLoop to choose between trigger and direct play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TALLENEX.Miko
{
    /// <summary>巫女のモーション情報を管理するクラス </summary>
    public static class MikoMotion
    {
        /// <summary>
        /// The values serve only as dictionary keys here; the gaps in numbering do not affect the
        /// list helpers, which read the dictionary.
        /// </summary>
        public enum MotionType
        {
            IDLE = 0,
            GAME_START = 1,
            GAME_END = 2,
            FAN = 4,
            FAILED = 5,
            BOSS_ENCOUNTER = 6,
            DAMAGE = 7,
            IYEI = 10,
            LOOP_SAD = 21,
            LOOP_HAPPY = 22,
        }

        /// <summary>モーション1つ分の設定 </summary>
        public class MotionData
        {
            /// <summary>
            /// PlayMikoMotion uses SetTrigger for true and Play for false, and
            /// listOneShotMotionType keeps only the false entries.
            /// </summary>
            public bool isLoop;             //ループするモーションかどうか
            public string animationName;    //アニメーション名
            public string motionVoiceName;  //モーション時のボイス名

            public MotionData(bool isLoop, string animationName, string motionVoiceName)
            {
                this.isLoop = isLoop;
                this.animationName = animationName;
                this.motionVoiceName = motionVoiceName;
            }
        }

        /// <summary>モーションの種類ごとの設定 </summary>
        public static Dictionary<MotionType, MotionData> dicMotionData = new Dictionary<MotionType, MotionData>
        {
            { MotionType.IDLE,           new MotionData(true,  "idle",           "idle") },
            { MotionType.GAME_START,     new MotionData(false, "gameStart",      string.Empty) },
            { MotionType.GAME_END,       new MotionData(false, "gameEnd",        string.Empty) },
            { MotionType.FAN,            new MotionData(false, "fan2",           string.Empty) },
            { MotionType.FAILED,         new MotionData(false, "failed",         string.Empty) },
            { MotionType.BOSS_ENCOUNTER, new MotionData(false, "boss_encounter", string.Empty) },
            { MotionType.DAMAGE,         new MotionData(false, "damage",         string.Empty) },
            { MotionType.IYEI,           new MotionData(false, "iyei",           string.Empty) },
            { MotionType.LOOP_SAD,       new MotionData(true,  "sad_idle",       string.Empty) },
            { MotionType.LOOP_HAPPY,     new MotionData(true,  "win_idle",       string.Empty) },
        };

        /// <summary>登録されている全モーションの種類 </summary>
        public static List<MotionType> listMotionType
        {
            get
            {
                // Each read builds a new list from the dictionary's current keys.
                List<MotionType> list = new List<MotionType>();
                foreach (KeyValuePair<MotionType, MotionData> pair in dicMotionData) {
                    list.Add(pair.Key);
                }
                return list;
            }
        }

        /// <summary>ループしないモーションの種類 </summary>
        public static List<MotionType> listOneShotMotionType
        {
            get
            {
                List<MotionType> list = new List<MotionType>();
                foreach (KeyValuePair<MotionType, MotionData> pair in dicMotionData) {
                    // With the entries shown, seven motions qualify; IDLE, LOOP_SAD and LOOP_HAPPY
                    // are left out.
                    if (!pair.Value.isLoop) list.Add(pair.Key);
                }
                return list;
            }
        }

        /// <summary>ループしないモーションからランダムに1つ取得 </summary>
        public static MotionType GetRandomMotion()
        {
            List<MotionType> list = listOneShotMotionType;
            // UnityEngine's integer Random.Range excludes the upper bound, so the index runs from
            // 0 to Count - 1, giving each of the seven one-shots a 1 in 7 chance. An empty list
            // would make list[0] throw.
            return list[Random.Range(0, list.Count)];
        }
    }
}
