// Stand-in for the Unity engine (UnityEngine), which can't be had here: colliders as boxes, rays
// against them, layers, the camera and the rigidbody. Plain own code.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics for tests: every collider is an axis-aligned box, and Raycast
    /// slab-tests each live collider and keeps the nearest hit whose layer passes the mask.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    // An axis-aligned box around the object's position, sized by its scale.
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal bool Intersects(Ray ray, out float distance)
        {
            Vector3 middle = transform.position + center;
            Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            float near = 0f, far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { middle.x - half.x, middle.y - half.y, middle.z - half.z };
            float[] max = { middle.x + half.x, middle.y + half.y, middle.z + half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                        near = float.MaxValue;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            // A ray starting inside the box leaves near at 0 and hits at distance 0, whereas Unity
            // raycasts skip colliders that contain the origin.
            return near <= far;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // The nearest collider on the ray within maxDistance whose layer is in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            foreach (Collider collider in Engine.Live<Collider>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                    continue;
                if (collider.Intersects(ray, out float distance) && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = collider, distance = distance };
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        private static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_layers, layerName);
    }

    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                // Returns the first live camera with no tag check, whereas Unity's Camera.main
                // needs the MainCamera tag.
                foreach (Camera camera in Engine.Live<Camera>())
                    return camera;
                return null;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
    }
}
