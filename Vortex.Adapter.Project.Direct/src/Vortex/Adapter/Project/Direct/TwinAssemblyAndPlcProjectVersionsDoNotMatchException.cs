/*
 * Exception for a Twin assembly version that differs from the PLC project version. It carries a
 * message and an optional inner exception, plus the serialization constructor that goes with
 * [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace Vortex.Adapter.Project.Direct
{
    [Serializable]
    public class TwinAssemblyAndPlcProjectVersionsDoNotMatchException : Exception
    {
        public TwinAssemblyAndPlcProjectVersionsDoNotMatchException()
        {
        }

        public TwinAssemblyAndPlcProjectVersionsDoNotMatchException(string message) : base(message) {}

        public TwinAssemblyAndPlcProjectVersionsDoNotMatchException(string message, Exception innerException) : base(message, innerException) {}

        protected TwinAssemblyAndPlcProjectVersionsDoNotMatchException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
