// Stand-in for the Unity engine: scene objects, components and behaviours.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Every Object keeps its own name in this stub, so a component's name is null; in Unity a
        /// component's name is its GameObject's name.
        /// </summary>
        public string name { get; set; }

        public static implicit operator bool(Object value)
        {
            // Only a null reference gives false in this stub; Unity also gives false for a
            // destroyed object.
            return !ReferenceEquals(value, null);
        }

        /// <summary>
        /// T components of objects active in the hierarchy, disabled behaviours included, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here, and newly active behaviours get Awake; Unity also calls
            // OnEnable and OnDisable.
            activeSelf = value;
            Engine.AwakeActive();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            // A UI graphic turns the object's Transform into a RectTransform, as in the editor.
            if (component is Graphic && !(transform is RectTransform))
            {
                transform = new RectTransform(transform);
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                Engine.AwakeActive();
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return transform as T ?? components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : class
        {
            // The Transform is left out in this stub, so GetComponents<Component>() lists only
            // added components; Unity lists the Transform first.
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private GameObject parentObject;

        public Vector3 position { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentObject?.transform; }
        }

        public void SetParent(Transform newParent)
        {
            parentObject = newParent?.gameObject;
        }

        internal Transform CopyTo(Transform copy)
        {
            copy.gameObject = gameObject;
            copy.parentObject = parentObject;
            copy.position = position;
            copy.localScale = localScale;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition;

        internal RectTransform(Transform transform)
        {
            transform.CopyTo(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Calls the named method of this behaviour after delay seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(routine);
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
