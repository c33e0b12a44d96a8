// Stand-in for UnityEngine: Camera, orthographic, on a fixed screen of 960 x 640 pixels.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal const float ScreenWidth = 960f, ScreenHeight = 640f;
        internal float orthographicSize = 5f;

        public Color backgroundColor { get; set; }
        public float farClipPlane { get; set; } = 1000f;

        public static Camera main
        {
            get
            {
                return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }

        private float HalfWidth { get { return orthographicSize * ScreenWidth / ScreenHeight; } }

        /// <summary>
        /// These mappings ignore the camera's rotation, and rays always point along world forward,
        /// whereas Unity uses the camera's full transform and its own forward direction.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / HalfWidth * ScreenWidth / 2 + ScreenWidth / 2,
                (position.y - c.y) / orthographicSize * ScreenHeight / 2 + ScreenHeight / 2, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - ScreenWidth / 2) / (ScreenWidth / 2) * HalfWidth,
                c.y + (position.y - ScreenHeight / 2) / (ScreenHeight / 2) * orthographicSize, c.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
        }

        /// <summary>The world rectangle the camera sees.</summary>
        internal Bounds ViewBounds
        {
            get { return new Bounds(transform.position, new Vector3(HalfWidth * 2, orthographicSize * 2, farClipPlane * 2)); }
        }
    }
}
