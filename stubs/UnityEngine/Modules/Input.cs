// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode. There is no device: the host feeds
// one touch (FeedTouch) between frames. A fed touch is seen during the
// next frame as touch 0 and as mouse button 0; Began and Moved become Stationary on the frames after,
// until Ended or Canceled, which is seen for one frame. Several feeds before a frame are seen one per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly Queue<(TouchPhase phase, Vector2 pos)> s_Pending = new Queue<(TouchPhase, Vector2)>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static bool s_HasTouch, s_FedThisFrame;
        static Touch s_Touch;
        static Vector3 s_MousePosition;

        /// <summary>Stand-in for the host: a touch at screen pixel (x, y) (origin at the bottom left), seen during the next frame.</summary>
        public static void FeedTouch(TouchPhase phase, float x, float y)
        {
            if (s_FedThisFrame || s_Pending.Count > 0) s_Pending.Enqueue((phase, new Vector2(x, y)));
            else Apply(phase, new Vector2(x, y));
        }

        static void Apply(TouchPhase phase, Vector2 pos)
        {
            var delta = s_HasTouch && phase != TouchPhase.Began ? pos - s_Touch.position : Vector2.zero;
            s_Touch = new Touch { fingerId = 0, phase = phase, position = pos, deltaPosition = delta, tapCount = 1, deltaTime = Time.deltaTime };
            s_HasTouch = true;
            s_FedThisFrame = true;
            s_MousePosition = new Vector3(pos.x, pos.y, 0);
        }

        /// <summary>Called by the engine at the end of each frame: moves the touch to its next phase and
        /// takes the next fed touch, if any, for the next frame.</summary>
        internal static void EndFrame()
        {
            s_FedThisFrame = false;
            s_KeysDown.Clear();
            if (s_HasTouch)
            {
                if (s_Touch.phase == TouchPhase.Ended || s_Touch.phase == TouchPhase.Canceled) s_HasTouch = false;
                else s_Touch = new Touch { fingerId = 0, phase = TouchPhase.Stationary, position = s_Touch.position, tapCount = 1 };
            }
            if (s_Pending.Count > 0)
            {
                var (phase, pos) = s_Pending.Dequeue();
                Apply(phase, pos);
            }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_KeysDown.Clear();
            s_HasTouch = s_FedThisFrame = false;
            s_Touch = default;
            s_MousePosition = Vector3.zero;
        }

        public static int touchCount => s_HasTouch ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return s_Touch;
        }

        /// <summary>The last touch position (it stays after the touch ends, as a mouse pointer does).</summary>
        public static Vector3 mousePosition => s_MousePosition;

        static bool Held => s_HasTouch && s_Touch.phase != TouchPhase.Ended && s_Touch.phase != TouchPhase.Canceled;

        public static bool GetMouseButton(int button) => button == 0 && Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_HasTouch && s_Touch.phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_HasTouch && !Held;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonDown(0);
    }
}
