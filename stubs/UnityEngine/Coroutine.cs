// Stand-in for Unity's Coroutine: a running iterator that the player loop resumes.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal bool done;
    }
}
