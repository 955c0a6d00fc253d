/*
 * Holds the MIME content-type strings used by the HTTP timestamping client. All of them are
 * written in upper case. Unit inherits them, so they can also be reached as Unit members.
 */
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBConstants;
using SBTypes;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
namespace SBHTTPTSPClient
{
	public class __Global
	{
		
		public const string sTimestampReply = "APPLICATION/TIMESTAMP-REPLY";
		
		public const string sTimestampResponse = "APPLICATION/TIMESTAMP-RESPONSE";
		
		public const string sTimestampQuery = "APPLICATION/TIMESTAMP-QUERY";
		
		public const string sTimestampOctetStream = "APPLICATION/OCTET-STREAM";
		
		public const string sTimestampResult = "APPLICATION/TIMESTAMP-RESULT";
		
		public const string sTimestampBinaryOctetStream = "BINARY/OCTET-STREAM";
		
		public const string sApplicationJSON = "APPLICATION/JSON";
	}
	
	public class Unit : __Global
	{
	}
}
