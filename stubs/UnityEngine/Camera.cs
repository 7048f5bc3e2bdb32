// Stand-in for UnityEngine's Camera (orthographic/perspective view math through the camera transform) (Unity is not on this machine).
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public float aspect => pixelWidth / (float)pixelHeight;
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);

        /// <summary>First enabled camera on an active object tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var cams = Engine.All<Camera>().Where(c => IsAlive(c) && c.isActiveAndEnabled).ToArray();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        // camera space: x right, y up, z forward (distance in front of the camera)
        Vector3 ViewportToCamera(Vector3 v)
        {
            float hh = orthographic ? orthographicSize : v.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float hw = hh * aspect;
            return new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z);
        }
        Vector3 CameraToViewport(Vector3 c)
        {
            float hh = orthographic ? orthographicSize : c.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float hw = hh * aspect;
            if (hh == 0) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(c.x / (2f * hw) + 0.5f, c.y / (2f * hh) + 0.5f, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) => transform.position + transform.rotation * ViewportToCamera(position);
        public Vector3 WorldToViewportPoint(Vector3 position) => CameraToViewport(Quaternion.Inverse(transform.rotation) * (position - transform.position));
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }
}
