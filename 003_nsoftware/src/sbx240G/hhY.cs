/*
 * Adds the XML-signature and XAdES side to the FE base component: it sets up signers, drives a
 * verifier through validation and upgrades, and answers the verifier's callbacks from the
 * component's own lists and events. When signing, P, e and k set up the algorithm, the IDs and the
 * signed-properties reference, and X and T apply the profile string in efr; with a remote signer,
 * A builds an options string and raises O for the signature. When verifying, r wires the handlers,
 * c or i validates against a shared or temporary TElX509CertificateValidator, and L reports each
 * embedded timestamp. A walks a signature up one XAdES form at a time through T, j, i and g. Most
 * settings are readable and writable by name through RV and x, and InitializeDefaults restores
 * them.
 */
using System;

#pragma warning disable 1591

namespace sbx240G
{
	public partial class hhY : sbx240G.FE
	{
		/// <summary>
		/// Value of the "SignaturePrefix" setting; e passes it through hrS.xD onto the signature
		/// prefix.
		/// </summary>
		protected String eua; // String
		/// <summary>
		/// Value of the "ExclusiveCanonicalizationPrefix" setting; e applies it to SignedInfo.
		/// </summary>
		protected String eub; // String
		/// <summary>
		/// Key bytes of the "HMACKey" setting; RV returns them as Base64 and x reads them back.
		/// </summary>
		protected Byte[] euc; // [] of Byte
		/// <summary>
		/// Value of the "HMACOutputLength" setting; -1 means not set, and e applies it only to MAC
		/// signatures and only when it is zero or more.
		/// </summary>
		protected int eud; // int
		/// <summary>
		/// Timestamp client shared by f and Y; InitializeDefaults wires its OnTimestampNeeded and
		/// OnTSPError events to g and u.
		/// </summary>
		protected sbx240G.Em eue;
		/// <summary>
		/// Validator kept across calls; o and n leave the validator alone whenever this is
		/// non-null, and c sets it for the length of its own validation run.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator euf; // SBCertValidator.TElX509CertificateValidator
		/// <summary>
		/// Value of the "IgnoreTimestampFailure" setting.
		/// </summary>
		protected bool eug; // boolean
		/// <summary>
		/// Value of "IncludeKnownRevocationInfoToSignature": when true, j, i and g add data from
		/// the edq, edr and eds lists and do not use the verifier's own collection calls.
		/// </summary>
		protected bool euh; // boolean
		/// <summary>
		/// Value of the "AddAllDataObjectsTimestamp" setting.
		/// </summary>
		protected bool eui; // boolean
		/// <summary>
		/// Value of the "XAdESPrefix" setting.
		/// </summary>
		protected String euj; // String
		/// <summary>
		/// Value of the "XAdESv141Prefix" setting.
		/// </summary>
		protected String euk; // String
		/// <summary>
		/// Hash algorithm name for the signed-properties reference; x passes it through FL.f before
		/// storing it.
		/// </summary>
		protected String eul; // String
		/// <summary>
		/// Value of "SignedPropertiesReferenceIndex"; the default is -1.
		/// </summary>
		protected int eum; // int
		/// <summary>
		/// Canonicalization method for the signed-properties reference; 0 makes k add no transform.
		/// </summary>
		protected int eun; // int
		/// <summary>
		/// Inclusive namespaces prefix list, used by k only when the transform method is 3 or 4.
		/// </summary>
		protected String euo; // String
		/// <summary>
		/// Hash algorithm name of the "SigningCertificatesHashAlgorithm" setting.
		/// </summary>
		protected String eup; // String
		/// <summary>
		/// Hash algorithm name of the "ValidationDataRefsHashAlgorithm" setting.
		/// </summary>
		protected String euq; // String
		/// <summary>
		/// Value of "RefsTimestampType": in A, 0 adds both timestamps at form 5, 1 adds only the
		/// type-13 timestamp and 2 adds only the type-14 timestamp.
		/// </summary>
		protected short eur; // short
		/// <summary>
		/// Details flags for the validation data references, passed to AddValidationDataRefs; j
		/// tests bit 64 to choose the revocation refs option.
		/// </summary>
		protected short eus; // short
		/// <summary>
		/// Details flags passed to AddValidationDataValues by i.
		/// </summary>
		protected short eut; // short
		/// <summary>
		/// Details flags passed to AddTimestampValidationData by g.
		/// </summary>
		protected short euu; // short
		/// <summary>
		/// Canonicalization setting that T converts through hrS.i before each timestamp is added;
		/// the default is 1.
		/// </summary>
		protected int euv; // int
		/// <summary>
		/// Explicit list for "SigningCertificatesChain"; while it is empty, eux decides whether the
		/// setting reads "all" or "none".
		/// </summary>
		protected int[] euw; // array of int
		/// <summary>
		/// Makes an empty euw report "all" when true and "none" when false.
		/// </summary>
		protected bool eux; // boolean
		/// <summary>
		/// Text received for a qualifying-properties request; u clears it, raises Rw, and parses
		/// whatever text is there afterwards.
		/// </summary>
		protected String euy; // String
		/// <summary>
		/// Set to true once T, j, i or g has changed the signature.
		/// </summary>
		protected bool euz; // boolean
		/// <summary>
		/// Resets every setting field to its default; both the constructor and Fm call it, so a
		/// reset returns the component to the same state it had after construction.
		/// </summary>
		private void InitializeDefaults()
		{
			Object LocalObject;
			// A timestamp client that already exists is released before the new one is made, so a
			// reset does not leave the old client with its event handlers still attached.
			if (this.eue != null)
			{
				LocalObject = this.eue;
				YF.Y(ref LocalObject);
				this.eue = (Em)LocalObject;
			}
			this.eue = new Em();
			// The new client is built and given its events before any timestamp request can use it
			// through f or Y.
			this.eue.P(new EU(g));
			this.eue.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.g);
			this.eue.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(this.u);
			// The shared validator is released on every reset, so later calls to c or i start
			// without a kept validator.
			LocalObject = this.euf;
			YF.Y(ref LocalObject);
			this.euf = (SBCertValidator.TElX509CertificateValidator)LocalObject;
			this.eua = "ds";
			this.eub = "ec";
			this.euc = YF.X();
			// -1 marks HMACOutputLength as not set; e checks eud >= 0 before it applies the value.
			this.eud = (int)(-1);
			this.eug = false;
			this.euh = false;
			this.eui = false;
			this.euj = "xades";
			this.euk = "xadesv141";
			this.eul = YF.Q();
			this.eum = (int)(-1);
			this.eun = (int)(0);
			this.euo = YF.Q();
			this.eup = YF.Q();
			this.euq = YF.Q();
			this.eur = 0;
			// The default details flags for the references include bit 64, which j tests.
			this.eus = 63;
			this.eut = 63;
			this.euu = 7;
			this.euv = (int)(1);
			this.euw = YF.k(this.euw, 0);
			// An empty chain list together with eux true makes RV report
			// "SigningCertificatesChain" as "all".
			this.eux = true;
			this.euy = "";
			this.euz = false;
		}
		/// <summary>
		/// Handler for OnRemoteSign that P attaches; it hands the hash to A and returns A's bytes
		/// as the signed hash.
		/// </summary>
		protected void X(Object sender, Byte[] hash, ref Byte[] signedHash)
		{
			hhY self = this;
			// The sender is cast with "as", so a sender of another type reaches A as a null signer
			// and no options are built.
			SBXMLSig.TElXMLSigner signer = sender as SBXMLSig.TElXMLSigner;
			signedHash = self.A(signer, hash);
		}
		/// <summary>
		/// Before the verifier checks a certificate, configures its validator through S and efd.M.
		/// This runs only while euf is null: c puts its own validator in euf, so during c this
		/// handler does nothing.
		/// </summary>
		protected void o(Object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
		{
			hhY self = this;
			if (this.euf != null)
				return;
			self.S(validator);
			this.efd.M(validator);
			validator.LookupCRLByNameIfDPNotPresent = true;
		}
		/// <summary>
		/// After the verifier checks a certificate, reports the validity and reason through ege.C
		/// and releases the validator through efd.k; like o, it does nothing while euf is set.
		/// </summary>
		protected void n(Object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
		{
			if (this.euf != null)
				return;
			this.ege.C(validator, validity, reason);
			this.efd.k(validator);
		}
		/// <summary>
		/// Turns the verifier's timestamp code into the component's own code with hrS.Z and lets d
		/// decide, through the two ref flags, whether the timestamp and its chain are checked.
		/// </summary>
		protected void s(Object sender, SBTSPClient.TElClientTSPInfo tspInfo, int timestampType, ref bool validate, ref bool validateChain)
		{
			hhY self = this;
			self.d(tspInfo, hrS.Z(timestampType), ref validate, ref validateChain);
		}
		/// <summary>
		/// Reports a timestamp check with a status code: 0 when it succeeded, 2 when it failed with
		/// TSP info present, and 4 when it failed with no TSP info.
		/// </summary>
		protected void e(Object sender, SBTSPClient.TElClientTSPInfo tspInfo, int timestampType, bool success, SBX509.TSBCertificateValidity validity, int reason)
		{
			hhY self = this;
			int status;
			if (success)
				status = 0;
			else if (tspInfo != null)
				status = 2;
			else
				status = 4;
			self.y(tspInfo, hrS.Z(timestampType), status, validity, reason);
		}
		/// <summary>
		/// Store handlers i, L and U share one pattern: serialize the object, split the location
		/// with YF.CE, let W fire the store event with kind 1, 2 or 3, and join the values that may
		/// have changed back into location with YF.CO.
		/// </summary>
		protected void i(Object sender, SBX509.TElX509Certificate certificate, ref string location)
		{
            if (certificate == null)
                return;
			byte[] data = certificate.CertificateBinary;
			String[] values = YF.CE(location);
			W(1, data, values);
			location = YF.CO(values);
		}
		protected void L(Object sender, SBCRL.TElAbstractCRL crl, ref string location)
		{
            if (crl == null)
                return;

            byte[] data = crl.SaveToBuffer();
			String[] values = YF.CE(location);
			W(2, data, values);
			location = YF.CO(values);
		}
		protected void U(Object sender, SBOCSPClient.TElOCSPResponse response, ref string location)
		{
            // A null response leaves location unchanged.
            if (response == null)
                return;

            byte[] data = null;
			int size;
			size = (int)0;
			// The response is saved twice: the first call fills in size, the buffer is resized to
			// it, and the second call writes into that buffer; the last SetLength trims the buffer
			// to the size the second call reports.
			response.Save(ref data, (int)0, ref size);
			SBUtils.__Global.SetLength(ref data, size);
			response.Save(ref data, (int)0, ref size);
			SBUtils.__Global.SetLength(ref data, size);
			String[] values = YF.CE(location);
			W(3, data, values);
			location = YF.CO(values);
		}
		/// <summary>
		/// Finds a certificate for a XAdES reference. It searches edq, and if nothing matches it
		/// fires the download event with kind 1. When edi and edq then differ in count, j() is
		/// called and edq is searched a second time. If nothing matches, certificate stays null and
		/// handled stays false.
		/// </summary>
		protected void M(Object sender, string uri, SBXMLAdES.TElXMLCertID certId, ref SBX509.TElX509Certificate certificate, ref bool handled)
		{
			hhY self = this;
			certificate = null;
			handled = false;
			int limit = this.edq.Count - 1;
			int index = (int)(0);
			// The do-while with limit++ walks indexes 0 to Count-1; an empty list skips the loop.
			// For example, Count 3 gives limit 3 and visits 0, 1 and 2.
			if (index <= limit)
			{
				limit++;
				do
				{
					if (certId.IsMatch(edq[index]))
					{
						certificate = edq[index];
						return;
					}
					index++;
				} while (index != limit);
			}
			this.n(1, uri);
			// Equal counts end the search, so no second pass is made when edi has no more entries
			// than edq.
			if (this.edi.get_Count() == this.edq.Count)
				return;
			self.j();
			limit = this.edq.Count - 1;
			index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (certId.IsMatch(edq[index]))
					{
						certificate = edq[index];
						return;
					}
					index++;
				} while (index != limit);
			}
		}
		/// <summary>
		/// Same two-pass search as M, but for the V2 certificate ID used by the newer XAdES forms.
		/// </summary>
		protected void x(Object sender, string uri, SBXMLAdES.TElXMLCertIDV2 certId, ref SBX509.TElX509Certificate certificate, ref bool handled)
		{
			hhY self = this;
			certificate = null;
			handled = false;
			int limit = this.edq.Count - 1;
			int index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (certId.IsMatch(edq[index]))
					{
						certificate = edq[index];
						return;
					}
					index++;
				} while (index != limit);
			}
			this.n(1, uri);
			if (this.edi.get_Count() == this.edq.Count)
				return;
			self.j();
			limit = this.edq.Count - 1;
			index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (certId.IsMatch(edq[index]))
					{
						certificate = edq[index];
						return;
					}
					index++;
				} while (index != limit);
			}
		}
		/// <summary>
		/// Same two-pass search for a CRL reference: edr is searched, the download event fires with
		/// kind 2, and B() runs before the second pass when edk and edr differ in count.
		/// </summary>
		protected void k(Object sender, string uri, SBXMLAdES.TElXMLCRLRef crlRef, ref SBCRL.TElAbstractCRL crl, ref bool handled)
		{
			hhY self = this;
			crl = null;
			handled = false;
			int limit = this.edr.Count - 1;
			int index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (crlRef.IsMatch(edr[index]))
					{
						crl = edr[index];
						return;
					}
					index++;
				} while (index != limit);
			}
			this.n(2, uri);
			if (this.edk.get_Count() == this.edr.Count)
				return;
			self.B();
			limit = this.edr.Count - 1;
			index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (crlRef.IsMatch(edr[index]))
					{
						crl = edr[index];
						return;
					}
					index++;
				} while (index != limit);
			}
		}
		/// <summary>
		/// Same two-pass search for an OCSP reference: eds is searched, the download event fires
		/// with kind 3, and FE's Y() runs before the second pass when edm and eds differ in count.
		/// </summary>
		protected void J(Object sender, string uri, SBXMLAdES.TElXMLOCSPRef ocspRef, ref SBOCSPClient.TElOCSPResponse response, ref bool handled)
		{
			hhY self = this;
			response = null;
			handled = false;
			int limit = this.eds.Count - 1;
			int index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (ocspRef.IsMatch(eds[index]))
					{
						response = eds[index];
						return;
					}
					index++;
				} while (index != limit);
			}
			this.n(3, uri);
			if (this.edm.get_Count() == this.eds.Count)
				return;
			((sbx240G.FE)self).Y();
			limit = this.eds.Count - 1;
			index = (int)(0);
			if (index <= limit)
			{
				limit++;
				do
				{
					if (ocspRef.IsMatch(eds[index]))
					{
						response = eds[index];
						return;
					}
					index++;
				} while (index != limit);
			}
		}
		/// <summary>
		/// Supplies qualifying properties stored outside the signature. Text is requested through
		/// Rw, and only a non-empty answer is parsed as UTF-8 XML; success is set only when a
		/// document is left.
		/// </summary>
		protected void u(Object sender, string uri, ref SBXMLCore.TElXMLDOMDocument document, ref SBXMLCore.TElXMLDOMElement element, ref bool success)
		{
			// The field is cleared so that text left from an earlier request is never parsed
			// again.
			this.euy = "";
			Rw("RetrieveQualifyingProperties", uri);
			// With no text, the method returns before document, element or success are touched.
			if (YF.f(euy))
				return;
			document = new SBXMLCore.TElXMLDOMDocument();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			byte[] buffer;
			Object LocalObject;
			try
			{
				buffer = SBStrUtils.__Global.StrToUTF8(this.euy);
				stream.Write(buffer, (int)0, (int)buffer.Length);
				stream.Position = 0;
				document.LoadFromStream((System.IO.Stream)stream, "utf-8", (bool)true);
			}
			catch (System.Exception)
			{
				LocalObject = document;
				YF.Y(ref LocalObject);
				document = (SBXMLCore.TElXMLDOMDocument)LocalObject;
			}
			LocalObject = stream;
			YF.Y(ref LocalObject);
			stream = (System.IO.MemoryStream)LocalObject;
			if (document != null)
			{
				element = document.DocumentElement;
				success = true;
			}
		}
		/// <summary>
		/// Raises the chain-element store event through ecv when it is set; location is an array so
		/// the handler can change it in place.
		/// </summary>
		protected virtual void W(int kind, Byte[] data, String[] location)
		{
            if (this.ecv != null)
            {
                ((object)this.ecv as sbx240G.hhL).FireChainElementStore(kind, data, location);
            }
		}
		/// <summary>
		/// Raises the chain-element download event for an object that was not found locally; kind
		/// is 1 for certificates, 2 for CRLs and 3 for OCSP responses, as used by M, x, k and J.
		/// </summary>
		protected virtual void n(int kind, String uri)
		{
			if (ecv != null)
			{
				int[] result = YF.L(0);
				ecv.FireChainElementDownload(kind, "", "", uri, result);
			}
		}
		/// <summary>
		/// Produces the signed hash for a remote signature. It builds an options string from the
		/// signer's remote parameters, raises O with the key ID, options and hash text, and decodes
		/// the returned text with FL.A. When efy.mJ() is 3 or 4, the data is wrapped by hhS.S first
		/// and the reply is unwrapped by hhS.W.
		/// </summary>
		protected Byte[] A(SBXMLSig.TElXMLSigner signer, Byte[] hash)
		{
			try
			{
				String options = "", keyId = "";
				SBX509.TElX509Certificate certificate;
				SBXMLSec.TElXMLKeyInfoX509Data x509Data;
				int certIndex;
				if (signer != null)
				{
					keyId = this.egd.sT();
					// ExternalHashCalculation true gives "InputIsHash=0" and false gives
					// "InputIsHash=1".
					if (signer.RemoteSigningParams.ExternalHashCalculation)
						options = "InputIsHash=0";
					else
						options = "InputIsHash=1";
					// Scheme options are added only for signature type 0: "PSS" when the method is
					// RSA-PSS, otherwise "PKCS1".
					if (signer.RemoteSigningParams.SignatureType == 0)
						if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
						{
							options += ";Scheme=PSS";
							certificate = null;
							if ((object)signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
							{
								x509Data = (object)signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
								// Index values of zero or below fall back to 0; an index at or
								// past CertStorage.Count leaves certificate null. For example,
								// CertificateIndex 2 with two stored certificates gives null.
								if (signer.RemoteSigningParams.CertificateIndex > 0)
									certIndex = signer.RemoteSigningParams.CertificateIndex;
								else
									certIndex = 0;
								if ((certIndex >= 0) && (x509Data.CertStorage != null) && (x509Data.CertStorage.Count > certIndex))
									certificate = x509Data.CertStorage[certIndex];
							}
							// Appends whatever hhS.Am returns for the chosen certificate,
							// including when no certificate was found.
							options += hhS.Am(certificate);
						}
						else
							options += ";Scheme=PKCS1";
				}
				String data;
				int length;
				// A null hash is treated as length 0, so YF.g gets an empty range and no null
				// length is read.
				if (hash == null)
				{
					length = 0;
				}
				else
				{
					length = hash.Length;
				}
				if ((this.efy.mJ() == 3) || (this.efy.mJ() == 4))
				{
					data = hhS.S(this.efy, "", keyId, options, YF.g(hash, 0, length));
				}
				else
				{
                    data = YF.g(hash, 0, length);
				}
				// O writes its answer into this one-element array, which YF.CO then reads back.
				String[] result = YF.CE("");
				this.O("", keyId, options, data, result);
				if (this.efy.mJ() == 3 || this.efy.mJ() == 4)
					return FL.A(hhS.W(this.efy, YF.CO(result)));
				else
					return FL.A(YF.CO(result));
			}
			catch (System.Exception ex)
			{
				// DefaultExceptionHandler decides whether the exception is thrown again; otherwise
				// YF.X() is returned as the signed hash.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
				return YF.X();
			}
		}
		/// <summary>
		/// Sets the signature algorithm and canonicalization from egd. With remote true, it also
		/// sets up remote signing and attaches X as the OnRemoteSign handler.
		/// </summary>
		protected void P(SBXMLSig.TElXMLSigner signer, bool remote)
		{
			hhY self = this;
			hhV sigInfo = (hhV)(object)this.egd;
			// sigInfo.S selects a MAC signature (type 1), whose MAC method comes from the hash in
			// egt; otherwise the signature method comes from the hash, key and PSS flag.
			if (sigInfo.S)
			{
				signer.SignatureMethodType = 1;
				signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(hhS.AI(sigInfo.egt)));
			}
			else
			{
				signer.SignatureMethodType = 0;
				signer.SignatureMethod = sbx240G.hrS.n(this.efx, hhS.AI(sigInfo.egt), sigInfo.egu, false);
			}
			signer.CanonicalizationMethod = sigInfo.E;
			// The inclusive namespaces prefix list is applied only for canonicalization methods 3
			// and 4.
			if ((sigInfo.E == 3) || (sigInfo.E == 4))
				signer.InclusiveNamespacesPrefixList = sigInfo.etq;
			if (remote)
			{
				// Only KL().mp() value 0 is supported, which maps to PKCS#1 remote signing; any
				// other value goes to YF.A with the unsupported-method message.
				if (self.KL().mp() == 0)
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					YF.A(1048578, "Unsupported async sign method");
				signer.RemoteSigningParams.ExternalHashCalculation = this.efy.mX();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.X);
			}
		}
		/// <summary>
		/// Copies the prefixes and the optional element IDs from egd onto the signature; each ID is
		/// applied only when it is non-empty.
		/// </summary>
		protected void e(SBXMLSig.TElXMLSigner signer)
		{
			hhV sigInfo = (hhV)(object)this.egd;
			signer.Signature.SignaturePrefix = hrS.xD(this.eua);
			signer.Signature.SignedInfo.ExclusiveCanonicalizationPrefix = hrS.xD(this.eub);
			if (!YF.f(sigInfo.ets))
			{
				signer.Signature.ID = sigInfo.ets;
				if (signer.XAdESProcessor != null && signer.XAdESProcessor.QualifyingProperties != null)
					signer.XAdESProcessor.QualifyingProperties.Target = "#" + sigInfo.ets;
			}
			if (!YF.f(sigInfo.c))
				signer.Signature.SignedInfo.ID = sigInfo.c;
			if (!YF.f(sigInfo.e))
				signer.Signature.SignatureValue.ID = sigInfo.e;
			if (!YF.f(sigInfo.ett))
				signer.Signature.KeyInfo.ID = sigInfo.ett;
			// The HMAC output length applies only to MAC signatures and only when it is zero or
			// more, so the default -1 leaves it out.
			if (sigInfo.S && this.eud >= 0)
				signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = (int)this.eud;
			signer.Signature.QualifyingPropertiesObjectID = sigInfo.etx;
		}
		/// <summary>
		/// Sets up the SignedProperties reference. An eun of 0 adds no canonicalization transform
		/// to the reference.
		/// </summary>
		protected void k(SBXMLSig.TElXMLSigner signer)
		{
			if (signer == null)
				return;
			hhV sigInfo = (hhV)(object)this.egd;
			if (!YF.f(sigInfo.X))
				signer.Signature.SignedInfo.SigPropRef.ID = sigInfo.X;
			if (this.eun != 0)
			{
				SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(hrS.i(this.eun));
				signer.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);
				// The prefix list is applied only when it is non-empty and the transform uses
				// method 3 or 4.
				if (!YF.f(this.euo) && (transform.CanonicalizationMethod == 3 || transform.CanonicalizationMethod == 4))
					transform.InclusiveNamespacesPrefixList = this.euo;
			}
		}
		/// <summary>
		/// Copies the component's validation settings to a XAdES verifier; when YF.A(eez) is true
		/// the validation moment becomes DateTime.MinValue.
		/// </summary>
		protected void h(SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			if (YF.A(this.eez))
				verifier.ValidationMoment = System.DateTime.MinValue;
			else
				verifier.ValidationMoment = this.eez;
			verifier.OfflineMode = this.eee;
			verifier.GracePeriod = (int)this.eec;
			verifier.ForceCompleteChainValidation = this.eef;
			verifier.IgnoreChainValidationErrors = this.eeg;
		}
		/// <summary>
		/// Wires twelve verifier events to this class's handlers: before and after certificate
		/// checks, timestamp start and result, storing of certificates, CRLs and OCSP responses,
		/// and lookups of certificates (V1 and V2), CRLs, OCSP responses and qualifying properties.
		/// </summary>
		protected void r(SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			verifier.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(this.o);
			verifier.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(this.n);
			verifier.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(this.s);
			verifier.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(this.e);
			verifier.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(this.i);
			verifier.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(this.L);
			verifier.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(this.U);
			verifier.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(this.M);
			verifier.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(this.x);
			verifier.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(this.k);
			verifier.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(this.J);
			verifier.OnRetrieveQualifyingProperties += new SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent(this.u);
		}
		/// <summary>
		/// Copies the algorithm, key name, signature value and element IDs that a verifier found
		/// into sigInfo, so a later sign or upgrade can reuse them; a null verifier leaves sigInfo
		/// unchanged.
		/// </summary>
		protected void B(SBXMLSig.TElXMLVerifier verifier, hhV sigInfo)
		{
            if (verifier == null)
                return;

            sigInfo.E = verifier.CanonicalizationMethod;
			sigInfo.etq = verifier.InclusiveNamespacesPrefixList;
			sigInfo.S = verifier.SignatureMethodType == 1;
			// The hash algorithm comes from the signature method for type 0 and from the MAC
			// method otherwise.
			if (verifier.SignatureMethodType == 0)
				sigInfo.egt = hhS.AR(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(verifier.SignatureMethod)));
			else
				sigInfo.egt = hhS.AR(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(verifier.MACMethod)));
			sigInfo.egu = SBXMLSec.__Global.IsRSAPSSSignatureMethod(verifier.SignatureMethod);
			((sbx240G.FF)sigInfo).h = (Byte[])verifier.Signature.SignatureValue.Value;
			sigInfo.etr = verifier.KeyName;
			sigInfo.ets = verifier.Signature.ID;
			sigInfo.c = verifier.Signature.SignedInfo.ID;
			sigInfo.e = verifier.Signature.SignatureValue.ID;
			sigInfo.ett = verifier.Signature.KeyInfo.ID;
			sigInfo.etx = verifier.Signature.QualifyingPropertiesObjectID;
		}
		/// <summary>
		/// Records the certified signing time and the last archival time; DateTime.MinValue from
		/// the verifier counts as absent and is replaced by YF.g().
		/// </summary>
		protected void v(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo)
		{
			if (verifier == null || !verifier.IsEnabled)
				return;
			if (!(verifier.CertifiedSigningTime).Equals(System.DateTime.MinValue))
				sigInfo.egp = verifier.CertifiedSigningTime;
			else
				sigInfo.egp = YF.g();
			if (!(verifier.LastArchivalTime).Equals(System.DateTime.MinValue))
				sigInfo.p = verifier.LastArchivalTime;
			else
				sigInfo.p = YF.g();
		}
		/// <summary>
		/// Pulls every certificate, CRL and OCSP response embedded in the signature into temporary
		/// storages and converts each set for sigInfo with L, v and Cf. Each storage is released in
		/// its own finally, so a failure in one step does not keep the earlier storage alive.
		/// </summary>
		protected void d(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo)
		{
			hhY self = this;
			SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			Object LocalObject;
			try
			{
				verifier.ExtractAllCertificates(certStorage);
				sigInfo.ehb = self.L(certStorage);
			}
			finally
			{
				LocalObject = certStorage;
				YF.Y(ref LocalObject);
				certStorage = (SBCustomCertStorage.TElMemoryCertStorage)LocalObject;
			}
			SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage(null);
			try
			{
				verifier.ExtractAllCRLs(crlStorage);
				sigInfo.ehc = self.v(crlStorage);
			}
			finally
			{
				LocalObject = crlStorage;
				YF.Y(ref LocalObject);
				crlStorage = (SBCRLStorage.TElMemoryCRLStorage)LocalObject;
			}
			SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				verifier.ExtractAllOCSPResponses(ocspStorage);
				sigInfo.ehd = self.Cf(ocspStorage);
			}
			finally
			{
				LocalObject = ocspStorage;
				YF.Y(ref LocalObject);
				ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)LocalObject;
			}
		}
		/// <summary>
		/// Reports each embedded timestamp through Y, with a code for its kind: 10 individual data
		/// objects, 11 all data objects, 12 signature, 13 refs-only, 14 sig-and-refs and 7 archive.
		/// Lists with no entries are skipped.
		/// </summary>
		protected void L(int signatureIndex, SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			hhY self = this;
			int TempLimit;
			int TempIndex;
			TempLimit = verifier.IndividualDataObjectsTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_IndividualDataObjectsTimestamps(TempIndex), 10);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
			TempLimit = verifier.AllDataObjectsTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_AllDataObjectsTimestamps(TempIndex), 11);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
			TempLimit = verifier.SignatureTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_SignatureTimestamps(TempIndex), 12);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
			TempLimit = verifier.RefsOnlyTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_RefsOnlyTimestamps(TempIndex), 13);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
			TempLimit = verifier.SigAndRefsTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_SigAndRefsTimestamps(TempIndex), 14);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
			TempLimit = verifier.ArchiveTimestampCount - 1;
			TempIndex = (int)(0);
			if (TempIndex <= TempLimit)
			{
				TempLimit++;
				do
				{
					self.Y(signatureIndex, verifier.get_ArchiveTimestamps(TempIndex), 7);
					TempIndex++;
				} while (TempIndex != TempLimit);
			}
		}
		/// <summary>
		/// Validates one XAdES signature and returns true only for xsvValid. A disabled or null
		/// verifier gives false. With neither chain nor timestamp checks, only the signature is
		/// validated and sigInfo is not updated.
		/// </summary>
		protected bool c(SBXMLAdESIntf.TElXAdESVerifier verifier, int signatureIndex, hhV sigInfo, bool validateChain, bool validateTimestamps)
		{
			hhY self = this;
			int reason = (int)(0);
			bool result;
			if (verifier == null || !verifier.IsEnabled)
			{
				result = false;
				return result;
			}
			SBXMLAdESIntf.TSBXAdESValidity validity;
			if (!validateChain && !validateTimestamps)
			{
				validity = verifier.Validate(null, false, false, false, ref reason);
				result = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				return result;
			}
			bool ownsValidator;
			// A kept validator is reused once its trusted, blocked and known lists are cleared;
			// otherwise a new one is made, stored in euf and marked as owned. Because euf is then
			// non-null, the o and n handlers stay idle during this run.
			if (euf != null)
			{
				ownsValidator = false;
				euf.ClearTrustedCertificates();
				euf.ClearBlockedCertificates();
				euf.ClearKnownCertificates();
				euf.ClearKnownCRLs();
				euf.ClearKnownOCSPResponses();
			}
			else
			{
				euf = new SBCertValidator.TElX509CertificateValidator();
				ownsValidator = true;
			}
			try
			{
				// Only an owned validator goes through efd.M here; a kept one is configured only
				// through S.
				if (ownsValidator)
					efd.M(euf);
				self.S(euf);
				euf.LookupCRLByNameIfDPNotPresent = true;
				verifier.CertificateValidator = euf;
				validity = verifier.Validate(null, validateChain, validateTimestamps, false, ref reason);
				result = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				sigInfo.s = hhS.B(verifier.LastCertificateValidity);
				sigInfo.egm = hhS.v(verifier.LastCertificateValidityReason);
				// The validator's log text is saved with the result so it can be inspected after
				// the validator is gone.
				sigInfo.W = euf.InternalLogger.Log.Text;
				self.v(verifier, sigInfo);
				SBX509.TElX509Certificate signerCertificate = verifier.GetSignerCertificate();
				// The handler of J can set cancel[0]; when it is true, FL.f() is called.
				Boolean[] cancel = YF.Cf(false);
				if (signerCertificate != null)
					this.J(signatureIndex, sigInfo.sv(), signerCertificate.SubjectRDN.SaveToDNString(), sigInfo.s, sigInfo.egm, cancel);
				else
					this.J(signatureIndex, sigInfo.sv(), "", sigInfo.s, sigInfo.egm, cancel);
				if (YF.CC(cancel))
					FL.f();
			}
			finally
			{
				// The verifier is detached in every case, and an owned validator is passed to
				// efd.k and released, so euf does not keep a validator that belongs to this one
				// run.
				verifier.CertificateValidator = null;
				if (ownsValidator)
				{
					efd.k(euf);
					Object TempObject1 = euf;
					YF.Y(ref TempObject1);
					euf = (SBCertValidator.TElX509CertificateValidator)TempObject1;
				}
			}
			return result;
		}
		/// <summary>
		/// Validates a single certificate against a storage and reports it through J. A null
		/// certificate is reported with an empty subject and the values already held in sigInfo.s
		/// and egm, and nothing is validated.
		/// </summary>
		protected void i(int signatureIndex, hhV sigInfo, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage storage)
		{
			hhY self = this;
			SBX509.TSBCertificateValidity validity = default(SBX509.TSBCertificateValidity);
			int reason = (int)(0);
			Boolean[] cancel;
			if (certificate == null)
			{
				cancel = YF.Cf(false);
				this.J(signatureIndex, sigInfo.sv(), "", sigInfo.s, sigInfo.egm, cancel);
				if (YF.CC(cancel))
					FL.f();
				return;
			}
			SBCertValidator.TElX509CertificateValidator validator;
			// The kept euf is reused after its lists are cleared; otherwise a local validator is
			// used that never becomes euf, and the euf != validator tests choose the efd.M and
			// efd.k calls and the release.
			if (euf != null)
			{
				validator = euf;
				euf.ClearTrustedCertificates();
				euf.ClearBlockedCertificates();
				euf.ClearKnownCertificates();
				euf.ClearKnownCRLs();
				euf.ClearKnownOCSPResponses();
			}
			else
				validator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				if (euf != validator)
					efd.M(validator);
				self.S(validator);
				validator.LookupCRLByNameIfDPNotPresent = true;
				// Checks the certificate with the eef and eez settings; the validity and reason
				// come back through the ref arguments.
				validator.Validate(certificate, storage, eef, eez, ref validity, ref reason);
				sigInfo.s = hhS.B(validity);
				sigInfo.egm = hhS.v(reason);
				sigInfo.W = validator.InternalLogger.Log.Text;
				cancel = YF.Cf(false);
				this.J(signatureIndex, sigInfo.sv(), certificate.SubjectRDN.SaveToDNString(), sigInfo.s, sigInfo.egm, cancel);
				if (YF.CC(cancel))
					FL.f();
			}
			finally
			{
				if (euf != validator)
				{
					efd.k(validator);
					Object TempObject3 = validator;
					YF.Y(ref TempObject3);
					validator = (SBCertValidator.TElX509CertificateValidator)TempObject3;
				}
			}
		}
		/// <summary>
		/// Adds one timestamp of the given type using the client from Y(efm). Accepted types are 12
		/// signature, 13 refs-only, 14 sig-and-refs, 7 archive and 16 archive v1.4.1; any other
		/// value goes to YF.A.
		/// </summary>
		protected void T(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo, int timestampType)
		{
			hhY self = this;
			if (timestampType != 12 && timestampType != 13 && timestampType != 14 && timestampType != 7 && timestampType != 16)
				YF.A(1048578, "Invalid timestamp type");
			SBTSPClient.TElCustomTSPClient tspClient = self.Y(this.efm);
			Object LocalObject;
			try
			{
				int errorCode = (int)(0);
				// The canonicalization for the timestamp is set from euv before any Add call reads
				// it.
				verifier.TimestampCanonicalizationMethod = hrS.i(this.euv);
				// Type 16 and sigInfo.V both upgrade the signature to XAdES v1.4.1 before the
				// timestamp is added.
				if (sigInfo.V || (timestampType == 16))
					verifier.UpgradeToXAdESv141();
				try
				{
					if (timestampType == 12)
						errorCode = verifier.AddSignatureTimestamp(tspClient);
					else
						if (timestampType == 13)
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
							errorCode = verifier.AddRefsOnlyTimestampV2(tspClient);
						else
							errorCode = verifier.AddRefsOnlyTimestamp(tspClient);
					else
						if (timestampType == 14)
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
							errorCode = verifier.AddSigAndRefsTimestampV2(tspClient);
						else
							errorCode = verifier.AddSigAndRefsTimestamp(tspClient);
					else
						if (timestampType == 7)
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm))
							errorCode = verifier.AddArchiveTimestampV141(tspClient);
						else
							errorCode = verifier.AddArchiveTimestamp(tspClient);
					else
						if (timestampType == 16)
						errorCode = verifier.AddArchiveTimestampV141(tspClient);
					else
						YF.A(28311555, "Timestamping failed");
				}
				catch (System.Exception ex)
				{
					LE.M(ex, "Timestamping failed");
				}
				// A non-zero code from the add call is reported through YF.f with the code
				// formatted by YF.L into the message.
				if (errorCode != 0)
					YF.f(28311555, "Timestamping failed: 0x{0}", new object[]{YF.L(errorCode, 5)});
				euz = true;
			}
			finally
			{
				LocalObject = tspClient;
				YF.Y(ref LocalObject);
				tspClient = (SBTSPClient.TElCustomTSPClient)LocalObject;
			}
		}
		/// <summary>
		/// Adds references to the validation data (form 4 to 5). With euh set, the refs are built
		/// from the known lists, and bit 64 of eus chooses the revocation option. Otherwise the
		/// verifier collects them using the eus flags.
		/// </summary>
		protected void j(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo)
		{
			try
			{
				if (sigInfo.V)
					verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (euh)
				{
					verifier.AddCompleteCertificateRefs(edq, (short)3, null);
					verifier.AddCompleteRevocationRefs(edr, eds, (short)3, ((this.eus & 64) > 0), null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else
					validity = ((SBXMLAdESIntf.TElXAdESProcessor)verifier).AddValidationDataRefs((SBX509.TElX509Certificate)null, this.eus, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
				sigInfo.s = hhS.B(verifier.LastCertificateValidity);
				sigInfo.egm = hhS.v(verifier.LastCertificateValidityReason);
				// A result other than xsvValid is reported through YF.Q unless eeg is set.
				if ((validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid) && (!this.eeg))
					YF.Q("Operation failed");
			} catch (YL) {
			    throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
			euz = true;
		}
		/// <summary>
		/// Adds the validation data values themselves (certificates and revocation data), from the
		/// known lists when euh is set, otherwise collected by the verifier with the eut flags.
		/// </summary>
		protected void i(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo)
		{
			try
			{
				if (sigInfo.V)
					verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (euh)
				{
					verifier.AddCertificateValues(edq, null);
					verifier.AddRevocationValues(edr, eds, null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else
					validity = verifier.AddValidationDataValues(null, this.eut, null);
				sigInfo.s = hhS.B(verifier.LastCertificateValidity);
				sigInfo.egm = hhS.v(verifier.LastCertificateValidityReason);
				if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !this.eeg)
					YF.Q("Operation failed");
			} catch (YL) {
			    throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
			euz = true;
		}
		/// <summary>
		/// Adds validation data for timestamps; this requires XAdES version 3 or 4, and other
		/// versions go to YF.A.
		/// </summary>
		protected void g(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo)
		{
			try
			{
				if (verifier.XAdESVersion != 3 && verifier.XAdESVersion != 4)
					YF.A(1048578, "Invalid XAdES version");
				if (sigInfo.V)
					verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (euh)
				{
					verifier.AddTimestampValidationData(edq, edr, eds, "", null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else
					validity = verifier.AddTimestampValidationData(this.euu, null);
				sigInfo.s = hhS.B(verifier.LastCertificateValidity);
				sigInfo.egm = hhS.v(verifier.LastCertificateValidityReason);
				if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !this.eeg)
					YF.Q("Operation failed");
			} catch (YL) {
			    throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
			euz = true;
		}
		/// <summary>
		/// Upgrades a signature to a XAdES level. A base level of 0 selects steps by bit: 256 refs,
		/// 512 values and 1024 timestamp validation data. For example, level 768 runs j and then i.
		/// Any other base level is checked by FL.Y and then reached one form at a time from the
		/// current form.
		/// </summary>
		protected void A(SBXMLAdESIntf.TElXAdESVerifier verifier, hhV sigInfo, int level)
		{
			hhY self = this;
			int baseLevel = (int)(level & 255);
			if (baseLevel == 0)
			{
				if ((level & 256) > 0)
					self.j(verifier, sigInfo);
				if ((level & 512) > 0)
					self.i(verifier, sigInfo);
				if ((level & 1024) > 0)
					self.g(verifier, sigInfo);
				return;
			}
			if (!FL.Y(baseLevel))
				YF.A(1048578, "Invalid XAdES level");
			// Levels for which FL.S or FL.k is true need XAdES version 3 or 4, and version 3 is
			// upgraded to v1.4.1 first.
			if (FL.S(baseLevel) || FL.k(baseLevel))
			{
				if (verifier.XAdESVersion != 3 && verifier.XAdESVersion != 4)
					YF.A(1048578, "Invalid XAdES version");
				if (verifier.XAdESVersion == 3)
					verifier.UpgradeToXAdESv141();
			}
			short targetForm = hrS.n(baseLevel, sigInfo.ad_);
			short currentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(verifier.XAdESForm);
			// A signature already at or above the target form is left unchanged.
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
				return;
			if (sigInfo.V)
				verifier.UpgradeToXAdESv141();
			// Forms 1 to 3 get a signature timestamp and become form 4. For example, from form 2
			// with target 5, this step gives form 4 and then j gives form 5, after which the
			// method stops.
			if ((currentForm == 1) || (currentForm == 2) || (currentForm == 3))
			{
				self.T(verifier, sigInfo, 12);
				currentForm = 4;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
					return;
			}
			if (currentForm == 4)
			{
				if (!FL.S(baseLevel))
				{
					// A validation moment still at DateTime.MinValue is set to the current UTC
					// time before references are added.
					if (verifier != null && SBDateUtils.__Global.DateTimeEquals(verifier.ValidationMoment, System.DateTime.MinValue))
						verifier.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
					self.j(verifier, sigInfo);
				}
				currentForm = 5;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
					return;
			}
			if (currentForm == 5)
			{
				if (!FL.S(baseLevel))
				{
					// The default eur of 0 adds both timestamps, sig-and-refs first and then
					// refs-only.
					if (this.eur == 2 || this.eur == 0)
						self.T(verifier, sigInfo, 14);
					if (this.eur == 1 || this.eur == 0)
						self.T(verifier, sigInfo, 13);
				}
				currentForm = 6;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
					return;
			}
			if (currentForm == 6)
			{
				// When FL.S(baseLevel) is true, timestamp validation data is added before the
				// values at form 6 and again after the archive timestamp at form 7.
				if (FL.S(baseLevel))
					self.g(verifier, sigInfo);
				self.i(verifier, sigInfo);
				currentForm = 7;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))
					return;
			}
			if (currentForm == 7)
			{
				self.T(verifier, sigInfo, 7);
				if (FL.S(baseLevel))
					self.g(verifier, sigInfo);
			}
		}
		/// <summary>
		/// Sets up the shared client with a fixed timestamp service address, efn and a fixed option
		/// value, for profiles that need a timestamp when no server is set in efm.
		/// </summary>
		protected SBTSPClient.TElCustomTSPClient f()
		{
			this.eue.s("https://freetsa.org/tsr", this.efn, "", (int)28932);
			return this.eue;
		}
		protected SBTSPClient.TElCustomTSPClient Y()
		{
			SBTSPClient.TElCustomTSPClient TempResult = null;
			if (SBStrUtils.__Global.StringStartsWith(this.efm, "http://", true) || SBStrUtils.__Global.StringStartsWith(this.efm, "https://", true) || SBStrUtils.__Global.StringStartsWith(this.efm, "virtual://", true))
			{
				this.eue.s(this.efm, this.efn, "", (int)28932);
				TempResult = this.eue;
			}
			else
				YF.A(1048584, "Unsupported timestamp type");
			return TempResult;
		}
		/// <summary>
		/// For the "ES.Factura" profile with X509 key data, an IncludeDataParams value of 13 is
		/// replaced with 8; other profiles and key data are left unchanged.
		/// </summary>
		protected void j(SBXMLSig.TElXMLSigner signer)
		{
			if (YF.f(this.efr))
				return;
			if (SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true) && ((object)signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data))
			{
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = ((object)signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data);
				if (x509Data.IncludeDataParams == 13)
					x509Data.IncludeDataParams = 8;
			}
		}
		/// <summary>
		/// Raises a version-3 XAdES signer to version 4 when efr names one of the XAdES baseline
		/// profiles; other versions and profiles are left unchanged.
		/// </summary>
		protected void S(SBXMLAdESIntf.TElXAdESSigner signer)
		{
			if (YF.f(this.efr) || signer == null)
				return;
			if (signer.XAdESVersion != 3)
				return;
			if ((SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-B", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LTA", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-B", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LTA", true)))
				signer.XAdESVersion = 4;
		}
		/// <summary>
		/// Applies the profile in efr to a XAdES signer. At form 2 the profile picks the form;
		/// timestamped profiles get a client when none is set; "ES.Factura" gets its signer role
		/// and policy defaults; and the "BR.AD_R" profiles get fixed policy identifiers. sigInfo is
		/// read from ege here.
		/// </summary>
		protected void X(SBXMLAdESIntf.TElXAdESSigner signer)
		{
			hhY self = this;
			if (YF.f(this.efr) || signer == null)
				return;
			hhV sigInfo = (hhV)(object)this.ege;
			// Only form 2 is changed, so a form set in any other way is kept.
			if (signer.XAdESForm == 2)
			{
				if ((SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RB_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RB_v2_4", true)))
					signer.XAdESForm = 3;
				else if ((SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_4", true)))
					signer.XAdESForm = 4;
				else if ((SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_4", true)))
					signer.XAdESForm = 5;
				else if ((SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_4", true)))
					signer.XAdESForm = 7;
				else if ((SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LTA", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_4", true)))
					signer.XAdESForm = 8;
				else if (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-B", true))
					signer.XAdESForm = 9;
				else if (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-T", true))
					signer.XAdESForm = 11;
				else if (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LT", true))
					signer.XAdESForm = 15;
				else if (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LTA", true))
					signer.XAdESForm = 16;
			}
			// A client is added only when the signer has none; an empty efm uses f(), otherwise
			// Y() with the configured server.
			if ((signer.TSPClient == null) && ((SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LTA", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LTA", true))))
				if (YF.f(this.efm))
					signer.TSPClient = self.f();
				else
					signer.TSPClient = self.Y();
			if (SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true))
			{
				// The "emisor" role is added only when no claimed role text and no
				// claimed-role XML is set. Extended forms use the V2 signer role and inclusion
				// flag 4. Other forms use the V1 role and flag 1.
				if ((YF.f(sigInfo.m)) && (YF.f(sigInfo.j)))
				{
					int included = signer.Included;
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm))
					{
						included |= 4;
						signer.SignerRoleV2.ClaimedRoles.AddText(signer.XAdESVersion, sigInfo.g(), "emisor");
					}
					else
					{
						included |= 1;
						signer.SignerRole.ClaimedRoles.AddText(signer.XAdESVersion, sigInfo.g(), "emisor");
					}
					signer.Included = included;
				}
				if (YF.f(sigInfo.q))
				{
					signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
					signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
				}
				if (YF.f(sigInfo.egy))
					signer.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";
                // A missing or empty policy hash gets a fixed SHA-1 digest method and a fixed
                // digest value; a supplied hash is kept.
                byte[] policyHash = sigInfo.egw;
                int policyHashLength;
                if (policyHash == null)
				{
					policyHashLength = 0;
				}
				else
				{
					policyHashLength = policyHash.Length;
				}
				if (policyHashLength == 0)
				{
					signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
					signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
				}
			}
			// Each "BR.AD_R" profile gets its own OID, policy document address and digest through
			// SetPolicyIdentifier; names with that prefix that are not listed get no policy.
			if (SBStrUtils.__Global.StringStartsWith(this.efr, "BR.AD_R", true))
				if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RB_v2_3", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RB_v2_4", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_3", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RT_v2_4", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_3", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RV_v2_4", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_3", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_4", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_3", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17", signer);
				else if (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_4", true))
					self.SetPolicyIdentifier("2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml", "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0", signer);
			// Long-term and archive profiles set ReferenceTimestampType 3 and
			// ValidationDataRefsDetails 0 on the signer.
			if ((SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RC_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_3", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "BR.AD_RA_v2_4", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LTA", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LTA", true)))
			{
				signer.ReferenceTimestampType = 3;
				signer.ValidationDataRefsDetails = 0;
			}
		}
		/// <summary>
		/// Adds a DataObjectFormat for every reference when none are configured in etu and no
		/// listed profile applies. For "ES.Factura", it also makes sure one reference points at the
		/// KeyInfo element.
		/// </summary>
		protected void T(SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			hhV sigInfo = (hhV)(object)this.ege;
			if ((xadesSigner != null) && (sigInfo.etu.Count == 0) && !((FL.S(sigInfo.R)) || (SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true)) || (SBStrUtils.__Global.StringStartsWith(this.efr, "BR.AD_R", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-B", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-LTA", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-B", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-T", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LT", true)) || (SBStrUtils.__Global.StringEquals(this.efr, "XAdES.BASELINE-E-LTA", true))))
			{
				int TempLimit;
				TempLimit = signer.References.Count - 1;
				int index = (int)(0);
				if (index <= TempLimit)
				{
					TempLimit++;
					do
					{
						SBXMLSec.TElXMLReference reference = signer.References[index];
						// A reference with no ID gets "Reference-" plus a random number, so its
						// DataObjectFormat has an ObjectReference to point at.
						if (SBStrUtils.__Global.StringIsEmpty(reference.ID))
							reference.ID = "Reference-" + YF.Cw((long)(SBRandom.__Global.SBRndGenerate(2147483647u)));
						SBXMLAdES.TElXMLDataObjectFormat dataObjectFormat = new SBXMLAdES.TElXMLDataObjectFormat(xadesSigner.XAdESVersion);
						xadesSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(dataObjectFormat);
						dataObjectFormat.ObjectReference = "#" + reference.ID;
						dataObjectFormat.MimeType = "text/xml";
						if (SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true) && index == 0)
							dataObjectFormat.Description = "Factura electrónica";
						index++;
					} while (index != TempLimit);
				}
			}
			if (SBStrUtils.__Global.StringEquals(this.efr, "ES.Factura", true))
			{
				bool found;
				found = false;
				String keyInfoUri;
				// A KeyInfo without an ID cannot already be referenced, so the search runs only
				// when an ID exists.
				if (!SBStrUtils.__Global.StringIsEmpty(signer.Signature.KeyInfo.ID))
				{
					keyInfoUri = "#" + signer.Signature.KeyInfo.ID;
					int TempLimit;
					TempLimit = signer.References.Count - 1;
					int index = (int)(0);
					if (index <= TempLimit)
					{
						TempLimit++;
						do
						{
							SBXMLSec.TElXMLReference reference = signer.References[index];
							if (reference.URI == keyInfoUri)
							{
								found = true;
								break;
							}
							index++;
						} while (index != TempLimit);
					}
				}
				if (!found)
				{
					// The KeyInfo gets a random ID when it has none, and a reference to it is
					// added with the digest method of reference 0; when the list was empty, index
					// 0 is the new reference itself.
					if (SBStrUtils.__Global.StringIsEmpty(signer.Signature.KeyInfo.ID))
						signer.Signature.KeyInfo.ID = "KeyInfo-" + YF.Cw((long)(SBRandom.__Global.SBRndGenerate(2147483647u)));
					keyInfoUri = "#" + signer.Signature.KeyInfo.ID;
					SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
					signer.References.Add(reference);
					reference.DigestMethod = signer.References[(int) 0].DigestMethod;
					reference.URI = keyInfoUri;
				}
			}
		}
		protected void n(SBXMLSig.TElXMLSigner signer)
		{
		}
		/// <summary>
		/// Reads a setting by name and formats it through FJ(); names not listed are passed to the
		/// base class.
		/// </summary>
		protected override string RV(String name)
		{
			if (YF.g(name, "HMACKey"))
				return FJ().Fp(SBXMLUtils.__Global.ConvertToBase64String(this.euc));
			else if (YF.g(name, "HMACOutputLength"))
				return FJ().Fp((long)(this.eud));
			else if (YF.g(name, "SignaturePrefix"))
				return FJ().Fp(this.eua);
			else if (YF.g(name, "ExclusiveCanonicalizationPrefix"))
				return FJ().Fp(this.eub);
			else if (YF.g(name, "XAdESPrefix"))
				return FJ().Fp(this.euj);
			else if (YF.g(name, "XAdESv141Prefix"))
				return FJ().Fp(this.euk);
			else if (YF.g(name, "SignedPropertiesReferenceHashAlgorithm"))
				return FJ().Fp(this.eul);
			else if (YF.g(name, "SignedPropertiesReferenceIndex"))
				return FJ().Fp((long)(this.eum));
			else if (YF.g(name, "SignedPropertiesReferenceCanonicalizationMethod"))
				return FJ().Fp((long)(this.eun));
			else if (YF.g(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList"))
				return FJ().Fp(this.euo);
			else if (YF.g(name, "SigningCertificatesHashAlgorithm"))
				return FJ().Fp(this.eup);
			else if (YF.g(name, "RefsTimestampType"))
				return FJ().Fp(hrS.xK(this.eur));
			else if (YF.g(name, "ValidationDataRefsHashAlgorithm"))
				return FJ().Fp(this.euq);
			else if (YF.g(name, "ValidationDataRefsDetails"))
				return FJ().Fp(hrS.xl(this.eus));
			else if (YF.g(name, "ValidationDataValuesDetails"))
				return FJ().Fp(hrS.xp(this.eut));
			else if (YF.g(name, "TimestampValidationDataDetails"))
				return FJ().Fp(hrS.xf(this.euu));
			else if (YF.g(name, "TimestampCanonicalizationMethod"))
				return FJ().Fp((long)(this.euv));
			else if (YF.g(name, "IgnoreTimestampFailure"))
				return FJ().Fp(this.eug);
			else if (YF.g(name, "IncludeKnownRevocationInfoToSignature"))
				return FJ().Fp(this.euh);
			else if (YF.g(name, "AddAllDataObjectsTimestamp"))
				return FJ().Fp(this.eui);
			else if (YF.g(name, "SigningCertificatesChain"))
			{
				int[] chain = this.euw;
				int chainLength;
				if (chain == null)
				{
					chainLength = 0;
				}
				else
				{
					chainLength = chain.Length;
				}
				// An empty chain list reads as "all" or "none", following eux; a non-empty list is
				// returned as the list.
				if ((chainLength == 0))
					if ((this.eux))
						return FJ().Fp("all");
					else
						return FJ().Fp("none");
				else
					return FJ().Fp(this.euw);
			}
			else
				return base.RV(name);
		}
		/// <summary>
		/// Writes a setting by name; names not listed are passed to the base class. Hash algorithm
		/// names go through FL.f, and the details and timestamp-type settings are parsed with the
		/// current value passed as the fallback.
		/// </summary>
		protected override void x(String name, String value)
		{
			if (YF.g(name, "HMACKey"))
				this.euc = FJ().Q(value, YF.X());
			else if (YF.g(name, "HMACOutputLength"))
				this.eud = FJ().h(value, -1);
			else if (YF.g(name, "SignaturePrefix"))
				this.eua = FJ().k(value);
			else if (YF.g(name, "ExclusiveCanonicalizationPrefix"))
				this.eub = FJ().k(value);
			else if (YF.g(name, "XAdESPrefix"))
				this.euj = FJ().k(value);
			else if (YF.g(name, "XAdESv141Prefix"))
				this.euk = FJ().k(value);
			else if (YF.g(name, "SignedPropertiesReferenceHashAlgorithm"))
				this.eul = FL.f(FJ().k(value));
			else if (YF.g(name, "SignedPropertiesReferenceIndex"))
				this.eum = (int)FJ().j(value);
			else if (YF.g(name, "SignedPropertiesReferenceCanonicalizationMethod"))
				this.eun = (int)FJ().j(value);
			else if (YF.g(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList"))
				this.euo = FJ().k(value);
			else if (YF.g(name, "SigningCertificatesHashAlgorithm"))
				this.eup = FL.f(FJ().k(value));
			else if (YF.g(name, "RefsTimestampType"))
				this.eur = hrS.L(FJ().k(value), this.eur);
			else if (YF.g(name, "ValidationDataRefsHashAlgorithm"))
				this.euq = FL.f(FJ().k(value));
			else if (YF.g(name, "ValidationDataRefsDetails"))
				this.eus = hrS.j(FJ().k(value), this.eus);
			else if (YF.g(name, "ValidationDataValuesDetails"))
				this.eut = hrS.i(FJ().k(value), this.eut);
			else if (YF.g(name, "TimestampValidationDataDetails"))
				this.euu = hrS.g(FJ().k(value), this.euu);
			else if (YF.g(name, "TimestampCanonicalizationMethod"))
				this.euv = (int)FJ().j(value);
			else if (YF.g(name, "IgnoreTimestampFailure"))
				this.eug = FJ().g(value);
			else if (YF.g(name, "IncludeKnownRevocationInfoToSignature"))
				this.euh = FJ().g(value);
			else if (YF.g(name, "AddAllDataObjectsTimestamp"))
				this.eui = FJ().g(value);
			else if (YF.g(name, "SigningCertificatesChain"))
			{
				// Each write first resets the chain to empty with eux true; "none" then clears
				// eux, "all" keeps the reset, and any other value is parsed as an explicit list.
				this.euw = YF.k(euw, 0);
				this.eux = true;
				String mode = YF.S(FJ().k(value));
				if (mode == "none")
					this.eux = false;
				else if (mode != "all")
					this.euw = FJ().v(value);
			}
			else
				base.x(name, value);
		}
		/// <summary>
		/// Resets the base state first and then this class's defaults.
		/// </summary>
		protected override void Fm()
		{
			hhY self = this;
			base.Fm();
			self.InitializeDefaults();
		}
		public hhY(Object owner, Object context) : base(owner, context)
		{
			hhY self = this;
			// euf is cleared before InitializeDefaults, which releases the validator field on
			// every run.
			this.euf = null;
			self.InitializeDefaults();
		}
		/// <summary>
		/// Releases the timestamp client and the kept validator before the base class releases its
		/// own state.
		/// </summary>
		public override void Ft()
		{
			Object LocalObject;
			LocalObject = this.eue;
			YF.Y(ref LocalObject);
			this.eue = (Em)LocalObject;
			LocalObject = this.euf;
			YF.Y(ref LocalObject);
			this.euf = (SBCertValidator.TElX509CertificateValidator)LocalObject;
			base.Ft();
		}
		/// <summary>
		/// Returns the single Av instance that describes this component type.
		/// </summary>
		public override Yx.Ah FJ() => Av.W;
		/// <summary>
		/// Adds the claimed roles from sigInfo: m as a text role and j as XML parsed into a
		/// "ClaimedRole" element; empty values add nothing.
		/// </summary>
		private void AddClaimedRoles(hhV sigInfo, SBXMLAdES.TElXMLClaimedRolesList roles, SBXMLAdESIntf.TElXAdESSigner signer)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(sigInfo.m))
                roles.AddText(signer.XAdESVersion, sigInfo.g(), sigInfo.m);

			if (!SBStrUtils.__Global.StringIsEmpty(sigInfo.j))
				hrS.e(sigInfo.j, sigInfo.g(), roles, new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
		}
		/// <summary>
		/// Reads the roles back into sigInfo. m is the text of the first role only, and only when
		/// that role holds an element (node type 1); otherwise m stays empty. j comes from hrS.xw
		/// over every role.
		/// </summary>
		private void ReadClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles, hhV sigInfo)
		{
			sigInfo.m = "";
			if (roles.Count > 0)
			{
				SBXMLAdES.TElXMLClaimedRole role = (SBXMLAdES.TElXMLClaimedRole)(object)roles[0];
                if (role.Value != null)
                    if (role.Value.NodeType == 1)
    				    sigInfo.m = ((object)role.Value as SBXMLCore.TElXMLDOMElement).TextContent;
			}
			sigInfo.j = hrS.xw(roles);
		}
		/// <summary>
		/// Sets an OID-based policy: the identifier gets the "urn:oid:" prefix with qualifier 2,
		/// the digest method is 3 with the value from YF.CR(hash), and a URI qualifier of type 1
		/// holding the policy address is added.
		/// </summary>
		private void SetPolicyIdentifier(String oid, String uri, String hash, SBXMLAdESIntf.TElXAdESSigner signer)
		{
			signer.PolicyId.SigPolicyId.Identifier = "urn:oid:" + oid;
			signer.PolicyId.SigPolicyId.IdentifierQualifier = 2;
			signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(3);
			signer.PolicyId.SigPolicyHash.DigestValue = YF.CR(hash);
			SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
			signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
			qualifier.QualifierType = 1;
			qualifier.SigPolicyURI.URI = uri;
		}
		/// <summary>
		/// Type descriptor and factory for hhY; the static constructor creates the single instance
		/// W, and s builds a new component from the owner and context arguments.
		/// </summary>
		public class Av : sbx240G.FE.AY
		{
			internal static readonly sbx240G.hhY.Av W;
			public Av()
			{
			}
			public override Type Fz() => typeof(sbx240G.hhY);
			static Av() => W = new Av();
			public override Object s(Object g, Object h) => new sbx240G.hhY(g, h);
			public override void bK() => base.bK();

            public override void bR()
            {
                base.bR();
            }
        }
	}
}
