/*
 * Models the XAdES SignedSignatureProperties element: signing time, signing certificates,
 * signature policy, production place and signer role, with V2 variants of the last three. The
 * version chosen at construction controls what is read and written. Version 1 has no Id, and
 * versions 1 and 2 skip every V2 child. Version 1 also always writes SigningTime,
 * SigningCertificate and SignaturePolicyIdentifier, even when they are empty. Policy and both
 * certificate lists always exist. Roles and production places are created lazily by their property
 * getters and freed back to null by Clear, so a null field counts as empty.
 */
using System;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBXMLSec;
using SBUtils;
using SBStrUtils;

namespace SBXMLAdES
{
	public class TElXMLSignedSignatureProperties : TElXMLAdESElement
	{
		protected internal TElXMLSignaturePolicyIdentifier FSignaturePolicyIdentifier;
		protected internal TElXMLCertIDList FSigningCertificate;
		protected internal TElXMLCertIDListV2 FSigningCertificateV2;
		/// <summary>
		/// Signing time is held as the XML text form; SignedTimeUTC converts to and from DateTime
		/// on each access.
		/// </summary>
		protected internal string FSignedTime;
		protected internal TElXMLSignerRole FSignerRole;
		protected internal TElXMLSignerRoleV2 FSignerRoleV2;
		protected internal TElXMLSignatureProductionPlace FSignatureProductionPlace;
		protected internal TElXMLSignatureProductionPlaceV2 FSignatureProductionPlaceV2;
		protected internal string FID;
		/// <summary>
		/// Only the version is carried over; the name falls back to the default
		/// "SignedSignatureProperties".
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement Result = new TElXMLSignedSignatureProperties(AVersion);
			return Result;
		}
		/// <summary>
		/// Lazy creation keeps this part null until a getter is used, so SaveToXML and IsEmpty can
		/// treat null as absent without allocating.
		/// </summary>
		protected internal TElXMLSignatureProductionPlace GetSignatureProductionPlace()
		{
			if (FSignatureProductionPlace == null)
			{
				FSignatureProductionPlace = new TElXMLSignatureProductionPlace(FVersion);
			}
			TElXMLSignatureProductionPlace Result = FSignatureProductionPlace;
			return Result;
		}
		protected internal TElXMLSignatureProductionPlaceV2 GetSignatureProductionPlaceV2()
		{
			if (FSignatureProductionPlaceV2 == null)
			{
				FSignatureProductionPlaceV2 = new TElXMLSignatureProductionPlaceV2(FVersion);
			}
			TElXMLSignatureProductionPlaceV2 Result = FSignatureProductionPlaceV2;
			return Result;
		}
		protected internal TElXMLSignerRole GetSignerRole()
		{
			if (FSignerRole == null)
			{
				FSignerRole = new TElXMLSignerRole(FVersion);
			}
			TElXMLSignerRole Result = FSignerRole;
			return Result;
		}
		protected internal TElXMLSignerRoleV2 GetSignerRoleV2()
		{
			if (FSignerRoleV2 == null)
			{
				FSignerRoleV2 = new TElXMLSignerRoleV2(FVersion);
			}
			TElXMLSignerRoleV2 Result = FSignerRoleV2;
			return Result;
		}
		protected internal DateTime GetSignedTimeUTC()
		{
			DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(FSignedTime);
			return Result;
		}
		protected internal void SetSignedTimeUTC(DateTime Value)
		{
			FSignedTime = SBXMLUtils.__Global.DateTimeToXMLString(Value);
		}
		protected internal void SetID(string Value)
		{
			FID = Value;
		}
		public TElXMLSignedSignatureProperties(short AVersion) : this(AVersion, "SignedSignatureProperties", false)
		{
		}
		public TElXMLSignedSignatureProperties(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		public TElXMLSignedSignatureProperties(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			// These three are always allocated, which lets IsEmpty, Clear and SaveToXML use them
			// without null checks.
			FSignaturePolicyIdentifier = new TElXMLSignaturePolicyIdentifier(AVersion);
			FSigningCertificate = new TElXMLCertIDList();
			FSigningCertificateV2 = new TElXMLCertIDListV2(AVersion, "SigningCertificateV2");
			FSignedTime = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FSignerRole = null;
			FSignerRoleV2 = null;
			FSignatureProductionPlace = null;
			FSignatureProductionPlaceV2 = null;
		}
		public override void Destroy()
		{
			// Each owned child is freed and the field nulled through a temporary, because the
			// helper takes an object reference.
			object Temp = FSignaturePolicyIdentifier;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignaturePolicyIdentifier = (TElXMLSignaturePolicyIdentifier)Temp;
			
			Temp = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningCertificate = (TElXMLCertIDList)Temp;
			Temp = FSigningCertificateV2;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningCertificateV2 = (TElXMLCertIDListV2)Temp;
			Temp = FSignerRole;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignerRole = (TElXMLSignerRole)Temp;
			Temp = FSignerRoleV2;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignerRoleV2 = (TElXMLSignerRoleV2)Temp;
			Temp = FSignatureProductionPlace;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignatureProductionPlace = (TElXMLSignatureProductionPlace)Temp;
			Temp = FSignatureProductionPlaceV2;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignatureProductionPlaceV2 = (TElXMLSignatureProductionPlaceV2)Temp;

			SBUtils.__Global.ReleaseString(ref FSignedTime);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}
		/// <summary>
		/// Policy and certificate lists are cleared in place because the rest of the class expects
		/// them to exist. The lazy parts are freed and nulled, and their getters recreate them on
		/// demand.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			if (SBUtils.__Global.IsAlive(FSignaturePolicyIdentifier))
			{
				FSignaturePolicyIdentifier.Clear();
			}
			if (SBUtils.__Global.IsAlive(FSigningCertificate))
			{
				FSigningCertificate.Clear();
			}
			if (SBUtils.__Global.IsAlive(FSigningCertificateV2))
			{
				FSigningCertificateV2.Clear();
			}
			FSignedTime = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			object Temp = FSignerRole;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignerRole = (TElXMLSignerRole)Temp;
			Temp = FSignerRoleV2;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignerRoleV2 = (TElXMLSignerRoleV2)Temp;
			Temp = FSignatureProductionPlace;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignatureProductionPlace = (TElXMLSignatureProductionPlace)Temp;
			Temp = FSignatureProductionPlaceV2;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignatureProductionPlaceV2 = (TElXMLSignatureProductionPlaceV2)Temp;
		}
		public override bool IsEmpty()
		{
			// Null ID and signing time count as length 0, and a null lazy part counts as empty, so
			// a freshly built object reports true.
			bool Result = FSignaturePolicyIdentifier.IsEmpty() && ((FID != null ? FID.Length : 0) == 0) && FSigningCertificate.Count == 0 && FSigningCertificateV2.IsEmpty() && ((FSignedTime != null ? FSignedTime.Length : 0) == 0) && (FSignerRole != null ? FSignerRole.IsEmpty() : true) && (FSignerRoleV2 != null ? FSignerRoleV2.IsEmpty() : true) && (FSignatureProductionPlace != null ? FSignatureProductionPlace.IsEmpty() : true) && (FSignatureProductionPlaceV2 != null ? FSignatureProductionPlaceV2.IsEmpty() : true);
			return Result;
		}
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			var self = this;
			// The base call clears this object, including the lazy parts, and throws before any
			// child is read if the element's name or namespace does not match.
			base.LoadFromXML(Element);
			if (FVersion == 1)
			{
				FID = "";
			}
			else
			{
				// From version 2 on, the Id attribute is read; version 1 keeps ID empty.
				FID = Element["Id"];
			}
			TElXMLDOMElement ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningTime", FNamespaceURI);
			if (ChildElement != null)
			{
				// Surrounding whitespace is trimmed, so indented text such as "
				// 2020-01-01T00:00:00Z " parses through SignedTimeUTC.
				FSignedTime = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(ChildElement));
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningCertificate", FNamespaceURI);
			if (ChildElement != null)
			{
				for (TElXMLDOMNode Node = ChildElement.FirstChild; Node != null; Node = Node.NextSibling)
				{
					// Every element child whose local name is "cert", in any letter case, becomes
					// one entry, in document order; other nodes are skipped.
					if ((Node.NodeType == TXMLDOMTypes.ELEMENT_NODE) && (SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "cert"))
					{
						TElXMLCertID CertID = new TElXMLCertID(FVersion);
						try
						{
							CertID.LoadFromXML(Node as TElXMLDOMElement);
							FSigningCertificate.Add(CertID);
						}
						catch (Exception )
						{
							// A Cert that fails to load is freed before the error is rethrown.
							// Certificates already added stay in the list.
							object Temp = CertID;
							SBUtils.__Global.FreeAndNil(ref Temp);
							CertID = (TElXMLCertID)Temp;
							throw;
						}
					}
				}
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyIdentifier", FNamespaceURI);
			if (ChildElement != null)
			{
				self.SignaturePolicyIdentifier.LoadFromXML(ChildElement);
			}
			else
			{
				// An absent policy element leaves the policy marked as not implied.
				self.SignaturePolicyIdentifier.SignaturePolicyImplied = false;
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignatureProductionPlace", FNamespaceURI);
			if (ChildElement != null)
			{
				// Using the properties instead of the fields creates the lazy parts on demand, so
				// only parts present in the XML get allocated.
				self.SignatureProductionPlace.LoadFromXML(ChildElement);
			}
			ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignerRole", FNamespaceURI);
			if (ChildElement != null)
			{
				self.SignerRole.LoadFromXML(ChildElement);
			}
			// V2 children are read only for versions other than 1 and 2. For those two versions
			// any such elements in the input are ignored.
			if (FVersion != 1 && FVersion != 2)
			{
				ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningCertificateV2", FNamespaceURI);
				if (ChildElement != null)
				{
					FSigningCertificateV2.LoadFromXML(ChildElement);
				}
				ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignatureProductionPlaceV2", FNamespaceURI);
				if (ChildElement != null)
				{
					self.SignatureProductionPlaceV2.LoadFromXML(ChildElement);
				}
				ChildElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignerRoleV2", FNamespaceURI);
				if (ChildElement != null)
				{
					self.SignerRoleV2.LoadFromXML(ChildElement);
				}
			}
		}
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			var self = this;
			// Children are appended in a fixed order: SigningTime, SigningCertificate,
			// SigningCertificateV2, SignaturePolicyIdentifier, SignatureProductionPlace, its V2,
			// SignerRole, its V2.
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if ((FID != null ? FID.Length : 0) > 0)
			{
				Result["Id"] = FID;
			}
			TElXMLDOMElement ChildElement;
			int I;
			// For version 1 this writes SigningTime even with empty text; later versions omit it
			// when no time is set.
			if (((FSignedTime != null ? FSignedTime.Length : 0) > 0) || FVersion == 1)
			{
				ChildElement = Document.CreateElementNS(FNamespaceURI, "SigningTime");
				TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, ChildElement, FSignedTime, 0);
			}
			if (FSigningCertificate.Count > 0 || FVersion == 1)
			{
				ChildElement = Document.CreateElementNS(FNamespaceURI, "SigningCertificate");
				// The certificates are appended into ChildElement between Push and Pop with Result
				// as the pushed element, and ChildElement is attached to Result only once it is
				// filled.
				TElXMLCustomFormatter.Push(Formatter, Result);
				for (I = 0; I <= FSigningCertificate.Count - 1; I++)
				{
					TElXMLCustomFormatter.AppendElement(Formatter, ChildElement, (TElXMLCustomElement)FSigningCertificate[I], Document);
				}
				TElXMLCustomFormatter.Pop(Formatter);
				TElXMLCustomFormatter.AppendElement(Formatter, Result, ChildElement);
			}
			if (FVersion != 1 && FVersion != 2 && FSigningCertificateV2 != null && !FSigningCertificateV2.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigningCertificateV2, Document);
			}
			// A version-1 object with nothing set still emits a policy identifier element; later
			// versions write it only when it has content.
			if ((FSignaturePolicyIdentifier != null && !FSignaturePolicyIdentifier.IsEmpty()) || FVersion == 1)
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, self.SignaturePolicyIdentifier, Document);
			}
			// The field is tested instead of the property, so saving never creates an absent lazy
			// part.
			if (FSignatureProductionPlace != null && !FSignatureProductionPlace.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignatureProductionPlace, Document);
			}
			if (FVersion != 1 && FVersion != 2 && FSignatureProductionPlaceV2 != null && !FSignatureProductionPlaceV2.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignatureProductionPlaceV2, Document);
			}
			if (FSignerRole != null && !FSignerRole.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignerRole, Document);
			}
			if (FVersion != 1 && FVersion != 2 && FSignerRoleV2 != null && !FSignerRoleV2.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignerRoleV2, Document);
			}
			return Result;
		}
		public string SignedTime
		{
			get
			{
				string Result = FSignedTime;
				return Result;
			}
			
			set
			{
				FSignedTime = value;
			}
		}
		
		/// <summary>
		/// Reads parse the stored text each time, and writes replace it with the XML string form of
		/// the given value.
		/// </summary>
		public DateTime SignedTimeUTC
		{
			get
			{
				var self = this;
				DateTime Result = self.GetSignedTimeUTC();
				return Result;
			}
			
			set
			{
				var self = this;
				self.SetSignedTimeUTC(value);
			}
		}
		
		public TElXMLCertIDList SigningCertificate
		{
			get
			{
				TElXMLCertIDList Result = FSigningCertificate;
				return Result;
			}
			
		}
		
		public TElXMLSignaturePolicyIdentifier SignaturePolicyIdentifier
		{
			get
			{
				TElXMLSignaturePolicyIdentifier Result = FSignaturePolicyIdentifier;
				return Result;
			}
			
		}
		
		/// <summary>
		/// The setter stores the given object as is, and a null value is allowed: the getter then
		/// creates a fresh one. Destroy and Clear free whatever object is stored here.
		/// </summary>
		public TElXMLSignatureProductionPlace SignatureProductionPlace
		{
			get
			{
				var self = this;
				TElXMLSignatureProductionPlace Result = self.GetSignatureProductionPlace();
				return Result;
			}
			
			set
			{
				FSignatureProductionPlace = value;
			}
		}
		
		public TElXMLSignerRole SignerRole
		{
			get
			{
				var self = this;
				TElXMLSignerRole Result = self.GetSignerRole();
				return Result;
			}
			
			set
			{
				FSignerRole = value;
			}
		}
		
		public string ID
		{
			get
			{
				string Result = FID;
				return Result;
			}
			
			set
			{
				var self = this;
				self.SetID(value);
			}
		}
		
		public TElXMLCertIDListV2 SigningCertificateV2
		{
			get
			{
				TElXMLCertIDListV2 Result = FSigningCertificateV2;
				return Result;
			}
			
		}
		
		public TElXMLSignatureProductionPlaceV2 SignatureProductionPlaceV2
		{
			get
			{
				var self = this;
				TElXMLSignatureProductionPlaceV2 Result = self.GetSignatureProductionPlaceV2();
				return Result;
			}
			
			set
			{
				FSignatureProductionPlaceV2 = value;
			}
		}
		
		public TElXMLSignerRoleV2 SignerRoleV2
		{
			get
			{
				var self = this;
				TElXMLSignerRoleV2 Result = self.GetSignerRoleV2();
				return Result;
			}
			
			set
			{
				FSignerRoleV2 = value;
			}
		}
		
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
/// <summary>
/// Lets code that holds only the class object build this type with a chosen version, name and
/// v1.4.1 flag, and report its runtime Type.
/// </summary>
public new class MetaClass : TElXMLAdESElement.MetaClass
{
	public static new readonly MetaClass Instance = new MetaClass();
	protected internal MetaClass()
	{
	}
    
    public override Type ActualType()
    {
        return typeof(TElXMLSignedSignatureProperties);
    }
    
    public new object Create(short AVersion)
	{
		return new TElXMLSignedSignatureProperties(AVersion);
	}

	public new object Create(short AVersion, string AName)
	{
		return new TElXMLSignedSignatureProperties(AVersion, AName);
	}
    
    /// <summary>
    /// Builds a new instance that validates and writes elements under AName, in the namespace
    /// derived from AVersion and SupportedV141.
    /// </summary>
    public override object Create(short AVersion, string AName, bool SupportedV141)
    {
        return new TElXMLSignedSignatureProperties(AVersion, AName, SupportedV141);
    }
}
	}
}
