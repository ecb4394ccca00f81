// A plain stand-in for the Unity engine, not the engine: objects, components and the live scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();

        // A component goes with its object.
        public static implicit operator bool(Object o) => o is not null && !(o is Component c ? c.gameObject : o).destroyed;

        // Makes a live copy of the original's components; each copy has its own copy of every list field.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            // Only the object's own components are copied here; Unity's Instantiate also copies
            // the original's children.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            foreach (var c in original.components) {
                if (c is Transform) {
                    continue;
                }
                var clone = c.copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(GameObject o) {
            pendingDestroy.Add(o);
        }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public readonly Transform transform;

        // A prefab takes no part in the frame until it is instantiated.
        public GameObject(string name, bool prefab = false) {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!prefab) {
                scene.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component {
            foreach (var c in components) {
                if (c is T t) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches an exact name among scene objects only; Unity's Find also takes a path with "/"
        /// and skips inactive objects.
        /// </summary>
        public static GameObject Find(string name) => scene.Find(g => g.name == name);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component copy() {
            var c = (Component)MemberwiseClone();
            for (var t = GetType(); t != typeof(Object); t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(this) is object list) {
                        f.SetValue(c, Activator.CreateInstance(f.FieldType, list));
                    }
                }
            }
            return c;
        }
    }

    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
    }

    public class Transform : Component {
        public Vector3 position;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform = value;
                // Unlike Unity, a new parent leaves the transform still listed under its old one,
                // and a null parent throws instead of detaching.
                value.children.Add(this);
            }
        }

        public Transform Find(string childName) => children.Find(c => c.gameObject.name == childName);
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
    }

    public abstract class Collider : Component {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider {
        public Vector3 size = new Vector3(1f, 1f, 1f);
        public override Bounds bounds => new Bounds(transform.position, size);
    }

    public class Collision {
        public Collider collider;
    }

    public class Material : Object {
    }

    public class SpriteRenderer : Component {
        public Material material;
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
        public Color color = Color.white;
    }
}
