// Stand-in for the Unity engine: the player loop that the host drives (scene, frames, coroutines, mouse, keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame adds exactly 0.02 seconds, so deltaTime never varies; in Unity it follows
        /// the real frame length.
        /// </summary>
        public const float FrameTime = 0.02f;
        public static bool quit;

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static KeyCode keyDown;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int frame;
        static KeyCode keyPressed;
        static bool held;
        static bool wasHeld;
        static GameObject mouseTarget;

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public bool done;
            public bool atEndOfFrame;
            public float wakeAt;

            public void Step()
            {
                try
                {
                    done |= !body.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    done = true;
                }
                atEndOfFrame = body.Current is WaitForEndOfFrame;
                wakeAt = Time.time + (body.Current is WaitForSeconds wait ? wait.seconds : 0);
            }
        }

        // Unloads the scene there was and builds a new one; its objects awake once it is built.
        public static void LoadScene(Action build)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            components.Clear();
            routines.Clear();
            destroying.Clear();
            frame = 0;
            Time.time = 0;
            quit = held = wasHeld = false;
            keyPressed = KeyCode.None;
            loading = true;
            build();
            loading = false;
            AwakeAll();
        }

        // A game object kept outside the scene, as a prefab: it is neither found nor run until cloned.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0 && !quit; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.time = ++frame * FrameTime;
            keyDown = keyPressed;
            keyPressed = KeyCode.None;
            for (int i = 0; i < components.Count; i++)
            {
                var component = components[i];
                if (component.awoken && !component.started && component.gameObject.activeInHierarchy)
                {
                    component.started = true;
                    Call(component, "Start");
                }
            }
            SendMouseEvents();
            foreach (var component in components.ToArray())
            {
                if (component.started && component.gameObject.activeInHierarchy)
                {
                    Call(component, "Update");
                }
            }
            // A coroutine started in this frame's Start or Update that yields null is stepped
            // again in this same pass; Unity resumes it on the next frame.
            foreach (var routine in routines.ToArray())
            {
                if (!routine.done && !routine.atEndOfFrame && routine.wakeAt <= Time.time + 0.001f)
                {
                    routine.Step();
                }
            }
            foreach (var routine in routines.ToArray())
            {
                if (!routine.done && routine.atEndOfFrame)
                {
                    routine.Step();
                }
            }
            foreach (var obj in destroying)
            {
                var gameObject = obj as GameObject ?? ((Component)obj).gameObject;
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            destroying.Clear();
            components.RemoveAll(c => c.destroyed);
            routines.RemoveAll(r => r.done || r.owner.destroyed);
            keyDown = KeyCode.None;
        }

        public static void PressKey(KeyCode key)
        {
            keyPressed = key;
        }

        // Puts the mouse at a world point, held down or not; the next frame sends the mouse events.
        public static void Mouse(float x, float y, bool down)
        {
            var camera = Object.FindObjectOfType<Camera>().transform.position;
            // mousePosition is set as an offset from the camera in world units; Unity gives it in
            // screen pixels.
            Input.mousePosition = new Vector3(x - camera.x, y - camera.y, 0);
            held = down;
        }

        /// <summary>
        /// Only down, drag and up messages are sent; Unity also sends enter, over, exit and
        /// up-as-button ones.
        /// </summary>
        static void SendMouseEvents()
        {
            if (held && !wasHeld)
            {
                Vector2 point = Object.FindObjectOfType<Camera>().ScreenToWorldPoint(Input.mousePosition);
                mouseTarget = Object.FindObjectsOfType<Collider2D>()
                    .Where(c => Vector2.Distance(c.transform.position, point) <= c.radius)
                    .OrderBy(c => c.transform.position.z)
                    .FirstOrDefault()?.gameObject;
                SendMouse("OnMouseDown");
            }
            else if (held)
            {
                SendMouse("OnMouseDrag");
            }
            else if (wasHeld)
            {
                SendMouse("OnMouseUp");
            }
            wasHeld = held;
        }

        static void SendMouse(string message)
        {
            if (mouseTarget)
            {
                foreach (var component in mouseTarget.components.ToArray())
                {
                    Call(component, message);
                }
            }
        }

        internal static void AwakeAll()
        {
            for (int i = 0; i < components.Count && !loading; i++)
            {
                var component = components[i];
                if (!component.awoken && component.gameObject.activeInHierarchy)
                {
                    component.awoken = true;
                    Call(component, "Awake");
                }
            }
        }

        // Calls a script's message method, if it has one; an exception is logged and the loop goes on.
        static void Call(Component component, string message)
        {
            var key = (component.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
