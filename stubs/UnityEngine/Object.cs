// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform): a plain hierarchy with no drawing. Instantiate
// clones a whole hierarchy and points references into it at the clones; Destroy is deferred to the
// end of the frame, and a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        [NonSerialized] string objectName;
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b) => Alive(a) ? Alive(b) && ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        /// <summary>
        /// Equals here only compares references, so a destroyed object is not Equals(null); Unity's
        /// Object.Equals uses the same alive-and-identical test as ==, so there a destroyed object
        /// equals null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform clone = Clone(original, null);
            clone.position = Root(original).transform.position;
            clone.rotation = Root(original).transform.rotation;
            return Finish(original, clone);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Transform clone = Clone(original, null);
            clone.position = position;
            clone.rotation = rotation;
            return Finish(original, clone);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Finish(original, Clone(original, parent));
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component => EngineLoop.Find<T>();

        static GameObject Root(Object original) => original is Component c ? c.gameObject : (GameObject)original;

        // Maps every object of the original hierarchy to its clone, while the clone is built.
        [ThreadStatic] static Dictionary<Object, Object> cloned;

        static Transform Clone(Object original, Transform parent)
        {
            cloned = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(Root(original).transform, parent);
            copy.name = Root(original).name + "(Clone)";
            foreach (var pair in cloned.Where(p => p.Key is Component).ToList())
            {
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((field.Attributes & FieldAttributes.NotSerialized) == 0)
                        {
                            // A field value that is neither a Unity Object, an array nor a generic
                            // list is set as it is, so a field holding a serializable class
                            // instance is shared by original and clone; Unity's Instantiate gives
                            // such a field its own copy.
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key)));
                        }
                    }
                }
            }
            return copy.transform;
        }

        static GameObject CloneTree(Transform original, Transform parent)
        {
            List<Transform> children = original.children.ToList();
            var copy = new GameObject(original.name) { active = original.gameObject.activeSelf };
            if (original is RectTransform)
            {
                copy.Attach(new RectTransform());
            }
            cloned[original.gameObject] = copy;
            cloned[original] = copy.transform;
            foreach (Component component in original.gameObject.components.Where(c => !(c is Transform)))
            {
                cloned[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            if (!(parent is null))
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Transform child in children)
            {
                CloneTree(child, copy.transform);
            }
            return copy;
        }

        static object Remap(object value)
        {
            if (value is Object o)
            {
                return cloned.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i)), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item));
                }
                return copy;
            }
            return value;
        }

        static T Finish<T>(T original, Transform clone) where T : Object
        {
            Object result = cloned[original];
            foreach (Component component in cloned.Values.OfType<Component>())
            {
                EngineLoop.Register(component, false);
            }
            cloned = null;
            EngineLoop.Activate(clone.gameObject);
            return (T)result;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return active && (ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy);
            }
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(component);
            }
            return component;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                EngineLoop.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type, true));
            EngineLoop.Register(component, true);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children)
            {
                Collect(child, found, includeInactive);
            }
        }

        /// <summary>
        /// Calls the named method, private or public, on every MonoBehaviour of an active object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed)
                {
                    EngineLoop.Call(behaviour, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                if (!was && value && this is MonoBehaviour behaviour)
                {
                    EngineLoop.Wake(behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        static float Divide(float value, float by) => by == 0 ? 0 : value / by;

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            Vector3 oldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
                Vector3 scale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(oldScale.x, scale.x), Divide(oldScale.y, scale.y), Divide(oldScale.z, scale.z));
            }
            if (!was && gameObject.activeInHierarchy)
            {
                EngineLoop.Activate(gameObject);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are plain fields with no link between them; in Unity they are properties worked
        /// out from the anchors and offsets, so setting offsetMin also changes sizeDelta.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
    }
}
