// Stand-in for the Unity engine, TextMeshPro and Cinemachine, which can't run here: only the members
// that the scripts in src/ and the example host call. It draws nothing and simulates no physics;
// the host (example/) plays the frames and the physics engine's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        /// <summary>
        /// This gives zero only at exactly zero length, while Unity also gives zero below a small
        /// epsilon.
        /// </summary>
        public Vector2 normalized => magnitude > 0 ? this / magnitude : new Vector2(0, 0);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Time
    {
        public static float timeScale = 1, unscaledDeltaTime = 1f / 60, fixedDeltaTime = 0.02f;
        /// <summary>
        /// Every frame lasts exactly 1/60 s times timeScale here, unlike Unity, where deltaTime
        /// follows the real frame time.
        /// </summary>
        public static float deltaTime => unscaledDeltaTime * timeScale;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"Gizmo line from {from} to {to}");
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"Gizmo wire sphere at {center}, radius {radius}");
    }

    public enum KeyCode { Space, W, A, D, E, LeftArrow, RightArrow, Mouse0 }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        // The host begins each frame with the keys held in it.
        public static void BeginFrame(IEnumerable<KeyCode> keys) {
            before = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName) =>
            (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
    }

    public class GameObject
    {
        public string name, tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// This is only a flag here, so the host still sends Update to an inactive object, whereas
        /// Unity runs no Update on one.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value = null) {
            foreach (Component component in components.ToList()) {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag too, so a disabled behaviour still receives Update from the host,
        /// whereas Unity skips Update for disabled ones.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 position, eulerAngles;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// This only records the child: it is not removed from an earlier parent and does not move
        /// with its parent afterwards, unlike Unity.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);

        public Transform Find(string childName) => children.FirstOrDefault(child => child.gameObject.name == childName);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 800, pixelHeight = 600;

        public Vector3 ScreenToWorldPoint(Vector3 screen) {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            return new Vector3(transform.position.x + (screen.x - pixelWidth / 2f) * unitsPerPixel,
                transform.position.y + (screen.y - pixelHeight / 2f) * unitsPerPixel, 0);
        }
    }

    public class LineRenderer : Behaviour
    {
        readonly Vector3[] points = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public Vector2 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
        }
    }

    public class DistanceJoint2D : Behaviour
    {
        public Vector2 connectedAnchor;
    }

    public class Collider2D : Behaviour { }

    public class Collision2D { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The build settings' scenes in order; the host fills them and builds the scene asked for.
        public static string[] scenesInBuild = new string[0];
        public static int activeIndex, requestedIndex = -1;

        public static void LoadScene(int sceneBuildIndex) => requestedIndex = sceneBuildIndex;

        public static void LoadScene(string sceneName) {
            if (scenesInBuild.Contains(sceneName)) {
                requestedIndex = Array.IndexOf(scenesInBuild, sceneName);
            }
            else {
                Debug.Log($"Scene '{sceneName}' can't be loaded: it is not in the build settings");
            }
        }

        public static Scene GetActiveScene() => new Scene { name = scenesInBuild[activeIndex], buildIndex = activeIndex };
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour { }
}
