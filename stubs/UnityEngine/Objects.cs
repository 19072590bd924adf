// Stand-in for the Unity engine (not Unity's code): objects, components and their hierarchy,
// Instantiate and Destroy, and the messages Awake and OnDestroy. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Clones the whole hierarchy as a root object that keeps Original's activeSelf; the fields of the
        // cloned scripts that referred to objects of that hierarchy refer to their clones.
        public static GameObject Instantiate(GameObject Original)
        {
            // The clone keeps the original's name, unlike Unity, which appends "(Clone)" to the
            // root's name.
            var Clones = new Dictionary<Object, Object>();
            GameObject Clone = Original.CloneHierarchy(null, Clones);
            foreach (MonoBehaviour Behaviour in Clones.Values.OfType<MonoBehaviour>())
            {
                RetargetFields(Behaviour, Clones);
            }
            Clone.transform.position = Original.transform.position;
            Clone.transform.rotation = Original.transform.rotation;
            Clone.AwakeHierarchy();
            return Clone;
        }

        /// <summary>
        /// This stub destroys at once, sending OnDestroy and removing the objects immediately,
        /// unlike Unity, which delays destruction until after the current update loop.
        /// </summary>
        public static void Destroy(GameObject Target)
        {
            Target.DestroyHierarchy();
        }

        // The components of type T on active objects.
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.s_Objects.Where(G => G.activeInHierarchy).SelectMany(G => G.m_Components.OfType<T>()).ToArray();
        }

        private static void RetargetFields(MonoBehaviour Behaviour, Dictionary<Object, Object> Clones)
        {
            // Every field is remapped, private unserialized ones included, but only plain Object
            // and Object[] values. A List or any other array stays shared with the original after
            // MemberwiseClone, whereas Unity copies serialized lists and arrays for the clone.
            for (Type T = Behaviour.GetType(); T != typeof(MonoBehaviour); T = T.BaseType)
            {
                foreach (FieldInfo Field in T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object Value = Field.GetValue(Behaviour);
                    Object Clone;
                    if (Value is Object && Clones.TryGetValue((Object)Value, out Clone))
                    {
                        Field.SetValue(Behaviour, Clone);
                    }
                    else if (Value is Object[])
                    {
                        var Elements = (Object[])((Object[])Value).Clone();
                        for (int I = 0; I < Elements.Length; I++)
                        {
                            if (Elements[I] != null && Clones.TryGetValue(Elements[I], out Clone))
                            {
                                Elements[I] = Clone;
                            }
                        }
                        Field.SetValue(Behaviour, Elements);
                    }
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Destroyed;

        // Only a RectTransform is taken from Components: it becomes the object's transform.
        public GameObject(string name, params Type[] Components) : this()
        {
            this.name = name;
            transform = Array.IndexOf(Components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
        }

        private GameObject()
        {
            s_Objects.Add(this);
        }

        public string tag { get; set; }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool Value)
        {
            // Only Awake is sent here; there is no OnEnable or OnDisable, unlike Unity.
            activeSelf = Value;
            AwakeHierarchy();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var Result = new T();
            Attach(Result);
            AwakeHierarchy();
            return Result;
        }

        public T GetComponent<T>() where T : class
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        // Itself first, then its children, inactive ones included.
        public T GetComponentInChildren<T>() where T : class
        {
            // Unity's GetComponentInChildren() skips inactive children by default; this stub does
            // not.
            T Result = GetComponent<T>();
            foreach (Transform Child in transform.m_Children)
            {
                Result = Result ?? Child.gameObject.GetComponentInChildren<T>();
            }
            return Result;
        }

        /// <summary>
        /// An unused tag gives null here, while Unity throws for a tag that is not defined in its
        /// tag manager.
        /// </summary>
        public static GameObject FindWithTag(string Tag)
        {
            return s_Objects.FirstOrDefault(G => G.tag == Tag && G.activeInHierarchy);
        }

        private void Attach(Component NewComponent)
        {
            NewComponent.gameObject = this;
            m_Components.Add(NewComponent);
        }

        // Awakes, once, the behaviours of the hierarchy that are active in it.
        internal void AwakeHierarchy()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour Behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!Behaviour.m_Awoken && activeInHierarchy)
                {
                    Behaviour.m_Awoken = true;
                    Behaviour.SendMessage("Awake");
                }
            }
            foreach (Transform Child in transform.m_Children.ToArray())
            {
                Child.gameObject.AwakeHierarchy();
            }
        }

        internal GameObject CloneHierarchy(Transform Parent, Dictionary<Object, Object> Clones)
        {
            var Clone = new GameObject { name = name, tag = tag, activeSelf = activeSelf };
            Clones[this] = Clone;
            foreach (Component Original in m_Components)
            {
                Component Copy = Original.Copy();
                Clone.Attach(Copy);
                Clones[Original] = Copy;
            }
            Clone.transform = (Transform)Clones[transform];
            Clone.transform.m_Parent = Parent;
            if (Parent != null)
            {
                Parent.m_Children.Add(Clone.transform);
            }
            foreach (Transform Child in transform.m_Children)
            {
                Child.gameObject.CloneHierarchy(Clone.transform, Clones);
            }
            return Clone;
        }

        internal void DestroyHierarchy()
        {
            if (m_Destroyed)
            {
                return;
            }
            m_Destroyed = true;
            foreach (MonoBehaviour Behaviour in m_Components.OfType<MonoBehaviour>().Where(B => B.m_Awoken))
            {
                Behaviour.SendMessage("OnDestroy");
            }
            foreach (Transform Child in transform.m_Children.ToArray())
            {
                Child.gameObject.DestroyHierarchy();
            }
            if (transform.parent != null)
            {
                transform.parent.m_Children.Remove(transform);
            }
            s_Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;

        public Coroutine StartCoroutine(IEnumerator Routine)
        {
            return Coroutine.Start(this, Routine);
        }

        public void StopCoroutine(Coroutine Routine)
        {
            if (Routine != null)
            {
                Routine.m_Stopped = true;
            }
        }

        internal override Component Copy()
        {
            var Result = (MonoBehaviour)base.Copy();
            Result.m_Awoken = false;
            return Result;
        }

        // Calls the method of that name, private ones included, if the script has one.
        internal void SendMessage(string MethodName, params object[] Arguments)
        {
            // This reaches only this script, unlike Unity's SendMessage. Unity's version calls the
            // method on every script of the object and, by default, logs an error when no script
            // has it.
            MethodInfo Method = GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (Method != null)
            {
                Method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, Arguments, null);
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    // Scale is stored only: it is not applied to the children.
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        // Keeps the world pose.
        public void SetParent(Transform Parent)
        {
            Vector3 WorldPosition = position;
            Quaternion WorldRotation = rotation;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = Parent;
            if (Parent != null)
            {
                Parent.m_Children.Add(this);
            }
            position = WorldPosition;
            rotation = WorldRotation;
            gameObject.AwakeHierarchy();
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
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

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int Index)
        {
            return m_Children[Index];
        }

        // A direct child by name.
        public Transform Find(string Name)
        {
            // A name containing slashes matches nothing here, while Unity's Find follows it as a
            // path.
            return m_Children.FirstOrDefault(Child => Child.gameObject.name == Name);
        }

        public Vector3 TransformPoint(Vector3 Point)
        {
            return position + rotation * Point;
        }

        public Vector3 InverseTransformDirection(Vector3 Direction)
        {
            return Quaternion.Inverse(rotation) * Direction;
        }

        public void LookAt(Vector3 Target)
        {
            LookAt(Target, Vector3.up);
        }

        public void LookAt(Vector3 Target, Vector3 Up)
        {
            rotation = Quaternion.LookRotation(Target - position, Up);
        }

        // Around Axis in local space.
        public void Rotate(Vector3 Axis, float Angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(Angle, Axis);
        }

        internal override Component Copy()
        {
            var Result = (Transform)base.Copy();
            Result.m_Children = new List<Transform>();
            return Result;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 anchoredPosition;
    }

    public class Camera : Behaviour
    {
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class Renderer : Component
    {
    }

    public class MeshRenderer : Renderer
    {
        public Material sharedMaterial;
        public Material[] materials;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    // Missing art: a blank sprite.
    public class Sprite : Object
    {
    }

    // Colours are vector properties.
    public enum MaterialPropertyType
    {
        Vector,
    }

    // A blank material: no texture; its properties are the colours set on it.
    public class Material : Object
    {
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        public Material()
        {
        }

        public Material(Material Source)
        {
            mainTextureOffset = Source.mainTextureOffset;
            m_Colors = new Dictionary<int, Color>(Source.m_Colors);
        }

        public Vector2 mainTextureOffset { get; set; }

        /// <summary>
        /// This lists only the colours set on this material, not the shader's properties as Unity
        /// does, and the type argument is ignored.
        /// </summary>
        public string[] GetPropertyNames(MaterialPropertyType Type)
        {
            return m_Colors.Keys.Select(NameID => Shader.s_PropertyNames[NameID]).ToArray();
        }

        public Color GetColor(int NameID)
        {
            Color Result;
            return m_Colors.TryGetValue(NameID, out Result) ? Result : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(int NameID, Color Value)
        {
            m_Colors[NameID] = Value;
        }
    }

    public static class Shader
    {
        internal static readonly List<string> s_PropertyNames = new List<string>();

        public static int PropertyToID(string Name)
        {
            if (!s_PropertyNames.Contains(Name))
            {
                s_PropertyNames.Add(Name);
            }
            return s_PropertyNames.IndexOf(Name);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    // Its sphere is centred on its object's position (scale not applied).
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }
}
