// Stand-in for the Unity engine's MonoBehaviour (UnityEngine): coroutines, Invoke and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no allowSceneActivation, priority or completed
    /// event; Engine.Step sets its progress and isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal int readyFrame;
        internal float readyTime, readyRealtime;
        internal object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal bool Ready
        {
            get
            {
                if (Time.frameCount < readyFrame || Time.time < readyTime || Time.unscaledTime < readyRealtime)
                    return false;
                if (waitingOn is Coroutine c)
                    return c.done;
                if (waitingOn is AsyncOperation op)
                    return op.isDone;
                return true;
            }
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                return;
            }
            object y = routine.Current;
            waitingOn = y;
            // Any other yield, WaitForEndOfFrame and WaitForFixedUpdate included, resumes in the
            // next frame's coroutine pass after Update. Unity resumes those two at the end of the
            // current frame and after the next physics step.
            readyFrame = Time.frameCount + 1;
            readyTime = readyRealtime = 0f;
            if (y is WaitForSeconds w)
            {
                readyTime = Time.time + w.seconds;
                readyFrame = Time.frameCount;
            }
            else if (y is WaitForSecondsRealtime r)
            {
                readyRealtime = Time.unscaledTime + r.seconds;
                readyFrame = Time.frameCount;
            }
            else if (y is IEnumerator nested)
                waitingOn = owner.StartCoroutine(nested);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<Engine.Invocation> invocations = new List<Engine.Invocation>();

        internal void ResetRuntime()
        {
            coroutines = new List<Coroutine>();
            invocations = new List<Engine.Invocation>();
        }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            return Start((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);
        }

        Coroutine Start(IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            c.Advance();
            if (c.done)
                coroutines.Remove(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { Stop(c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
        public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
        public void StopAllCoroutines() { Stop(c => true); }

        void Stop(System.Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.FindAll(match))
                c.done = true;
            coroutines.RemoveAll(match);
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Engine.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking(string methodName) { return invocations.Exists(i => i.method == methodName); }
    }
}
