using UnityEngine;

namespace AC.Player
{
    public static class Calculation
    {
        /// <summary>
        /// 向き from から向き to までの回転角（度、反時計回りが正）
        /// 例: GetAngle(Vector2.right, velocity) は速度の向きの角度
        /// </summary>
        public static float GetAngle(Vector2 from, Vector2 to)
        {
            return TALLENEX.Player.Calculation.GetAngle(Vector3.zero, to) - TALLENEX.Player.Calculation.GetAngle(Vector3.zero, from);
        }
    }
}
