// Stand-in for Unity's MonoBehaviour: scripts whose messages (Awake, Start, Update, ...) are
// private methods found by name, plus Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
                if (byName.TryGetValue(name, out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name == name && method.GetParameters().Length <= 1) { found = method; break; }
                    }
                    if (found != null) break;
                }
                byName[name] = found;
                return found;
            }
        }

        internal bool HasMessage(string name) => FindMethod(GetType(), name) != null;

        /// <summary>Calls a message without arguments; an exception is logged, as Unity does, and play goes on.</summary>
        internal void Call(string name)
        {
            if (!actions.TryGetValue(name, out Action action))
            {
                MethodInfo method = FindMethod(GetType(), name);
                action = method == null || method.GetParameters().Length != 0 || method.ReturnType != typeof(void)
                    ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, method);
                actions[name] = action;
            }
            if (action == null) { Message(name, null); return; }
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Message(string name, object value)
        {
            MethodInfo method = FindMethod(GetType(), name);
            if (method == null) return;
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                object result = method.Invoke(this, args);
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal override void OnAwake() => Call("Awake");

        internal override void OnEnabled()
        {
            Call("OnEnable");
            if (!started) PlayerLoop.QueueStart(this);
        }

        internal override void OnDisabled() => Call("OnDisable");

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add(new PlayerLoop.PendingInvoke { target = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke()
        {
            PlayerLoop.invokes.RemoveAll(i => i.target == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName);
        }

        /// <summary>
        /// Unity logs an error and starts nothing when the behaviour's GameObject is inactive; this
        /// stub has no such check.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            PlayerLoop.Advance(coroutine);
            if (!coroutine.done) PlayerLoop.coroutines.Add(coroutine);
            return coroutine;
        }
    }
}
