/*
 * Declares a callback that answers true or false for one KMIP key-container object context, given
 * its type bytes, associated handle and caller data, plus a six-value enum of object kinds
 * numbered 0 to 5.
 */
using System;

using SBASN1;
using SBConstants;
using SBCryptoProv;
using SBCustomCertStorage;
using SBKMIPCommon;
using SBStrUtils;
using SBUtils;

using TByteArray = System.Byte[];

#pragma warning disable 1591
namespace SBCryptoProvKMIP
{
	internal delegate bool TSBKMIPConditionalListFunc(
	   /* Sender */ object sender,
	   /* ObjCtx */ TElKMIPCryptoKeyContainerObjectContext objCtx,
	   /* ObjType */ TByteArray objType,
	   /* AssociatedWithHandle */ string associatedWithHandle,
	   /* Data */ object data,
	   /* Pars */ TElCPParameters pars);

	public enum TSBKMIPCryptoObjectType
	{
	  cotSymKey = 0,
	  cotPrivKey = 1,
	  cotPubKey = 2,
	  cotCert = 3,
	  cotData = 4,
	  cotUnknown = 5
	}
}
