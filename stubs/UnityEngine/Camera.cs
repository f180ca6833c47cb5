// Stand-in for Unity's engine: UnityEngine.Camera (perspective projection maths only; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public DepthTextureMode depthTextureMode = DepthTextureMode.None;

        private float _aspect = -1f;

        // The first enabled camera tagged MainCamera on an active scene object.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        // Width over height of the screen, unless set.
        public float aspect
        {
            get => _aspect > 0f ? _aspect : (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Half the view's height and width at distance 1 in front of the camera (perspective),
        // or in world units (orthographic).
        private float halfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float halfWidth => halfHeight * aspect;

        // Viewport: x and y 0..1 across the view, z the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
            {
                return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
            }
            if (Math.Abs(local.z) < 1E-07f) return Vector3.zero;
            return new Vector3(
                local.x / (local.z * halfWidth) * 0.5f + 0.5f,
                local.y / (local.z * halfHeight) * 0.5f + 0.5f,
                local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            float scale = orthographic ? 1f : position.z;
            var local = new Vector3(nx * halfWidth * scale, ny * halfHeight * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }
}
