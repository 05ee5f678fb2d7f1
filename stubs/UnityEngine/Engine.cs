// Stand-in for the Unity engine: the scene and the frame loop. The host (the example or a test)
// calls Frame once a frame; messages are found by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Coroutine
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
            public int WakeFrame;
            public float WakeTime;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyed = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static int frame;

        /// <summary>
        /// Destroys every object and sets the clock back, for a new scene.
        /// </summary>
        public static void Reset()
        {
            foreach (var o in Objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            coroutines.Clear();
            destroyed.Clear();
            Time.time = 0f;
            frame = 0;
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.time += deltaTime;
            Time.deltaTime = Time.smoothDeltaTime = deltaTime;
            Behaviour next;
            while ((next = Behaviours().FirstOrDefault(b => b.live && !b.started)) != null)
            {
                next.started = true;
                Send(next, "Start");
            }
            // Only Start and Update are sent each frame here; Unity also sends FixedUpdate and
            // LateUpdate, which this loop does not.
            foreach (var b in Behaviours().Where(b => b.started).ToList())
            {
                if (b.live)
                {
                    Send(b, "Update");
                }
            }
            foreach (var c in coroutines.ToList())
            {
                if (c.WakeFrame <= frame && c.WakeTime <= Time.time && coroutines.Contains(c))
                {
                    Step(c);
                }
            }
            while (destroyed.Count > 0)
            {
                var o = destroyed[0];
                destroyed.RemoveAt(0);
                Remove(o);
            }
            Input.EndFrame();
        }

        internal static void Send(Component c, string message)
        {
            var method = Method(c.GetType(), message);
            try
            {
                method?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            var key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                methods[key] = method;
            }
            return method;
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform)
            {
                foreach (var o in Tree(child.gameObject))
                {
                    yield return o;
                }
            }
        }

        private static IEnumerable<Behaviour> Behaviours()
        {
            return Objects.ToList().SelectMany(o => o.components.OfType<Behaviour>().ToList()).Where(b => !b.destroyed);
        }

        /// <summary>
        /// Sends OnEnable or OnDisable to each behaviour below the object whose state has changed.
        /// </summary>
        internal static void Refresh(GameObject root)
        {
            foreach (var o in Tree(root).ToList())
            {
                foreach (var c in o.components.ToList())
                {
                    Refresh(c);
                }
            }
        }

        internal static void Refresh(Component c)
        {
            var b = c as Behaviour;
            if (b is null || b.destroyed)
            {
                return;
            }
            var live = b.enabled && b.gameObject.activeInHierarchy;
            if (live != b.live)
            {
                b.live = live;
                if (!b.gameObject.activeInHierarchy)
                {
                    coroutines.RemoveAll(r => ReferenceEquals(r.Owner, b));
                }
                Send(b, live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Run(Coroutine c)
        {
            coroutines.Add(c);
            Step(c);
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            // Only WaitForSeconds delays by time. Any other yielded value, a started coroutine
            // included, resumes on the next frame, whereas Unity waits for a yielded coroutine to
            // finish.
            var wait = c.Routine.Current as WaitForSeconds;
            c.WakeFrame = frame + 1;
            c.WakeTime = wait == null ? 0f : Time.time + wait.seconds;
        }

        internal static void DestroyLater(Object obj)
        {
            destroyed.Add(obj);
        }

        private static void Remove(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go is null)
            {
                var c = (Component)obj;
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    // A destroyed component gets OnDisable here but no OnDestroy, which Unity
                    // would send.
                    Send(b, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(r => ReferenceEquals(r.Owner, c));
                return;
            }
            // A destroyed object's tree is deactivated and dropped; Remove sends no OnDestroy,
            // unlike Unity.
            go.SetActive(false);
            go.transform.SetParent(null);
            foreach (var o in Tree(go).ToList())
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                Objects.Remove(o);
            }
        }
    }
}
