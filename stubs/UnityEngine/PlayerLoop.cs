// Stand-in for Unity's player loop, the part of the engine that runs the scripts. The host calls
// Frame (or Run) to advance the game: Start for new scripts, FixedUpdate and the physics at
// fixed steps scaled by Time.timeScale, Update, Invoke and coroutines, LateUpdate, visibility,
// particles, OnGUI, and at the end of the frame the destruction of what Destroy marked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 30f;

        internal struct PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static long nextId;
        static float fixedClock;

        /// <summary>True once the application has quit.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>The exceptions that scripts raised, logged as Unity logs them.</summary>
        public static IReadOnlyList<Exception> Exceptions => exceptions;

        internal static void Register(Component component)
        {
            component.creationId = ++nextId;
            components.Add(component);
        }

        internal static void QueueStart(MonoBehaviour script) => pendingStarts.Add(script);

        /// <summary>Runs the game for about that many seconds of frames.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !HasQuit; i++) Frame();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            // Each frame here moves the clocks by the fixed FrameTime of 1/30 s, whereas Unity's
            // deltaTime is the real time that passed, so unscaledTime here grows by exactly 1/30 s
            // per frame whatever the host's speed.
            Time.frameDelta = FrameTime;
            Time.frameCount++;
            Time.unscaledTime += FrameTime;
            Time.time += FrameTime * Time.timeScale;
            RunStarts();

            fixedClock += FrameTime * Time.timeScale;
            // Unlike Unity, which caps the time one frame may catch up through
            // Time.maximumDeltaTime, this loop runs every fixed step owed, so a large
            // Time.timeScale gives many FixedUpdate and physics steps in a single frame.
            while (fixedClock >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Each("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
            }

            RunStarts();
            Each("Update");
            RunInvokes();
            RunCoroutines();
            Each("LateUpdate");
            Physics.Visibility();
            Physics.Particles();
            GUILayout.BeginFrame();
            Each("OnGUI");
            Input.EndFrame();
            EndOfFrame();
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour script in batch)
                {
                    if (script.started || !script.live || script.destroyed) continue;
                    script.started = true;
                    script.Call("Start");
                }
            }
        }

        static void Each(string message)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour script && script.live && script.started && !script.destroyed && script.HasMessage(message))
                {
                    script.Call(message);
                }
            }
        }

        static void RunInvokes()
        {
            while (true)
            {
                int next = -1;
                for (int i = 0; i < invokes.Count; i++)
                {
                    if (invokes[i].due <= Time.time + 1e-5f && (next < 0 || invokes[i].due < invokes[next].due)) next = i;
                }
                if (next < 0) return;
                PendingInvoke invoke = invokes[next];
                invokes.RemoveAt(next);
                if (!invoke.target.destroyed) invoke.target.Call(invoke.method);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done) continue;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) { coroutine.done = true; continue; }
                if (coroutine.waitingOn is WaitForSeconds wait && Time.time + 1e-5f < wait.until) continue;
                if (coroutine.waitingOn is Coroutine inner && !inner.done) continue;
                Advance(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Advance(Coroutine coroutine)
        {
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more) { coroutine.done = true; return; }
            object current = coroutine.routine.Current;
            if (current is WaitForSeconds wait) wait.until = Time.time + wait.seconds;
            else if (current is System.Collections.IEnumerator nested) current = coroutine.owner.StartCoroutine(nested);
            coroutine.waitingOn = current;
        }

        static void EndOfFrame()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch) obj.DestroyNow();
            }
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>Quits: every script gets OnApplicationQuit, then PlayerPrefs are written.</summary>
        internal static void Quit()
        {
            if (HasQuit) return;
            Each("OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }

        /// <summary>Destroys every object and resets the engine's clocks, input and stores, for a new start.</summary>
        public static void Reset()
        {
            foreach (Component component in components.ToArray())
            {
                if (component is Transform transform && ReferenceEquals(transform.parent, null)) transform.gameObject.DestroyNow();
            }
            components.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingStarts.Clear();
            exceptions.Clear();
            fixedClock = 0;
            HasQuit = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Unload();
            Physics.Reset();
        }
    }
}
