// Stand-in for Unity (UnityEngine, TMPro): plain objects, and a player loop calling Awake, Start, Update and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        /// <summary>
        /// Only a null check here; Unity's bool conversion is also false for an object that has
        /// been destroyed.
        /// </summary>
        public static implicit operator bool(Object o) => (object)o != null;
        /// <summary>
        /// Empty in this stub; Unity keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original, Transform parent) where T : Component =>
            (T)Clone(original.gameObject, parent).components[original.gameObject.components.IndexOf(original)];

        static GameObject Clone(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.transform.SetParent(parent);
            // Components are shallow copies here, so fields that point into the source hierarchy
            // still point at the source; Unity's Instantiate remaps such references to the copies.
            foreach (var component in source.components.Skip(1)) copy.Attach((Component)component.MemberwiseClone());
            foreach (var child in source.transform.children) Clone(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
        public Transform transform => (Transform)components[0];
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Add(behaviour);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent ? parent.root : this;

        public void SetParent(Transform newParent) { parent?.children.Remove(this); (parent = newParent)?.children.Add(this); }

        /// <summary>
        /// The rotation is ignored here; Unity sets both.
        /// </summary>
        public void SetPositionAndRotation(Vector3 newPosition, Quaternion rotation) => position = newPosition;
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(routine);
    }

    public static class PlayerLoop
    {
        static readonly List<MonoBehaviour> fresh = new List<MonoBehaviour>(), live = new List<MonoBehaviour>();
        static readonly List<(IEnumerator routine, float at)> waiting = new List<(IEnumerator, float)>();
        static float time;

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            // Start and Update run here whatever a behaviour's enabled flag says; Unity calls
            // neither on a disabled behaviour.
            foreach (var behaviour in fresh.ToArray()) { fresh.Remove(behaviour); live.Add(behaviour); Call(behaviour, "Start"); }
            foreach (var behaviour in live.ToArray()) Call(behaviour, "Update");
            foreach (var wait in waiting.ToArray()) if (wait.at <= time) { waiting.Remove(wait); Step(wait.routine); }
        }

        internal static void Add(MonoBehaviour behaviour) { fresh.Add(behaviour); Call(behaviour, "Awake"); }

        internal static void Step(IEnumerator routine)
        {
            try { if (routine.MoveNext()) waiting.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0))); }
            catch (Exception e) { Debug.LogError(e); }
        }

        static void Call(MonoBehaviour behaviour, string callback)
        {
            try { behaviour.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public static class Time { public static float deltaTime { get; internal set; } }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3();
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
    }

    /// <summary>
    /// Always the default quaternion here, whatever the direction; Unity returns the rotation
    /// facing forward.
    /// </summary>
    public struct Quaternion { public static Quaternion LookRotation(Vector3 forward) => new Quaternion(); }

    public struct Keyframe { public float time, value; public Keyframe(float time, float value) { this.time = time; this.value = value; } }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Straight-line interpolation between keys here; Unity eases between keys by their
        /// tangents, which the two-argument Keyframe sets flat.
        /// </summary>
        public float Evaluate(float time)
        {
            int i = keys.TakeWhile(k => k.time < time).Count();
            if (i == 0 || i == keys.Length) return keys[Math.Min(i, keys.Length - 1)].value;
            Keyframe a = keys[i - 1], b = keys[i];
            return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
        }
    }

    public class AudioSource : Behaviour { public AudioMixerGroup outputAudioMixerGroup; }

    public class SkinnedMeshRenderer : Component { }

    public class Rigidbody : Component { public Vector3 position { get => transform.position; set => transform.position = value; } }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        SkinnedMeshRenderer shapeMesh;
        public void Play() => isPlaying = true;
        public ShapeModule shape => new ShapeModule { system = this };

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public SkinnedMeshRenderer skinnedMeshRenderer { get => system.shapeMesh; set => system.shapeMesh = value; }
        }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        /// <summary>
        /// Reads a text list, one asset per line as a name followed by type names, not Unity's
        /// binary bundle format.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) return null;
            var bundle = new AssetBundle();
            foreach (var line in new StreamReader(stream).ReadToEnd().Trim().Split('\n'))
            {
                var words = line.Trim().Split(' ');
                var types = words.Skip(1).Select(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).First(t => t != null)).ToList();
                var asset = typeof(Component).IsAssignableFrom(types[0]) ? new GameObject(words[0]) : (Object)Activator.CreateInstance(types[0]);
                if (asset is GameObject gameObject) types.ForEach(t => gameObject.AddComponent(t));
                asset.name = words[0];
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component { public string text; }
}
