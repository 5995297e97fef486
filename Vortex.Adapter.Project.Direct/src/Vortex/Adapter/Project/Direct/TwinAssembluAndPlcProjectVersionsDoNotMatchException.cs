/*
 * A serializable exception type that adds no members to Exception beyond the usual four
 * constructors, each passing its arguments straight to the base class.
 */
namespace Vortex.Adapter.Project.Direct
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class TwinAssembluAndPlcProjectVersionsDoNotMatchException : Exception
    {
        public TwinAssembluAndPlcProjectVersionsDoNotMatchException()
        {
        }

        public TwinAssembluAndPlcProjectVersionsDoNotMatchException(string message)
            : base(message)
        {
        }

        public TwinAssembluAndPlcProjectVersionsDoNotMatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime calls this constructor when rebuilding the exception from SerializationInfo;
        /// it is needed together with the Serializable attribute.
        /// </summary>
        protected TwinAssembluAndPlcProjectVersionsDoNotMatchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
