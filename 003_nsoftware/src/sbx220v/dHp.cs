/*
 * Signs SOAP messages with XAdES on top of dHk and later extends existing signatures by
 * timestamping, upgrading, or adding validation data refs, values or timestamp validation data.
 * Each extending operation records ZS.A in eax, clears dzl and opens with N. It then selects the
 * per-signature info edl from edj and requires a TElXMLSOAPBaseSignatureHandler whose
 * XAdESProcessor is a TElXAdESVerifier and an info object whose P is true. After the step runs,
 * finally closes with y(dzl), resets edl to edk and clears fmh. Timestamp request details are
 * forwarded to the dHF message object in eaq.
 */
using nsoftware.SecureBlackbox;
using sbx220v;
using sbx220z;
using System;
using System.ComponentModel;
using ZE;
using ZI;
using ZL;
using ZQ;
using ZV;

namespace sbx220v
{
	[RR("SOAPSigner", 923, "")]
	public class dHp : dHk
	{
		/// <summary>
		/// Clears fmi and adopts msg as eaq only when it is a dHF; otherwise eaq keeps its previous
		/// value.
		/// </summary>
		protected override void ro(object msg)
		{
			fmi = null;
			if (msg is dHF)
				eaq = (dHF)msg;
		}

		/// <summary>
		/// Returns null when the info's P is false, so no XAdES signer is prepared. Otherwise it
		/// builds a TElXAdESSigner and configures it with T; if that fails, the signer goes to
		/// ZS.sh and the exception is rethrown.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner JY()
		{
			dHp self = this;
			dHy signatureInfo = (dHy)self.edk;
			SBXMLAdESIntf.TElXAdESSigner result;
			if (!signatureInfo.P())
			{
				result = null;
				return result;
			}
			((Wd)self).m();
			self.Q();
			result = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			try
			{
				self.T(result, ((uR)signatureInfo).v);
			}
			catch (System.Exception)
			{
				object o = result;
				ZS.sh(ref o);
				result = (SBXMLAdESIntf.TElXAdESSigner)o;
				throw;
			}
			// Reports the prepared signer under ear plus .AfterPrepareSigner.XAdESSigner before
			// returning it.
			self.W(0, self.ear + ".AfterPrepareSigner.XAdESSigner", result);
			return result;
		}

		protected override void ru(SBXMLSig.TElXMLSigner signer)
		{
			base.ru(signer);
		}

		/// <summary>
		/// These hooks run the base step first, then their own step on the same signer.
		/// </summary>
		protected override void rY(SBXMLSig.TElXMLSigner signer)
		{
			dHp self = this;
			base.rY(signer);
			self.H(signer);
		}

		protected override void rE(SBXMLSig.TElXMLSigner signer)
		{
			dHp self = this;
			base.rE(signer);
			self.d(signer);
			// Reads the XAdES processor of fmh, so fmh must already be set when this hook runs.
			self.H(signer, (SBXMLAdESIntf.TElXAdESSigner)self.fmh.XAdESProcessor);
		}

		protected override void rt(SBXMLSig.TElXMLSigner signer)
		{
			dHp self = this;
			base.rt(signer);
			self.Q(signer);
		}

		/// <summary>
		/// Forwards timestamp request details to eaq when it is set; otherwise nothing happens.
		/// </summary>
		protected override void a(string Url, string Protocol, string[] Headers, bool[] HeadersAreBinary)
		{
			if (eaq != null)
				((object)eaq as dHF).FireTimestampRequest(Url, Protocol, Headers, HeadersAreBinary);
		}

		public dHy X()
		{
			return (dHy)edk;
		}

		/// <summary>
		/// Sets K(true) on the default signature info edk after the base constructor runs.
		/// </summary>
		public dHp(object cnt, object prot) : base(cnt, prot)
		{
			((dHy)edk).K(true);
		}

		public override void sG()
		{
			base.sG();
		}

		[ZV("Open")]
		public void g()
		{
			dHp self = this;
			self.N();
		}

		[ZV("Close")]
		public void W(bool Force)
		{
			dHp self = this;
			self.y(Force);
		}

		/// <summary>
		/// Requires a timestamp server in ecv before anything is opened. Unlike the other extending
		/// operations, its step is not wrapped in Q and the base j.
		/// </summary>
		[ZV("Timestamp")]
		public void W(int SigIndex, int Options)
		{
			dHp self = this;
			if (ZS.sf(ecv))
				ZS.j(1048578, "No timestamp server specified");
			eax = ZS.A();
			try
			{
				dzl = false;
				self.N();
				try
				{
					// Any index outside 0 to count-1 goes to ZS.sa.
					if (SigIndex < 0 || SigIndex >= fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					// edl points at this signature's info for the step; finally sets it back to
					// edk.
					edl = edj.R(SigIndex);
					dHy signatureInfo = (dHy)self.edl;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = fmg[SigIndex];
					// Only base SOAP handlers carry the XAdES processor used below; other handler
					// kinds get code 33554436.
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						ZS.j(33554436, "Unsupported signature type");
					fmh = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)self.fmh.XAdESProcessor;
					if (verifier == null)
						ZS.sa("Unsupported signature type");
					if (!signatureInfo.P())
						ZS.j(1048579, "The signature is not a XAdES signature");
					self.V(verifier);
					self.I(verifier, (uM)signatureInfo, Options);
					if (self.dzn > 1)
						self.O(SigIndex);
				}
				finally
				{
					// Closes with dzl, cleared at the start, and restores edl and fmh so a failed
					// step leaves neither pointing at this signature.
					self.y(dzl);
					self.edl = self.edk;
					self.fmh = null;
				}
			}
			catch (Zt)
			{
				// Zt exceptions are rethrown unchanged; any other exception goes to dyH.T with
				// Operation failed.
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same checks as Timestamp. The upgrade step B sits between Q and the base j, and j runs
		/// in finally even if B fails.
		/// </summary>
		[ZV("Upgrade")]
		public void N(int SigIndex, int Options)
		{
			dHp self = this;
			eax = ZS.A();
			try
			{
				dzl = false;
				self.N();
				try
				{
					if (SigIndex < 0 || SigIndex >= fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					edl = edj.R(SigIndex);
					dHy signatureInfo = (dHy)self.edl;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = fmg[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						ZS.j(33554436, "Unsupported signature type");
					fmh = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)self.fmh.XAdESProcessor;
					if (verifier == null)
						ZS.sa("Unsupported signature type");
					if (!signatureInfo.P())
						ZS.j(1048579, "The signature is not a XAdES signature");
					self.V(verifier);
					self.Q();
					try
					{
						self.B(verifier, (uM)signatureInfo, Options);
					}
					finally
					{
						((Wd)self).j();
					}
					if (self.dzn > 1)
						self.O(SigIndex);
				}
				finally
				{
					self.y(dzl);
					self.edl = self.edk;
					self.fmh = null;
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same path as Upgrade, with c adding validation data references.
		/// </summary>
		[ZV("AddValidationDataRefs")]
		public void I(int SigIndex)
		{
			dHp self = this;
			eax = ZS.A();
			try
			{
				dzl = false;
				self.N();
				try
				{
					if (SigIndex < 0 || SigIndex >= fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					edl = edj.R(SigIndex);
					dHy signatureInfo = (dHy)self.edl;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = self.fmg[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						ZS.j(33554436, "Unsupported signature type");
					self.fmh = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)self.fmh.XAdESProcessor;
					if (verifier == null)
						ZS.sa("Unsupported signature type");
					if (!signatureInfo.P())
						ZS.j(1048579, "The signature is not a XAdES signature");
					self.V(verifier);
					self.Q();
					try
					{
						self.c(verifier, signatureInfo);
					}
					finally
					{
						((Wd)self).j();
					}
					if (self.dzn > 1)
						self.O(SigIndex);
				}
				finally
				{
					self.y(dzl);
					self.edl = self.edk;
					self.fmh = null;
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same path as Upgrade, with P adding validation data values.
		/// </summary>
		[ZV("AddValidationDataValues")]
		public void H(int SigIndex)
		{
			dHp self = this;
			eax = ZS.A();
			try
			{
				dzl = false;
				self.N();
				try
				{
					if (SigIndex < 0 || SigIndex >= fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					edl = edj.R(SigIndex);
					dHy signatureInfo = (dHy)self.edl;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = self.fmg[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						ZS.j(33554436, "Unsupported signature type");
					self.fmh = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)self.fmh.XAdESProcessor;
					if (verifier == null)
						ZS.sa("Unsupported signature type");
					if (!signatureInfo.P())
						ZS.j(1048579, "The signature is not a XAdES signature");
					self.V(verifier);
					self.Q();
					try
					{
						self.P(verifier, (uM)signatureInfo);
					}
					finally
					{
						((Wd)self).j();
					}
					if (self.dzn > 1)
						self.O(SigIndex);
				}
				finally
				{
					self.y(dzl);
					self.edl = self.edk;
					self.fmh = null;
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same path as Upgrade, with y adding timestamp validation data.
		/// </summary>
		[ZV("AddTimestampValidationData")]
		public void N(int SigIndex)
		{
			dHp self = this;
			eax = ZS.A();
			try
			{
				dzl = false;
				self.N();
				try
				{
					if (SigIndex < 0 || SigIndex >= fmg.SignatureHandlerCount)
						ZS.sa("Failed to load signature data");
					edl = edj.R(SigIndex);
					dHy signatureInfo = (dHy)self.edl;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = self.fmg[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						ZS.j(33554436, "Unsupported signature type");
					self.fmh = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)self.fmh.XAdESProcessor;
					if (verifier == null)
						ZS.sa("Unsupported signature type");
					if (!signatureInfo.P())
						ZS.j(1048579, "The signature is not a XAdES signature");
					self.V(verifier);
					self.Q();
					try
					{
						self.y(verifier, (uM)signatureInfo);
					}
					finally
					{
						((Wd)self).j();
					}
					if (self.dzn > 1)
						self.O(SigIndex);
				}
				finally
				{
					self.y(dzl);
					self.edl = self.edk;
					self.fmh = null;
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Operation failed");
			}
		}

		public override ZE.LR si()
		{
			return dHp.FZ.X;
		}

		/// <summary>
		/// Type descriptor for dHp: a shared instance X is created in the static constructor, and
		/// Cq builds a dHp.
		/// </summary>
		public class FZ : dHk.FR
		{
			internal static readonly dHp.FZ X;

			public FZ()
			{
			}

			public override System.Type sn()
			{
				return typeof(dHp);
			}

			static FZ()
			{
				FZ.X = new dHp.FZ();
			}

			public override object Cq(object cnt, object prot)
			{
				return new dHp(cnt, prot);
			}
		}
	}
}
