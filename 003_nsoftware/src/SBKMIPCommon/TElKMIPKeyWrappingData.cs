/*
 * Converts KMIP key wrapping data, key information and device credentials between object fields
 * and TElKMIPNode trees. TElKMIPKeyWrappingData.SaveToNode fills a Key Wrapping Data structure and
 * hands empty child nodes to TElKMIPKeyInformation.SaveToNode, which in turn hands one to the
 * cryptographic parameters. Each LoadFromNode checks the tag name, clears the object, matches
 * children by tag and then checks IsSet, throwing EElKMIPError when a required value is missing.
 * Nested objects are owned: setters and Assign store fresh copies, and Clear, Destroy and the
 * setters release the old ones with FreeAndNil. TElKMIPDeviceCredential writes its credential
 * type, then a Credential Value structure holding only its non-empty text fields.
 */
using System;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBBaseClasses;
using SBBufferUtils;
using SBUtils;
using SBConstants;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;
using static SBKMIPConstants.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	/// Defines KMIP Key Wrapping Parameters
	/// </summary>
	public class TElKMIPKeyWrappingData : TSBDisposableBase
	{

		/// <summary>
		/// 0 means unset, and IsSet tests for a value above 0; only Clear can put 0 back, because
		/// the setter accepts 1 to 5.
		/// </summary>
		protected internal int FWrappingMethod;
		/// <summary>
		/// Null means absent; otherwise this object owns its own instance, built by the setter
		/// through Assign, so later changes to the caller's object do not reach it.
		/// </summary>
		protected internal TElKMIPKeyInformation FEncryptionKeyInformation;
		protected internal TElKMIPKeyInformation FMACSignatureKeyInformation;
		/// <summary>
		/// Both arrays are copies made with CloneArray; Clear sets them to empty arrays, and
		/// SaveToNode skips any that are empty.
		/// </summary>
		protected internal byte[] FMACSignature;
		protected internal byte[] FIVCounterNonce;
		/// <summary>
		/// 0 after Clear, and SaveToNode writes the option only when it is above 0.
		/// </summary>
		protected internal int FEncodingOption;


		/// <summary>
		/// For example, 3 is stored, while 0 or 6 throws and leaves the previous value in place.
		/// </summary>
		protected internal void SetWrappingMethod(int Value)
		{
			if ((Value >= 1) && (Value <= 5))
			{
				FWrappingMethod = Value;
				return;
			}
			else
				throw new EElKMIPError("Unknown Wrapping Method");
			
		}


		/// <summary>
		/// The old instance is released first; a null Value only empties the slot, and any other
		/// value is deep-copied by Assign.
		/// </summary>
		protected internal void SetEncryptionKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FEncryptionKeyInformation != null)
			{
				// FreeAndNil takes an object by ref, so the field goes through a local and is
				// written back, leaving null rather than a released instance.
				object Obj = FEncryptionKeyInformation;
				FreeAndNil(ref Obj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)Obj;
			}
			if (Value != null)
			{
				FEncryptionKeyInformation = new TElKMIPKeyInformation();
				FEncryptionKeyInformation.Assign(Value);
			}

			
		}


		protected internal void SetMACSignatureKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FMACSignatureKeyInformation != null)
			{
				object Obj = FMACSignatureKeyInformation;
				FreeAndNil(ref Obj);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)Obj;
			}

			if (Value != null)
			{
				FMACSignatureKeyInformation = new TElKMIPKeyInformation();
				FMACSignatureKeyInformation.Assign(Value);
			}			
		}


		/// <summary>
		/// Cloning means later writes to the caller's array do not change the stored signature.
		/// </summary>
		protected internal void SetMACSignature(byte[] Value)
		{
			FMACSignature = CloneArray(Value);
		}


		protected internal void SetIVCounterNonce(byte[] Value)
		{
			FIVCounterNonce = CloneArray(Value);
		}


		/// <summary>
		/// Accepts only values between the no-encoding and TTLV-encoding constants inclusive;
		/// anything else throws and keeps the old value.
		/// </summary>
		protected internal void SetEncodingOption(int Value)
		{
			if ((Value >= SB_KMIP_ENCODING_OPTION_NO_ENCODING) && (Value <= SB_KMIP_ENCODING_OPTION_TTLV_ENCODING))
			{
				FEncodingOption = Value;
				return;
			}
			else
				
				throw new EElKMIPError("Unknown Encoding Option");
		}


		/// <summary>
		/// The key information fields are nulled before Clear so its release checks see nothing to
		/// free; Clear then leaves the method and option at 0 and both arrays empty.
		/// </summary>
		public TElKMIPKeyWrappingData() : base()
		{
			FEncryptionKeyInformation = null;
			FMACSignatureKeyInformation = null;			
			Clear();
		}

		/// <summary>
		/// Goes through SetWrappingMethod, so a method outside 1 to 5 makes construction throw.
		/// </summary>
		public TElKMIPKeyWrappingData(int WrappingMethod) : this()
		{
			SetWrappingMethod(WrappingMethod);			
		}

		/// <summary>
		/// Releases both owned key information objects before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			if (FEncryptionKeyInformation != null)
			{
				object Obj = FEncryptionKeyInformation;
				FreeAndNil(ref Obj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)Obj;
			}

			if (FMACSignatureKeyInformation != null)
			{
				object Obj = FMACSignatureKeyInformation;
				FreeAndNil(ref Obj);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)Obj;
			}

			base.Destroy();
		}

		public void Clear()
		{
			FWrappingMethod = 0;
			FEncodingOption = 0;

			if (FEncryptionKeyInformation != null)
			{
				object Obj = FEncryptionKeyInformation;
				FreeAndNil(ref Obj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)Obj;
			}

			if (FMACSignatureKeyInformation != null)
			{
				object Obj = FMACSignatureKeyInformation;
				FreeAndNil(ref Obj);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)Obj;
			}

			FMACSignature = EmptyArray();
			FIVCounterNonce = EmptyArray();
		}

		/// <summary>
		/// Only the wrapping method decides; signature, nonce or key information alone do not make
		/// the data count as set.
		/// </summary>
		public bool IsSet()
		{
			return FWrappingMethod > 0;

		}

		/// <summary>
		/// Fills the node passed in, overwriting its tag name and type, and appends children in a
		/// fixed order: wrapping method, encryption key information, MAC/signature key information,
		/// MAC/signature, IV/counter/nonce, encoding option. Throws before touching the node if no
		/// wrapping method is set.
		/// </summary>
		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
				throw new EElKMIPError("Invalid Key Wrapping Data");

			ANode.TagName = SB_KMIP_TAG_KEY_WRAPPING_DATA;
			ANode.TagType = SB_KMIP_TAGTYPE_STRUCTURE;

			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_WRAPPING_METHOD, SB_KMIP_TAGTYPE_ENUMERATION, FWrappingMethod));


			// AddChildNode(null) returns the index of a new empty child, which the indexer
			// fetches; the key information object sets that child's tag itself from the kind
			// passed in.
			if (FEncryptionKeyInformation != null && FEncryptionKeyInformation.IsSet())
				FEncryptionKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], TSBKMIPKeyInformationType.kitEncryption);

			if (FMACSignatureKeyInformation != null && FMACSignatureKeyInformation.IsSet())
				FMACSignatureKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], TSBKMIPKeyInformationType.kitMACSignature);

			// Null and empty arrays are both skipped, since the length counts as 0 for null.
			if ((FMACSignature != null ? FMACSignature.Length : 0) > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MACSIGNATURE, SB_KMIP_TAGTYPE_BYTE_STRING, FMACSignature));

			if ((FIVCounterNonce != null ? FIVCounterNonce.Length : 0) > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_IVCOUNTERNONCE, SB_KMIP_TAGTYPE_BYTE_STRING, FIVCounterNonce));

			if (FEncodingOption > 0)
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ENCODING_OPTION, SB_KMIP_TAGTYPE_ENUMERATION, FEncodingOption));

			
		}

		/// <summary>
		/// Throws "Wrong Tag Name" unless the node is Key Wrapping Data. Clear runs first so no
		/// earlier values survive. Children may come in any order, unknown tags are ignored, and a
		/// repeated tag overwrites what an earlier one loaded.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_KEY_WRAPPING_DATA))
			{
				this.Clear();

				for (int FIndex = 0, loopTo = (ANode.ChildNodesCount - 1); FIndex <= loopTo; FIndex++)
				{
					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_WRAPPING_METHOD))
					{
						// This local hides the field of the same name; the range check matches the
						// one in SetWrappingMethod.
						int FWrappingMethod = ANode[FIndex].ValueAsInteger;

						if ((FWrappingMethod >= 1) && (FWrappingMethod <= 5))
						{
							this.SetWrappingMethod(FWrappingMethod);
						}
						else
							throw new EElKMIPError("Unknown Wrapping Method");
					}

					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION))
					{
						// Stored directly rather than through the setter; Clear has already
						// released any previous instance before the loop.
						FEncryptionKeyInformation = new TElKMIPKeyInformation();
						FEncryptionKeyInformation.LoadFromNode(ANode[FIndex]);
					}

					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
					{
						FMACSignatureKeyInformation = new TElKMIPKeyInformation();
						FMACSignatureKeyInformation.LoadFromNode(ANode[FIndex]);
					}

					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_MACSIGNATURE))
					{
						
						// Keeps a copy of the node's bytes, not the node's own array.
						FMACSignature = CloneArray(ANode[FIndex].ValueAsByteArray);
					}

					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_IVCOUNTERNONCE))
					{
						
						FIVCounterNonce = CloneArray(ANode[FIndex].ValueAsByteArray);
					}
					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_ENCODING_OPTION))
					{
						// This local hides the field of the same name; the bounds are the same
						// ones SetEncodingOption checks.
						int FEncodingOption = ANode[FIndex].ValueAsInteger;

						
						if ((FEncodingOption >= SB_KMIP_ENCODING_OPTION_NO_ENCODING) && (FEncodingOption <= SB_KMIP_ENCODING_OPTION_TTLV_ENCODING))
						{
							this.SetEncodingOption(FEncodingOption);
						}
						else
							throw new EElKMIPError("Unknown Encoding Option");
					}
				}
				

				// A node with no Wrapping Method child leaves the method at 0 and throws here,
				// even though the other fields have already been filled.
				if (!this.IsSet())
					throw new EElKMIPError("Invalid Key Wrapping Data");
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}

		/// <summary>
		/// The method and encoding option are copied into the fields without range checks; the
		/// arrays are cloned and the key information deep-copied. A null Source throws
		/// NullReferenceException once Clear has run.
		/// </summary>
		public void Assign(TElKMIPKeyWrappingData Source)
		{
			Clear();
			this.FWrappingMethod = Source.WrappingMethod;
			this.FEncodingOption = Source.EncodingOption;
			SetMACSignature(Source.MACSignature);
			SetIVCounterNonce(Source.IVCounterNonce);
			SetEncryptionKeyInformation(Source.EncryptionKeyInformation);
			SetMACSignatureKeyInformation(Source.MACSignatureKeyInformation);
		}


		#region Properties

		public int WrappingMethod
		{
			get
			{
				return FWrappingMethod;
			}
			set
			{
				// Unlike Assign, the property validates through SetWrappingMethod.
				SetWrappingMethod(value);
			}
		}

		public TElKMIPKeyInformation EncryptionKeyInformation
		{
			get
			{
				// Returns the owned instance itself, so changes made through it change this
				// object; the setter stores a copy instead.
				return FEncryptionKeyInformation;
			}
			set
			{
				SetEncryptionKeyInformation(value);
			}
		}

		public TElKMIPKeyInformation MACSignatureKeyInformation
		{
			get
			{
				return FMACSignatureKeyInformation;
			}
			set
			{
				SetMACSignatureKeyInformation(value);
			}
		}


		public byte[] MACSignature
		{
			get
			{
				// Returns the stored array without copying it.
				return FMACSignature;
			}
			set
			{
				SetMACSignature(value);
			}
		}

		public byte[] IVCounterNonce
		{
			get
			{
				return FIVCounterNonce;
			}
			set
			{
				SetIVCounterNonce(value);
			}
		}

		public int EncodingOption
		{
			get
			{
				return FEncodingOption;
			}
			set
			{
				SetEncodingOption(value);
			}
		}
		#endregion

	}

	// END TElKMIPKeyWrappingData


	/// <summary>
	/// Defines KMIP Key Information Parameters
	/// </summary>
	public class TElKMIPKeyInformation : TSBDisposableBase
	{		
		/// <summary>
		/// An empty string means the key information is not set.
		/// </summary>
		protected internal string FUniqueIdentifier;		
		/// <summary>
		/// Null when absent; otherwise an owned copy that Clear, Destroy and the setter release.
		/// </summary>
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;

		/// <summary>
		/// Releases the old parameters, then stores a copy made by Assign; null leaves the slot
		/// empty.
		/// </summary>
		protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters != null)
			{
				object Obj = FCryptographicParameters;
				FreeAndNil(ref Obj);
				FCryptographicParameters = (TElKMIPCryptographicParameters)Obj;
			}

			if (Value != null)
			{
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}

			
		}


		/// <summary>
		/// Resets the identifier to an empty string and releases the parameters.
		/// </summary>
		protected internal void Clear()
		{
			FUniqueIdentifier = "";

			if (FCryptographicParameters != null)
			{
				object Obj = FCryptographicParameters;
				FreeAndNil(ref Obj);
				FCryptographicParameters = (TElKMIPCryptographicParameters)Obj;
			}
		}

		/// <summary>
		/// With the default identifier the object starts unset, so SaveToNode would throw until one
		/// is given.
		/// </summary>
		public TElKMIPKeyInformation(string UniqueIdentifier = "") : base()
		{
			FUniqueIdentifier = UniqueIdentifier;
			FCryptographicParameters = null;
		}

		public override void Destroy()
		{
			if (CryptographicParameters != null)
			{
				object Obj = FCryptographicParameters;
				FreeAndNil(ref Obj);
				FCryptographicParameters = (TElKMIPCryptographicParameters)Obj;
			}

			base.Destroy();

		}

		/// <summary>
		/// Only the identifier decides; cryptographic parameters alone do not make the object count
		/// as set.
		/// </summary>
		public bool IsSet()
		{
			return (FUniqueIdentifier != "");
		}

		/// <summary>
		/// The kind chooses the tag name, because one class serves both encryption and
		/// MAC/signature key information; a kind other than these two leaves TagName unchanged.
		/// </summary>
		public void SaveToNode(TElKMIPNode ANode, TSBKMIPKeyInformationType KeyInformationType)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Key information");

			switch (KeyInformationType)
			{
				case TSBKMIPKeyInformationType.kitEncryption:
					ANode.TagName = SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION;
					break;
				case TSBKMIPKeyInformationType.kitMACSignature:
					ANode.TagName = SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION;
					break;
			}

			ANode.TagType = SB_KMIP_TAGTYPE_STRUCTURE;
			// The identifier is always the first child; the parameters follow only when present
			// and set.
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TAGTYPE_TEXT_STRING, FUniqueIdentifier));

			if (FCryptographicParameters != null && FCryptographicParameters.IsSet())
				FCryptographicParameters.SaveToNode(ANode[ANode.AddChildNode(null)], false);
		}

		/// <summary>
		/// Accepts either key information tag, and the tag found is not kept, so the caller must
		/// know which kind it loaded.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION) || CompareContent(ANode.TagName, SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
			{
				Clear();

				for (int FIndex = 0, loopTo = (ANode.ChildNodesCount - 1); FIndex <= loopTo; FIndex++)
				{
					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					{
                        // A repeated Unique Identifier child overwrites the earlier value.
                        FUniqueIdentifier = ANode[FIndex].ValueAsString;						
					}


					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
					{
						// The false flag matches the one SaveToNode passes for the same child.
						FCryptographicParameters = new TElKMIPCryptographicParameters();
						FCryptographicParameters.LoadFromNode(ANode[FIndex], false);
					}
				}

				// Throws when no Unique Identifier child was found or it held an empty string.
				if (!IsSet())
					throw new EElKMIPError("Invalid Key information");
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}

		public void Assign(TElKMIPKeyInformation Source)
		{
			Clear();
			// The identifier is copied as is; the parameters are deep-copied through the setter.
			FUniqueIdentifier = Source.UniqueIdentifier;
			SetCryptographicParameters(Source.CryptographicParameters);
		}

		#region Properties
		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}
			set
			{
				// Stored without checks; an empty value makes IsSet false.
				FUniqueIdentifier = value;
			}
		}

		public TElKMIPCryptographicParameters CryptographicParameters
		{
			get
			{
				// Returns the owned instance, not a copy.
				return FCryptographicParameters;
			}
			set
			{
				SetCryptographicParameters(value);
			}
		}
		#endregion		
	}

	// END TElKMIPKeyInformation


	/// <summary>
	/// Defines KMIP Device Credential type
	/// </summary>
	public class TElKMIPDeviceCredential : TElKMIPCredential
	{
		/// <summary>
		/// Each of the six strings is optional, and an empty string marks it as absent.
		/// </summary>
		protected internal string FDeviceSerialNumber;
		protected internal string FPassword;
		protected internal string FDeviceIdentifier;
		protected internal string FNetworkIdentifier;
		protected internal string FMachineIdentifier;
		protected internal string FMediaIdentifier;

		/// <summary>
		/// Resets only the six strings; the credential type is left as it is, which LoadFromNode
		/// relies on when it compares the loaded type.
		/// </summary>
		protected internal override void Clear()
		{
			FDeviceSerialNumber = "";
			FPassword = "";
			FDeviceIdentifier = "";
			FNetworkIdentifier = "";
			FMachineIdentifier = "";
			FMediaIdentifier = "";
		}

		/// <summary>
		/// Passes the device credential type constant to the base constructor; any combination of
		/// the strings may be left empty.
		/// </summary>
		public TElKMIPDeviceCredential(string DeviceSerialNumber = "", string Password = "", string DeviceIdentifier = "", string NetworkIdentifier = "", string MachineIdentifier = "", string MediaIdentifier = "") : base(SB_KMIP_CREDENTIAL_TYPE_DEVICE)
		{
			FDeviceSerialNumber = DeviceSerialNumber;
			FPassword = Password;
			FDeviceIdentifier = DeviceIdentifier;
			FNetworkIdentifier = NetworkIdentifier;
			FMachineIdentifier = MachineIdentifier;
			FMediaIdentifier = MediaIdentifier;
		}

		public override bool IsSet()
		{
			// Set as soon as any one of the six strings is non-empty.
			return ((FDeviceSerialNumber != "") || (FPassword != "") || (FDeviceIdentifier != "") || (FNetworkIdentifier != "") || (FMachineIdentifier != "") || (FMediaIdentifier != ""));
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Error if not set
			if (!IsSet())
				throw new EElKMIPError("Invalid Credential");

			ANode.TagName = SB_KMIP_TAG_CREDENTIAL;
			ANode.TagType = SB_KMIP_TAGTYPE_STRUCTURE;

			//  Step 1 - Credential Type
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_TYPE, SB_KMIP_TAGTYPE_ENUMERATION, FCredentialType));

			// Step 2 - Credential Value

			int CodeValIdx = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CREDENTIAL_VALUE));

			// Device Serial Number - Optional 
			if (FDeviceSerialNumber != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DEVICE_SERIAL_NUMBER, SB_KMIP_TAGTYPE_TEXT_STRING, FDeviceSerialNumber));

			// The remaining fields follow the same rule as the serial number: each is added under
			// Credential Value in this fixed order, and only when non-empty.
			if (FPassword != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PASSWORD, SB_KMIP_TAGTYPE_TEXT_STRING, FPassword));

			if (FDeviceIdentifier != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DEVICE_IDENTIFIER, SB_KMIP_TAGTYPE_TEXT_STRING, FDeviceIdentifier));

			if (FNetworkIdentifier != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_NETWORK_IDENTIFIER, SB_KMIP_TAGTYPE_TEXT_STRING, FNetworkIdentifier));

			if (FMachineIdentifier != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MACHINE_IDENTIFIER, SB_KMIP_TAGTYPE_TEXT_STRING, FMachineIdentifier));

			if (FMediaIdentifier != "")
				ANode[CodeValIdx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MEDIA_IDENTIFIER, SB_KMIP_TAGTYPE_TEXT_STRING, FMediaIdentifier));
		}


		/// <summary>
		/// Works in two passes: the first records the credential type and the position of the
		/// Credential Value child, with the last occurrence of each winning; the second reads the
		/// value's children only if both were found.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_CREDENTIAL))
			{
				Clear();

				int CodeValIndex = -1;
				// This local hides the inherited field; -1 marks a type child that was never
				// found.
				int FCredentialType = -1;

				for (int FIndex = 0, loopTo = (ANode.ChildNodesCount - 1); FIndex <= loopTo; FIndex++)
				{			
					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_CREDENTIAL_TYPE))					
						FCredentialType = ANode[FIndex].ValueAsInteger;					

					if (CompareContent(ANode[FIndex].TagName, SB_KMIP_TAG_CREDENTIAL_VALUE))										
						CodeValIndex = FIndex;										
				}

				// For example, a credential of another type, or one with no Credential Value
				// child, throws "Invalid Credential" here.
				if (FCredentialType == this.FCredentialType && CodeValIndex > -1)
				{
					for (int FIndex = 0, loopTo1 = (ANode[CodeValIndex].ChildNodesCount - 1); FIndex <= loopTo1; FIndex++)
					{
						// Step 1 - Device Serial Number
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_DEVICE_SERIAL_NUMBER))
							FDeviceSerialNumber = ANode[CodeValIndex][FIndex].ValueAsString;

						// Step 2 - Password
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_PASSWORD))
							FPassword = ANode[CodeValIndex][FIndex].ValueAsString;

						// Step 3 - Device Identifier
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_DEVICE_IDENTIFIER))
							FDeviceIdentifier = ANode[CodeValIndex][FIndex].ValueAsString;

						// Step 4 - Network Identifier
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_NETWORK_IDENTIFIER))
							FNetworkIdentifier = ANode[CodeValIndex][FIndex].ValueAsString;

						// Step 5 - Machine Identifier
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_MACHINE_IDENTIFIER))
							FMachineIdentifier = ANode[CodeValIndex][FIndex].ValueAsString;

						// Step 6 - Media Identifier
						if (CompareContent(ANode[CodeValIndex][FIndex].TagName, SB_KMIP_TAG_MEDIA_IDENTIFIER))
							FMediaIdentifier = ANode[CodeValIndex][FIndex].ValueAsString;

					}


					// Error if not set
					if (!IsSet())
						throw new EElKMIPError("Invalid Credential");
				}
				else
					throw new EElKMIPError("Invalid Credential");
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}

		// Assign parameters from source
		public override void Assign(TElKMIPCredential Source)
		{
			// The type check comes first, so a source of another credential class throws before
			// anything is copied.
			if (!(Source is TElKMIPDeviceCredential))
			{
				throw new EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);			
			// The six strings are copied by reference after base.Assign has run.
			FDeviceSerialNumber = ((TElKMIPDeviceCredential)Source).DeviceSerialNumber;
			FPassword = ((TElKMIPDeviceCredential)Source).Password;
			FDeviceIdentifier = ((TElKMIPDeviceCredential)Source).DeviceIdentifier;
			FNetworkIdentifier = ((TElKMIPDeviceCredential)Source).NetworkIdentifier;
			FMachineIdentifier = ((TElKMIPDeviceCredential)Source).MachineIdentifier;
			FMediaIdentifier = ((TElKMIPDeviceCredential)Source).MediaIdentifier;
		}

		#region Public Properties
		public string DeviceSerialNumber
		{
			get
			{
				return FDeviceSerialNumber;
			}
			set
			{
				// This setter and the ones below store values without checks.
				FDeviceSerialNumber = value;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		public string DeviceIdentifier
		{
			get
			{
				return FDeviceIdentifier;
			}
			set
			{
				FDeviceIdentifier = value;
			}
		}

		public string NetworkIdentifier
		{
			get
			{
				return FNetworkIdentifier;
			}
			set
			{
				FNetworkIdentifier = value;
			}
		}

		public string MachineIdentifier
		{
			get
			{
				return FMachineIdentifier;
			}
			set
			{
				FMachineIdentifier = value;
			}
		}

		public string MediaIdentifier
		{
			get
			{
				return FMediaIdentifier;
			}
			set
			{
				FMediaIdentifier = value;
			}
		}
		#endregion
	} // TElKMIPDeviceCredential	
}
