/*
 * Declares an empty Unit class deriving from __Global, plus an internal exception type for disk
 * operations that offers Exception's standard constructor set.
 */
using System;
using System.Runtime.Serialization;

namespace SBDiskFSAdapter
{
    #region Unit
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
	#endregion

    #region DiskWin32Exception
    internal class DiskWin32Exception : Exception
    {
        public DiskWin32Exception(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DiskWin32Exception(string message) : base(message)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data through Exception's serialization
        /// constructor.
        /// </summary>
        public DiskWin32Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public DiskWin32Exception()
        {
        }
    }
    #endregion
}
