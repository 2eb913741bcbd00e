// Stand-in for the Unity engine: objects, game objects and components, as the scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        // Clones the original's game object into the scene and returns the clone's matching object.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Only this game object's own components are cloned, not its children, and the clone
            // keeps the source's name; Unity clones the whole hierarchy and adds (Clone) to the
            // name.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var clone = new GameObject(source.name, true) { layer = source.layer };
            clone.activeSelf = source.activeSelf;
            clone.transform.position = position;
            clone.transform.parent = parent;
            foreach (var component in source.components)
            {
                clone.Add(component.Copy());
            }
            Host.AwakeAll();
            if (original is GameObject)
            {
                return (T)(Object)clone;
            }
            return (T)(Object)clone.components[source.components.IndexOf((Component)(Object)original)];
        }

        public static void Destroy(Object obj)
        {
            Host.destroying.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        readonly bool inScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform.go = this;
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable message is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                Host.AwakeAll();
            }
            foreach (var routine in Host.routines.Where(r => !r.owner.gameObject.activeInHierarchy))
            {
                routine.done = true;
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.go = this;
            components.Add(component);
            if (inScene)
            {
                Host.components.Add(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        // A new instance with the original's public and [SerializeField] fields; the rest keep their initializers.
        internal Component Copy()
        {
            // Values are copied as they stand, so arrays are shared with the original and
            // references to the original's own components stay on the original; Unity gives the
            // clone its own serialized arrays and points such references at the clone.
            var copy = (Component)Activator.CreateInstance(GetType());
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(copy, field.GetValue(this));
                    }
                }
            }
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Host.Coroutine { owner = this, body = routine };
            Host.routines.Add(coroutine);
            coroutine.Step();
        }

        public void StopAllCoroutines()
        {
            foreach (var routine in Host.routines.Where(r => r.owner == this))
            {
                routine.done = true;
            }
        }
    }

    public class Camera : Component
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The screen position is read as a world-unit offset from the camera, z included;
            // Unity maps pixels through the camera's projection.
            var camera = transform.position;
            return new Vector3(position.x + camera.x, position.y + camera.y, position.z + camera.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    // A blank placeholder: only its name tells sprites apart.
    public class Sprite : Object { }

    public class Animator : Component
    {
        /// <summary>
        /// Does nothing here; Unity's Play switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public class Canvas : Component { }

    // Unity's colliders come in shapes; the scene here only needs circles.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // The nearest collider on the mask's layers that the segment meets, one holding the origin included.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float length = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = direction.x / length, dy = direction.y / length, nearest = float.MaxValue;
            var hit = new RaycastHit2D();
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                float mx = origin.x - collider.transform.position.x, my = origin.y - collider.transform.position.y;
                float b = mx * dx + my * dy, c = mx * mx + my * my - collider.radius * collider.radius;
                float t = c <= 0 ? 0 : -b - MathF.Sqrt(b * b - c);
                if (t >= 0 && t <= distance && t < nearest)
                {
                    nearest = t;
                    hit.collider = collider;
                }
            }
            return hit;
        }
    }
}
