/*
 * Maps an XML-DSig X509Data element to and from an object that keeps issuer/serial pairs, subject
 * names, subject key identifiers, certificates and CRL bytes. LoadFromXML fills these lists from
 * parsed child elements. SaveToXML writes them back, and the bitmask FIncludeDataParams picks
 * which kinds are emitted. Update rebuilds the issuer/serial, subject and key-identifier lists
 * from the certificate or storage a caller assigned. Certificates live either in the single
 * FCertificate field or, once there is more than one, in FCertStorage, and both load and save
 * check the storage first.
 */
using System;

using SBUtils;

using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;
using SBX509;
using SBRDN;
using SBCryptoProv;
using SBBaseClasses;
using SBLists;
using SBStrUtils;
using SBCustomCertStorage;
using SBBufferUtils;

namespace SBXMLSec
{
	/// <summary>
	/// X509Data key-info element whose certificate-derived lists can be loaded from XML, saved back
	/// to XML or regenerated from certificates.
	/// </summary>
	public class TElXMLKeyInfoX509Data : TElXMLKeyInfoAsymmetricData
	{
		/// <summary>
		/// Single certificate, used while no storage is present; load moves it into FCertStorage
		/// when a second certificate arrives.
		/// </summary>
		protected internal SBX509.TElX509Certificate FCertificate;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Bitmask of the parts to write: 1 issuer/serial, 2 SKI, 4 subject name, 8 certificate, 16
		/// CRL. Example: the default 13 = 1 + 4 + 8 writes issuer/serials, subject names and
		/// certificates, but no SKIs or CRL.
		/// </summary>
		protected internal short FIncludeDataParams;
		protected internal bool FIncludeKeyValue;
		/// <summary>
		/// Holds TElXMLIssuerSerial objects that this instance frees in ClearIssuerSerials.
		/// </summary>
		protected internal SBLists.ArrayList FIssuerSerials;
		/// <summary>
		/// Holds TElRelativeDistinguishedName objects that this instance frees in ClearSubjectRDNs.
		/// </summary>
		protected internal SBLists.ArrayList FSubjectRDNs;
		protected internal SBLists.TElByteArrayList FSKIs;
		protected internal byte[] FCRLData;
		protected internal TElXMLKeyInfoData FGeneratedKeyValue;
		protected internal bool FHexSerialNumber;
		
		/// <summary>
		/// Frees each issuer/serial entry and nulls its slot before emptying the list, so no freed
		/// object remains reachable through the list.
		/// </summary>
		protected internal void ClearIssuerSerials()
		{
			int I;
			for (I = 0; I <= FIssuerSerials.Count - 1; I++)
			{
				((TElXMLIssuerSerial)(FIssuerSerials[I])).Free();
				FIssuerSerials[I] = null;
			}
			FIssuerSerials.Clear();
		}
		
		protected internal void ClearSubjectRDNs()
		{
			int I;
			for (I = 0; I <= FSubjectRDNs.Count - 1; I++)
			{
				((TElRelativeDistinguishedName)(FSubjectRDNs[I])).Free();
				FSubjectRDNs[I] = null;
			}
			FSubjectRDNs.Clear();
		}
		
		/// <summary>
		/// Empties all derived data (lists, CRL bytes, generated key value) but leaves
		/// FCertificate, FCertStorage and the FIncludeDataParams flags untouched.
		/// </summary>
		protected internal void Clear()
		{
			this.ClearIssuerSerials();
			this.ClearSubjectRDNs();
			FSKIs.Clear();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FGeneratedKeyValue = null;
		}
		
		protected internal int GetIssuerSerialCount()
		{
			int Result;
			Result = FIssuerSerials.Count;
			return Result;
		}
		
		protected internal int GetSubjectRDNCount()
		{
			int Result;
			Result = FSubjectRDNs.Count;
			return Result;
		}
		
		protected internal int GetSKICount()
		{
			int Result;
			Result = FSKIs.Count;
			return Result;
		}
		
		/// <summary>
		/// Replaces the current lists with the content of a ds:X509Data element. It rebuilds
		/// FIncludeDataParams from scratch, so after loading the flags list only the kinds actually
		/// found, and a later SaveToXML writes back just those.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMNode CurrNode;
			SBRDN.TElRelativeDistinguishedName RDN;
			TElXMLIssuerSerial IssuerSerial;
			byte[] Data;
			object Obj;
			
			Data = null;
			
			// Runs before the argument checks, so even a call that throws leaves the lists
			// emptied.
			this.Clear();
			
			if (Element == null)
				throw new EElXMLError(725003, "No XML element available.");
			
			// The element is accepted when its local name is X509Data and either its namespace is
			// the XML-DSig one or its prefix is "ds". Children are filtered by the same
			// namespace-or-prefix rule, and any other node is skipped.
			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element.LocalName != "X509Data" || ((Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#") && (Element.Prefix != "ds"))))
				throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "X509Data");
			
			FIncludeDataParams = 0;
			
			try
			{
				
				CurrNode = Element.FirstChild;
				while (CurrNode != null)
				{
					if ((CurrNode.NodeType == SBXMLDefs.TXMLNodeType.ELEMENT_NODE) && ((CurrNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") || (CurrNode.Prefix == "ds")))
					{
						if (CurrNode.LocalName == "X509IssuerSerial")
						{
							IssuerSerial = new TElXMLIssuerSerial(); IssuerSerial.LoadFromXML(CurrNode as SBXMLCore.TElXMLDOMElement);
							// Keeps an issuer/serial only if it has at least one issuer RDN entry
							// or a non-empty serial number. An entirely empty one is freed and
							// does not set bit 1.
							if ((IssuerSerial.IssuerRDN.Count > 0) || ((IssuerSerial.SerialNumber != null ? ((Array)(IssuerSerial.SerialNumber)).GetLength(0) : 0) > 0))
							{
								FIssuerSerials.Add(IssuerSerial);
								FIncludeDataParams |= 1;
							}
							else
							{
								Obj = IssuerSerial;
								SBUtils.__Global.FreeAndNil(ref Obj);
								IssuerSerial = (TElXMLIssuerSerial)Obj;
							}
						}
						else if (CurrNode.LocalName == "X509SubjectName")
						{
							// Subject text is trimmed and parsed into a new RDN. An RDN that
							// yields no entries is freed and does not set bit 4.
							RDN = new SBRDN.TElRelativeDistinguishedName(); SBXMLSec.__Global.ExtractRDN(SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(CurrNode as SBXMLCore.TElXMLDOMElement)), RDN);
							if (RDN.Count > 0)
							{
								FSubjectRDNs.Add(RDN);
								FIncludeDataParams |= 4;
							}
							else
							{
								Obj = RDN;
								SBUtils.__Global.FreeAndNil(ref Obj);
								RDN = (SBRDN.TElRelativeDistinguishedName)Obj;
							}
						}
						else if (CurrNode.LocalName == "X509SKI")
						{
							Data = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(CurrNode as SBXMLCore.TElXMLDOMElement));
							// An SKI that decodes to zero bytes is ignored and does not set bit 2.
							if ((Data != null ? ((Array)Data).GetLength(0) : 0) > 0)
							{
								FSKIs.Add(Data);
								FIncludeDataParams |= 2;
							}
						}
						else if (CurrNode.LocalName == "X509Certificate")
						{
							Data = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(CurrNode as SBXMLCore.TElXMLDOMElement));
							if ((Data != null ? ((Array)Data).GetLength(0) : 0) > 0)
							{
								SBX509.TElX509Certificate Cert = new TElX509Certificate(null);
								Cert.CryptoProviderManager = FCryptoProviderManager;
								
								try
								{
									// A certificate that fails to parse is freed and the exception
									// is rethrown, which ends the whole load with the lists filled
									// only up to that child.
									Cert.LoadFromBuffer(Data, 0, Data != null ? ((Array)Data).GetLength(0) : 0);
									FIncludeDataParams |= 8;
								}
								catch(Exception)
								{
									Obj = Cert;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert = (TElX509Certificate)Obj;
									throw;
								}
								
								// After a certificate is loaded, this object owns its certificates
								// and storage, so Destroy frees them.
								FOwnResources = true;
								
								// The first certificate goes into FCertificate. When a second one
								// arrives, FCertificate and the new certificate are both added to
								// a memory storage and FCertificate is released and left null.
								// From then on every further certificate is added to the storage.
								if (SBUtils.__Global.IsAlive(FCertificate))
								{
									if (!SBUtils.__Global.IsAlive(FCertStorage))
									{
										FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
										FCertStorage.CryptoProviderManager = FCryptoProviderManager;
									}
									FCertStorage.Add(FCertificate, true);
									Obj = FCertificate;
									SBUtils.__Global.FreeAndNil(ref Obj);
									FCertificate = (TElX509Certificate)Obj;
									FCertStorage.Add(Cert, true);
									Obj = Cert;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert = (TElX509Certificate)Obj;
								}
								else if (!SBUtils.__Global.IsAlive(FCertStorage))
								{
									FCertificate = Cert;
								}
								else
								{
									FCertStorage.Add(Cert, true);
									Obj = Cert;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert = (TElX509Certificate)Obj;
								}
							}
						}
						else if (CurrNode.LocalName == "X509CRL")
						{
							// Each X509CRL element overwrites FCRLData, so only the last one is
							// kept. Bit 16 is set even when the decoded data is empty.
							FCRLData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(CurrNode as SBXMLCore.TElXMLDOMElement));
							FIncludeDataParams |= 16;
						}
					}
					
					CurrNode = CurrNode.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Builds a new ds:X509Data element, or returns null when FIncludeDataParams is 0. Children
		/// appear in a fixed order: issuer/serials, SKIs, subject names, certificates, then the
		/// CRL. Each kind is written only when its bit is set and its list is non-empty.
		/// </summary>
		public override SBXMLCore.TElXMLDOMNode SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
		{
			SBXMLCore.TElXMLDOMNode Result;
			
			SBXMLCore.TElXMLDOMElement El;
			byte[] Data;
			string S;
			int I;
			
			if (Document == null)
				throw new SBXMLDefs.EElXMLError(725002, "No XML document available.");
			
			Data = null;
			S = null;
			
			if (FIncludeDataParams == 0)
			{
				Result = null;
				return Result;
			}
			
			Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509Data");
			
			try
			{
				if ((1 & this.IncludeDataParams) > 0)
				{
					for (I = 0; I <= FIssuerSerials.Count - 1; I++)
					{
						((TElXMLIssuerSerial)(FIssuerSerials[I])).HexSerialNumber = this.HexSerialNumber;
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result as SBXMLCore.TElXMLDOMElement, (SBXMLCore.TElXMLCustomElement)(FIssuerSerials[I] as TElXMLIssuerSerial), Document);
					}
				}
				
				if ((2 & this.IncludeDataParams) > 0)
				{
					for (I = 0; I <= FSKIs.Count - 1; I++)
					{
						El = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SKI");
						S = SBXMLUtils.__Global.ConvertToBase64String(FSKIs[I]);
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as SBXMLCore.TElXMLDOMElement, El, S, SBXMLCore.TXMLTextType.ttStrict);
					}
				}
				
				if ((4 & this.IncludeDataParams) > 0)
				{
					for (I = 0; I <= FSubjectRDNs.Count - 1; I++)
					{
						El = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509SubjectName");
						S = SBXMLSec.__Global.FormatRDN(FSubjectRDNs[I] as SBRDN.TElRelativeDistinguishedName);
						// Subject names are written with the ttText type, while base64 payloads
						// use ttStrict.
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as SBXMLCore.TElXMLDOMElement, El, S, SBXMLCore.TXMLTextType.ttText);
					}
				}
				
				if ((8 & this.IncludeDataParams) > 0)
				{
					// When a storage exists, every certificate in it is written and FCertificate
					// is not. FCertificate is written alone only when no storage exists.
					if (SBUtils.__Global.IsAlive(FCertStorage))
					{
						for (I = 0; I <= FCertStorage.Count - 1; I++)
						{
							El = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509Certificate");
							// Copies exactly CertificateSize bytes of the certificate binary into
							// the reused Data buffer before base64-encoding it.
							SBUtils.__Global.SetLength(ref Data, FCertStorage[I].CertificateSize);
							SBBufferUtils.__Global.SBMove(FCertStorage[I].CertificateBinary, 0, Data, 0, FCertStorage[I].CertificateSize);
							S = SBXMLUtils.__Global.ConvertToBase64String(Data);
							SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as SBXMLCore.TElXMLDOMElement, El, S, SBXMLCore.TXMLTextType.ttStrict);
						}
					}
					else if (SBUtils.__Global.IsAlive(FCertificate))
					{
						El = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509Certificate");
						SBUtils.__Global.SetLength(ref Data, this.Certificate.CertificateSize);
						SBBufferUtils.__Global.SBMove(this.Certificate.CertificateBinary, 0, Data, 0, this.Certificate.CertificateSize);
						S = SBXMLUtils.__Global.ConvertToBase64String(Data);
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as SBXMLCore.TElXMLDOMElement, El, S, SBXMLCore.TXMLTextType.ttStrict);
					}
				}
				
				if ((16 & this.IncludeDataParams) > 0)
				{
					// Writes the CRL only when the data is non-empty, so bit 16 alone with empty
					// data adds nothing.
					if ((this.CRLData != null ? ((Array)this.CRLData).GetLength(0) : 0) > 0)
					{
						El = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "X509CRL");
						S = SBXMLUtils.__Global.ConvertToBase64String(FCRLData);
						SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result as SBXMLCore.TElXMLDOMElement, El, S, SBXMLCore.TXMLTextType.ttStrict);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
				SBUtils.__Global.ReleaseString(ref S);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Returns the issuer RDN of the issuer/serial at Index. Any index outside
		/// 0..IssuerSerialCount-1 throws error 724995.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName GetIssuerRDNs(int Index)
		{
			SBRDN.TElRelativeDistinguishedName Result;
			
			if ((Index >= 0) && (Index < this.IssuerSerialCount))
				Result = ((TElXMLIssuerSerial)(FIssuerSerials[Index])).IssuerRDN;
			else
				throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}
		
		/// <summary>
		/// Same bounds rule as GetIssuerRDNs, but returns the serial-number bytes of the entry.
		/// </summary>
		public byte[] GetSerialNumbers(int Index)
		{
			byte[] Result;
			
			if ((Index >= 0) && (Index < this.IssuerSerialCount))
				Result = ((TElXMLIssuerSerial)(FIssuerSerials[Index])).SerialNumber;
			else
				throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}
		
		public SBRDN.TElRelativeDistinguishedName GetSubjectRDNs(int Index)
		{
			SBRDN.TElRelativeDistinguishedName Result;
			
			if ((Index >= 0) && (Index < this.SubjectRDNCount))
				Result = FSubjectRDNs[Index] as SBRDN.TElRelativeDistinguishedName;
			else
				throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}
		
		public byte[] GetSKIs(int Index)
		{
			byte[] Result;
			
			if ((Index >= 0) && (Index < this.SKICount))
				Result = FSKIs[Index];
			else
				throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}
		
		/// <summary>
		/// Default flags are 13 (issuer/serial, subject name, certificate), with decimal serial
		/// output and no certificate or storage yet.
		/// </summary>
		public TElXMLKeyInfoX509Data(bool OwnResources) : 
				base(OwnResources)
		{
			FIncludeDataParams = (short)13;
			FIncludeKeyValue = true;
			FIssuerSerials = new SBLists.ArrayList();
			FSubjectRDNs = new SBLists.ArrayList();
			FSKIs = new SBLists.TElByteArrayList();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FHexSerialNumber = false;
			FCertificate = null;
			FCertStorage = null;
			FGeneratedKeyValue = null;
		}
		
		/// <summary>
		/// Same initial state as the other constructor, with the crypto provider manager and
		/// provider passed on to the base.
		/// </summary>
		public TElXMLKeyInfoX509Data(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : 
				base(AOwnResources, Manager, Prov)
		{
			FIncludeDataParams = (short)13;
			FIncludeKeyValue = true;
			FIssuerSerials = new SBLists.ArrayList();
			FSubjectRDNs = new SBLists.ArrayList();
			FSKIs = new SBLists.TElByteArrayList();
			SBUtils.__Global.SetLength(ref FCRLData, 0);
			FHexSerialNumber = false;
			FCertificate = null;
			FCertStorage = null;
			FGeneratedKeyValue = null;
		}
		
		/// <summary>
		/// The certificate and storage are freed only when OwnResources is set; otherwise the
		/// references are merely dropped. The lists and their items are always freed.
		/// </summary>
		public override void Destroy()
		{
			object Obj;
			if (this.OwnResources)
			{
				Obj = FCertificate;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCertificate = (SBX509.TElX509Certificate)Obj;
				Obj = FCertStorage;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage)Obj;
			}
			else
			{
				FCertificate = null;
				FCertStorage = null;
			}
			this.ClearIssuerSerials();
			Obj = FIssuerSerials;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuerSerials = (SBLists.ArrayList)Obj;
			this.ClearSubjectRDNs();
			Obj = FSubjectRDNs;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubjectRDNs = (SBLists.ArrayList)Obj;
			Obj = FSKIs;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSKIs = (SBLists.TElByteArrayList)Obj;
			SBUtils.__Global.ReleaseArray(ref FCRLData);
			FGeneratedKeyValue = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Regenerates the issuer/serial, subject-name and SKI lists from the assigned
		/// certificates. The CRL data is cleared, and FIncludeDataParams is not changed.
		/// </summary>
		public void Update()
		{
			this.Clear();
			
			if (SBUtils.__Global.IsAlive(FCertStorage))
			{
				// When both are assigned, FCertificate must be one of the storage entries,
				// otherwise error 725762 is thrown after the lists have already been cleared.
				if (SBUtils.__Global.IsAlive(FCertificate) && FCertStorage.IndexOf(FCertificate) < 0)
					throw new SBXMLDefs.EElXMLSecurityError(725762, "Signing Certificate not present in the Certificate Storage");
				
				// Each certificate in the storage adds one issuer/serial and one subject RDN,
				// copied from the certificate. An SKI is added only when bit 2 of its
				// Extensions.Included is set.
				for (int i = 0; i < FCertStorage.Count; i++)
				{
					TElXMLIssuerSerial issuerSerial = new TElXMLIssuerSerial();
					issuerSerial.IssuerRDN.Assign(FCertStorage[i].IssuerRDN);
					issuerSerial.SerialNumber = SBBufferUtils.__Global.CloneArray(FCertStorage[i].SerialNumber);
					FIssuerSerials.Add(issuerSerial);
					SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
					rdn.Assign(FCertStorage[i].SubjectRDN);
					FSubjectRDNs.Add(rdn);
					
					if ((2 & FCertStorage[i].Extensions.Included) > 0)
						FSKIs.Add(FCertStorage[i].Extensions.SubjectKeyIdentifier.KeyIdentifier);
				}
			}
			else if (SBUtils.__Global.IsAlive(FCertificate))
			{
				TElXMLIssuerSerial issuerSerial = new TElXMLIssuerSerial();
				issuerSerial.IssuerRDN.Assign(this.Certificate.IssuerRDN);
				issuerSerial.SerialNumber = SBBufferUtils.__Global.CloneArray(this.Certificate.SerialNumber);
				FIssuerSerials.Add(issuerSerial);
				SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
				rdn.Assign(this.Certificate.SubjectRDN);
				FSubjectRDNs.Add(rdn);
				
				if ((2 & this.Certificate.Extensions.Included) > 0)
					FSKIs.Add(this.Certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier);
			}
		}
		
		#region Properties
		/// <summary>
		/// Can be set freely after a load or Update to choose which kinds SaveToXML emits.
		/// </summary>
		public short IncludeDataParams
		{
			get { return FIncludeDataParams; }
			set { FIncludeDataParams = value; }
		}
		
		public bool IncludeKeyValue
		{
			get { return FIncludeKeyValue; }
			set { FIncludeKeyValue = value; }
		}
		
		/// <summary>
		/// Setting this replaces the reference without freeing any earlier certificate.
		/// </summary>
		public SBX509.TElX509Certificate Certificate
		{
			get { return FCertificate; }
			set { FCertificate = value; }
		}
		
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}
		
		public bool HexSerialNumber
		{
			get { return FHexSerialNumber; }
			set { FHexSerialNumber = value;}
		}
		
		public int IssuerSerialCount
		{
			get { return this.GetIssuerSerialCount(); }
		}
		
		public int SubjectRDNCount
		{
			get { return this.GetSubjectRDNCount(); }
		}
		
		public int SKICount
		{
			get { return this.GetSKICount(); }
		}
		
		/// <summary>
		/// Exposes the issuer RDNs through the indexer under the name IssuerRDNs, with the same
		/// bounds check as GetIssuerRDNs.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("IssuerRDNs")]
		public SBRDN.TElRelativeDistinguishedName this[int Index]
		{
			get { return this.GetIssuerRDNs(Index); }
		}

		public byte[] get_SerialNumbers(int Index)
		{
			return this.GetSerialNumbers(Index);
		}

		public SBRDN.TElRelativeDistinguishedName get_SubjectRDNs(int Index)
		{
			return this.GetSubjectRDNs(Index);
		}

		public byte[] get_SKIs(int Index)
		{
			return this.GetSKIs(Index);
		}

		/// <summary>
		/// Read-only here; it is set only by LoadFromXML and emptied by Clear and Update.
		/// </summary>
		public byte[] CRLData
		{
			get { return FCRLData; }
		}
		
		/// <summary>
		/// This class only ever resets this value to null.
		/// </summary>
		public TElXMLKeyInfoData GeneratedKeyValue
		{
			get { return FGeneratedKeyValue; }
		}
		#endregion

        /// <summary>
        /// Returns the shared metaclass so callers can create this type without naming it directly.
        /// </summary>
        public override TElXMLKeyInfoData.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        new public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
        {
            public static readonly MetaClass Instance;
            #region Constructors
            protected internal MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
            #endregion
            #region Methods
            public override System.Type ActualType()
            {
                return typeof(TElXMLKeyInfoX509Data);
            }

            public override object @new(bool OwnResources)
            {
                return new TElXMLKeyInfoX509Data(OwnResources);
            }

            public override object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
            {
                return new TElXMLKeyInfoX509Data(AOwnResources, Manager, Prov);
            }
            #endregion
        }
    }
}
