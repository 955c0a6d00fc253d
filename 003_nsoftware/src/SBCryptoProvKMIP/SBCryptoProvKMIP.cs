/*
 * Declares the KMIP-specific exception type and the options object for a KMIP crypto provider. The
 * exception class adds nothing of its own: each constructor forwards its arguments unchanged to
 * EElCryptoProviderError, so a handler can catch either this type or the base type. The options
 * class holds six boolean switches. Init sets their defaults, and Assign copies them from another
 * options instance after the base class has copied its own settings. The public properties read
 * and write the backing fields directly, with no validation and no side effects.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBUtils;
using SBSharedResource;
using SBTypes;
using SBX509;
using SBKMIPClient;
using SBKMIPConstants;

using System.Runtime.CompilerServices;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Empty subclass of __Global; it declares no members of its own.
	/// </summary>
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Exception for KMIP crypto provider failures. It overrides nothing, so error codes and
	/// message formatting behave exactly as in EElCryptoProviderError.
	/// </summary>
	public class EElKMIPCryptoProviderError : EElCryptoProviderError
	{
		public EElKMIPCryptoProviderError(string AMessage) : base(AMessage)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The supplementary error code travels to the base constructor alongside the main code;
		/// this class neither stores nor checks either value.
		/// </summary>
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Overloads that take a message format plus parameters hand both to the base constructor,
		/// which builds the final message text from them.
		/// </summary>
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	/// <summary>
	/// Settings for the KMIP crypto provider, layered on TElCustomCryptoProviderOptions. The fields
	/// are protected internal, so code in the same assembly can read them directly instead of going
	/// through the properties.
	/// </summary>
	public class TElKMIPCryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		/// <summary>
		/// Backing fields for the properties below. They have no initialisers, so they hold false
		/// until Init assigns their defaults.
		/// </summary>
		protected internal bool FUseForPublicKeyOperations;
		protected internal bool FUseForSymmetricKeyOperations;
		protected internal bool FUseForHashingOperations;
		protected internal bool FUseForNonPrivateOperations;
		protected internal bool FAlwaysCheckServer;
		protected internal bool FCreatePublicKeyObjects;
		
		/// <summary>
		/// Calls the base Init first so the inherited settings get their defaults. It then sets
		/// five of the six flags to true and AlwaysCheckServer to false.
		/// </summary>
		protected internal override void  Init()
		{
			base.Init();
			
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = true;
			FUseForHashingOperations = true;
			FUseForNonPrivateOperations = true;
			FAlwaysCheckServer = false;
			FCreatePublicKeyObjects = true;
		}
		
		/// <summary>
		/// The base settings are copied for any options object. The six KMIP flags are copied only
		/// when the source is also a TElKMIPCryptoProviderOptions; for any other options type this
		/// instance keeps its current flag values.
		/// </summary>
		public override void  Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElKMIPCryptoProviderOptions)
			{
				this.FUseForPublicKeyOperations = (Options as TElKMIPCryptoProviderOptions).FUseForPublicKeyOperations;
				this.FUseForSymmetricKeyOperations = (Options as TElKMIPCryptoProviderOptions).FUseForSymmetricKeyOperations;
				this.FUseForHashingOperations = (Options as TElKMIPCryptoProviderOptions).FUseForHashingOperations;
				this.FUseForNonPrivateOperations = (Options as TElKMIPCryptoProviderOptions).FUseForNonPrivateOperations;
				this.FAlwaysCheckServer = (Options as TElKMIPCryptoProviderOptions).FAlwaysCheckServer;
				this.FCreatePublicKeyObjects = (Options as TElKMIPCryptoProviderOptions).FCreatePublicKeyObjects;
			}
		}
		
		public bool UseForPublicKeyOperations
		{
			get { return FUseForPublicKeyOperations; }
			set	{ FUseForPublicKeyOperations = value; }
		}
		
		public bool UseForSymmetricKeyOperations
		{
			get { return FUseForSymmetricKeyOperations; }
			set	{ FUseForSymmetricKeyOperations = value; }
		}
		
		public bool UseForHashingOperations
		{
			get { return FUseForHashingOperations; }
			set	{ FUseForHashingOperations = value; }
		}
		
		public bool UseForNonPrivateOperations
		{
			get { return FUseForNonPrivateOperations; }
			set	{ FUseForNonPrivateOperations = value; }
		}
		
		/// <summary>
		/// The only one of the six flags that Init sets to false.
		/// </summary>
		public bool AlwaysCheckServer
		{
			get { return FAlwaysCheckServer; }
			set	{ FAlwaysCheckServer = value; }
		}
		
		public bool CreatePublicKeyObjects
		{
			get { return FCreatePublicKeyObjects; }
			set	{ FCreatePublicKeyObjects = value; }
		}
	}
}
