// Stand-in for Unity's built-in components, written for this project: Camera (perspective projection),
// Canvas, RectTransform, Animator (a store of parameters: no controller runs, the host calls a
// StateMachineBehaviour's OnStateEnter/Update/Exit), AudioSource (keeps what it was told to play),
// renderers, and box-collider physics (Raycast and CheckSphere by layer mask, CharacterController.Move).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, farClipPlane = 1000;
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector3(0.5f + p.x / (p.z * h * aspect) / 2, 0.5f + p.y / (p.z * h) / 2, p.z);
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Any name is stored here. Unity sets only parameters defined in the controller and warns
        /// about others.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, maxDistance = 500;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>The clips that PlayOneShot was given, in order (the stand-in's record).</summary>
        public List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => isPlaying = true;
        /// <summary>
        /// Pause and Stop both only clear isPlaying here. In Unity, Pause keeps the play position
        /// for UnPause.
        /// </summary>
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out float w) ? w : 0;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
    }

    /// <summary>An axis-aligned box in world space (the transform's rotation is not applied).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(size, transform.lossyScale);
            Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            min = c - half;
            max = c + half;
        }
    }

    /// <summary>Its transform is at its feet: a move that would sink into a solid box stops on the box's top.</summary>
    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            foreach (BoxCollider box in Physics.Colliders(~0).Where(b => !b.isTrigger && b.gameObject != gameObject))
            {
                box.Bounds(out Vector3 min, out Vector3 max);
                if (to.x >= min.x && to.x <= max.x && to.z >= min.z && to.z <= max.z && from.y >= max.y - 1e-4f && to.y < max.y)
                    to.y = max.y;
            }
            transform.position = to;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
    }

    public static class Physics
    {
        internal static IEnumerable<BoxCollider> Colliders(int layerMask) => EngineHost.objects
            .Where(o => !o.destroyed && o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
            .SelectMany(o => o.components.OfType<BoxCollider>()).Where(c => c.enabled && !c.destroyed);

        static float C(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        /// <summary>
        /// A ray starting inside a box hits it at distance 0 here. Unity's Raycast does not detect
        /// colliders that contain its origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (BoxCollider box in Colliders(layerMask))
            {
                box.Bounds(out Vector3 min, out Vector3 max);
                float near = 0, far = maxDistance;
                Vector3 normal = -ray.direction;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = C(ray.origin, i), d = C(ray.direction, i);
                    if (Math.Abs(d) < 1e-9f)
                    {
                        miss = o < C(min, i) || o > C(max, i);
                        continue;
                    }
                    float t1 = (C(min, i) - o) / d, t2 = (C(max, i) - o) / d;
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        normal = new Vector3(i == 0 ? -Math.Sign(d) : 0, i == 1 ? -Math.Sign(d) : 0, i == 2 ? -Math.Sign(d) : 0);
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (miss || (hitInfo.collider != null && hitInfo.distance <= near)) continue;
                hitInfo = new RaycastHit { collider = box, distance = near, point = ray.origin + ray.direction * near, normal = normal };
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Colliders(layerMask).Any(box =>
        {
            box.Bounds(out Vector3 min, out Vector3 max);
            var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
            return Vector3.Distance(closest, position) <= radius;
        });
    }
}
