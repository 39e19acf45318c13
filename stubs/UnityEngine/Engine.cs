// Stand-in for the Unity engine: the frame loop, input, physics and settings that Unity runs for the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The stand-in's own entry for the host: a fresh scene, the mouse, and one frame at a time.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Where sounds and the scripts' print go.</summary>
        public static TextWriter output = Console.Out;

        public static void NewScene()
        {
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            contacts.Clear();
            Input.mouseX = 0;
            Input.pressed = new bool[3];
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Cursor.visible = true;
        }

        /// <summary>Mouse X holds this value until it is set again.</summary>
        public static void SetMouseX(float value)
        {
            Input.mouseX = value;
        }

        /// <summary>The button is down during the next frame only.</summary>
        public static void PressMouseButton(int button)
        {
            Input.pressed[button] = true;
        }

        public static void Frame()
        {
            Input.down = Input.pressed;
            Input.pressed = new bool[3];
            // Each behaviour's state is checked as it is reached: a Start may switch others on or off.
            List<MonoBehaviour> behaviours = components.OfType<MonoBehaviour>().ToList();
            // Routines started during this frame resume in the next one.
            List<IEnumerator> resuming = coroutines.ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Live(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Live(b)))
            {
                Send(b, "Update");
            }
            foreach (IEnumerator routine in resuming)
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
            StepPhysics();
            foreach (AudioSource source in components.OfType<AudioSource>())
            {
                source.Advance(Time.deltaTime);
            }
            Input.down = new bool[3];
        }

        static bool Live(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        static void StepPhysics()
        {
            foreach (Rigidbody body in components.OfType<Rigidbody>().Where(r => !r.isKinematic && r.gameObject.activeInHierarchy))
            {
                if (body.useGravity)
                {
                    body.velocity += Physics.gravity * Time.deltaTime;
                }
                body.sleeping = body.velocity.magnitude == 0;
                // Each body moves once per Frame by the fixed deltaTime here, unlike Unity, which
                // moves bodies in separate fixed physics steps.
                body.transform.position += body.velocity * Time.deltaTime;
            }

            var boxes = components.OfType<BoxCollider>().Where(c => c.gameObject.activeInHierarchy).ToDictionary(c => c, c => c.bounds);
            var touching = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (BoxCollider a in boxes.Keys)
            {
                Rigidbody body = a.attachedRigidbody;
                if (body == null || !body.detectCollisions)
                {
                    continue;
                }
                foreach (BoxCollider b in boxes.Keys.Where(b => b.attachedRigidbody != body && boxes[a].Intersects(boxes[b])))
                {
                    touching.Add((a, b));
                    if (!contacts.Contains((a, b)))
                    {
                        // This fires even for a kinematic body touching a collider with no body,
                        // unlike Unity, where a collision message needs a non-kinematic Rigidbody
                        // on one side.
                        foreach (MonoBehaviour receiver in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                        {
                            Send(receiver, "OnCollisionEnter", new Collision(b.gameObject));
                        }
                    }
                }
            }
            contacts = touching;
        }

        /// <summary>Calls the script's own method of that name, private or not, as Unity does.</summary>
        static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // DoNotWrapExceptions lets an exception from a script leave Frame and end the run,
            // unlike Unity, which logs the exception and goes on with the other scripts.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always 1/60 s here, unlike Unity, where it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    public static class Input
    {
        internal static float mouseX;
        internal static bool[] pressed = new bool[3], down = new bool[3];

        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : 0;
        public static bool GetMouseButtonDown(int button) => down[button];
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public Vector3 velocity;
        internal bool sleeping;

        public bool IsSleeping() => sleeping;

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>The Rigidbody on this object or its nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world-space box around the turned collider.</summary>
        public Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 a = r * new Vector3(size.x, 0, 0), b = r * new Vector3(0, size.y, 0), c = r * new Vector3(0, 0, size.z);
                return new Bounds(transform.position, new Vector3(
                    Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x),
                    Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y),
                    Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z)));
            }
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        static int level = 5;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
