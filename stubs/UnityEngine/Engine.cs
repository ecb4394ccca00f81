// A plain stand-in for the Unity engine, not the engine: time, keys, scenes and one frame of the loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public enum KeyCode {
        Return, Space, LeftShift, RightShift, LeftArrow, RightArrow, UpArrow, DownArrow, M, R,
    }

    public static class Time {
        public static float deltaTime = 1f / 60f;
        public static float time;
    }

    public static class Application {
        public static int targetFrameRate;
    }

    public static class Input {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // The host holds exactly these keys from now on; a key not held before goes down in the next frame.
        public static void Hold(params KeyCode[] keys) {
            foreach (var key in keys) {
                if (!held.Contains(key)) {
                    down.Add(key);
                }
            }
            held.Clear();
            held.UnionWith(keys);
        }
    }

    // The host's side: the scene builder and one frame of the engine's loop.
    public static class Engine {
        public static Action<string> sceneBuilder;
        private static HashSet<(Collider, Collider, bool)> contacts = new HashSet<(Collider, Collider, bool)>();

        public static void Step() {
            startNew();
            foreach (var b in all<MonoBehaviour>()) {
                send(b, "Update");
            }
            foreach (var g in GameObject.scene) {
                var body = g.GetComponent<Rigidbody>();
                if (body) {
                    g.transform.position += body.velocity * Time.deltaTime;
                }
            }
            touch();
            foreach (var g in Object.pendingDestroy) {
                g.destroyed = true;
                GameObject.scene.Remove(g);
            }
            Object.pendingDestroy.Clear();
            if (SceneManager.pending != null) {
                GameObject.scene.ForEach(g => g.destroyed = true);
                GameObject.scene.Clear();
                contacts.Clear();
                SceneManager.active = new Scene { name = SceneManager.pending };
                SceneManager.pending = null;
                sceneBuilder(SceneManager.active.name);
                startNew();
            }
            Time.time += Time.deltaTime;
            Input.down.Clear();
        }

        private static List<T> all<T>() => GameObject.scene.SelectMany(g => g.components).OfType<T>().ToList();

        // Behaviours new to the scene get every Awake, then every Start.
        private static void startNew() {
            var fresh = all<MonoBehaviour>().Where(b => !b.started).ToList();
            fresh.ForEach(b => send(b, "Awake"));
            foreach (var b in fresh) {
                b.started = true;
                send(b, "Start");
            }
        }

        // Two box colliders touch while their bounds overlap; the pair is a trigger contact if either one is a trigger.
        // A pair that changes kind ends its old contact before the new one begins.
        private static void touch() {
            var now = new HashSet<(Collider, Collider, bool)>();
            var colliders = all<Collider>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    Bounds p = a.bounds, q = b.bounds;
                    if (p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y && p.min.z < q.max.z && q.min.z < p.max.z) {
                        now.Add((a, b, a.isTrigger || b.isTrigger));
                    }
                }
            }
            foreach (var key in contacts) {
                if (key.Item1 && key.Item2 && !now.Contains(key)) {
                    contact(key, "Exit");
                }
            }
            foreach (var key in now) {
                contact(key, contacts.Contains(key) ? "Stay" : "Enter");
            }
            contacts = now;
        }

        private static void contact((Collider a, Collider b, bool trigger) key, string phase) {
            if (key.trigger) {
                sendAll(key.a.gameObject, "OnTrigger" + phase, key.b);
                sendAll(key.b.gameObject, "OnTrigger" + phase, key.a);
            }
            else {
                sendAll(key.a.gameObject, "OnCollision" + phase, new Collision { collider = key.b });
                sendAll(key.b.gameObject, "OnCollision" + phase, new Collision { collider = key.a });
            }
        }

        private static void sendAll(GameObject g, string message, object arg) {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) {
                send(b, message, arg);
            }
        }

        // Finds the script's message by name, as the engine does; an exception is logged and the frame goes on.
        private static void send(MonoBehaviour b, string message, params object[] args) {
            var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try {
                method?.Invoke(b, args);
            }
            catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;

        public GameObject[] GetRootGameObjects() => GameObject.scene.Where(g => g.transform.parent == null).ToArray();
    }

    public static class SceneManager {
        internal static Scene active;
        internal static string pending;

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame: the old scene's objects go and the host builds the new one.
        public static void LoadScene(string name) {
            pending = name;
        }
    }
}
