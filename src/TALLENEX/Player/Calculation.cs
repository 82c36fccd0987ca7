/*
 * Gives the angle in degrees of the direction from one point to another, using only x and y.
 */
using UnityEngine;

namespace TALLENEX.Player
{
    public static class Calculation
    {
        /// <summary>
        /// from から to へ向かう向きの角度（度、x軸の正の向きが0、反時計回りが正、-180～180）
        /// </summary>
        public static float GetAngle(Vector3 from, Vector3 to)
        {
            var dir = to - from;
            return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        }
    }
}
