// Stand-in for Unity's UnityEngine.Camera, RectTransformUtility, Light and RenderSettings (engine not rebuilt; see README "Stand-ins").
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float depth;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>Pixel position (origin bottom-left) by a plain pinhole projection; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
            float halfW = halfH * aspect;
            return new Vector3((l.x / halfW + 1f) * 0.5f * pixelWidth, (l.y / halfH + 1f) * 0.5f * pixelHeight, l.z);
        }

        /// <summary>No scene geometry is drawn: the target is cleared to the background colour.</summary>
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Without a camera (overlay canvas) the world point already is the screen point.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public LightType type = LightType.Point;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox;
    }
}
