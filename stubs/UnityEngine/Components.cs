// Stand-in for the Unity engine's built-in components and services that src/ uses: physics
// (circles only), Camera, Animator, SpriteRenderer, Sprite, audio, Microphone, Input, Gizmos,
// the inspector attributes, UnityEvent and the UI widgets Image, Text and Slider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        FreezePosition = 3
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>Every collider is a circle of this radius around its object's position.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>100 pixels per world unit, the camera at the centre of a 1920×1080 screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = (position - transform.position) * 100;
            return new Vector3(offset.x + 960, offset.y + 540, 0);
        }
    }

    /// <summary>Keeps its parameters; clips and their events are engine assets (the start fires events).</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) => Parameters[name] = "trigger";
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out var value) && value is true;
        public void SetInteger(string name, int value) => Parameters[name] = value;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        private float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };

        /// <summary>Copies samples from the offset on, wrapping round the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && _data.Length > 0; i++) data[i] = _data[(offsetSamples + i) % _data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && offsetSamples + i < _data.Length; i++) _data[offsetSamples + i] = data[i];
            return true;
        }
    }

    /// <summary>The speaker: Play prints "[sound] clip name".</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;

        public void Play()
        {
            if (clip != null) Console.WriteLine("[sound] " + clip.name);
        }
    }

    /// <summary>One device; each take holds the samples the start gave for it, once.</summary>
    public static class Microphone
    {
        private static float[] _nextTake;
        private static AudioClip _clip;
        private static float _startedAt;

        public static string[] devices => new[] { "Microphone" };

        /// <summary>The samples the next take hears; silence when none were given.</summary>
        public static void SetNextTake(float[] samples) => _nextTake = samples;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            _clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            if (_nextTake != null) _clip.SetData(_nextTake, 0);
            _nextTake = null;
            _startedAt = Time.realtimeSinceStartup;
            return _clip;
        }

        /// <summary>Samples recorded so far, by real time since Start, up to the clip's length.</summary>
        public static int GetPosition(string deviceName) => _clip == null ? 0
            : Math.Min((int)Math.Round((Time.realtimeSinceStartup - _startedAt) * _clip.frequency), _clip.samples);

        public static void End(string deviceName) => _clip = null;

        internal static void Reset()
        {
            _nextTake = null;
            _clip = null;
        }
    }

    public enum KeyCode
    {
        Space = 32,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        LeftBracket = 91,
        E = 101,
        T = 116,
        U = 117,
        Y = 121,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324
    }

    /// <summary>Keys, axes and mouse as the start sets them; a change counts from the next frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool pressed)> Queued = new List<(KeyCode, bool)>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; } = new Vector3(960, 540, 0);

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static float GetAxisRaw(string axisName) => Axes.TryGetValue(axisName, out var value) ? value : 0;

        public static void SetKey(KeyCode key, bool pressed) => Queued.Add((key, pressed));
        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        internal static void NextFrame()
        {
            Down.Clear();
            Up.Clear();
            foreach (var (key, pressed) in Queued)
            {
                if (pressed && Held.Add(key)) Down.Add(key);
                else if (!pressed && Held.Remove(key)) Up.Add(key);
            }

            Queued.Clear();
        }

        internal static void Reset()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            Queued.Clear();
            Axes.Clear();
            mousePosition = new Vector3(960, 540, 0);
        }
    }

    /// <summary>Editor drawing: does nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
