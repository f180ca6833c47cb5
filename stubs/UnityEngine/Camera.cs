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
        public DepthTextureMode depthTextureMode = DepthTextureMode.None;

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

        // Width over height of the screen.
        public float aspect => (float)Screen.width / Screen.height;

        // Half the view's height and width at distance 1 in front of the camera.
        private float halfHeight => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float halfWidth => halfHeight * aspect;

        // Viewport: x and y 0..1 across the view, z the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(local.z) < 1E-07f) return Vector3.zero;
            return new Vector3(
                local.x / (local.z * halfWidth) * 0.5f + 0.5f,
                local.y / (local.z * halfHeight) * 0.5f + 0.5f,
                local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            var local = new Vector3(nx * halfWidth * position.z, ny * halfHeight * position.z, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }
}
