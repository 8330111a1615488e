// Stand-in for the Unity engine's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator, with MoveNext true while keepWaiting
    /// is; this one is not an enumerator and has only keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        double resumeAt;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready(bool atEndOfFrame)
        {
            switch (waitingOn)
            {
                case WaitForEndOfFrame _:
                    return atEndOfFrame && Time.frameCount >= yieldFrame;
                case WaitForSeconds _:
                    return !atEndOfFrame && Time.time + 1e-4 >= resumeAt;
                case CustomYieldInstruction custom:
                    return !atEndOfFrame && !custom.keepWaiting;
                case Coroutine other:
                    return !atEndOfFrame && other.done;
                default:
                    return !atEndOfFrame && Time.frameCount > yieldFrame;
            }
        }

        // Runs the routine to its next yield and records what it waits on.
        internal void Step()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            waitingOn = routine.Current;
            yieldFrame = Time.frameCount;
            if (waitingOn is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
            else if (waitingOn is IEnumerator nested) waitingOn = Engine.StartCoroutine(owner, nested);
            // Yielded at the end of a frame, it waits for the end of the next one.
            else if (waitingOn is WaitForEndOfFrame && Engine.endOfFrame) yieldFrame++;
        }
    }
}
