// Stand-in for the Unity engine: Object, GameObject and the component base classes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Engine.Copy(source);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy._components[source._components.IndexOf((Component)(Object)original)];
        }

        /// <summary>
        /// The rotation is ignored here, while Unity applies it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            (copy as GameObject ?? ((Component)copy).gameObject).transform.position = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject obj in Engine.SceneObjects())
            {
                if (obj.activeInHierarchy)
                {
                    found.AddRange(obj.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _inScene = true;
        bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity adds a plain Transform.
            AddComponent<RectTransform>();
            Engine.Add(this);
        }

        public string tag { get; set; } = "Untagged";

        public Transform transform
        {
            get { return (Transform)_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _active; }
        }

        public bool activeInHierarchy
        {
            get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
            // scripts.
            _active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            Engine.Awake(component as MonoBehaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found && !component._destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal List<T> GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T match && !component._destroyed)
                {
                    found.Add(match);
                }
            }
            return found;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject obj in Engine.SceneObjects())
            {
                if (obj.name == name && obj.activeInHierarchy)
                {
                    return obj;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        // Engine components copy their whole state; scripts start from their initialisers and
        // take the public fields, as Unity serialises them.
        internal virtual Component CopyTo(GameObject target)
        {
            Component copy;
            if (GetType().Assembly == typeof(Component).Assembly)
            {
                copy = (Component)MemberwiseClone();
            }
            else
            {
                copy = (Component)Activator.CreateInstance(GetType());
                foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(copy, field.GetValue(this));
                }
                ((Behaviour)copy).enabled = ((Behaviour)this).enabled;
            }
            copy.gameObject = target;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }
}
