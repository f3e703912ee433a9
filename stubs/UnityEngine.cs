// Stand-in for the Unity engine, not the engine itself: only the members that src/ calls, and the
// Engine class through which player/ builds scenes and runs frames on a clock of fixed steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const float Step = 0.125f;
        public static readonly List<GameObject> Objects = new List<GameObject>();
        // What the engine printed (play, open, ad), kept for tests to read.
        public static readonly List<string> Printed = new List<string>();
        public static float Clock;
        internal static int FrameCount;
        public static bool Quitting;
        // A key that Input.GetKeyDown sees for the next frame only.
        public static string KeyDown;
        private static string[] _sceneNames;
        private static Action<int> _buildScene;
        private static int? _pendingScene;
        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();

        // A scene waits to load, or a routine is due without waiting for the clock.
        public static bool Busy => _pendingScene != null || _routines.Any(r => !r.Done && r.At <= Clock);

        public static void Open(string[] sceneNames, Action<int> buildScene)
        {
            _sceneNames = sceneNames;
            _buildScene = buildScene;
            Printed.Clear();
            Quitting = false;
            Load(0);
        }

        public static void Load(int index) => _pendingScene = index;

        public static void Load(string name) => Load(Array.IndexOf(_sceneNames, name));

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Printed.Add(line);
        }

        public static void Frame()
        {
            if (_pendingScene is int index)
            {
                _pendingScene = null;
                foreach (MonoBehaviour behaviour in Behaviours())
                    Call(behaviour, "OnDestroy");
                Objects.Clear();
                _routines.Clear();
                _started.Clear();
                _buildScene(index);
                foreach (MonoBehaviour behaviour in Behaviours())
                    Call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in Behaviours())
                if (_started.Add(behaviour))
                    Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in Behaviours())
                Call(behaviour, "Update");
            // Routines added during this pass (an invoke started by a coroutine) still run in it.
            for (int i = 0; i < _routines.Count; i++)
            {
                Routine routine = _routines[i];
                if (!routine.Done && FrameCount >= routine.Frame && Clock >= routine.At)
                    routine.Run();
            }
            _routines.RemoveAll(r => r.Done);
            KeyDown = null;
            FrameCount++;
            Clock += Step;
        }

        internal static void Add(Routine routine)
        {
            _routines.Add(routine);
            if (routine.Steps != null)
                routine.Run();
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Routine routine in _routines.Where(r => r.Owner == owner && r.Method != null))
                routine.Done = true;
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;
            behaviour.GetType().GetMethod(method, flags, Type.EmptyTypes)?.Invoke(behaviour, flags, null, null, null);
        }

        private static List<MonoBehaviour> Behaviours() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();
    }

    // A coroutine, stepped when its wait is over, or a repeating invoke of a method by name.
    internal class Routine
    {
        public MonoBehaviour Owner;
        public IEnumerator Steps;
        public string Method;
        public float At;
        public float Rate;
        public int Frame;
        public bool Done;

        public void Run()
        {
            if (Method != null)
            {
                At += Rate;
                Engine.Call(Owner, Method);
                return;
            }
            Done = !Steps.MoveNext();
            Frame = Engine.FrameCount + 1;
            At = Steps.Current is WaitForSeconds wait ? Engine.Clock + wait.Seconds : 0;
        }
    }

    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly GameObject _parent;
        private bool _active = true;
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            _parent = parent;
            Engine.Objects.Add(this);
        }

        public bool activeInHierarchy => _active && (_parent == null || _parent.activeInHierarchy);

        /// <summary>
        /// Only sets the flag here; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Returns nothing here, whereas Unity returns a Coroutine that StopCoroutine can take.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Add(new Routine { Owner = this, Steps = routine });

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Add(new Routine { Owner = this, Method = methodName, At = Engine.Clock + time, Rate = repeatRate });

        public void CancelInvoke() => Engine.Cancel(this);
    }

    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here; Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>
    /// A class with two named values and null as its default, unlike Unity's Color, a struct of
    /// four float channels.
    /// </summary>
    public class Color
    {
        public static readonly Color gray = new Color("gray");
        public static readonly Color red = new Color("red");
        private readonly string _name;

        private Color(string name) => _name = name;

        public override string ToString() => _name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Prints the clip's name instead of playing any sound.
        /// </summary>
        public void Play()
        {
            if (clip != null)
                Engine.Print("play " + clip.name);
        }

        public void PlayDelayed(float delay)
        {
            if (clip != null)
                Engine.Print("play " + clip.name + " after " + delay.ToString(CultureInfo.InvariantCulture) + " s");
        }
    }

    public class Animator : Behaviour
    {
        public string trigger;

        /// <summary>
        /// Only records the last trigger name; no animation state changes.
        /// </summary>
        public void SetTrigger(string name) => trigger = name;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static string streamingAssetsPath;

        // The name that Unity gives the UI language: "Polish" for pl-PL.
        public static string systemLanguage => CultureInfo.CurrentUICulture.EnglishName.Split(" (")[0];

        public static void OpenURL(string url) => Engine.Print("open " + url);

        /// <summary>
        /// Only sets Engine.Quitting, which ends the player's input loop; Unity closes the
        /// application.
        /// </summary>
        public static void Quit() => Engine.Quitting = true;
    }

    // Kept in memory, and in a file when one is opened, as "key<TAB>value" lines.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private static string _file;

        public static void Open(string file)
        {
            _file = file;
            _values.Clear();
            if (File.Exists(file))
                foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('\t', 2)))
                    _values[pair[0]] = pair[1];
        }

        public static bool HasKey(string key) => _values.ContainsKey(key);

        public static string GetString(string key) => _values.TryGetValue(key, out string value) ? value : "";

        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            _values[key] = value;
            // Rewrites the whole file on every set, whereas Unity by default writes preferences to
            // disk when the application quits or on Save.
            if (_file != null)
                File.WriteAllLines(_file, _values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // A bundle file lists its asset paths, one a line, a sound's optionally followed by its length
    // in seconds. The art and sound themselves are blank.
    public class AssetBundle
    {
        private readonly Dictionary<string, float> _assets = new Dictionary<string, float>();

        private AssetBundle(string path)
        {
            foreach (string[] words in File.ReadAllLines(path).Select(l => l.Trim().Split(' ')).Where(w => w[0] != ""))
                _assets[words[0].ToLowerInvariant()] = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0;
        }

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(path) : null;

        public string[] GetAllAssetNames() => _assets.Keys.ToArray();

        // Finds an asset of the given type by its full path or its bare file name, in any case.
        public Object LoadAsset(string name, Type type)
        {
            name = name.ToLowerInvariant();
            foreach (KeyValuePair<string, float> asset in _assets)
            {
                string bare = Path.GetFileNameWithoutExtension(asset.Key);
                Type kind = Path.GetExtension(asset.Key) switch
                {
                    ".png" or ".jpg" => typeof(Sprite),
                    ".mp3" or ".wav" or ".ogg" => typeof(AudioClip),
                    _ => null
                };
                if (kind != type || (asset.Key != name && bare != name))
                    continue;
                return kind == typeof(Sprite) ? new Sprite { name = bare } : new AudioClip { name = bare, length = asset.Value };
            }
            return null;
        }
    }

    // Done at once: reads the bundle listing, or sets error when there is none.
    public class WWW
    {
        public float progress = 1;
        public string error;
        public AssetBundle assetBundle;

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(url);
            return new WWW { assetBundle = bundle, error = bundle == null ? "cannot load " + url : null };
        }

        public void Dispose() => assetBundle = null;
    }

    public static class Caching
    {
        /// <summary>
        /// Always true here; there is no cache to wait for.
        /// </summary>
        public static bool ready => true;
    }

    public static class Time
    {
        /// <summary>
        /// The engine clock moves 0.125 s each frame, not with wall-clock time.
        /// </summary>
        public static float realtimeSinceStartup => Engine.Clock;
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) => Seconds = seconds;

        internal float Seconds { get; }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public static class Input
    {
        public static bool GetKeyDown(string name) => Engine.KeyDown == name;
    }
}
