// Stand-in for Unity's player loop, Time, coroutines and WaitForSeconds. Player is not Unity's: it
// is the one call that steps the engine (Frame) or runs it in real time (Run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        static List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static int frameCount = 0;

        internal static void Register(MonoBehaviour mb)
        {
            live.Add(mb);
        }

        /// <summary>
        /// Calls a message method; an exception is logged as Unity does and the frame goes on.
        /// </summary>
        internal static void Invoke(MonoBehaviour mb, string message)
        {
            try
            {
                object ret = mb.Call(message);
                IEnumerator routine = ret as IEnumerator;
                if (routine != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException.ToString());
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.IsDestroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// One frame: Start for new behaviours, Update for active ones, then coroutines and
        /// tweens; then Time moves on by dt.
        /// </summary>
        public static void Frame(float dt)
        {
            frameCount++;
            Time.deltaTime = dt;
            MonoBehaviour[] now = live.ToArray();
            foreach (MonoBehaviour mb in now)
            {
                if (!mb.started && mb.awoken && Runs(mb))
                {
                    mb.started = true;
                    Invoke(mb, "Start");
                }
            }
            // Unlike Unity, no FixedUpdate or LateUpdate runs; each frame has only Start, Update
            // and coroutine steps.
            foreach (MonoBehaviour mb in now)
            {
                if (mb.started && Runs(mb))
                {
                    Invoke(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in now)
            {
                if (!mb.IsDestroyed && mb.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine co in mb.coroutines.ToArray())
                    {
                        co.Tick();
                    }
                }
            }
            DG.Tweening.DOTween.Step(dt);
            live.RemoveAll(mb => mb.IsDestroyed);
            Time.now += dt;
        }

        /// <summary>
        /// Runs frames in real time at Application.targetFrameRate (30 when unset), for ever.
        /// </summary>
        public static void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (true)
            {
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                double now = clock.Elapsed.TotalSeconds;
                float dt = last == 0 ? 1f / rate : (float)(now - last);
                last = now;
                Frame(dt);
                double wait = 1.0 / rate - (clock.Elapsed.TotalSeconds - now);
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
        }
    }

    public static class Time
    {
        internal static double now = 0;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine of a behaviour, advanced once a frame after Update.
    /// </summary>
    public class Coroutine
    {
        MonoBehaviour owner;
        IEnumerator routine;
        object waitFor;
        double resumeAt;
        int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Tick()
        {
            if (done || lastFrame == Player.frameCount)
            {
                return;
            }
            if (waitFor is WaitForSeconds && Time.now < resumeAt - 1e-5)
            {
                return;
            }
            WWW www = waitFor as WWW;
            if (www != null && !www.isDone)
            {
                return;
            }
            Coroutine inner = waitFor as Coroutine;
            if (inner != null && !inner.done)
            {
                return;
            }
            Step();
        }

        internal void Step()
        {
            lastFrame = Player.frameCount;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                more = false;
            }
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            waitFor = routine.Current;
            WaitForSeconds wait = waitFor as WaitForSeconds;
            if (wait != null)
            {
                resumeAt = Time.now + wait.seconds;
            }
            IEnumerator nested = waitFor as IEnumerator;
            if (nested != null)
            {
                waitFor = owner.StartCoroutine(nested);
            }
        }
    }
}
