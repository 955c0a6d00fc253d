/*
 * Defines the structure that holds the parts of a parsed URL.
 */
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStringList;
using System.Net.Sockets;

namespace SBStrUtils
{
	public struct TElParseURLResult
    {
		public string Protocol;
        public string Username;
        public string Password;
        public string Host;
        /// <summary>
        /// A ushort, so the port ranges from 0 to 65535 and can never be negative.
        /// </summary>
        public ushort Port;
        public string Path;
        public string Anchor;
        public string Parameters;
    }
} // namespace SBStrUtils
