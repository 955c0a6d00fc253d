/*
 * Verifies the CAdES signatures of a loaded document: Verify opens the document, resets each
 * signature's chain state, validates the signatures that pass a filter, makes the last signature
 * the active one, and always closes the document. A nested factory supplies a single shared
 * instance that GetConverter returns. The constructor and ClearState both end by calling
 * MarkInitialized, so Closing is true after construction and after every reset.
 */
using System;
using Core;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
namespace Core
{
	[TypeInfoAttribute("CAdESVerifier", 282, "")]
	public class CadesVerifier : CadesDocument
	{
		public class CadesVerifierFactory : CadesDocument.DocumentFactory
		{
			public override Type GetComponentType()
			{
				return typeof(CadesVerifier); 
			}

			public override object CreateComponent(object owner, object context)
			{
				return new CadesVerifier(owner, context); 
			}

			/// <summary>
			/// Created once by the static constructor and returned by GetConverter.
			/// </summary>
			public static readonly CadesVerifier.CadesVerifierFactory Instance97;

			protected internal CadesVerifierFactory()
			{
			}

			static CadesVerifierFactory()
			{
				Instance97 = new CadesVerifier.CadesVerifierFactory();
			}
		}

		internal void MarkInitialized()
		{
			Closing = true;
		}

		protected internal override string GetConfig(string name)
		{
			string result = default(string);
			result = base.GetConfig(name);
			return result;
		}

		protected internal override void SetConfig(string name, string value)
		{
			base.SetConfig(name, value);
		}

		protected internal override void ClearState()
		{
			// The base state is cleared first, then MarkInitialized sets Closing back to true.
			CadesVerifier self = null;
			self = this;
			base.ClearState();
			self.MarkInitialized();
		}

		public CadesVerifier(object owner, object context):base(owner, context)
		{
			CadesVerifier self = null;
			self = this;
			if (owner is ILoadedSignatureEvents)
			{
				// Set only when the owner implements ILoadedSignatureEvents; the as-cast leaves
				// Listener null if the owner does not also implement ISignatureValidationEvents2.
				Listener = (object)((ILoadedSignatureEvents)owner) as ISignatureValidationEvents2;
			}
			Label = "CAdESVerifier";
			self.MarkInitialized();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		[MethodInfoAttribute("Verify")]
		public void Verify()
		{
			CadesVerifier self = null;
			self = this;
			CadesSignatureSettings signature = null;
			int index = 0;
			int last = 0;
			SecureBlackboxErrorBase sbError = default(SecureBlackboxErrorBase);
			Exception error = default(System.Exception);
			try
			{

				SigningData = ValueUtilities.EmptyBytes();
				((CadesDocument)this).BindActiveStores();
				self.OpenDocument(true);

				try
				{

					ClientAuthRequestedFlag = true;
					// With 3 signatures, last becomes 3 after the increment and indices 0, 1 and 2
					// are visited; with none, last is -1 and the loop is skipped.
					last = NewSignatures.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{

							signature = ((InternalSignatureList)(object)NewSignatures).GetSignatureAt(index);

							// Every chain is reset before any validation, so validating one
							// signature does not see chain state from an earlier run.
							signature.ResetChainState();

							index++;
						}
						while(index != last);
					}

					last = NewSignatures.Count - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{

							signature = ((InternalSignatureList)(object)NewSignatures).GetSignatureAt(index);

							// A signature is validated if its Uri is empty, or if
							// DeepTimestampValidation is off and Scope2 is 3, or if Scope2 is 2
							// and SignatureValidity is 1. With a non-empty Uri, deep validation
							// on, Scope2 2 and SignatureValidity 0, the signature is skipped.
							if (!((!ValueUtilities.IsNullOrEmptyString(signature.Uri)) ? !DeepTimestampValidation && signature.Scope2 == 3 : true) ? signature.Scope2 == 2 && signature.SignatureValidity == 1 : true)
							{
								self.ValidateSignature(index);
							}

							index++;
						}
						while(index != last);
					}

					if (NewSignatures.Count > 0)
					{
						// Only the last signature in the list becomes active, and stores are bound
						// again for it before ApplyInfoTypes runs.
						ActiveNewSignature = NewSignatures.GetEntry(NewSignatures.Count - 1);
						((CadesDocument)this).BindActiveStores();
						((CadesDocument)this).ApplyInfoTypes(ActiveNewSignature.FullUri, 65536);
					}
				}
				catch (ArchiveException archiveError)
				{
					var handled = archiveError;

					// An ArchiveException is rethrown only when the default handler returns true;
					// otherwise it is swallowed and Verify returns normally.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(handled, ""))
					{
						throw;
					}
				}
				catch (SecureBlackboxErrorBase innerSbError)
				{
					sbError = innerSbError;

					throw;
				}
				catch (Exception innerError)
				{
					error = innerError;

					// Other errors are handed to ThrowWithMessage with a load-failure message,
					// while SecureBlackbox errors are rethrown unchanged.
					StreamUtils.ThrowWithMessage(error, "Failed to load the file");
				}
				finally
				{
					// Runs on success and on every error path, so the document opened above is
					// always closed.
					self.CloseDocument(false);
				}
			}
			catch (SecureBlackboxErrorBase outerSbError)
			{
				sbError = outerSbError;

				throw;
			}
			catch (Exception outerError)
			{
				error = outerError;

				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		[MethodInfoAttribute("Unsign")]
		public void Unsign(string id)
		{
			CadesVerifier self = null;
			self = this;
			SecureBlackboxErrorBase sbError = default(SecureBlackboxErrorBase);
			Exception error = default(System.Exception);
			try
			{

				SigningData = ValueUtilities.EmptyBytes();
				((CadesDocument)this).BindActiveStores();
				ValueUtilities.ThrowNotImplemented();
			}
			catch (SecureBlackboxErrorBase innerSbError)
			{
				sbError = innerSbError;

				throw;
			}
			catch (Exception innerError)
			{
				error = innerError;

				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return CadesVerifier.CadesVerifierFactory.Instance97;
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCAdESVerifierTypeEditor : Core.TypeEditorBase
	{
	}
}
// SecureBlackboxCertificateManagerException and the CertificateManager event args: moved to nsoftware/SecureBlackbox/CertificateManager.Events.cs.
