/*
 * Opens, verifies and unsigns office documents held in C. Verify calls QE(false) with eev
 * temporarily cleared, runs Qo for every signature handler in order, and then calls Ar for the
 * last entry of efc. Unsign removes one signature chosen by label or, for index -1, all of them
 * starting from the end. Events go to an ArX owner stored in eca.
 */
using System;

namespace sbx240k
{
	/// <summary>Verifies signed Microsoft Office documents.</summary>
	[ComponentClass("OfficeVerifier", 4356, "")]
	public class OfficeVerifier : Atz
	{
		#region Методы

		protected override void Qn(bool[/*1*/] cancel)
		{
			if (eca != null)
			{
				(eca as ArX).FireDocumentLoaded(cancel);
			}
		}

		public OfficeVerifier(object owner, object context) : base(owner, context)
		{
			if (owner is ArX) { eca = (ArX)owner; }
			ecb = "OfficeVerifier";
			// eev starts true; Verify clears it only around its own QE call.
			eev = true;
		}

		public override void BV()
		{
			base.BV();
		}

		/// <summary>Opens the specified document for subsequent verification.</summary>
		[TSBMethod("Open")]
		public void Open(bool openForWriting)
		{
			OfficeVerifier self = this;
			self.QE(openForWriting);
		}

		/// <summary>Closes a document opened with Open.</summary>
		/// <param name='saveChanges'>A value indicating whether the signed document should be saved on close.</param>
		[TSBMethod("Close")]
		public void Close(bool saveChanges)
		{
			OfficeVerifier self = this;
			self.QU(saveChanges);
		}

		/// <summary>Starts subsequent verification of the document signature(s) specified with Open.</summary>
		[TSBMethod("Verify")]
		public void Verify()
		{
			OfficeVerifier self = this;

			try
			{
				eeu = false;
				Qt();
				// eev is forced false only for the QE(false) call and restored even if opening
				// throws.
				bool savedFlag = eev;
				eev = false;
				try
				{
					self.QE(false);
				}
				finally
				{
					eev = savedFlag;
				}
				try
				{
					// eeu records whether any signature exists. Qo runs for indices 0 through
					// count - 1, so 3 handlers give 0, 1, 2, and with none last is -1 and the loop
					// is skipped.
					eeu = (C.SignatureHandlerCount > 0);
					int last = (C.SignatureHandlerCount - 1);
					int i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							self.Qo(i);
							i++;
						}
						while (i != last);
					}
					// When efc holds entries, efg switches to the last one and Ar receives its
					// Xr() value together with 262144.
					if (efc.get_Count() > 0)
					{
						efg = efc.m(efc.get_Count() - 1);
						Qt();
						self.Ar(efg.Xr(), 262144);
					}
				}
				finally
				{
					// Same call as Close(false), and it runs even when a Qo call throws.
					self.QU(false);
					self.g();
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

		/// <summary>Removes the specified signature from the document opened with Open.</summary>
		[TSBMethod("Unsign")]
		public void Unsign(string signatureLabel)
		{
			OfficeVerifier self = this;

			try
			{
				ech = fo.b();
				Qt();
				bool modified = false;
				self.QE(true);
				try
				{
					int index = efc.s(oI.D(signatureLabel));
					if (index < 0)
					{
						oI.b();
					}
					// Unlike Timestamp and Upgrade, -1 is accepted here and means every signature;
					// values below -1 or at least SignatureHandlerCount reach fo.N.
					if (index < -1 || index >= C.SignatureHandlerCount)
					{
						fo.N("Failed to load signature data");
					}
					if (index >= 0)
					{
						C.RemoveSignature(index);
					}
					else
					{
						// Removes from the last index downward, so each RemoveSignature call uses
						// an index that is valid for the current count.
						while (true)
						{
							if (C.SignatureHandlerCount <= 0)
							{
								break;
							}
							C.RemoveSignature((C.SignatureHandlerCount - 1));
						}
					}
					modified = true;
				}
				finally
				{
					self.QV(modified);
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

		public class VerifierClass : Atz.kB
		{
			internal static readonly OfficeVerifier.VerifierClass/*?*/ Instance;

			public VerifierClass()
			{
			}

			#region Методы

			public override System.Type/*!*/ Bo()
			{
				return typeof(OfficeVerifier);
			}

			static VerifierClass()
			{
				Instance = new OfficeVerifier.VerifierClass();
			}

			public override object/*!*/ S(object owner, object context)
			{
				return new OfficeVerifier(owner, context);
			}
			#endregion
		}
		
		#region Инициализаторы
		public override fj.wB BM() => OfficeVerifier.VerifierClass.Instance;
		#endregion
	}
}
