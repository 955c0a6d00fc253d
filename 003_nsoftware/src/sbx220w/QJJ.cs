/*
 * Signs SOAP messages with XAdES signatures and runs later steps on one signature chosen by index:
 * timestamping, upgrading, and adding validation data references, values or timestamp validation
 * data. DX builds an XAdES signer only when the current signature reports M() true. The IX, Iv and
 * IT overrides add steps after their base versions. Each indexed operation brackets its work with
 * Y() and n(dwf), points eac and fil at the chosen signature and its handler, and afterwards
 * resets them to eab and null. Timestamp requests go to an owning QJT when IB registered one.
 */
using System;
using zb = nsoftware.async.R;
using zp = SecureBlackbox.Base.la;
using zD = SecureBlackbox.Base.h;
using zs = SecureBlackbox.Base.mx;
using zm = SecureBlackbox.Base.rA;
using zE = SecureBlackbox.Base.mZ;
using zf = nsoftware.SecureBlackbox.R;
using zG = nsoftware.SecureBlackbox.G;
using zr = nsoftware.SecureBlackbox.L;
using zO = nsoftware.SecureBlackbox.RW;
using zT = nsoftware.SecureBlackbox.L3;
using zV = nsoftware.SecureBlackbox.SG;
using zi = nsoftware.SecureBlackbox.DE;
using zw = nsoftware.SecureBlackbox.Utils.b;
using iD = nsoftware.SecureBlackbox.SBXMLETSIPRUtils.F;

namespace sbx220w
{
	[zO("SOAPSigner", 923, "")]
	public class QJJ : QJc
	{
		/// <summary>
		/// Clears B and stores the owner in dxj only when it is a QJT; w relies on dxj to forward
		/// timestamp requests, and any other owner leaves dxj unchanged.
		/// </summary>
		protected override void IB(object owner)
		{
			B = null;
			if (owner is QJT)
			{
				(this).dxj = (QJT)owner;
			}
		}
		/// <summary>
		/// Returns null without calling anything else when the signature in eab does not report
		/// M(). Otherwise it calls f() and V(), builds a new XAdES signer and configures it through
		/// ko from the signature's dxf.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner DX()
		{
			QJJ signer = this;
			QJw signature = (QJw)(object)signer.eab;
			SBXMLAdESIntf.TElXAdESSigner adesSigner;
			if (!signature.M())
			{
				adesSigner = null;
				return adesSigner;
			}
			(signer).f();
			(signer).V();
			adesSigner = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			// If ko throws, the new signer is handed to zE.J by reference and the exception is
			// rethrown, so a half-configured signer is never returned.
			try
			{
				signer.ko((SBXMLSig.TElXMLSigner)adesSigner, signature.dxf);
			}
			catch (Exception )
			{
				object disposable = adesSigner;
				zE.J(ref disposable);
				adesSigner = (SBXMLAdESIntf.TElXAdESSigner)disposable;
				throw;
			}
			// After configuration and before returning, the signer goes to l under a name built
			// from dxk plus ".AfterPrepareSigner.XAdESSigner".
			signer.l(0, (this).dxk + ".AfterPrepareSigner.XAdESSigner", adesSigner);
			return adesSigner;
		}
		protected override void IN(SBXMLSig.TElXMLSigner xmlSigner)
		{
			base.IN(xmlSigner);
		}
		protected override void IX(SBXMLSig.TElXMLSigner xmlSigner)
		{
			QJJ signer = this;
			base.IX(xmlSigner);
			(signer).S(xmlSigner);
		}
		/// <summary>
		/// After the base step, R runs and then LF, which receives the XAdES processor of the
		/// handler now held in fil.
		/// </summary>
		protected override void Iv(SBXMLSig.TElXMLSigner xmlSigner)
		{
			QJJ signer = this;
			base.Iv(xmlSigner);
			(signer).R(xmlSigner);
			(signer).LF(xmlSigner, ((SBXMLAdESIntf.TElXAdESSigner)(object)signer.fil.XAdESProcessor));
		}
		protected override void IT(SBXMLSig.TElXMLSigner xmlSigner)
		{
			QJJ signer = this;
			base.IT(xmlSigner);
			(signer).l(xmlSigner);
		}
		/// <summary>
		/// Passes all arguments, including the requestData and handled arrays, to the owner's
		/// FireTimestampRequest; with no QJT owner nothing happens and the arrays are left
		/// untouched.
		/// </summary>
		protected override void w(string serviceUrl, string hashAlgorithm, string[] requestData, bool[] handled)
		{
			if (this.dxj != null)
			{
				(this.dxj as QJT).FireTimestampRequest(serviceUrl, hashAlgorithm, requestData, handled);
			}
		}
		public QJw S()
		{
			return ((QJw)(object)this.eab);
		}
		/// <summary>
		/// Calls J(true) on the signature object in eab once the base constructor has run.
		/// </summary>
		public QJJ(object owner, object data) : base(owner, data)
		{
			((QJw)(object)this.eab).J(true);
		}
		public override void Lu()
		{
			base.Lu();
		}
		[zf("Open")]
		public void a()
		{
			QJJ signer = this;
			(signer).Y();
		}
		[zf("Close")]
		public void S(bool saveChanges)
		{
			QJJ signer = this;
			(signer).n(saveChanges);
		}
		/// <summary>
		/// Timestamps the signature at index using timestampType. Before opening anything it tests
		/// dzm with zE.l and, when that test holds, calls zE.R with "No timestamp server
		/// specified".
		/// </summary>
		[zf("Timestamp")]
		public void H(int index, int timestampType)
		{
			QJJ signer = this;
			if (zE.l(this.dzm))
			{
				zE.R(1048578, "No timestamp server specified");
			}
			this.dxq = zE.d();
			try
			{
				signer.dwf = false;
				(signer).Y();
				// The finally below runs whenever Y() has been reached. It passes dwf to n and
				// restores eac to eab and fil to null, so a failed step never leaves the chosen
				// signature selected.
				try
				{
					// Valid indexes run from 0 to SignatureHandlerCount - 1. With 3 handlers, an
					// index of 3 or -1 goes to zE.f with "Failed to load signature data".
					if (index < 0 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					(this).eac = this.eaa.O(index);
					QJw signature = (QJw)(object)signer.eac;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = this.fik[index];
					// Only handlers derived from TElXMLSOAPBaseSignatureHandler offer the
					// XAdESProcessor read next; any other handler type goes to zE.R.
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						zE.R(33554436, "Unsupported signature type");
					}
					(this).fil = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signer.fil.XAdESProcessor;
					if (verifier == null)
					{
						zE.f("Unsupported signature type");
					}
					// The same M() test that decides in DX whether a signer is built also gates
					// every XAdES step here.
					if (!signature.M())
					{
						zE.R(1048579, "The signature is not a XAdES signature");
					}
					(signer).J(verifier);
					(signer).U(verifier, (iD)signature, timestampType);
					// When dwh is above 1, f(index) is called through the QJU view of this object,
					// once the step has finished without throwing.
					if (signer.dwh > 1)
					{
						((QJU)signer).f(index);
					}
				}
				finally
				{
					((this)).n(signer.dwf);
					(this).eac = signer.eab;
					(this).fil = null;
				}
			}
			catch (zi )
			{
				// zi exceptions pass through unchanged; any other exception goes to Qys.H with
				// "Operation failed".
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		/// <summary>
		/// Follows the Timestamp sequence without the timestamp-server test. It wraps J(verifier,
		/// signature, upgradeKind) in a V() and i() pair, and i() runs even when that step throws.
		/// </summary>
		[zf("Upgrade")]
		public void C(int index, int upgradeKind)
		{
			QJJ signer = this;
			this.dxq = zE.d();
			try
			{
				signer.dwf = false;
				(signer).Y();
				try
				{
					if (index < 0 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					(this).eac = this.eaa.O(index);
					QJw signature = (QJw)(object)signer.eac;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = this.fik[index];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						zE.R(33554436, "Unsupported signature type");
					}
					(this).fil = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signer.fil.XAdESProcessor;
					if (verifier == null)
					{
						zE.f("Unsupported signature type");
					}
					if (!signature.M())
					{
						zE.R(1048579, "The signature is not a XAdES signature");
					}
					(signer).J(verifier);
					(signer).V();
					try
					{
						(signer).J(verifier, (iD)signature, upgradeKind);
					}
					finally
					{
						(signer).i();
					}
					if (signer.dwh > 1)
					{
						((QJU)signer).f(index);
					}
				}
				finally
				{
					((this)).n(signer.dwf);
					(this).eac = signer.eab;
					(this).fil = null;
				}
			}
			catch (zi )
			{
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		/// <summary>
		/// Same sequence as Upgrade, with kc as the step between V() and i().
		/// </summary>
		[zf("AddValidationDataRefs")]
		public void a(int index)
		{
			QJJ signer = this;
			this.dxq = zE.d();
			try
			{
				signer.dwf = false;
				(signer).Y();
				try
				{
					if (index < 0 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					(this).eac = this.eaa.O(index);
					QJw signature = (QJw)(object)signer.eac;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = this.fik[index];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						zE.R(33554436, "Unsupported signature type");
					}
					(this).fil = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signer.fil.XAdESProcessor;
					if (verifier == null)
					{
						zE.f("Unsupported signature type");
					}
					if (!signature.M())
					{
						zE.R(1048579, "The signature is not a XAdES signature");
					}
					(signer).J(verifier);
					(signer).V();
					try
					{
						(signer).kc(verifier, signature);
					}
					finally
					{
						(signer).i();
					}
					if (signer.dwh > 1)
					{
						((QJU)signer).f(index);
					}
				}
				finally
				{
					((this)).n(signer.dwf);
					(this).eac = signer.eab;
					(this).fil = null;
				}
			}
			catch (zi )
			{
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		/// <summary>
		/// Same sequence as Upgrade, with kq as the step between V() and i().
		/// </summary>
		[zf("AddValidationDataValues")]
		public void f(int index)
		{
			QJJ signer = this;
			this.dxq = zE.d();
			try
			{
				signer.dwf = false;
				(signer).Y();
				try
				{
					if (index < 0 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					(this).eac = this.eaa.O(index);
					QJw signature = (QJw)(object)signer.eac;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = this.fik[index];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						zE.R(33554436, "Unsupported signature type");
					}
					(this).fil = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signer.fil.XAdESProcessor;
					if (verifier == null)
					{
						zE.f("Unsupported signature type");
					}
					if (!signature.M())
					{
						zE.R(1048579, "The signature is not a XAdES signature");
					}
					(signer).J(verifier);
					(signer).V();
					try
					{
						(signer).kq(verifier, signature);
					}
					finally
					{
						(signer).i();
					}
					if (signer.dwh > 1)
					{
						((QJU)signer).f(index);
					}
				}
				finally
				{
					((this)).n(signer.dwf);
					(this).eac = signer.eab;
					(this).fil = null;
				}
			}
			catch (zi )
			{
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		/// <summary>
		/// Same sequence as Upgrade, with kz as the step between V() and i().
		/// </summary>
		[zf("AddTimestampValidationData")]
		public void d(int index)
		{
			QJJ signer = this;
			this.dxq = zE.d();
			try
			{
				signer.dwf = false;
				(signer).Y();
				try
				{
					if (index < 0 || index >= this.fik.SignatureHandlerCount)
					{
						zE.f("Failed to load signature data");
					}
					(this).eac = this.eaa.O(index);
					QJw signature = (QJw)(object)signer.eac;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = this.fik[index];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						zE.R(33554436, "Unsupported signature type");
					}
					(this).fil = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)signer.fil.XAdESProcessor;
					if (verifier == null)
					{
						zE.f("Unsupported signature type");
					}
					if (!signature.M())
					{
						zE.R(1048579, "The signature is not a XAdES signature");
					}
					(signer).J(verifier);
					(signer).V();
					try
					{
						(signer).kz(verifier, signature);
					}
					finally
					{
						(signer).i();
					}
					if (signer.dwh > 1)
					{
						((QJU)signer).f(index);
					}
				}
				finally
				{
					((this)).n(signer.dwf);
					(this).eac = signer.eab;
					(this).fil = null;
				}
			}
			catch (zi )
			{
				throw;
			}
			catch (Exception error)
			{
				Qys.H(error, "Operation failed");
			}
		}
		/// <summary>
		/// Every QJJ returns the single shared descriptor held in ri.X.
		/// </summary>
		public override zp.GL Ly()
		{
			return QJJ.ri.X;
		}


		/// <summary>
		/// Descriptor for QJJ. Lr reports the type, kF builds a new QJJ from owner and data, and
		/// the static constructor creates its one instance.
		/// </summary>
		public class ri : QJc.rL
		{
			public ri() {}
			public override Type Lr()
			{
				return typeof(QJJ);
			}

			static ri()
			{
				X = new QJJ.ri();
			}

			public override object kF(object owner, object data)
			{
				return new QJJ(owner, data);
			}

			internal static readonly QJJ.ri X;
		}

	}
}
