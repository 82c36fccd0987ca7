/*
 * Gives a single-touch state and position that work the same in the editor and on devices. In the
 * editor the left mouse button stands in for the first finger; on devices touch 0 is read. The
 * position helper calls the state check so that, in the editor, it reports only while a press is
 * active.
 */
using UnityEngine;

public class AppUtil : MonoBehaviour
{

    static Vector3 TouchPosition = Vector3.zero;
    /// <summary>
    /// タッチ状態取得（UI除く）
    /// </summary>
    public static TouchInfo GetTouch()
    {
        if (Application.isEditor)
        {
            // エディタで起動している場合はマウスで処理
            if (Input.GetMouseButtonDown(0))
            {
                // This is checked before GetMouseButton, which is also true on the press frame, so
                // the first frame reports Began rather than Moved.
                return TouchInfo.Began;
            }
            if (Input.GetMouseButton(0)) //もしボタンが0が押されていたら
            {
                return TouchInfo.Moved;
            }

            if (Input.GetMouseButtonUp(0))  //左クリックされたとき
            {
                return TouchInfo.Ended;
            }
        }
        else if (Input.touchCount > 0)
        {
            // The cast keeps TouchPhase's numeric value, so TouchInfo's values must line up with
            // TouchPhase's.
            return (TouchInfo)Input.GetTouch(0).phase;
        }

        return TouchInfo.None;
    }

    /// <summary>
    /// タッチ場所取得（UI除く）
    /// </summary>
    public static Vector3 GetTouchPosition()
    {
        if (Application.isEditor)
        {
            TouchInfo touch = GetTouch();
            if (touch != TouchInfo.None)
            {
                // In the editor the mouse position is returned only on Began, Moved or Ended
                // frames; otherwise the method falls through to zero.
                return Input.mousePosition;
            }
        }
        else if (Input.touchCount > 0)
        {
            TouchPosition = Input.GetTouch(0).position;
            return TouchPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// タッチワールド位置取得（UI除く）
    /// </summary>
    public static Vector3 GetTouchWorldPosition()
    {
        return Camera.main.ScreenToWorldPoint( GetTouchPosition() );
    }


}
