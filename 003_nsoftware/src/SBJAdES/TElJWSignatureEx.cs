using SBUtils;
using SBConstants;
using SBFramework.Exceptions;
using SBAbstracts;
using SBException;
using SBTypes;
using SBJOSE;
using SBJWCrypto;
using SBJAdESCore;
using SBJSON;

namespace SBJAdES
{
	/// <summary>
	/// Adds no members; it is a distinct type over TElJWSignature.
	/// </summary>
	class TElJWSignatureEx : TElJWSignature
	{
	}
}
