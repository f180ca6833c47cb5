// Stand-in for Unity's engine (core): the exceptions Unity throws, e.g. on touching a destroyed object.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
