/*
 * Extends the quick signer with XAdES signing, timestamping and upgrading of existing signatures,
 * plus open and close calls. Events go only to an ArB owner held in eca, because AssignOwner
 * clears quickSignerOwner. Timestamp and Upgrade share one pattern: call QE(true), find the
 * signature index from its label, point efg at that signature's settings and run the operation on
 * a XAdES verifier. They then pass the handler to Qd if eti was set, and finally call QU with
 * whether the document changed and restore efg to eff.
 */
using System;

namespace sbx240k
{
	/// <summary>Signs documents represented by OfficeDocument.</summary>
	[ComponentClass("OfficeSigner", 4355, "")]
	public class OfficeSigner : OfficeQuickSigner
	{
		#region Методы

		/// <summary>
		/// Replaces the base behaviour, so quickSignerOwner stays null and forwarded events reach
		/// only eca.
		/// </summary>
		protected override void AssignOwner(object owner)
		{
			quickSignerOwner = null;
			if (owner is ArB) eca = (ArB)owner;
		}

		/// <summary>
		/// Builds a XAdES signer only when oI.q(settings.B) is true, and otherwise returns null so
		/// the handlers sign without XAdES. SignInternal and SignAsyncEnd call it each time a
		/// handler is configured, so each call yields a new signer.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
		{
			OfficeSigner self = this;

			Atl settings = ((Atl)(object)eff);
			SBXMLAdESIntf.TElXAdESSigner signer;
			if (!oI.q(settings.B))
			{
				signer = null;
				return signer;
			}
			self.O(true);
			((oM)self).a();
			signer = new SBXMLAdESIntf.TElXAdESSigner(null);
			try
			{
				// If configuring the signer throws, the signer is released through fo.v before the
				// exception is rethrown; on success it is returned after the AfterPrepareSigner
				// hook.
				self.i(signer, settings.w);
			}
			catch (System.Exception)
			{
				object obj = signer;
				fo.v(ref obj);
				signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
				throw;
			}
			self.m(0, ecb + ".AfterPrepareSigner.XAdESSigner", signer);
			return signer;
		}

		protected override void Qn(bool[/*1*/] cancel)
		{
			if (eca != null)
			{
				(eca as ArB).FireDocumentLoaded(cancel);
			}
		}

		protected override void r(string/*!*/ tsa, string/*!*/ request, string[/*1*/] response, bool[/*1*/] suppressDefault)
		{
			if (eca != null)
			{
				(eca as ArB).FireTimestampRequest(tsa, request, response, suppressDefault);
			}
		}

		public Atl GetSignerSettings()
		{
			return (Atl)(object)eff;
		}

		/// <summary>
		/// Runs after the base constructor, so ese ends up as 6 rather than the 1 set there.
		/// </summary>
		public OfficeSigner(object owner, object context) : base(owner, context)
		{
			ecb = "OfficeSigner";
			((Atl)(object)eff).ese = 6;
		}

		public override void BV()
		{
			base.BV();
		}

		/// <summary>Opens the specified document for subsequent signing.</summary>
		[TSBMethod("Open")]
		public void Open()
		{
			OfficeSigner self = this;
			self.QE(true);
		}

		/// <summary>Closes a document opened with Open.</summary>
		/// <param name='saveChanges'>True indicates whether the document should be saved on Close.</param>
		[TSBMethod("Close")]
		public void Close(bool saveChanges)
		{
			OfficeSigner self = this;
			self.QU(saveChanges);
		}

		/// <summary>Appends a signature timestamp to a previously generated signature.  Only applicable to XAdES signatures.</summary>
		[TSBMethod("Timestamp")]
		public void Timestamp(string signatureLabel, int timestampType)
		{
			OfficeSigner self = this;

			// fo.H(eeo) is checked before any state is reset or the document opened; Upgrade has
			// no such check.
			if (fo.H(eeo))
			{
				fo.m(1048578, "No timestamp server specified");
			}
			try
			{
				ech = fo.b();
				Qt();
				eti = false;
				bool modified = false;
				self.QE(true);
				try
				{
					// oI.b() is called for a negative lookup result, and any index still outside 0
					// to SignatureHandlerCount - 1 reaches fo.N.
					int index = efc.s(oI.D(signatureLabel));
					if (index < 0)
					{
						oI.b();
					}
					if (index < 0 || index >= C.SignatureHandlerCount)
					{
						fo.N("Failed to load signature data");
					}
					// efg temporarily points at the chosen signature's settings, and the finally
					// block restores eff so later calls see the main settings again.
					efg = efc.m(index);
					Atl signatureSettings = (Atl)(object)efg;
					SBOffice.TElOfficeCustomSignatureHandler handler = C[index];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.Qj(handler);
					if (verifier == null)
					{
						fo.N("Unsupported signature type");
					}
					if (!oI.q(signatureSettings.B))
					{
						fo.m(1048579, "The signature is not a XAdES signature");
					}
					self.L(verifier);
					self.R(verifier, signatureSettings, timestampType);
					// eti, cleared above, is read after the timestamp step; only when it is set is
					// the handler passed to Qd and the document marked as modified.
					if (eti)
					{
						self.Qd(handler);
						modified = true;
					}
					if (fqw > 1)
					{
						self.QM(index);
					}
				}
				finally
				{
					self.QU(modified);
					efg = eff;
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Operation failed");
			}
		}

		/// <summary>Upgrades the specified signature to a different signature profile.</summary>
		[TSBMethod("Upgrade")]
		public void Upgrade(string signatureLabel, int level)
		{
			OfficeSigner self = this;

			try
			{
				ech = fo.b();
				Qt();
				eti = false;
				bool modified = false;
				self.QE(true);
				try
				{
					int index = efc.s(oI.D(signatureLabel));
					if (index < 0)
					{
						oI.b();
					}
					if (index < 0 || index >= C.SignatureHandlerCount)
					{
						fo.N("Failed to load signature data");
					}
					efg = efc.m(index);
					Atl signatureSettings = (Atl)(object)efg;
					SBOffice.TElOfficeCustomSignatureHandler handler = C[index];
					SBXMLAdESIntf.TElXAdESVerifier verifier = self.Qj(handler);
					if (verifier == null)
					{
						fo.N("Unsupported signature type");
					}
					if (!oI.q(signatureSettings.B))
					{
						fo.m(1048579, "The signature is not a XAdES signature");
					}
					self.L(verifier);
					((oM)self).a();
					try
					{
						self.v(verifier, (AAS)signatureSettings, level);
					}
					finally
					{
						self.g();
					}
					if (eti)
					{
						self.Qd(handler);
						modified = true;
					}
					if (fqw > 1)
					{
						self.QM(index);
					}
				}
				finally
				{
					self.QU(modified);
					efg = eff;
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.AM(ex, "Operation failed");
			}
		}
		#endregion

		public class SignerClass : OfficeQuickSigner.QuickSignerClass
		{
			internal new static readonly OfficeSigner.SignerClass/*?*/ Instance;

			public SignerClass()
			{
			}

			#region Методы

			public override System.Type/*!*/ Bo()
			{
				return typeof(OfficeSigner);
			}

			static SignerClass()
			{
				Instance = new OfficeSigner.SignerClass();
			}
	
			public override object/*!*/ S(object owner, object context)
			{
				return new OfficeSigner(owner, context);
			}
			#endregion
		}

		#region Инициализаторы
		public override fj.wB BM() => OfficeSigner.SignerClass.Instance;

		#endregion
	}
}
