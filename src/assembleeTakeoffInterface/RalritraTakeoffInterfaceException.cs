/*
 * Defines an internal serializable exception with no members of its own; each constructor passes
 * its arguments unchanged to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace assemble.eTakeoffInterface
{
    [Serializable]
    internal class RalritraTakeoffInterfaceException : Exception
    {
        public RalritraTakeoffInterfaceException()
        {
        }

        public RalritraTakeoffInterfaceException(string message) : base(message)
        {
        }

        public RalritraTakeoffInterfaceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds an instance from serialized data when it is deserialized.
        /// </summary>
        protected RalritraTakeoffInterfaceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
