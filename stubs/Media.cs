// Stand-in for the Unity engine and its UI, TextMeshPro and Input System packages: animation,
// audio, renderers, UI images, text and keyboard actions in their plainest form, written from what
// the game's scripts call and what the start (example/) needs. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plays what the host gives it, as an animation clip would: after a trigger, or
    /// after its object is enabled (trigger null), a delay, then a function sent by name to its
    /// own object.</summary>
    public class Animator : Behaviour
    {
        readonly List<(string trigger, float delay, string function)> _clips = new List<(string, float, string)>();
        readonly List<(string trigger, float time, string function)> _pending = new List<(string, float, string)>();

        public void AddEvent(string trigger, float delay, string function) => _clips.Add((trigger, delay, function));

        public void SetTrigger(string name)
        {
            foreach (var clip in _clips)
                if (clip.trigger == name) _pending.Add((name, Time.time + clip.delay, clip.function));
        }

        public void ResetTrigger(string name) => _pending.RemoveAll(p => p.trigger == name);

        internal override void Enabled() => SetTrigger(null);
        internal override void Disabled() => _pending.Clear();

        internal void Tick()
        {
            foreach (var p in _pending.ToArray())
                if (enabled && p.time <= Time.time && _pending.Remove(p)) gameObject.SendMessage(p.function);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        /// <summary>The clip that Play started last.</summary>
        public AudioClip playing;
        public void Play() => playing = clip;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        Material _material;
        public bool enabled = true;
        /// <summary>Each renderer gets its own material, so a copy's colour is its own.</summary>
        public Material material => _material ??= new Material();
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    /// <summary>An image of one colour.</summary>
    public class RenderTexture : Object
    {
        public Color color;
    }

    public static class Graphics
    {
        /// <summary>What the screen shows after this frame's drawing.</summary>
        public static RenderTexture screen;

        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) =>
            dest.color = mat == null ? source.color : source.color * mat.color;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>An action bound to one key path; the host presses keys by path.</summary>
    public class InputAction
    {
        static readonly List<InputAction> _enabled = new List<InputAction>();
        readonly string _binding;

        public InputAction(string binding) => _binding = binding;

        public event Action<CallbackContext> started;

        public void Enable() { if (!_enabled.Contains(this)) _enabled.Add(this); }
        public void Disable() => _enabled.Remove(this);

        public static void Press(string path)
        {
            foreach (var action in _enabled.ToArray())
                if (action._binding == path) action.started?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }
}
