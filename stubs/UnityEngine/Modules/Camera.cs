// Stand-in for UnityEngine's Camera and Screen: Camera.main is the first enabled camera tagged
// "MainCamera" on an active object; points convert between screen, viewport and world space with the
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

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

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

        /// <summary>z of the result is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float d = position.z - cam.z;
            float hh = HalfHeight(d), hw = hh * aspect;
            if (hh == 0 || hw == 0) return new Vector3(0.5f, 0.5f, d);
            return new Vector3((position.x - cam.x) / hw * 0.5f + 0.5f, (position.y - cam.y) / hh * 0.5f + 0.5f, d);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
