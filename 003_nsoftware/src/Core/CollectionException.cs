/*
 * Exception type for collection errors, with the usual message, inner-exception, serialization and
 * parameterless constructors, each passing its arguments straight to Exception.
 */
using System;

namespace Core {
    public class CollectionException : Exception {
        public CollectionException(string message, Exception innerException) : base(message, innerException) {
        }

        public CollectionException(string message) : base(message) {
        }

        public CollectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }

        public CollectionException() : base() {
        }
    }
}
