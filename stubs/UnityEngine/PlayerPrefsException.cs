// Stand-in for Unity's PlayerPrefsException: raised when the preferences cannot be written.
using System;

namespace UnityEngine
{
    public sealed class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }
}
