/*
 * Holds one revocation-status record and can also keep a copy of a certificate. The record has a
 * status code, three date texts, a reason code, and serial number, issuer name and issuer key
 * bytes. The record can be copied, reset to defaults and round-tripped through XML. Each public
 * property forwards to a matching Get/Set method, which reads or writes a backing field directly.
 * SaveToXML writes the same eight element names that LoadFromXML requires, so saved output loads
 * back. The kept certificate is never written to XML.
 */
using System;

namespace Core
{
	[ParamInfoAttribute("CRLEntryInfo", 283, "")]
	public class CrlEntryInfo : CloneableItem
	{
		/// <summary>
		/// Starts at 1 from InitializeDefaults; SetCertStatus and LoadFromXML accept any int
		/// without a range check.
		/// </summary>
		protected internal int CertStatusCode;
		protected internal string NextUpdateText;
		protected internal string ThisUpdateText;
		protected internal string RevocationDateText;
		protected internal int RevocationReasonCode;
		/// <summary>
		/// The byte-array fields hold whatever array reference was set, and the getters return that
		/// same array, so a caller that changes its contents changes this object.
		/// </summary>
		protected internal byte[] SerialNumberBytes;
		protected internal byte[] IssuerNameBytes;
		protected internal byte[] IssuerKeyBytes;

		/// <summary>
		/// The type is checked before any cast. Only the eight data fields are copied; the kept
		/// certificate on this instance stays as it was. Arrays are copied by reference, so source
		/// and copy share the same byte arrays afterwards.
		/// </summary>
		public override void CopyFrom(CloneableItem a)
		{
			if (!(a is CrlEntryInfo))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.CertStatusCode = ((a as CrlEntryInfo).CertStatusCode);
			this.NextUpdateText = ((a as CrlEntryInfo).NextUpdateText);
			this.ThisUpdateText = ((a as CrlEntryInfo).ThisUpdateText);
			this.RevocationDateText = ((a as CrlEntryInfo).RevocationDateText);
			this.RevocationReasonCode = ((a as CrlEntryInfo).RevocationReasonCode);
			this.SerialNumberBytes = ((a as CrlEntryInfo).SerialNumberBytes);
			this.IssuerNameBytes = ((a as CrlEntryInfo).IssuerNameBytes);
			this.IssuerKeyBytes = ((a as CrlEntryInfo).IssuerKeyBytes);
		}

		/// <summary>
		/// Returns a new instance carrying the constructor's defaults; nothing is copied from this
		/// one.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem a = new CrlEntryInfo();
			return a;
		}

		public int GetCertStatus()
		{
			int a = (this.CertStatusCode);
			return a;
		}

		public string GetThisUpdate()
		{
			string a = (this.ThisUpdateText);
			return a;
		}

		public string GetNextUpdate()
		{
			string a = (this.NextUpdateText);
			return a;
		}

		public string GetRevocationDate()
		{
			string a = (this.RevocationDateText);
			return a;
		}

		public int GetRevocationReason()
		{
			int a = (this.RevocationReasonCode);
			return a;
		}

		public byte[] GetSerialNumber()
		{
			byte[] a = (this.SerialNumberBytes);
			return a;
		}

		public byte[] GetIssuerName()
		{
			byte[] a = (this.IssuerNameBytes);
			return a;
		}

		public byte[] GetIssuerKey()
		{
			byte[] a = (this.IssuerKeyBytes);
			return a;
		}

		/// <summary>
		/// Returns the clone made by KeepCertificate, or null if none was kept. The object stays
		/// owned by this instance and is disposed when it is reset, replaced or disposed.
		/// </summary>
		public SBX509.TElX509Certificate GetKeptCertificate()
		{
			SBX509.TElX509Certificate a = (this.FCertificate);
			return a;
		}

		/// <summary>
		/// Each property goes through its Get/Set method rather than the field, so both paths read
		/// and write the same storage.
		/// </summary>
		public string ThisUpdate
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetThisUpdate();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetThisUpdate(value);
			}
		}
		public string NextUpdate
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetNextUpdate();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetNextUpdate(value);
			}
		}
		public int CertStatus
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetCertStatus();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetCertStatus(value);
			}
		}
		public string RevocationDate
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetRevocationDate();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetRevocationDate(value);
			}
		}
		public int RevocationReason
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetRevocationReason();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetRevocationReason(value);
			}
		}
		public byte[] SerialNumber
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetSerialNumber();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetSerialNumber(value);
			}
		}
		public byte[] IssuerName
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetIssuerName();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetIssuerName(value);
			}
		}
		public byte[] IssuerKey
		{
			get
			{
				CrlEntryInfo a = this;
				return a.GetIssuerKey();
			}
			set
			{
				CrlEntryInfo a = this;
				a.SetIssuerKey(value);
			}
		}

		/// <summary>
		/// The setters store the value exactly as given, with no copy, null check or range check.
		/// </summary>
		public void SetCertStatus(int a)
		{
			this.CertStatusCode = (a);
		}

		public void SetThisUpdate(string a)
		{
			this.ThisUpdateText = (a);
		}

		public void SetNextUpdate(string a)
		{
			this.NextUpdateText = (a);
		}

		public void SetRevocationDate(string a)
		{
			this.RevocationDateText = (a);
		}

		public void SetRevocationReason(int a)
		{
			this.RevocationReasonCode = (a);
		}

		public void SetSerialNumber(byte[] a)
		{
			this.SerialNumberBytes = (a);
		}

		public void SetIssuerName(byte[] a)
		{
			this.IssuerNameBytes = (a);
		}

		public void SetIssuerKey(byte[] a)
		{
			this.IssuerKeyBytes = (a);
		}

		/// <summary>
		/// Owned by this object: it is disposed when KeepCertificate replaces it, and also in
		/// InitializeDefaults and DisposeManaged.
		/// </summary>
		protected internal SBX509.TElX509Certificate FCertificate;

		public CrlEntryInfo()
			: base()
		{
			CrlEntryInfo a = this;
			// Must be null before InitializeDefaults runs, because that method disposes whatever
			// certificate the field holds.
			this.FCertificate = null;
			a.InitializeDefaults();
		}

		public override void DisposeManaged()
		{
			// DisposeAndNull takes an object by reference, and a ref argument must match the
			// parameter type exactly. So the field is moved through an object local and cast back
			// afterwards.
			object tmpRef_e0 = this.FCertificate;
			ValueUtilities.DisposeAndNull(ref tmpRef_e0);
			this.FCertificate = ((SBX509.TElX509Certificate)tmpRef_e0);
			base.DisposeManaged();
		}

		/// <summary>
		/// Resets the record: status 1, reason 0, empty text for the three dates, empty arrays for
		/// the byte fields. It also disposes any kept certificate, and it is public, so it can
		/// clear an instance already in use.
		/// </summary>
		public void InitializeDefaults()
		{
			this.CertStatusCode = (1);
			this.NextUpdateText = ("");
			this.ThisUpdateText = ("");
			this.RevocationDateText = ("");
			this.RevocationReasonCode = (0);
			this.SerialNumberBytes = (ValueUtilities.EmptyBytes());
			this.IssuerNameBytes = (ValueUtilities.EmptyBytes());
			this.IssuerKeyBytes = (ValueUtilities.EmptyBytes());
			object tmpRef_43 = this.FCertificate;
			ValueUtilities.DisposeAndNull(ref tmpRef_43);
			this.FCertificate = ((SBX509.TElX509Certificate)tmpRef_43);
		}

		/// <summary>
		/// Appends eight child elements to Elem in a fixed order. Integers go through IntToString,
		/// strings are written as they are, and byte arrays are written as Base64. Elem is not
		/// cleared first, so calling this twice on the same element yields duplicate children.
		/// </summary>
		public void SaveToXML(SBXMLCore.TElXMLDOMDocument Doc, SBXMLCore.TElXMLDOMElement Elem)
		{
			SBXMLCore.TElXMLDOMElement Elem1 = Doc.CreateElement("CertStatus");
			Elem1.TextContent = ValueUtilities.IntToString(CertStatusCode);
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("NextUpdate");
			Elem1.TextContent = this.NextUpdateText;
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("ThisUpdate");
			Elem1.TextContent = this.ThisUpdateText;
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("RevocationDate");
			Elem1.TextContent = this.RevocationDateText;
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("RevocationReason");
			Elem1.TextContent = ValueUtilities.IntToString(RevocationReasonCode);
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("SerialNumber");
			Elem1.TextContent = SBEncoding.__Global.Base64EncodeArray(SerialNumberBytes, false);
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("IssuerName");
			Elem1.TextContent = SBEncoding.__Global.Base64EncodeArray(IssuerNameBytes, false);
			Elem.AppendChild(Elem1);
			Elem1 = Doc.CreateElement("IssuerKey");
			Elem1.TextContent = SBEncoding.__Global.Base64EncodeArray(this.IssuerKeyBytes, false);
			Elem.AppendChild(Elem1);
		}

		/// <summary>
		/// Finds each of the eight children by name and raises the same coded error if any one is
		/// missing. Fields are set as each element is read, not after all of them are checked. The
		/// kept certificate is left untouched.
		/// </summary>
		public void LoadFromXML(SBXMLCore.TElXMLDOMElement Elem)
		{
			CrlEntryInfo a = this;
			SBXMLCore.TElXMLDOMNode Elem1 = Elem.FindNode("CertStatus");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetCertStatus(ValueUtilities.ParseInt((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent));
			Elem1 = Elem.FindNode("NextUpdate");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetNextUpdate((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent);
			Elem1 = Elem.FindNode("ThisUpdate");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetThisUpdate((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent);
			Elem1 = Elem.FindNode("RevocationDate");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetRevocationDate((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent);
			Elem1 = Elem.FindNode("RevocationReason");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetRevocationReason(ValueUtilities.ParseInt((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent));
			Elem1 = Elem.FindNode("SerialNumber");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetSerialNumber(SBEncoding.__Global.Base64DecodeArray((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent));
			Elem1 = Elem.FindNode("IssuerName");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetIssuerName(SBEncoding.__Global.Base64DecodeArray((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent));
			Elem1 = Elem.FindNode("IssuerKey");
			if (Elem1 == null)
			{
				ValueUtilities.ThrowWithCode(28311575, "Wrong OCSP list structure");
			}
			a.SetIssuerKey(SBEncoding.__Global.Base64DecodeArray((Elem1 as SBXMLCore.TElXMLDOMElement).TextContent));
		}

		/// <summary>
		/// The old certificate is disposed and a new empty one with no owner is created. Cert is
		/// then cloned into it. If cloning throws, including when Cert is null, the new object goes
		/// through DisposeAndNull. The exception is not passed on to the caller, so no usable
		/// certificate is kept.
		/// </summary>
		public void KeepCertificate(SBX509.TElX509Certificate Cert)
		{
			object tmpRef_3 = this.FCertificate;
			ValueUtilities.DisposeAndNull(ref tmpRef_3);
			this.FCertificate = ((SBX509.TElX509Certificate)tmpRef_3);
			this.FCertificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try
			{
				Cert.Clone(this.FCertificate, false);
			}
			catch (Exception)
			{
				object tmpRef_57 = this.FCertificate;
				ValueUtilities.DisposeAndNull(ref tmpRef_57);
				this.FCertificate = ((SBX509.TElX509Certificate)tmpRef_57);
			}
		}
	}
}
