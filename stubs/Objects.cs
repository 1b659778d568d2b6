// A plain stand-in for the Unity engine: objects, components and the transform hierarchy. There
// is no physics, rendering or input; the player loop in example/ reads the live objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// A new GameObject with the original's name, tag and component types, placed there; for a
        /// component, the clone's component of that type.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.tag = source.tag;
            foreach (Component component in source.GetComponents<Component>())
            {
                if (!(component is Transform))
                {
                    clone.AddComponent(component.GetType());
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (original is GameObject)
            {
                return clone as T;
            }
            return clone.GetComponents<Component>().First(c => c.GetType() == original.GetType()) as T;
        }

        /// <summary>
        /// The object leaves the live list once t seconds of game time have passed.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f)
        {
            obj.destroyTime = Time.time + t;
        }

        /// <summary>
        /// Drops the objects whose Destroy delay has run out; the player loop calls it each step.
        /// </summary>
        public static void DestroyDue()
        {
            GameObject.live.RemoveAll(g => g.destroyTime <= Time.time);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// The objects of the loaded scene, in creation order.
        /// </summary>
        public static readonly List<GameObject> live = new List<GameObject>();

        public string tag = "Untagged";
        public readonly Transform transform;
        internal float destroyTime = float.PositiveInfinity;
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type componentType)
        {
            Component component = (Component)System.Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return live.FirstOrDefault(g => g.tag == tag && g.active);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position and rotation are held relative to the parent, so a child keeps its local pose
    /// when the parent moves. No scale.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        private Quaternion localRotation = Quaternion.identity;
        private Transform parent;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// Keeps the local pose, so the child moves to the same place relative to its new parent.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent = newParent;
            newParent.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return Quaternion.Inverse(rotation) * (point - position);
        }
    }
}
