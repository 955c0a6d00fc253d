using System;
using System.IO;
using SBDCSec;
using SBX509;
using SBCloudCore;
using SBStringList;
using SBDCEnc;
using SBUtils;
using SBConstants;
using SBDCJSONEnc;
using SBDCXMLEnc;
using SBCustomCertStorage;
using SBASN1Tree;
using SBStrUtils;
using SBCrypto;
using SBRSA;
using Messaging;

// TElDCClientRequestSignatureHandler (namespace SBDCSec) and SBDCJSONEnc.__Global moved unchanged to
// SBDCSec/TElDCClientRequestSignatureHandler.cs and SBDCJSONEnc/__Global.cs, which are built; this file stays out.

namespace Core
{
	/// <summary>
	/// Converts between a concatenation of standalone async states and one wrapping state
	/// collection, in either JSON (b true) or XML.
	/// </summary>
	public class AsyncStateReplyHelper {
		// UnwrapAsyncStateCollection and WrapAsyncStateCollection moved unchanged to Core/AsyncStateReplyHelper.Wrap.cs.
		// FindStateByDocumentID moved (cp) to Core/AsyncStateReplyHelper.FindState.cs.
		
		
	}
}

namespace SBBaseClasses
{
	public class Component
	{
	}
}
