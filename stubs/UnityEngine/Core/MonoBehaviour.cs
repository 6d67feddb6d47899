// Stand-in for Unity's Behaviour and MonoBehaviour: enabled state, the script life cycle by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
            }
        }

        public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.m_live;
    }

    sealed class LifeMethods
    {
        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationFocus;

        static readonly Dictionary<Type, LifeMethods> s_cache = new Dictionary<Type, LifeMethods>();

        internal static LifeMethods Of(Type type)
        {
            if (s_cache.TryGetValue(type, out LifeMethods found)) return found;
            var l = new LifeMethods
            {
                Awake = Messages.Parameterless(type, "Awake"),
                OnEnable = Messages.Parameterless(type, "OnEnable"),
                Start = Messages.Parameterless(type, "Start"),
                Update = Messages.Parameterless(type, "Update"),
                LateUpdate = Messages.Parameterless(type, "LateUpdate"),
                FixedUpdate = Messages.Parameterless(type, "FixedUpdate"),
                OnDisable = Messages.Parameterless(type, "OnDisable"),
                OnDestroy = Messages.Parameterless(type, "OnDestroy")
            };
            foreach (MethodInfo m in Messages.Named(type, "OnApplicationFocus"))
                if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(bool)) l.OnApplicationFocus = m;
            return s_cache[type] = l;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_onEnabled, m_started;
        LifeMethods m_life;

        internal LifeMethods Life => m_life ??= LifeMethods.Of(GetType());

        internal object CallLife(MethodInfo m) => m == null ? null : Messages.Call(m, this);

        internal void BecomeLive()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Fields.FillSerialized(this);
                if (m_destroyed || !m_gameObject.m_live) return;
                CallLife(Life.Awake);
                if (m_destroyed || !m_gameObject.m_live) return;
            }
            if (m_enabled && !m_onEnabled)
            {
                m_onEnabled = true;
                CallLife(Life.OnEnable);
            }
        }

        internal void BecomeDead()
        {
            if (m_onEnabled)
            {
                m_onEnabled = false;
                CallLife(Life.OnDisable);
            }
            StopAllCoroutines();
        }

        internal void EnabledChanged()
        {
            if (m_destroyed || !m_awoken || m_gameObject == null || !m_gameObject.m_live) return;
            if (m_enabled && !m_onEnabled)
            {
                m_onEnabled = true;
                CallLife(Life.OnEnable);
            }
            else if (!m_enabled && m_onEnabled)
            {
                m_onEnabled = false;
                CallLife(Life.OnDisable);
            }
        }

        internal bool Running => m_onEnabled && m_enabled && !m_destroyed && m_gameObject.m_live;

        internal void RunStart()
        {
            m_started = true;
            if (CallLife(Life.Start) is IEnumerator routine) StartCoroutine(routine);
        }

        /// <summary>
        /// Writes to standard output here, while Unity's print goes through Debug.Log to its log.
        /// </summary>
        public static void print(object message) => Console.WriteLine(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            foreach (MethodInfo m in Messages.Named(GetType(), methodName))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                if (ps.Length == 0 && value == null)
                    return Begin((IEnumerator)Messages.Call(m, this), methodName);
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    return Begin((IEnumerator)Messages.Call(m, this, value), methodName);
            }
            Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_destroyed || m_gameObject == null || !m_gameObject.m_live)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Host.s_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Host.s_coroutines.ToArray())
                if (co.m_owner == this && co.m_method == methodName) co.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Host.s_coroutines.ToArray())
                if (co.m_owner == this && co.m_routine == routine) co.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Host.s_coroutines.ToArray())
                if (ReferenceEquals(co.m_owner, this)) co.Stop();
        }

        public void Invoke(string methodName, float time) => Schedule(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Schedule(methodName, time, Math.Max(0f, repeatRate));

        void Schedule(string methodName, float time, float rate)
        {
            if (m_destroyed) return;
            Host.s_invokes.Add(new Invocation { Owner = this, Name = methodName, Due = Time.time + Math.Max(0f, time), Rate = rate, Frame = Time.frameCount });
        }

        public void CancelInvoke()
        {
            foreach (Invocation i in Host.s_invokes)
                if (ReferenceEquals(i.Owner, this)) i.Cancelled = true;
        }

        public void CancelInvoke(string methodName)
        {
            foreach (Invocation i in Host.s_invokes)
                if (ReferenceEquals(i.Owner, this) && i.Name == methodName) i.Cancelled = true;
        }

        public bool IsInvoking()
        {
            foreach (Invocation i in Host.s_invokes)
                if (ReferenceEquals(i.Owner, this) && !i.Cancelled) return true;
            return false;
        }

        public bool IsInvoking(string methodName)
        {
            foreach (Invocation i in Host.s_invokes)
                if (ReferenceEquals(i.Owner, this) && !i.Cancelled && i.Name == methodName) return true;
            return false;
        }
    }

    sealed class Invocation
    {
        internal MonoBehaviour Owner;
        internal string Name;
        internal float Due, Rate;
        internal int Frame;
        internal bool Cancelled;

        internal void Run()
        {
            if (Owner.m_destroyed) { Cancelled = true; return; }
            if (Rate < 0f) Cancelled = true;
            else
            {
                Due = Math.Max(Due + Rate, Time.time);
                Frame = Time.frameCount;
            }
            MethodInfo m = Messages.Parameterless(Owner.GetType(), Name);
            if (m == null) Console.Error.WriteLine("Trying to Invoke method: " + Owner.GetType().Name + "." + Name + " couldn't be called.");
            else Messages.Call(m, Owner);
        }
    }
}
