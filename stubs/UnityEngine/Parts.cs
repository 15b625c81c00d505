// A plain stand-in for the Unity engine, which can't run here: the values, physics, camera, input,
// sound, UI and scene types that the game's scripts use, and no more.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector2Int
    {
        public int x, y;
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int seed) => _random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static int frameCount;
        public static float deltaTime => 0.02f;
        internal static double _now => frameCount * (double)deltaTime;
        public static float time => (float)_now;
    }

    public static class Input
    {
        internal static bool _down;
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    /// <summary>
    /// An upright cylinder standing on transform.position.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public float height = 0.1f;
        public bool isTrigger;
    }

    public class CharacterController : Collider { }

    public static class Physics
    {
        internal static float Flat(Vector3 d) => MathF.Sqrt(d.x * d.x + d.z * d.z);

        // The rays come from a camera that looks straight down: the hit is the collider under the
        // ray whose top is highest.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit
            {
                collider = Object.FindObjectsOfType<Collider>().Where(c => Flat(c.transform.position - ray.origin) < c.radius)
                    .OrderByDescending(c => c.transform.position.y + c.height).FirstOrDefault()
            };
            return hit.collider != null;
        }
    }

    /// <summary>
    /// Looks straight down from its position; a screen pixel is a hundredth of a world unit.
    /// </summary>
    public class Camera : Component
    {
        const float PixelsPerUnit = 100;
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
        public Ray ScreenPointToRay(Vector3 point) => new Ray { origin = transform.position + new Vector3(point.x, 0, point.y) * (1 / PixelsPerUnit) };
        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            var d = (point - transform.position) * PixelsPerUnit;
            return new Vector3(d.x, d.z, transform.position.y - point.y);
        }
    }

    public class Animator : Component { }

    public class AudioSource : Component
    {
        public void Play() => Console.WriteLine($"sound: {gameObject.name}");
    }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public static class Application
    {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Image : Component { public float fillAmount = 1; }
    public class RawImage : Component { public Texture texture; }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The start's builders, one a scene, in place of the editor's scene files.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene _active;
        static string _pending;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;
        public static void LoadScene(string sceneName) => _pending = sceneName;

        // At the end of the frame: the old scene goes, the new one is built, then sceneLoaded fires.
        internal static void LoadPending()
        {
            if (_pending == null) return;
            Engine._objects.ToList().ForEach(Engine.Kill);
            _active = new Scene { name = _pending };
            _pending = null;
            try
            {
                builders[_active.name]();
                sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Engine.Log(e);
            }
        }
    }
}
