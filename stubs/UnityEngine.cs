// A plain stand-in for the Unity engine: just what src/ uses, run headless by example/.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        static double time;
        static Dictionary<IEnumerator, double> routines = new Dictionary<IEnumerator, double>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void Frame(float dt)
        {
            if (SceneManager.pending != null)
            {
                objects.Clear();
                routines.Clear();
                SceneManager.scenes[SceneManager.active = SceneManager.pending]();
                SceneManager.pending = null;
            }
            Time.deltaTime = dt;
            // Awake runs at the start of the next frame here, not when the object or component is
            // created as in Unity.
            foreach (var c in Live().Where(c => !c.awoken)) { c.awoken = true; Call(c, "Awake"); }
            foreach (var c in Live().Where(c => !c.started)) { c.started = true; Call(c, "Start"); }
            Send("FixedUpdate");
            // Velocity is integrated with no gravity, unlike Unity's Rigidbody2D, which applies
            // gravity by default.
            foreach (var rb in Live().OfType<Rigidbody2D>()) rb.transform.position += (Vector3)(rb.velocity * dt);
            Collide();
            Send("Update");
            foreach (var r in routines.ToList())
                if (time + 1e-4 >= r.Value) Step(r.Key);
            var cam = Camera.main;
            foreach (var o in objects.ToList())
                if (o.GetComponent<SpriteRenderer>())
                {
                    bool seen = o.activeSelf && cam.Sees(o.transform.position, o.transform.localScale.x / 2);
                    if (o.seen && !seen) o.components.ForEach(c => Call(c, "OnBecameInvisible"));
                    o.seen = seen;
                }
            time += dt;
        }

        internal static void Print(string line) => System.Console.WriteLine($"{time:0.00} {line}");

        // Runs a coroutine up to its next yield.
        internal static void Step(IEnumerator e)
        {
            if (!e.MoveNext()) routines.Remove(e);
            else routines[e] = time + (e.Current is WaitForSeconds w ? w.seconds : 0.001);
        }

        static List<Component> Live() => objects.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();

        // Found by name, private methods included.
        static void Send(string method, GameObject to = null, object arg = null)
        {
            // Only activeSelf is checked, so disabled behaviours still get FixedUpdate and Update
            // here, unlike Unity.
            foreach (var c in to?.components.ToList() ?? Live())
                if (c.gameObject.activeSelf) Call(c, method, arg);
        }

        static void Call(Component c, string method, object arg = null) =>
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, arg == null ? null : new[] { arg });

        // Circles as wide as the object's x scale; each pair is told once when it starts to touch.
        static void Collide()
        {
            var cs = Live().OfType<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Transform a = cs[i].transform, b = cs[j].transform;
                    if (((Vector2)(a.position - b.position)).magnitude > (a.localScale.x + b.localScale.x) / 2) continue;
                    now.Add((cs[i], cs[j]));
                    if (touching.Contains((cs[i], cs[j]))) continue;
                    Send("OnCollisionEnter2D", a.gameObject, new Collision2D { collider = cs[j] });
                    Send("OnCollisionEnter2D", b.gameObject, new Collision2D { collider = cs[i] });
                }
            touching = now;
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only null converts to false here; Unity also treats destroyed objects as false.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored and child objects are not copied, unlike Unity's
            // Instantiate.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            copy.transform.localScale = original.transform.localScale;
            copy.transform.position = position;
            foreach (var c in original.components.Skip(1))
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                k.awoken = k.started = false;
                copy.components.Add(k);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();
        internal bool seen;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal bool awoken, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition, eulerAngles, localScale = Vector3.one;
        public Transform parent { get; private set; }
        List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Vector3 up => new Vector3(-(float)System.Math.Sin(eulerAngles.z / 57.29578f), (float)System.Math.Cos(eulerAngles.z / 57.29578f), 0);

        // Keeps the local position, unlike the engine's default.
        public void SetParent(Transform p)
        {
            parent = p;
            p.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);
        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 one = new Vector3(1, 1, 1);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion { public static Quaternion identity; }

    public struct LayerMask
    {
        static List<string> names = new List<string> { "Default" };
        /// <summary>
        /// An unknown name is added as a new layer here, while Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public class Rigidbody2D : Component { public Vector2 velocity; }

    public class Collider2D : Behaviour { }

    public class SpriteRenderer : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    // Orthographic, size 5, on a 1920 x 1080 screen.
    public class Camera : Behaviour
    {
        const float size = 5, width = 1920, height = 1080;

        /// <summary>
        /// Takes the first object with a Camera, where Unity looks for a camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = (p - transform.position) * (height / 2 / size);
            return new Vector3(d.x + width / 2, d.y + height / 2, d.z);
        }

        internal bool Sees(Vector3 p, float radius)
        {
            var d = p - transform.position;
            return System.Math.Abs(d.x) <= size * width / height + radius && System.Math.Abs(d.y) <= size + radius;
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() => Engine.Print($"{name} plays at {transform.position.x:0.00}, {transform.position.y:0.00}");
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string trigger) => Engine.Print($"{name} trigger {trigger}");
    }

    public static class Time { public static float deltaTime; }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
        // Both ends can come up.
        public static float Range(float min, float max) => min + (max - min) * rng.Next(16777217) / 16777216f;
    }

    public static class Mathf
    {
        public static int Max(params int[] values) => values.Max();
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float InverseLerp(float a, float b, float value) => Clamp((value - a) / (b - a), 0, 1);
    }

    public static class Input
    {
        public static float mouseX, mouseY;
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor { public static CursorLockMode lockState; }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class ExecuteInEditMode : System.Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string value;
        /// <summary>
        /// Setting the text prints a line when enabled, which Unity's Text does not do.
        /// </summary>
        public string text { get => value; set { this.value = value; if (enabled) Engine.Print($"{name}: {value}"); } }
    }

    public class Image : Behaviour { public float fillAmount; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        public static Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        internal static string active, pending;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
