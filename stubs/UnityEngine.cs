// A plain stand-in for the Unity engine, not the engine: only the members that the scripts in src/
// call, plus what the start (example/) needs to build a level and run frames. Frames run at 1/60 s;
// CharacterController and Physics.Raycast meet axis-aligned BoxColliders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The scene and its frame loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();

        public static IEnumerable<GameObject> Objects => objects;

        internal static IEnumerable<BoxCollider> Boxes => objects.SelectMany(o => o.components.OfType<BoxCollider>());

        public static void Clear()
        {
            objects.Clear();
            destroyed.Clear();
            Input.held = Input.last = new HashSet<KeyCode>();
        }

        public static void Add(GameObject gameObject) => objects.Add(gameObject);

        /// <summary>
        /// Runs one frame with these keys held: Start on each script not started yet, then Update on
        /// each; what Instantiate adds runs from the next frame, what Destroy removes is gone after it.
        /// </summary>
        public static void RunFrame(params KeyCode[] keys)
        {
            Input.last = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            List<MonoBehaviour> scripts = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start", null);
            }
            foreach (MonoBehaviour script in scripts)
                script.Call("Update", null);
            objects.RemoveAll(destroyed.Contains);
            destroyed.Clear();
        }
    }

    public class Object
    {
        /// <summary>
        /// Copies a GameObject into the scene with new instances of its components; their public
        /// fields are copied, lists by their contents.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject clone = new GameObject(source.tag);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (Component component in source.components)
            {
                Component copy = clone.AddComponent(component.GetType());
                // Unity copies serialized fields, which include private ones marked
                // SerializeField; this stub copies only public instance fields and adds list items
                // into the list the new component already holds.
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(component);
                    if (value is IList list)
                        foreach (object item in list) ((IList)field.GetValue(copy)).Add(item);
                    else
                        field.SetValue(copy, value);
                }
            }
            Engine.Add(clone);
            return clone;
        }

        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string tag = "Untagged")
        {
            this.tag = tag;
            transform = new Transform { gameObject = this };
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>())
                script.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        internal void Call(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, value == null ? null : new[] { value }, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        /// <summary>
        /// A plain field here: setting it does not make the object follow its parent, unlike Unity,
        /// where a child's world position moves with its parent's Transform.
        /// </summary>
        public Transform parent;
    }

    public class Animator : Component
    {
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Bounds bounds => new Bounds(transform.position, size);
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public GameObject gameObject;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class CharacterController : Component
    {
        // Boxes closer than this still count as touched.
        const float Gap = 0.01f;

        public float height = 2f;
        public float radius = 0.5f;
        public CollisionFlags collisionFlags;
        HashSet<BoxCollider> touching = new HashSet<BoxCollider>();

        public Bounds bounds => new Bounds(transform.position, new Vector3(2 * radius, height, 2 * radius));

        /// <summary>
        /// Moves by motion, pushes out of each box along its axis of least overlap, then reports the
        /// boxes it touches.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // The whole motion is applied at once and overlaps are pushed out afterwards, whereas
            // Unity's CharacterController sweeps along the motion and stops at the first collider,
            // so a large motion here can pass through a thin box.
            transform.position = transform.position + motion;
            foreach (BoxCollider box in Engine.Boxes)
            {
                int axis = Overlap(box, out Vector3 overlap);
                if (overlap[axis] > 0)
                {
                    Vector3 position = transform.position;
                    float side = position[axis] >= box.bounds.center[axis] ? 1 : -1;
                    position[axis] = box.bounds.center[axis] + side * (box.bounds.extents[axis] + bounds.extents[axis]);
                    transform.position = position;
                }
            }

            collisionFlags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            HashSet<BoxCollider> now = new HashSet<BoxCollider>();
            foreach (BoxCollider box in Engine.Boxes)
            {
                int axis = Overlap(box, out Vector3 overlap);
                if (overlap.x < -Gap || overlap.y < -Gap || overlap.z < -Gap)
                    continue;
                Vector3 normal = Vector3.zero;
                normal[axis] = transform.position[axis] >= box.bounds.center[axis] ? 1 : -1;
                collisionFlags |= axis != 1 ? CollisionFlags.Sides : normal.y > 0 ? CollisionFlags.Below : CollisionFlags.Above;
                hits.Add(new ControllerColliderHit { gameObject = box.gameObject, normal = normal });
                now.Add(box);
            }

            foreach (ControllerColliderHit hit in hits)
                gameObject.SendMessage("OnControllerColliderHit", hit);
            // Unity's CharacterController sends OnControllerColliderHit but not OnCollisionEnter
            // or OnCollisionExit; this stub also sends those two to its own scripts when a box
            // starts or stops being touched.
            foreach (BoxCollider box in now.Except(touching))
                gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = box.gameObject });
            foreach (BoxCollider box in touching.Except(now))
                gameObject.SendMessage("OnCollisionExit", new Collision { gameObject = box.gameObject });
            touching = now;
            return collisionFlags;
        }

        // The overlap with box on each axis (negative for a gap); returns the axis where it is least.
        int Overlap(BoxCollider box, out Vector3 overlap)
        {
            overlap = Vector3.zero;
            int least = 0;
            for (int i = 0; i < 3; i++)
            {
                overlap[i] = bounds.extents[i] + box.bounds.extents[i] - Math.Abs(transform.position[i] - box.bounds.center[i]);
                if (overlap[i] < overlap[least])
                    least = i;
            }
            return least;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// True when the ray meets a box within maxDistance; a box that holds the origin, or whose
        /// face the origin lies on along a direction the ray does not move in, is not met.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (BoxCollider box in Engine.Boxes)
            {
                Bounds b = box.bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float low = b.center[i] - b.extents[i], high = b.center[i] + b.extents[i];
                    if (direction[i] == 0)
                    {
                        if (origin[i] <= low || origin[i] >= high)
                            exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (low - origin[i]) / direction[i], t2 = (high - origin[i]) / direction[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance)
                    return true;
            }
            return false;
        }
    }

    public enum KeyCode { A, D, W, Space }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = held;

        public static bool GetKey(string name) => held.Contains(Enum.Parse<KeyCode>(name, true));

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);

        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);

        public static float GetAxis(string axisName)
        {
            if (axisName != "Horizontal")
                throw new ArgumentException("Input axis " + axisName + " is not set up");
            // Gives -1, 0 or 1 at once from d and a, while Unity's default Horizontal axis eases
            // toward its value over several frames.
            return (GetKey("d") ? 1 : 0) - (GetKey("a") ? 1 : 0);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s, while in Unity deltaTime is measured for each frame and varies.
        /// </summary>
        public static readonly float deltaTime = 1f / 60;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct Quaternion
    {
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 down => new Vector2(0, -1);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 down => new Vector3(0, -1, 0);

        public float this[int i]
        {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }
}
