// Stand-in for the Unity engine, which is not rebuilt here: a plain object model, a rigidbody
// without gravity or collision detection, and a small player loop, so that the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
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
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float SqrMagnitude(Vector3 v) => v.x * v.x + v.y * v.y + v.z * v.z;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        N.Quaternion Numerics => new N.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// <summary>Degrees, turned about z, then x, then y, as Unity does.</summary>
        public static Quaternion Euler(Vector3 e) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(e.y * Deg2Rad, e.x * Deg2Rad, e.z * Deg2Rad));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.Numerics, b.Numerics, Math.Clamp(t, 0f, 1f)));
        public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.Numerics));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Numerics * b.Numerics);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.Numerics);
            return new Vector3(r.X, r.Y, r.Z);
        }

        internal const float Deg2Rad = MathF.PI / 180f;
    }

    public class GameObject
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This stub only sets the flag, whereas Unity also calls OnEnable or OnDisable on the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake on a behaviour as soon as it is added, but this stub calls nothing
            // until the player loop's Start.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        /// <summary>Calls the named method, public or not, on each of the object's behaviours.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A behaviour without the method is skipped silently here, whereas Unity's SendMessage
            // by default logs an error when nothing on the object receives the message.
            components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(methodName, value));
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field, so moving a parent leaves its children where they are, unlike Unity,
        /// where position is in world space and children move with their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            parent?.children.Add(this);
        }

        /// <summary>Turns the forward axis toward the target, keeping the up axis upright.</summary>
        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            float yaw = MathF.Atan2(d.x, d.z), pitch = MathF.Atan2(-d.y, MathF.Sqrt(d.x * d.x + d.z * d.z));
            rotation = Quaternion.Euler(new Vector3(pitch, yaw, 0) * (1f / Quaternion.Deg2Rad));
        }
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.all.FirstOrDefault(g => g.activeInHierarchy && g.tag == "MainCamera")?.GetComponent<Camera>();
    }

    public class Collider : Component
    {
    }

    public class Collision
    {
        public Collision(GameObject other) => gameObject = other;
        public GameObject gameObject { get; }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14
    }

    /// <summary>A body of mass 1: forces become velocity at each physics step; no gravity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag;
        public RigidbodyConstraints constraints;
        Vector3 force, torque;

        public void AddForce(Vector3 value, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += value;
            }
            else
            {
                force += value;
            }
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode) => AddForce(transform.rotation * new Vector3(x, y, z), mode);
        public void AddRelativeTorque(float x, float y, float z) => torque += transform.rotation * new Vector3(x, y, z);

        internal void Step(float dt)
        {
            velocity = Freeze(velocity + force * dt, 2) * Math.Clamp(1f - drag * dt, 0f, 1f);
            angularVelocity = Freeze(angularVelocity + torque * dt, 16);
            force = torque = Vector3.zero;
            transform.position += velocity * dt;
            transform.rotation = Quaternion.Euler(angularVelocity * (dt / Quaternion.Deg2Rad)) * transform.rotation;
        }

        /// <summary>Zeroes the axes whose flags, from firstFlag for x on, are set.</summary>
        Vector3 Freeze(Vector3 v, int firstFlag)
        {
            int c = (int)constraints;
            return new Vector3((c & firstFlag) != 0 ? 0 : v.x, (c & firstFlag * 2) != 0 ? 0 : v.y, (c & firstFlag * 4) != 0 ? 0 : v.z);
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>The state last played.</summary>
        public string state { get; private set; }

        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => (int)GetFloat(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name);
        /// <summary>
        /// Play only records the name, while Unity's Animator plays the state and follows its
        /// transitions from there.
        /// </summary>
        public void Play(string stateName) => state = stateName;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }

        /// <summary>Runs the routine now up to its first wait; the player loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Run(routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Virtual axes and buttons; the start sets them in place of a keyboard.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>A button that goes from 0 to another value counts as pressed for the next frame.</summary>
        public static void Set(string name, float value)
        {
            if (value != 0 && GetAxis(name) == 0)
            {
                pressed.Add(name);
            }
            axes[name] = value;
        }

        internal static void Clear()
        {
            axes.Clear();
            EndFrame();
        }

        internal static void EndFrame() => pressed.Clear();
        /// <summary>
        /// An unknown name reads as 0 here, and GetButtonDown as false, while Unity throws when the
        /// axis or button is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.GetValueOrDefault(name);
        public static bool GetButtonDown(string name) => pressed.Contains(name);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s here, while in Unity deltaTime is the measured length of the last frame
        /// and equals the fixed step only inside FixedUpdate.
        /// </summary>
        public static float deltaTime => 0.02f;
        /// <summary>
        /// Always 1 in this stub, whereas Unity's timeScale can be set and then scales time and
        /// deltaTime.
        /// </summary>
        public static float timeScale => 1f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Font
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RequireComponentAttribute : Attribute
    {
        public RequireComponentAttribute(Type type)
        {
        }
    }

    /// <summary>
    /// One frame of 0.02 s: Start on new behaviours, FixedUpdate, the physics step, the contacts
    /// the caller reports, Update, the end of the frame's button presses, then the coroutines whose
    /// wait is over.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly List<(IEnumerator routine, float at)> waiting = new List<(IEnumerator, float)>();

        /// <summary>Empties the scene so that a new level starts clean.</summary>
        public static void Clear()
        {
            GameObject.all.Clear();
            waiting.Clear();
            Input.Clear();
            Time.time = 0;
        }

        static List<MonoBehaviour> Behaviours() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Calls Start on each behaviour that has not had it.</summary>
        public static void StartBehaviours()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
        }

        public static void Step(Action contacts)
        {
            StartBehaviours();
            List<MonoBehaviour> live = Behaviours();
            live.ForEach(b => b.Call("FixedUpdate"));
            GameObject.all.SelectMany(g => g.components.OfType<Rigidbody>()).ToList().ForEach(body => body.Step(Time.deltaTime));
            contacts?.Invoke();
            live.ForEach(b => b.Call("Update"));
            Input.EndFrame();
            Time.time += Time.deltaTime;
            foreach (var wait in waiting.Where(w => w.at <= Time.time + 0.001f).ToList())
            {
                waiting.Remove(wait);
                Run(wait.routine);
            }
        }

        internal static void Run(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }
    }
}
