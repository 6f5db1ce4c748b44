// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Imitates Unity's Object, GameObject, Component, Transform and MonoBehaviour. Unlike Unity,
    /// Equals here is reference equality, so a destroyed object still counts as unequal to null
    /// through Equals, even though == treats it as null.
    /// </summary>
    public class Object {
        internal bool destroyed;
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, (position, rotation));

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target) => Engine.Keep(target);

        public static T FindObjectOfType<T>() where T : Component => Engine.ActiveComponents<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Component => Engine.ActiveComponents<T>().ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool asset;
        internal bool keep;

        public string tag = "Untagged";
        public int layer;

        /// <summary>A new object in the loaded scene.</summary>
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset) {
            this.name = name;
            this.asset = asset;
            transform = Attach(new Transform());
            if (!asset) {
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal T Attach<T>(T component) where T : Component {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = Attach(new T());
            if (component is MonoBehaviour b && Engine.Live(this)) {
                Engine.Wake(b);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>The first activation runs Awake of the components not yet awake; deactivation stops coroutines.</summary>
        public void SetActive(bool value) {
            if (activeSelf == value) {
                return;
            }
            activeSelf = value;
            if (!value) {
                Engine.StopCoroutines(this);
            } else if (Engine.Live(this)) {
                Engine.WakeTree(this);
            }
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws for an undefined
        /// tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// Also returns components on inactive objects, unlike Unity's default, which skips
        /// inactive game objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(t => t.GetComponentInChildren<T>()).FirstOrDefault(c => c is not null);
    }

    /// <summary>Positions are kept flat: a parent does not move its children.</summary>
    public class Transform : Component {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition { get => position; set => position = value; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only a direct child's name, whereas Unity's Find also accepts a slash-separated
        /// path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p) {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(routine);
            coroutines.Add(co);
            Engine.Step(this, co);
            return co;
        }

        public void StopCoroutine(Coroutine co) {
            if (co != null) {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        public void StopAllCoroutines() {
            foreach (Coroutine co in coroutines.ToList()) {
                StopCoroutine(co);
            }
        }
    }

    public sealed class Coroutine {
        internal readonly IEnumerator routine;
        internal double resumeAt;
        internal int frame;
        internal bool done;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        /// <summary>
        /// The type is ignored: AddComponent here never adds required components, unlike Unity.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public TooltipAttribute(string tooltip) { }
    }
}
