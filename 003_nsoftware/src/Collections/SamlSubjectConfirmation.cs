/*
 * Holds one SAML subject confirmation as plain text fields plus a nested SamlIdentifier, and
 * converts it to and from the SBXMLSAMLCore element type. AssignNative reads a native element into
 * the fields and turns its NotBefore and NotOnOrAfter dates into text. ExportNative rebuilds a
 * native element from the fields and parses those dates back. Clone and CopyFrom duplicate the
 * fields between instances, and the public properties route through the Get and Set methods. The
 * Identifier object made in the constructor is written into in place by every conversion and copy
 * rather than replaced.
 */
namespace Collections
{
	public class SamlSubjectConfirmation : CryptoKeyBase
	{
		protected internal string NotOnOrAfterText;
		protected internal string InResponseToText;
		protected internal string NotBeforeText;
		protected internal string RecipientText;
		protected internal string MethodText;
		protected internal string AuthTypeText;
		protected internal string AddressText;
		/// <summary>
		/// Created once in the constructor and filled in place by CopyFrom, AssignNative and
		/// SetIdValue; none of them assigns a new object to this field.
		/// </summary>
		protected internal SamlIdentifier Identifier;

		public override CryptoKeyBase Clone()
		{
			CryptoKeyBase result = new SamlSubjectConfirmation();
			result.CopyFrom(this);
			return result;
		}

		/// <summary>
		/// Copies every text field and the identifier from another SamlSubjectConfirmation; a
		/// source of any other type, including null, fails the check and goes to RaiseInvalidType.
		/// </summary>
		public override void CopyFrom(CryptoKeyBase source)
		{
			if(!((object)source is SamlSubjectConfirmation))
			{
				CollectionHelper.RaiseInvalidType();
			}
			
			// The source identifier is copied into this object's own Identifier, so the two
			// instances do not share one identifier reference.
			Identifier.CopyFrom((CryptoKeyBase)((object)source as SamlSubjectConfirmation).Identifier);

			// The values come from the source's public properties, which return the same fields
			// through its getters.
			NotOnOrAfterText = ((object)source as SamlSubjectConfirmation).NotOnOrAfter;
			InResponseToText = ((object)source as SamlSubjectConfirmation).InResponseTo;
			NotBeforeText = ((object)source as SamlSubjectConfirmation).NotBefore;
			RecipientText = ((object)source as SamlSubjectConfirmation).Recipient;
			MethodText = ((object)source as SamlSubjectConfirmation).Method;
			AuthTypeText = ((object)source as SamlSubjectConfirmation).AuthType;
			AddressText = ((object)source as SamlSubjectConfirmation).Address;
		}

		/// <summary>
		/// Loads the fields from a native subject confirmation element; Handler is only passed on
		/// to the identifier conversion.
		/// </summary>
		public void AssignNative(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			if(!((object)Source is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement))
			{
				CollectionHelper.RaiseInvalidType();
			}
			
			MethodText = Source._Method;
			
			// Without an ID on the element, the current Identifier is left as it was.
			if(Source.ID != null)
			{
				Identifier.AssignNative(Source.ID, Handler);
			}
			
			// With no confirmation data, only Method and possibly the identifier are updated;
			// Recipient, InResponseTo, AuthType, Address and both time texts keep their previous
			// values.
			if (Source.SubjectConfirmationData == null)
				return;
			RecipientText = Source.SubjectConfirmationData.Recipient;
			InResponseToText = Source.SubjectConfirmationData.InResponseTo;
			AuthTypeText = Source.SubjectConfirmationData.AType;
			AddressText = Source.SubjectConfirmationData.Address;
			// The two validity times are stored as text made by CollectionHelper.DateTimeToString,
			// and ExportNative turns them back with StringToDateTime.
			NotBeforeText = CollectionHelper.DateTimeToString(Source.SubjectConfirmationData.NotBefore);
			NotOnOrAfterText = CollectionHelper.DateTimeToString(Source.SubjectConfirmationData.NotOnOrAfter);
		}

		/// <summary>
		/// Rebuilds Dest from the fields. Dest is cleared first and Method is mandatory; the
		/// identifier and the confirmation data element are only created when there is something to
		/// put in them.
		/// </summary>
		public void ExportNative(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler)
		{
			// Clearing first means nothing left from an earlier use of Dest survives into the
			// exported element.
			Dest.Clear();
			
			string stringTmp0 = MethodText;
			
			// A null Method counts as length 0, so both null and an empty Method raise
			// CollectionException 0x100004 before any field is written.
			if((stringTmp0 != null ? stringTmp0.Length : (int)(0)) > (int)(0))
			{
				Dest._Method = MethodText;
			}
			else
			{
				throw new CollectionException(0x100004, "Invalid value : SubjectConfirmation.Method");
			}
			
			
			// An empty identifier leaves Dest.ID unset after the Clear above.
			if(!(Identifier.IsEmpty()))
			{
				// When both name qualifiers are set and nothing else, a base identifier element is
				// created; otherwise a name identifier element is created.
				if(( !CollectionHelper.IsEmpty(Identifier.NameQualifier) && !CollectionHelper.IsEmpty(Identifier.SPNameQualifier) && CollectionHelper.IsEmpty(Identifier.Format) && 
				CollectionHelper.IsEmpty(Identifier.ProvidedId) && CollectionHelper.IsEmpty(Identifier.Value) ) && CollectionHelper.IsEmpty(Identifier.IdType))
				{
					Dest.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement();
				}
				else
				{
					Dest.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
				}
				
				Identifier.ExportNative(Dest.ID, Handler);
			}
			
			// The nested conditions reduce to "at least one of Recipient, InResponseTo, AuthType,
			// Address, NotBefore, NotOnOrAfter is not empty"; each level tests its field only when
			// all earlier ones were empty. Example: with only Address set, the
			// Recipient/InResponseTo and AuthType levels give false, the Address level gives true,
			// and that true passes through the NotBefore and NotOnOrAfter levels. With all six
			// empty, no data element is added.
			if(!( !( !( !( CollectionHelper.IsEmpty(RecipientText) ? !CollectionHelper.IsEmpty(InResponseToText) : (bool)(true) ) ? !CollectionHelper.IsEmpty(AuthTypeText) : 
			(bool)(true) ) ? !CollectionHelper.IsEmpty(AddressText) : (bool)(true) ) ? !CollectionHelper.IsEmpty(NotBeforeText) : (bool)(true) ) ? 
			!CollectionHelper.IsEmpty(NotOnOrAfterText) : (bool)(true) )
			{
				Dest.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
				Dest.SubjectConfirmationData.Recipient = RecipientText;
				Dest.SubjectConfirmationData.InResponseTo = InResponseToText;
				Dest.SubjectConfirmationData.AType = AuthTypeText;
				Dest.SubjectConfirmationData.Address = AddressText;
				
				string stringTmp1 = NotBeforeText;
				
				// Empty time texts are not parsed, so that property of the new data element stays
				// as the element was created.
				if((stringTmp1 != null ? stringTmp1.Length : (int)(0)) > (int)(0))
				{
					Dest.SubjectConfirmationData.NotBefore = CollectionHelper.StringToDateTime(NotBeforeText);
				}
				
				
				string stringTmp2 = NotOnOrAfterText;
				
				if((stringTmp2 != null ? stringTmp2.Length : (int)(0)) > (int)(0))
				{
					Dest.SubjectConfirmationData.NotOnOrAfter = CollectionHelper.StringToDateTime(NotOnOrAfterText);
				}
			}
			
		}

		public string GetIdValue()
		{
			string result = Identifier.GetText();
			return result;
		}

		/// <summary>
		/// The text is parsed into the existing Identifier by the shared IdentifierConverter;
		/// GetIdValue reads it back through Identifier.GetText.
		/// </summary>
		public void SetIdValue(string value)
		{
			SamlFactory.Instance.IdentifierConverter.ParseInto(value, Identifier);
		}

		public string GetNotOnOrAfter()
		{
			string result = NotOnOrAfterText;
			return result;
		}

		public void SetNotOnOrAfter(string value)
		{
			NotOnOrAfterText = value;
		}

		public string GetInResponseTo()
		{
			string result = InResponseToText;
			return result;
		}

		public void SetInResponseTo(string value)
		{
			InResponseToText = value;
		}

		public string GetNotBefore()
		{
			string result = NotBeforeText;
			return result;
		}

		public void SetNotBefore(string value)
		{
			NotBeforeText = value;
		}

		public string GetRecipient()
		{
			string result = RecipientText;
			return result;
		}

		public void SetRecipient(string value)
		{
			RecipientText = value;
		}

		public string GetMethod()
		{
			string result = MethodText;
			return result;
		}

		public void SetMethod(string value)
		{
			MethodText = value;
		}

		public string GetAuthType()
		{
			string result = AuthTypeText;
			return result;
		}

		public void SetAuthType(string value)
		{
			AuthTypeText = value;
		}

		public string GetAddress()
		{
			string result = AddressText;
			return result;
		}

		public void SetAddress(string value)
		{
			AddressText = value;
		}

		/// <summary>
		/// Reserved holds no state: the getter always returns an empty string and the setter
		/// discards its value.
		/// </summary>
		public string GetReserved()
		{
			string result = "";
			return result;
		}

		public void SetReserved(string value)
		{
		}

		/// <summary>
		/// Every text field starts as an empty string rather than null, and the Identifier is
		/// created here so the other methods can use it without a null check.
		/// </summary>
		public SamlSubjectConfirmation()
		{
			NotOnOrAfterText = "";
			InResponseToText = "";
			NotBeforeText = "";
			RecipientText = "";
			MethodText = "";
			AuthTypeText = "";
			AddressText = "";
			Identifier = new SamlIdentifier();
		}

		/// <summary>
		/// The field goes through an object local because FreeAndNil takes an object by reference;
		/// the result is cast back into Identifier before the base class resolves its own
		/// references.
		/// </summary>
		public override void ResolveReferences()
		{
			object identifier = Identifier;
			CollectionHelper.FreeAndNil(ref identifier);
			Identifier = (SamlIdentifier)identifier;
			base.ResolveReferences();
		}

		/// <summary>
		/// Each property below only forwards to its Get or Set method, so any checks added to those
		/// methods apply to property access too.
		/// </summary>
		public string IdValue
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetIdValue();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetIdValue(value);
			}
		}
		
		public string NotOnOrAfter
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetNotOnOrAfter();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetNotOnOrAfter(value);
			}
		}
		
		public string InResponseTo
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetInResponseTo();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetInResponseTo(value);
			}
		}
		
		public string NotBefore
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetNotBefore();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetNotBefore(value);
			}
		}
		
		public string Recipient
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetRecipient();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetRecipient(value);
			}
		}
		
		public string Method
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetMethod();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetMethod(value);
			}
		}
		
		public string AuthType
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetAuthType();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetAuthType(value);
			}
		}
		
		public string Reserved
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetReserved();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetReserved(value);
			}
		}
		
		public string Address
		{
			get
			{
				SamlSubjectConfirmation self = this;
				return self.GetAddress();
			}
			set
			{
				SamlSubjectConfirmation self = this;
				self.SetAddress(value);
			}
		}
	}
}
