// Stand-in for Unity's SerializeField attribute: a private field that is saved with the scene,
// and so copied when an object is instantiated.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
