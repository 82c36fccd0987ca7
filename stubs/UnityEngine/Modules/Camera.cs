// Stand-in for UnityEngine's Camera and Screen: Camera.main is the first enabled camera tagged
// "MainCamera" on an active object; points convert from screen and viewport to world space with the
// camera's projection (orthographic by default, size 5) over the Screen size, which the host may set
// (1080 x 1920 by default). Cameras are taken as unrotated, looking along +z.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public sealed class Camera : Behaviour
    {
        float m_OrthographicSize = 5f;
        float m_FieldOfView = 60f;
        bool m_Orthographic = true;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        /// <summary>Half the view's height in world units at distance d in front of the camera.</summary>
        float HalfHeight(float d) => m_Orthographic ? m_OrthographicSize : d * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>z of the result is the camera's z plus position.z (the distance in front of it).</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float hh = HalfHeight(position.z), hw = hh * aspect;
            return new Vector3(cam.x + (position.x * 2 - 1) * hw, cam.y + (position.y * 2 - 1) * hh, cam.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }
}
