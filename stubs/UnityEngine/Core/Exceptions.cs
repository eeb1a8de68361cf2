// Stand-in for Unity's exception types (UnityEngine): UnityException and MissingReferenceException (a destroyed object was used).
using System;

namespace UnityEngine
{
    public class UnityException : SystemException
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }

        public MissingReferenceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
