namespace SBKMIPCommon
{
	using System;
	using System.Numerics;
	using System.Collections.Generic;
	using SBBaseClasses;
	using SBJSON;
	using SBKMIPCommon;
	using SBKMIPConstants;
	using SBKMIPEncodingCommon;
	using SBStringList;
	using SBUtils;
	using static SBKMIPEncodingCommon.__Global;
	
	public class TElKMIPValidationInformation : TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FValidationProfiles;
		protected internal Int32 FValidationAuthorityType;
		protected internal string FValidationAuthorityCountry;
		protected internal string FValidationAuthorityURI;
		protected internal Int32 FValidationVersionMajor;
		protected internal Int32 FValidationVersionMinor;
		protected internal Int32 FValidationType;
		protected internal Int32 FValidationLevel;
		protected internal string FValidationCertificateIdentifier;
		protected internal string FValidationCertificateURI;
		protected internal string FValidationVendorURI;
		protected internal bool FIsSetValidationVersionMajor;
		protected internal bool FIsSetValidationVersionMinor;
		protected internal bool FIsSetValidationLevel;

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetValidationAuthorityType(Int32 Value)
		{
			// Only 1..3 is accepted. Zero is the unset marker, so this setter cannot return the
			// field to unset; only Clear or LoadFromNode can.
			if ((Value >= 1) && (Value <= 3))
			{
				FValidationAuthorityType = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Validation Authority Type");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetValidationVersionMajor(Int32 Value)
		{
			// Any Int32 is accepted, including 0. The flag, not the value, records that the major
			// version was given.
			FIsSetValidationVersionMajor = true;
			FValidationVersionMajor = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetValidationVersionMinor(Int32 Value)
		{
			FIsSetValidationVersionMinor = true;
			FValidationVersionMinor = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetValidationType(Int32 Value)
		{
			// Only 1..5 is accepted. Zero stays reserved for the unset state.
			if ((Value >= 1) && (Value <= 5))
			{
				FValidationType = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Validation Type");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetValidationLevel(Int32 Value)
		{
			// The level has no range check. Setting it marks it present for IsSet.
			FIsSetValidationLevel = true;
			FValidationLevel = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		protected internal string GetValidationProfiles(Int32 Index)
		{
			string __retval;
			// Any index at or past Count raises EElKMIPError instead of an index exception from
			// the list.
			if (Index < FValidationProfiles.Count)
			{
				__retval = FValidationProfiles[Index];
			}
			else
			{
				throw new EElKMIPError("List index out of bounds");
			}
			return __retval;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <returns></returns>
		protected internal Int32 GetValidationProfilesCount()
		{
			Int32 __retval = FValidationProfiles.Count;
			return __retval;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		protected internal void Clear()
		{
			// Only the flags are reset for the major version, minor version and level. Their
			// numeric fields keep their previous values, so the matching IsSet flag decides
			// whether a value counts.
			FValidationAuthorityType = 0;
			FValidationAuthorityCountry = "";
			FValidationAuthorityURI = "";
			FIsSetValidationVersionMajor = false;
			FIsSetValidationVersionMinor = false;
			FValidationType = 0;
			FIsSetValidationLevel = false;
			FValidationCertificateIdentifier = "";
			FValidationCertificateURI = "";
			FValidationVendorURI = "";
			// The list must already exist, which is why both constructors create it before calling
			// Clear.
			FValidationProfiles.Clear();
		}

		public TElKMIPValidationInformation() : base()
		{
			FValidationProfiles = new SBStringList.TElStringList();
			Clear();
		}

		/// <summary>
		/// This throws EElKMIPError if the authority type is outside 1..3 or the type is outside
		/// 1..5. The minor version stays unset.
		/// </summary>
		public TElKMIPValidationInformation(Int32 ValidationAuthorityType, Int32 ValidationVersionMajor, Int32 ValidationType, Int32 ValidationLevel) : base()
		{
			FValidationProfiles = new SBStringList.TElStringList();
			Clear();
			SetValidationAuthorityType(ValidationAuthorityType);
			SetValidationVersionMajor(ValidationVersionMajor);
			SetValidationType(ValidationType);
			SetValidationLevel(ValidationLevel);
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so the field goes through a temporary. The
			// field ends up null, and the instance must not be used after Destroy.
			Object __temp_prop_pobj = FValidationProfiles;
			SBUtils.__Global.FreeAndNil(ref __temp_prop_pobj);
			FValidationProfiles = (SBStringList.TElStringList)__temp_prop_pobj;
			base.Destroy();
		}

		/// <summary>
        /// Tells if the element is set.<p>
        /// The method can be used to check if the element it set or not.
        /// </summary>
        /// <returns>True if the element is set, or false if the element is not set.</returns>
		public bool IsSet()
		{
			// Complete means authority type, major version, type and level are all present. Zero
			// marks the two range-checked fields as absent, because Clear sets them to 0 and their
			// setters reject 0.
			bool __retval = ((FValidationAuthorityType > 0) && FIsSetValidationVersionMajor && (FValidationType > 0) && FIsSetValidationLevel);
			return __retval;
		}

		/// <summary>
        /// Saves the structure into the node.
        /// </summary>
        /// <param name="ANode">The node to save to.</param>
		public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// An incomplete structure is refused before the node is touched, so a failed save adds
			// no children.
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Validation Information");
			}
			ANode.TagName = (Byte[])SB_KMIP_TAG_VALIDATION_INFORMATION;
			ANode.TagType = 1;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE, 5, FValidationAuthorityType, null));
			// An empty string counts as absent and is not written. A value of "" therefore cannot
			// be told apart from a missing element after a round trip.
			if (FValidationAuthorityCountry != "")
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY, 7, FValidationAuthorityCountry));
			}
			if (FValidationAuthorityURI != "")
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_AUTHORITY_URI, 7, FValidationAuthorityURI));
			}
			// The major version is always written because IsSet has already required it. The minor
			// version is written only when its flag is set.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_VERSION_MAJOR, 2, FValidationVersionMajor, null));
			if (FIsSetValidationVersionMinor)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_VERSION_MINOR, 2, FValidationVersionMinor, null));
			}
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_TYPE, 5, FValidationType, null));
			// Level is written unconditionally for the same reason as the major version.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_LEVEL, 2, FValidationLevel, null));
			if (FValidationCertificateIdentifier != "")
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER, 7, FValidationCertificateIdentifier));
			}
			if (FValidationCertificateURI != "")
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI, 7, FValidationCertificateURI));
			}
			if (FValidationVendorURI != "")
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_VENDOR_URI, 7, FValidationVendorURI));
			}
			// One child is written per profile, in list order. An empty list writes none.
			for (Int32 i = 0, loopTo = FValidationProfiles.Count - 1; i <= loopTo; i++)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_VALIDATION_PROFILE, 7, FValidationProfiles[i]));
			}
		}

		/// <summary>
        /// Loads the structure from the node. Raises an <see cref="EElKMIPError"/> error on error.
        /// </summary>
        /// <param name="ANode">The node to load from.</param>
        public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
	        
		    // The tag is checked before Clear, so a node with the wrong tag throws and leaves the
		    // current contents untouched.
		    if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_VALIDATION_INFORMATION))
		    {
			    // Clearing first makes any element missing from the node read back as unset. If a
			    // child throws later in the loop, the object keeps whatever was loaded up to that
			    // point.
			    Clear();
			    Int32 tmpValidationAuthorityType;
			    Int32 tmpValidationType;
			    // Children are matched by tag, so their order does not matter. If a scalar tag
			    // repeats, the last value wins. Each validation profile child is appended, so
			    // duplicates are kept. Children with unrecognised tags are skipped.
			    for (Int32 i = 0, loopTo = ANode.ChildNodesCount - 1; i <= loopTo; i++)
			    {
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE))
				    {
					    tmpValidationAuthorityType = ANode[i].ValueAsInteger;
					    if ((tmpValidationAuthorityType >= 1) && (tmpValidationAuthorityType <= 3))
					    {
						    SetValidationAuthorityType(tmpValidationAuthorityType);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown Validation Authority Type");
					    }
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY))
				    {
					    FValidationAuthorityCountry = ANode[i].ValueAsString;
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_AUTHORITY_URI))
				    {
					    FValidationAuthorityURI = ANode[i].ValueAsString;
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_VERSION_MAJOR))
				    {
					    SetValidationVersionMajor(ANode[i].ValueAsInteger);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_VERSION_MINOR))
				    {
					    SetValidationVersionMinor(ANode[i].ValueAsInteger);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_TYPE))
				    {
					    tmpValidationType = ANode[i].ValueAsInteger;
					    if ((tmpValidationType >= 1) && (tmpValidationType <= 5))
					    {
						    SetValidationType(tmpValidationType);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown Validation Type");
					    }
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_LEVEL))
				    {
					    SetValidationLevel(ANode[i].ValueAsInteger);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER))
				    {
					    FValidationCertificateIdentifier = ANode[i].ValueAsString;
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI))
				    {
					    FValidationCertificateURI = ANode[i].ValueAsString;
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_VENDOR_URI))
				    {
					    FValidationVendorURI = ANode[i].ValueAsString;
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_VALIDATION_PROFILE))
				    {
					    AddValidationProfile(ANode[i].ValueAsString);
				    }
			    }
			    // Completeness is checked only after every child is read, since the required
			    // elements may come in any order.
			    if (!IsSet())
			    {
				    throw new EElKMIPError("Invalid Validation Information");
			    }
		    }
		    else
		    {
			    throw new EElKMIPError("Wrong Tag Name");
		    }
	        



        }

		/// <summary>
        /// Assigns the contents of the source object to the current object.
        /// </summary>
        /// <param name="Source">Source object to assign contents from.</param>
        public void Assign(TElKMIPValidationInformation Source)
        {
		    // Values are read through the public getters. The IsSet flags are copied as well, so
		    // an element unset in the source stays unset here. The profile list object remains
		    // this instance's own; only its contents are replaced from the source.
		    FValidationAuthorityType = Source.ValidationAuthorityType;
		    FValidationAuthorityCountry = Source.ValidationAuthorityCountry;
		    FValidationAuthorityURI = Source.ValidationAuthorityURI;
		    FValidationVersionMajor = Source.ValidationVersionMajor;
		    FValidationVersionMinor = Source.ValidationVersionMinor;
		    FValidationType = Source.ValidationType;
		    FValidationLevel = Source.ValidationLevel;
		    FValidationCertificateIdentifier = Source.ValidationCertificateIdentifier;
		    FValidationCertificateURI = Source.ValidationCertificateURI;
		    FValidationVendorURI = Source.ValidationVendorURI;
		    FValidationProfiles.Assign(Source.FValidationProfiles);
		    FIsSetValidationVersionMajor = Source.IsSetValidationVersionMajor;
		    FIsSetValidationVersionMinor = Source.IsSetValidationVersionMinor;
		    FIsSetValidationLevel = Source.IsSetValidationLevel;
        }

		/// <summary>
        /// Removes the validation profile from the list.
        /// </summary>
        /// <param name="Index">Index of item to remove.</param>
        public void RemoveValidationProfile(Int32 Index)
		{
			// The index is passed straight to the list, which applies its own bounds rules.
			FValidationProfiles.RemoveAt(Index);
		}

		/// <summary>
        /// Adds the string with profile to the list and returns the index of it.
        /// </summary>
        /// <param name="ValidationProfile">Profile.</param>
        /// <returns>Index of added profile.</returns>
        public Int32 AddValidationProfile(string ValidationProfile)
        {
		    // Returns the position the list assigned to the new profile. Duplicates are not
		    // rejected.
		    Int32 __retval = FValidationProfiles.Add(ValidationProfile);
		    return __retval;
        }

		/// <summary>
        /// Clears the item list.
        /// </summary>
        public void ClearValidationProfiles()
		{
			FValidationProfiles.Clear();
		}

		/// <summary>
        /// Specifies the type of authority that validates the cryptographic information object.
        /// </summary>
		public int ValidationAuthorityType {
			get { return FValidationAuthorityType; }
			set { SetValidationAuthorityType(value); }
		}

		/// <summary>
        /// Identifies the country where the cryptographic information object was validated.
        /// </summary>
		public string ValidationAuthorityCountry {
			get { return FValidationAuthorityCountry; }
			set { FValidationAuthorityCountry = value; }
		}

		/// <summary>
        /// Specifies the URI for the authority that validated the cryptographic information object.
        /// </summary>
		public string ValidationAuthorityURI {
			get { return FValidationAuthorityURI; }
			set { FValidationAuthorityURI = value; }
		}

		/// <summary>
        /// Identifies the major version for the cryptographic information object validation.
        /// </summary>
		public int ValidationVersionMajor {
			get { return FValidationVersionMajor; }
			set { SetValidationVersionMajor(value); }
		}

		/// <summary>
        /// Identifies the minor version for the cryptographic information object validation.
        /// </summary>
		public int ValidationVersionMinor {
			get { return FValidationVersionMinor; }
			set { SetValidationVersionMinor(value); }
		}

		/// <summary>
        /// Identifies the type of the cryptographic information object validation.
        /// </summary>
		public int ValidationType {
			get { return FValidationType; }
			set { SetValidationType(value); }
		}

		/// <summary>
        /// Identifies the validation level for the cryptographic information object validation, with respect to the ValidationType.
        /// </summary>
		public int ValidationLevel {
			get { return FValidationLevel; }
			set { SetValidationLevel(value); }
		}

		/// <summary>
        /// Identifies the cryptographic information object validation certificate identifier.
        /// </summary>
		public string ValidationCertificateIdentifier {
			get { return FValidationCertificateIdentifier; }
			set { FValidationCertificateIdentifier = value; }
		}

		/// <summary>
        /// Specifies the URI for the cryptographic information object validation certificate.
        /// </summary>
		public string ValidationCertificateURI {
			get { return FValidationCertificateURI; }
			set { FValidationCertificateURI = value; }
		}

		/// <summary>
        /// Specifies the URI for the individual that vendor the cryptographic information object.
        /// </summary>
		public string ValidationVendorURI {
			get { return FValidationVendorURI; }
			set { FValidationVendorURI = value; }
		}

		/// <summary>
        /// Specifies the item with the specified index.
        /// </summary>
        /// <param name="Index">Index of item to get or set.</param>
		[System.Runtime.CompilerServices.IndexerName("ValidationProfiles")]
		public string this[Int32 Index]
		{
			get { return GetValidationProfiles(Index); }
		}

		/// <summary>
        /// The number of items in the list.
        /// </summary>
        public Int32 ValidationProfilesCount
		{
			get { return GetValidationProfilesCount(); }
		}
		
		/// <summary>
        /// Tells if the ValidationVersionMajor property is set.
        /// </summary>
        public bool IsSetValidationVersionMajor
        {
        	get {return FIsSetValidationVersionMajor; }
        }

		/// <summary>
        /// Tells if the ValidationVersionMinor property is set.
        /// </summary>
        public bool IsSetValidationVersionMinor
        {
        	get {return FIsSetValidationVersionMinor; }
        }

		/// <summary>
        /// Tells if the ValidationLevel property is set.
        /// </summary>
        public bool IsSetValidationLevel
        {
        	get {return FIsSetValidationLevel; }
        }
    }

	public class TElKMIPCapabilityInformation : TSBDisposableBase
	{
		protected internal bool FStreamingCapability;
		protected internal bool FAsynchronousCapability;
		protected internal bool FAttestationCapability;
		protected internal Int32 FUnwrapMode;
		protected internal Int32 FDestroyAction;
		protected internal Int32 FShreddingAlgorithm;
		protected internal Int32 FRNGMode;
		protected internal bool FIsSetStreamingCapability;
		protected internal bool FIsSetAsynchronousCapability;
		protected internal bool FIsSetAttestationCapability;

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetStreamingCapability(bool Value)
		{
			FIsSetStreamingCapability = true;
			FStreamingCapability = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetAsynchronousCapability(bool Value)
		{
			FIsSetAsynchronousCapability = true;
			FAsynchronousCapability = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetAttestationCapability(bool Value)
		{
			FIsSetAttestationCapability = true;
			FAttestationCapability = Value;
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetUnwrapMode(Int32 Value)
		{
			if ((Value >= 1) && (Value <= 3))
			{
				FUnwrapMode = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Unwrap Mode");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetDestroyAction(Int32 Value)
		{
			// Destroy action accepts 1..7, a wider range than the other enumerations in this
			// class, which accept 1..3.
			if ((Value >= 1) && (Value <= 7))
			{
				FDestroyAction = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Destroy Action");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetShreddingAlgorithm(Int32 Value)
		{
			if ((Value >= 1) && (Value <= 3))
			{
				FShreddingAlgorithm = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Shredding Algorithm");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		/// <param name="Value"></param>
		protected internal void SetRNGMode(Int32 Value)
		{
			if ((Value >= 1) && (Value <= 3))
			{
				FRNGMode = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown RNG Mode");
			}
		}

		/// <summary>
		/// This method is internal.
		/// </summary>
		protected internal void Clear()
		{
			// The boolean values themselves are not reset, only their flags. A stale true is never
			// saved, because SaveToNode checks the flags.
			FIsSetStreamingCapability = false;
			FIsSetAsynchronousCapability = false;
			FIsSetAttestationCapability = false;
			FUnwrapMode = 0;
			FDestroyAction = 0;
			FShreddingAlgorithm = 0;
			FRNGMode = 0;
		}

		public TElKMIPCapabilityInformation() : base()
		{
			Clear();
		}

		/// <summary>
        /// Tells if the element is set.<p>
        /// The method can be used to check if the element it set or not.
        /// </summary>
        /// <returns>True if the element is set, or false if the element is not set.</returns>
		public bool IsSet()
		{
			// Every capability element is optional, so even an empty structure counts as complete.
			// The checks in SaveToNode and LoadFromNode therefore never throw.
			bool __retval = true;
			return __retval;
		}

		/// <summary>
        /// Saves the structure into the node.
        /// </summary>
        /// <param name="ANode">The node to save to.</param>
		public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Capability Information");
			}
			ANode.TagName = (Byte[])SB_KMIP_TAG_CAPABILITY_INFORMATION;
			ANode.TagType = 1;
			// A boolean is written only when its flag is set, because an unset capability and a
			// false one are different on the wire.
			if (FIsSetStreamingCapability)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_STREAMING_CAPABILITY, FStreamingCapability));
			}
			if (FIsSetAsynchronousCapability)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY, FAsynchronousCapability));
			}
			if (FIsSetAttestationCapability)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_ATTESTATION_CAPABILITY, FAttestationCapability));
			}
			// The four enumerations use zero as "not given". Their setters accept only positive
			// ranges, so a positive value always means explicitly set.
			if (FUnwrapMode > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_UNWRAP_MODE, 5, FUnwrapMode, null));
			}
			if (FDestroyAction > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_DESTROY_ACTION, 5, FDestroyAction, null));
			}
			if (FShreddingAlgorithm > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_SHREDDING_ALGORITHM, 5, FShreddingAlgorithm, null));
			}
			if (FRNGMode > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SB_KMIP_TAG_RNG_MODE, 5, FRNGMode, null));
			}
		}

		/// <summary>
        /// Loads the structure from the node. Raises an <see cref="EElKMIPError"/> error on error.
        /// </summary>
        /// <param name="ANode">The node to load from.</param>
        public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
	        
		    if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_CAPABILITY_INFORMATION))
		    {
			    // As in the validation structure, the tag is checked first and state is cleared
			    // before reading. A repeated tag keeps the last value, and an out-of-range
			    // enumeration throws partway through with partial state left behind.
			    Clear();
			    int tmpUnwrapMode, tmpDestroyAction, tmpShreddingAlgorithm, tmpRNGMode;
			    for (int i = 0, loopTo = ANode.ChildNodesCount - 1; i <= loopTo; i++)
			    {
				    // A boolean child goes through the setter so that its flag is raised even when
				    // the value is false.
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_STREAMING_CAPABILITY))
				    {
					    SetStreamingCapability(ANode[i].ValueAsBoolean);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY))
				    {
					    SetAsynchronousCapability(ANode[i].ValueAsBoolean);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_ATTESTATION_CAPABILITY))
				    {
					    SetAttestationCapability(ANode[i].ValueAsBoolean);
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_UNWRAP_MODE))
				    {
					    tmpUnwrapMode = ANode[i].ValueAsInteger;
					    if ((tmpUnwrapMode >= 1) && (tmpUnwrapMode <= 3))
					    {
						    SetUnwrapMode(tmpUnwrapMode);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown Unwrap Mode");
					    }
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_DESTROY_ACTION))
				    {
					    tmpDestroyAction = ANode[i].ValueAsInteger;
					    if ((tmpDestroyAction >= 1) && (tmpDestroyAction <= 7))
					    {
						    SetDestroyAction(tmpDestroyAction);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown Destroy Action");
					    }
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_SHREDDING_ALGORITHM))
				    {
					    tmpShreddingAlgorithm = ANode[i].ValueAsInteger;
					    if ((tmpShreddingAlgorithm >= 1) && (tmpShreddingAlgorithm <= 3))
					    {
						    SetShreddingAlgorithm(tmpShreddingAlgorithm);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown Shredding Algorithm");
					    }
				    }
				    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SB_KMIP_TAG_RNG_MODE))
				    {
					    tmpRNGMode = ANode[i].ValueAsInteger;
					    if ((tmpRNGMode >= 1) && (tmpRNGMode <= 3))
					    {
						    SetRNGMode(tmpRNGMode);
					    }
					    else
					    {
						    throw new EElKMIPError("Unknown RNG Mode");
					    }
				    }
			    }
			    if (!IsSet())
			    {
				    throw new EElKMIPError("Invalid Capability Information");
			    }
		    }
		    else
		    {
			    throw new EElKMIPError("Wrong Tag Name");
		    }
	        

        }

        /// <summary>
		/// Assigns the contents of the source object to the current object.
		/// </summary>
		/// <param name="Source">Source object to assign contents from.</param>
        public void Assign(TElKMIPCapabilityInformation Source)
        {
            // The flags are copied alongside the values, so a source with unset capabilities
            // produces a target that also omits them on save.
            FStreamingCapability = Source.StreamingCapability;
            FAsynchronousCapability = Source.AsynchronousCapability;
            FAttestationCapability = Source.AttestationCapability;
            FUnwrapMode = Source.UnwrapMode;
            FDestroyAction = Source.DestroyAction;
            FShreddingAlgorithm = Source.ShreddingAlgorithm;
            FRNGMode = Source.RNGMode;
            FIsSetStreamingCapability = Source.IsSetStreamingCapability;
            FIsSetAsynchronousCapability = Source.IsSetAsynchronousCapability;
            FIsSetAttestationCapability = Source.IsSetAttestationCapability;
        }

		/// <summary>
        /// Specifies the streaming capability capability for the cryptographic object.
        /// </summary>
		public bool StreamingCapability {
			get { return FStreamingCapability; }
			set { SetStreamingCapability(value); }
		}

		/// <summary>
        /// Specifies the asynchronous capability for the cryptographic object.
        /// </summary>
		public bool AsynchronousCapability {
			get { return FAsynchronousCapability; }
			set { SetAsynchronousCapability(value); }
		}

		/// <summary>
        /// Specifies the attestation capability for the cryptographic object.
        /// </summary>
		public bool AttestationCapability {
			get { return FAttestationCapability; }
			set { SetAttestationCapability(value); }
		}

		/// <summary>
        /// Specifies the unwrap mode for the cryptographic object.
        /// </summary>
		public int UnwrapMode {
			get { return FUnwrapMode; }
			set { SetUnwrapMode(value); }
		}

		/// <summary>
        /// Specifies the destroy action for the cryptographic object.
        /// </summary>
		public int DestroyAction {
			get { return FDestroyAction; }
			set { SetDestroyAction(value); }
		}

		/// <summary>
        /// Specifies the shredding algorithm for the cryptographic object.
        /// </summary>
		public int ShreddingAlgorithm {
			get { return FShreddingAlgorithm; }
			set { SetShreddingAlgorithm(value); }
		}

		/// <summary>
        /// Specifies the RNG mode for the cryptographic object.
        /// </summary>
		public int RNGMode {
			get { return FRNGMode; }
			set { SetRNGMode(value); }
		}
		
		/// <summary>
        /// Tells if the StreamingCapability property is set.
        /// </summary>
        public bool IsSetStreamingCapability
        {
        	get {return FIsSetStreamingCapability; }
        }

		/// <summary>
        /// Tells if the AsynchronousCapability property is set.
        /// </summary>
        public bool IsSetAsynchronousCapability
        {
        	get {return FIsSetAsynchronousCapability; }
        }

		/// <summary>
        /// Tells if the AttestationCapability property is set.
        /// </summary>
        public bool IsSetAttestationCapability
        {
        	get {return FIsSetAttestationCapability; }
        }
    }
}
