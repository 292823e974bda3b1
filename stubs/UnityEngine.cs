// Stand-in of the Unity engine (UnityEngine): plain objects, hierarchy, copies and a fixed-step frame loop; no rendering or physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object reads as null.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? b && ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, true);

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Simulation.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// No active or inactive state exists here, so every component under a live root counts;
        /// Unity skips inactive objects by default.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Simulation.roots.Where(g => g && g.live).SelectMany(g => g.GetComponentsInChildren<T>()).ToArray();

        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// A GameObject is copied with its hierarchy, references into it pointing into the copy; any
        /// other object is copied field by field, arrays copied.
        /// </summary>
        internal static Object Copy(Object original, bool live)
        {
            if (original is Component component)
            {
                GameObject copy = (GameObject)Copy(component.gameObject, live);
                return copy.components[component.gameObject.components.IndexOf(component)];
            }
            if (original is GameObject gameObject)
                return GameObject.CopyTree(gameObject, live);
            // Only arrays are copied; lists, dictionaries and other referenced objects stay shared
            // with the original, so a copied Material shares its texture table, whereas Unity's
            // Instantiate gives an independent copy of the serialized data.
            Object clone = original.Clone();
            foreach (FieldInfo field in Fields(clone.GetType()))
                if (field.GetValue(clone) is Array array)
                    field.SetValue(clone, array.Clone());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        internal Object Clone() => (Object)MemberwiseClone();

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> found = new();
                for (Type t = type; t != null; t = t.BaseType)
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[type] = fields = found.ToArray();
            }
            return fields;
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                case ValueType when !value.GetType().IsPrimitive && !value.GetType().IsEnum:
                    foreach (FieldInfo field in Fields(value.GetType()))
                        field.SetValue(value, Remap(field.GetValue(value), map));
                    return value;
                default:
                    return value;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new();
        internal bool live;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (live)
                Simulation.roots.Add(this);
        }

        internal bool IsLive => transform.root.gameObject.live;

        /// <summary>
        /// Runs Awake when the object is live.
        /// </summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            // Only Awake runs; Unity also calls OnEnable on a component added to an active object.
            if (IsLive)
                component.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        internal static GameObject CopyTree(GameObject source, bool live)
        {
            Dictionary<Object, Object> map = new();
            GameObject copy = CopyObject(source, map);
            copy.name = source.name + "(Clone)";
            copy.live = live;
            foreach (Object made in map.Values.ToList())
                if (made is Component component)
                    foreach (FieldInfo field in Fields(component.GetType()))
                        if (field.Name != nameof(Transform.children))
                            field.SetValue(component, Remap(field.GetValue(component), map));
            copy.transform.parent = null;
            if (live)
            {
                Simulation.roots.Add(copy);
                foreach (Component component in copy.GetComponentsInChildren<Component>())
                    component.Call("Awake");
            }
            return copy;
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = (GameObject)source.Clone();
            map[source] = copy;
            copy.components = new();
            foreach (Component component in source.components)
            {
                Component clone = (Component)component.Clone();
                clone.started = false;
                map[component] = clone;
                copy.components.Add(clone);
            }
            copy.transform = (Transform)map[source.transform];
            copy.transform.children = new();
            foreach (Transform child in source.transform.children)
                copy.transform.children.Add(CopyObject(child.gameObject, map).transform);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            foreach (Transform child in transform.children.ToList())
                child.gameObject.DestroyNow();
            foreach (Component component in components.ToList())
                component.DestroyNow();
            transform.parent?.children.Remove(transform);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        /// <summary>
        /// Calls an engine message (Awake, Start, FixedUpdate...), private or not, as the engine does.
        /// </summary>
        internal void Call(string message)
        {
            if (!methods.TryGetValue((GetType(), message), out MethodInfo method))
            {
                for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(GetType(), message)] = method;
            }
            method?.Invoke(this, null);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            destroyed = true;
            gameObject.components.Remove(this);
            Call("OnDestroy");
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// A plain field: it is not combined with the parent's rotation and has no local
        /// counterpart, unlike Unity, where rotation is world-space and derived from localRotation.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform root => parent ? parent.root : this;

        public Vector3 position
        {
            // Only the parent's position is added; its rotation and scale are ignored, whereas
            // Unity transforms the local position through the parent's full transform.
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.gameObject.name == part);
                if (found == null)
                    return null;
            }
            return found;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is called, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture texture) ? texture : null;
    }

    /// <summary>
    /// Records the animations played on the model, so that a test can count them.
    /// </summary>
    public class Animator : Component
    {
        public int playCount;
        public string lastPlayed;

        public void Play(string stateName)
        {
            playCount++;
            lastPlayed = stateName;
        }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Loads complete at once, so a handler added afterwards runs at once.
        /// </summary>
        public event Action<AsyncOperation> completed
        {
            add => value(this);
            remove { }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>
    /// A bundle file here is text, one asset a line: "name Type [ComponentType ...]". Each asset is
    /// made blank; a GameObject gets the listed components.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new();

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
            new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? Read(path) : null };

        static AssetBundle Read(string path)
        {
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string[] words in File.ReadAllLines(path).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 1))
            {
                Type type = TypeNamed(words[1]);
                Object asset = type == typeof(GameObject) ? new GameObject(words[0], false) : (Object)Activator.CreateInstance(type, true);
                asset.name = words[0];
                foreach (string componentType in words.Skip(2))
                    ((GameObject)asset).AddComponent(TypeNamed(componentType));
                bundle.assets[words[0]] = asset;
            }
            return bundle;
        }

        static Type TypeNamed(string typeName) => typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == typeName);

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? asset as T : null;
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

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Yaw about the up axis, then pitch, so that forward points along the given direction.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            float yaw = MathF.Atan2(f.x, f.z) / 2, pitch = -MathF.Asin(f.y) / 2;
            return new Quaternion(MathF.Cos(yaw) * MathF.Sin(pitch), MathF.Sin(yaw) * MathF.Cos(pitch), -MathF.Sin(yaw) * MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color yellow => new Color { r = 1, g = 0.92f, b = 0.016f, a = 1 };
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Max(0, Math.Min(1, value));
        public static float Lerp(float a, float b, float t) => LerpUnclamped(a, b, Clamp01(t));
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Always the fixed step, since Update runs once per fixed frame here; in Unity deltaTime
        /// is the time since the last rendered frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
    }

    /// <summary>
    /// Stand-in only: the frame loop. Each fixed frame runs Start once, then FixedUpdate, Update and
    /// LateUpdate on every live root object and its children, then the pending destroys.
    /// </summary>
    public static class Simulation
    {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<Object> pendingDestroy = new();

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime));
            for (int frame = 0; frame < frames; frame++)
            {
                roots.RemoveAll(g => !g || g.transform.parent);
                List<MonoBehaviour> behaviours = roots.Where(g => g.live).SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started).ToList())
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
                    foreach (MonoBehaviour behaviour in behaviours)
                        if (behaviour)
                            behaviour.Call(message);
                List<Object> pending = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object obj in pending)
                    obj.DestroyNow();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// A body without one is the host's own; a test adds one to play another peer's copy.
    /// </summary>
    public class NetworkIdentity : MonoBehaviour
    {
        public bool hasAuthority = true;
    }

    /// <summary>
    /// The example is the host, so the server is always active.
    /// </summary>
    public static class NetworkServer
    {
        public static bool active => true;
    }

    /// <summary>
    /// Marks a client call; here it simply runs where called.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Loads the game's assets by address or GUID from the game stand-in's catalogue.
    /// </summary>
    public static class Addressables
    {
        /// <summary>
        /// The asset is looked up at once, so the handle is complete from the start; Addressables
        /// normally loads in the background, and WaitForCompletion blocks until the load ends.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => 
            new AsyncOperationHandle<T>(RoR2.GameAssets.Find(key as string) is T found ? found : default);
    }

    public class AsyncOperationHandle<T>
    {
        public T Result { get; }

        internal AsyncOperationHandle(T result) => Result = result;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add => value(this);
            remove { }
        }

        public T WaitForCompletion() => Result;
    }

    public class AssetReference
    {
        public string AssetGUID;

        public AssetReference(string guid) => AssetGUID = guid;
    }

    public class AssetReferenceT<T> : AssetReference
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }
    }
}
