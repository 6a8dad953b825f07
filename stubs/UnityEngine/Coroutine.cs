// Stand-in for Unity's coroutine types: YieldInstruction and Coroutine (run by PlayerLoop).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal Coroutine waiter;
        internal int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
            Coroutine child = waitingOn as Coroutine;
            if (child != null && child.owner == owner && !child.done)
            {
                child.Stop();
            }
        }

        internal bool Ready()
        {
            if (waitingOn == null)
            {
                return Time.frameCount >= resumeFrame;
            }
            if (waitingOn is Coroutine)
            {
                return ((Coroutine)waitingOn).done;
            }
            if (waitingOn is AsyncOperation)
            {
                return ((AsyncOperation)waitingOn).isDone;
            }
            return Time.frameCount >= resumeFrame;
        }

        internal void Advance()
        {
            while (!done)
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                object yielded = routine.Current;
                waitingOn = yielded;
                resumeFrame = Time.frameCount + 1;
                if (yielded is IEnumerator)
                {
                    Coroutine child = new Coroutine(owner, (IEnumerator)yielded);
                    PlayerLoop.StartCoroutine(child);
                    if (child.done)
                    {
                        continue;
                    }
                    waitingOn = child;
                    child.waiter = this;
                }
                else if (yielded is Coroutine)
                {
                    Coroutine other = (Coroutine)yielded;
                    if (other.done)
                    {
                        continue;
                    }
                    other.waiter = this;
                }
                return;
            }
        }
    }
}
