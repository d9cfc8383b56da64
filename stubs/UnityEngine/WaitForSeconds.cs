// Stand-in for Unity's WaitForSeconds: resumes a coroutine after that much scaled time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until = float.NaN;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
