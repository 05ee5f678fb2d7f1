// Stand-in for the Unity engine: objects, components and the hierarchy, with the activation
// messages (OnEnable/OnDisable) and coroutines that the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj);
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here; a component fails the cast, while Unity clones
            // the component's whole object and returns the matching copy.
            return ((GameObject)original).Clone(null);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.Objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
        }

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            activeSelf = true;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.Objects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            // Matches whole names only; Unity also accepts a path with slashes through the
            // hierarchy.
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = Add((Component)Activator.CreateInstance(type));
            Engine.Refresh(component);
            return component;
        }

        private Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// Calls the method of that name, public or not, on every component that has it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToList())
            {
                Engine.Send(c, methodName);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                Engine.Refresh(this);
            }
        }

        internal GameObject Clone(Transform parent)
        {
            // Built with no component types, the clone always gets a plain Transform, losing any
            // RectTransform and its anchoredPosition, which Unity would copy.
            var clone = new GameObject(name + (parent is null ? "(Clone)" : string.Empty));
            clone.activeSelf = false;
            clone.transform.SetParent(parent);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
            {
                var copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(clone.transform);
            }
            clone.SetActive(activeSelf);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return Engine.Tree(gameObject).Where(o => o == gameObject || o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        internal virtual Component Copy()
        {
            // A memberwise copy: fields that point at objects inside the original hierarchy still
            // point there, while Unity's Instantiate redirects them to the matching copies.
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool live;
        internal bool started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Engine.Refresh(this);
            }
        }

        internal override Component Copy()
        {
            var copy = (Behaviour)base.Copy();
            copy.live = copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public object StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public object StartCoroutine(string methodName, object value)
        {
            if (!gameObject.activeInHierarchy)
            {
                // Returns null silently on an inactive object, where Unity also logs an error; on
                // success Unity returns a Coroutine, not the enumerator.
                return null;
            }
            var method = Engine.Method(GetType(), methodName);
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            Engine.Run(new Engine.Coroutine { Owner = this, Routine = routine });
            return routine;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get; private set;
        }

        public void SetParent(Transform value)
        {
            if (!(parent is null))
            {
                parent.children.Remove(this);
            }
            // Local values are kept, so world position and rotation change with the new parent;
            // Unity's SetParent by default keeps the world position instead.
            parent = value;
            if (!(value is null))
            {
                value.children.Add(this);
            }
            Engine.Refresh(gameObject);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public Transform FindChild(string name)
        {
            return children.FirstOrDefault(c => c.name == name);
        }

        public Vector3 position
        {
            // Parent scale is ignored here; in Unity a parent's scale also stretches its
            // children's world offsets.
            get { return parent is null ? localPosition : parent.rotation * localPosition + parent.position; }
            set { localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent is null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            var turn = Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));
            rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, so AddComponent adds nothing for it; Unity adds the required
        /// component as well.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
