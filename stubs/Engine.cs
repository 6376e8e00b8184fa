// Stand-in for the Unity engine: objects, components, the message loop and scene loading, written
// from what the game's scripts call and what the start (example/) needs to build and run a scene.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: scenes by name, the frame loop, quitting.</summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string Scene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        internal static string _nextScene;
        internal static bool _loading;
        internal static readonly List<GameObject> _objects = new List<GameObject>();

        /// <summary>Unloads the current scene and builds the named one; its objects wake once all
        /// of their fields are set, as when Unity loads a scene file.</summary>
        public static void Load(string name)
        {
            _nextScene = null;
            // Unloading sends only OnDisable to the old objects; Unity also sends OnDestroy when a
            // scene is unloaded.
            foreach (var go in Active().Where(go => go.transform.parent == null)) go.Changed(false);
            foreach (var go in _objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            _objects.Clear();
            Physics2D._touching.Clear();
            Scene = name;
            _loading = true;
            try { Scenes[name](); }
            finally { _loading = false; }
            foreach (var go in Active()) foreach (var c in go._components.ToArray()) c.Enabled();
        }

        /// <summary>One frame in Unity's order.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Each("Start");
            // Physics advances once per frame by the frame's time; Unity steps it at its fixed
            // timestep, possibly several times or not at all in a frame.
            Physics2D.Step(deltaTime);
            Each("Update");
            foreach (var go in Active())
                foreach (var a in go._components.OfType<Animator>().ToArray()) a.Tick();
            Each("LateUpdate");
            var cameraImage = new RenderTexture { color = Color.white };
            Graphics.screen = new RenderTexture();
            foreach (var go in Active()) go.SendMessage("OnRenderImage", cameraImage, Graphics.screen);
            if (_nextScene != null) Load(_nextScene);
        }

        internal static GameObject[] Active() => _objects.Where(go => go.activeInHierarchy).ToArray();

        static void Each(string message)
        {
            foreach (var go in Active())
                foreach (var b in go._components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!b.enabled || !go.activeInHierarchy) continue;
                    if (message == "Start")
                    {
                        if (b._started) continue;
                        b._started = true;
                    }
                    else if (!b._started) continue;
                    b.Send(message);
                }
        }
    }

    public class Object
    {
        internal bool _destroyed;
        public string name;

        public static implicit operator bool(Object o) => o is not null && !o._destroyed;

        /// <summary>Copies the object with its components and children; references inside the copy
        /// point at the copy's own parts.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name; Unity's Instantiate appends "(Clone)" to it.
            var copy = original.Copy(map);
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy && !Engine._loading) copy.Changed(true);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Engine._objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            _components.Add(c);
            if (activeInHierarchy && !Engine._loading) c.Enabled();
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy && !Engine._loading) Changed(!was);
        }

        /// <summary>Sends OnEnable or OnDisable down the hierarchy as it turns on or off.</summary>
        internal void Changed(bool on)
        {
            foreach (var c in _components.ToArray())
                if (on) c.Enabled(); else c.Disabled();
            foreach (var child in transform._children.ToArray())
                if (child.gameObject._activeSelf) child.gameObject.Changed(on);
        }

        /// <summary>Calls the method of that name on each enabled script of this object.</summary>
        public void SendMessage(string methodName, params object[] args)
        {
            foreach (var b in _components.OfType<MonoBehaviour>().ToArray())
                if (b.enabled) b.Send(methodName, args);
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, _activeSelf = _activeSelf };
            copy._components.Clear();
            map[this] = copy;
            foreach (var c in _components)
            {
                var cc = c.Clone();
                cc.gameObject = copy;
                copy._components.Add(cc);
                map[c] = cc;
            }
            copy.transform._children = new List<Transform>();
            foreach (var child in transform._children)
            {
                var cg = child.gameObject.Copy(map);
                cg.transform._parent = copy.transform;
                copy.transform._children.Add(cg.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// Compares the strings only; Unity throws for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => gameObject.tag == tag;
        internal virtual void Enabled() { }
        internal virtual void Disabled() { }
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool _awoken, _started;

        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!_methods.TryGetValue(key, out var method))
                _methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, args.Length > 0 ? args : null);
        }

        internal override void Enabled()
        {
            if (!_awoken) { _awoken = true; Send("Awake"); }
            if (enabled) Send("OnEnable");
        }

        internal override void Disabled()
        {
            if (enabled) Send("OnDisable");
        }

        internal override Component Clone()
        {
            var c = (MonoBehaviour)base.Clone();
            c._awoken = c._started = false;
            return c;
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => _parent;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public Vector3 right => rotation * Vector3.right;

        /// <summary>Keeps the local position and rotation, so the child moves with its new parent.</summary>
        public void SetParent(Transform p)
        {
            // Keeps the local values; Unity's SetParent(p) keeps the world position by default and
            // changes the local one.
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
    }

    public class RectTransform : Transform { }
    public class ScriptableObject : Object { }
    public class Texture2D : Object { }

    public class SerializeField : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>Unity's log: to standard error, apart from what the screen shows.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Editor drawing: nothing to draw here.</summary>
    public static class Gizmos
    {
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Engine._nextScene = sceneName;
    }
}
