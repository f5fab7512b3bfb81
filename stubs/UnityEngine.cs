// Stand-in for the Unity engine: the scene objects, components and asset bundle that the plugin,
// the DynamicSkins code and the host call. It has no renderer and no frame loop, so Destroy takes
// effect at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public virtual string name { get; set; }

        protected virtual bool Alive => !destroyed;

        /// <summary>
        /// As in Unity, an object counts as false once it is destroyed, not only when it is null.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && obj.Alive;

        /// <summary>
        /// Copies the GameObject tree of original, names and activity included, under parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            foreach (var child in original.transform.children)
                Instantiate(child.gameObject, copy.transform);
            copy.transform.parent = parent;
            return copy;
        }

        /// <summary>
        /// A destroyed GameObject leaves its parent, and it and everything under it count as false.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                foreach (var transform in gameObject.GetComponentsInChildren<Transform>(true))
                    transform.gameObject.destroyed = true;
            }
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            AddComponent<Transform>();
        }

        public GameObject(string name) : this()
        {
            this.name = name;
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeSelf)
                return new T[0];
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        protected override bool Alive => base.Alive && gameObject;
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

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
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Light : Behaviour { }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object { }
    public class Material : Object { }
    public class Sprite : Object { }
    public class AnimationCurve { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public struct Vector3
    {
        public static Vector3 zero => new Vector3(0, 0, 0);

        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Reads the placeholder bundle: one asset a line, its type and then its path; under a
        /// GameObject stand its bones, two spaces deeper for each level.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var bones = new List<Transform>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var text = line.Trim();
                    if (text.Length == 0 || text.StartsWith("#"))
                        continue;
                    var depth = (line.Length - line.TrimStart().Length) / 2;
                    if (depth > 0)
                    {
                        var bone = new GameObject(text).transform;
                        bone.parent = bones[depth - 1];
                        bones.RemoveRange(depth, bones.Count - depth);
                        bones.Add(bone);
                        continue;
                    }
                    var parts = text.Split(new[] { ' ' }, 2);
                    var asset = (Object)Activator.CreateInstance(typeof(Object).Assembly.GetType("UnityEngine." + parts[0]));
                    asset.name = Path.GetFileNameWithoutExtension(parts[1]);
                    bundle.assets[parts[1]] = asset;
                    bones.Clear();
                    if (asset is GameObject prefab)
                        bones.Add(prefab.transform);
                }
            }
            return bundle;
        }

        /// <summary>
        /// Finds an asset by its full path or its file name, in any case and with '\' read as '/',
        /// and gives null when the bundle has no such asset of type T.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            var path = name.Replace('\\', '/').ToLowerInvariant();
            return assets.Where(a => a.Key == path || Path.GetFileName(a.Key) == path)
                .Select(a => a.Value).OfType<T>().FirstOrDefault();
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
