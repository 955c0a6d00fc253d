/*
 * Signs SOAP messages with XAdES elements and extends XAdES signatures already in a message.
 * Signing runs through the base signer's hooks. PrepareXAdESSigner creates and configures a native
 * XAdES signer. The prepare, before-sign and after-sign overrides each call the base step first
 * and then the matching profile step. Timestamp and Upgrade2 find a signature by label and bind
 * the matching message handler and its verifier for one operation. Afterwards they restore the
 * default active signature and clear the handler. ClassFactory supplies one shared instance that
 * serves as the value converter.
 */
using System;
using System.Runtime.CompilerServices;

namespace Core
{
	[TypeInfoAttribute("SOAPSigner", 923, "")]
	public class SoapXadesSigner : SoapSigner
	{
		protected internal override void SetEventSink(object sink)
		{
			// The event sink slot is always cleared; events go through Listener, which is assigned
			// only when the sink implements IFormatEvents.
			base.EventSink = null;
			if (sink is IFormatEvents)
			{
				base.Listener = (sink as ISignatureValidationEvents2);
			}
		}

		protected internal override SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner()
		{
			SoapXadesSigner self = this;
			SoapSignatureSettings settings = (SoapSignatureSettings) self.NewSignature;
			// A level value passing neither helper check is rejected; one passing IsOne means no
			// XAdES signer is built and null is returned.
			if (!TspHelpers.IsOne(settings.AdesSignatureLevels) && !TspHelpers.IsAllowedChar(settings.AdesSignatureLevels))
			{
				ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES level");
			}
			if (TspHelpers.IsOne(settings.AdesSignatureLevels))
			{
				return null;
			}
			self.RebuildSigningChain(true);
			self.CopyStoragesToNative();
			SBXMLAdESIntf.TElXAdESSigner signer = new SBXMLAdESIntf.TElXAdESSigner(null);
			try
			{
				self.SetupXAdESSigner(signer, settings.DigestAlgorithmName);
			}
			catch (System.Exception)
			{
				// If setup throws, the new native signer is disposed before the exception is
				// rethrown, so a half-configured signer is not left behind.
				object disposable = signer;
				ValueUtilities.DisposeAndNull(ref disposable);
				signer = (SBXMLAdESIntf.TElXAdESSigner) disposable;
				throw;
			}
			// Intercept is raised with operation id 0, the component label plus
			// ".AfterPrepareSigner.XAdESSigner" as id, and the configured signer, before the
			// signer is returned.
			self.RaiseIntercept((0), self.Label + ".AfterPrepareSigner.XAdESSigner", signer);
			return signer;
		}

		protected internal override void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{
			SoapXadesSigner self = this;
			base.DoPrepareSignature(Signer);
			self.ApplyProfilePrepareSignature(Signer);
		}

		protected internal override void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{
			SoapXadesSigner self = this;
			base.DoBeforeSign(Signer);
			// Needs FSignatureHandler to be set already, because its XAdES processor is cast to a
			// signer and passed to the profile step after the signed-properties reference is set
			// up.
			self.SetupSignedPropsRef(Signer);
			self.ApplyProfileBeforeSign(Signer, ((SBXMLAdESIntf.TElXAdESSigner) self.FSignatureHandler.XAdESProcessor));
		}

		protected internal override void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{
			SoapXadesSigner self = this;
			base.DoAfterSign(Signer);
			self.ApplyProfileAfterSign(Signer);
		}

		protected internal override void RequestTimestampFromServer(string tsaUrl, string request, string[] response, bool[] handled)
		{
			// With no listener the request is dropped; otherwise the response and handled arrays
			// are passed on to FireTimestampRequest as given.
			if (base.Listener != null)
			{
				(base.Listener as IFormatEvents).FireTimestampRequest(tsaUrl, request, response, handled);
			}
		}

		public SoapSignatureSettings GetSettings()
		{
			// Returns the live settings object, the same one PrepareXAdESSigner reads, so edits to
			// it affect the next signature.
			return (SoapSignatureSettings) base.NewSignature;
		}

		public void SetSettings(SoapSignatureSettings settings)
		{
			// Copies into the existing settings object instead of replacing it, so references
			// obtained from GetSettings stay valid and see the new values.
			base.NewSignature.CopyFrom(settings);
		}

		/// <summary>
		/// Every new signer starts its default settings at signature level value 2.
		/// </summary>
		public SoapXadesSigner(object owner, object context) : base(owner, context)
		{
			((SoapSignatureSettings) this.NewSignature).SignatureLevelValue = 2;
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		[MethodInfoAttribute("Open")]
		public void Open()
		{
			SoapXadesSigner self = this;
			self.BeginOperation();
		}

		[MethodInfoAttribute("Close")]
		public void Close(bool commit)
		{
			SoapXadesSigner self = this;
			self.EndOperation(commit);
		}

		[MethodInfoAttribute("Timestamp")]
		public void Timestamp(string signatureLabel, int timestampType)
		{
			SoapXadesSigner self = this;
			// An empty TimestampHashOid stops the call before any operation begins.
			if (ValueUtilities.IsNullOrEmptyString(self.TimestampHashOid))
			{
				ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
			}
			self.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				// Cleared here; its value at the end decides whether EndOperation commits.
				self.ValidationDataAdded = false;
				self.BeginOperation();
				try
				{
					SoapSignatureSettings settings;
					SBXMLAdESIntf.TElXAdESVerifier verifier;
				 
					// The label is mapped with ToSequenceName and looked up in NewSignatures. The
					// same index then selects the message's signature handler, so both lists are
					// matched by position.
					int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}
					// Also rejects an index past the handlers; e.g. with three handlers, a label
					// found at index 3 fails with "Failed to load signature data".
					if ((index < 0) || (index >= self.FSOAPMessage.SignatureHandlerCount))
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
					self.ActiveNewSignature = NewSignatures.GetEntry(index);
					settings = ((SoapSignatureSettings) self.ActiveNewSignature);
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = self.FSOAPMessage[index];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ValueUtilities.ThrowWithCode(33554436, "Unsupported signature type");
					}
					self.FSignatureHandler = (handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
					verifier = ((SBXMLAdESIntf.TElXAdESVerifier) self.FSignatureHandler.XAdESProcessor);
					if (!StreamUtils.IsNotNull(verifier))
					{
						ValueUtilities.ThrowError("Unsupported signature type");
					}
					if (!TspHelpers.IsAllowedChar(settings.AdesSignatureLevels))
					{
						ValueUtilities.ThrowWithCode(1048579, "The signature is not a XAdES signature");
					}
					self.SetupXAdESVerifier(verifier);
					self.AddTimestamp(verifier, settings, timestampType);
					if (self.Flags > 1)
					{
						self.RefreshSignatureInfo(index);
					}
				}
				finally
				{
					// Runs even on failure. It commits only if ValidationDataAdded is true by now.
					// It then restores the default active signature and drops the handler so later
					// signing does not reuse them.
					self.EndOperation(self.ValidationDataAdded);
					self.ActiveNewSignature = self.NewSignature;
					self.FSignatureHandler = null;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				// Library errors pass through unchanged; any other exception is rethrown through
				// ThrowWithMessage with "Operation failed".
				throw;
			}
			catch (System.Exception e)
			{
				StreamUtils.ThrowWithMessage(e, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed as the Upgrade method. It follows the same lookup, checks and cleanup as
		/// Timestamp, without the timestamp-server check, and wraps the upgrade in copying storages
		/// to the native side.
		/// </summary>
		[MethodInfoAttribute("Upgrade")]
		public void Upgrade2(string signatureLabel, int toLevel)
		{
			SoapXadesSigner self = this;
			self.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				self.ValidationDataAdded = false;
				self.BeginOperation();
				try
				{
					SoapSignatureSettings settings;
					SBXMLAdESIntf.TElXAdESVerifier verifier;
				 
					int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}
					if ((index < 0) || (index >= self.FSOAPMessage.SignatureHandlerCount))
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
					self.ActiveNewSignature = NewSignatures.GetEntry(index);
					settings = ((SoapSignatureSettings) self.ActiveNewSignature);
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = self.FSOAPMessage[index];
						
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ValueUtilities.ThrowWithCode(33554436, "Unsupported signature type");
					}
					self.FSignatureHandler = (handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
					verifier = ((SBXMLAdESIntf.TElXAdESVerifier) self.FSignatureHandler.XAdESProcessor);
					if (!StreamUtils.IsNotNull(verifier))
					{
						ValueUtilities.ThrowError("Unsupported signature type");
					}
					if (!TspHelpers.IsAllowedChar(settings.AdesSignatureLevels))
					{
						ValueUtilities.ThrowWithCode(1048579, "The signature is not a XAdES signature");
					}
					self.SetupXAdESVerifier(verifier);
					self.CopyStoragesToNative();
					try
					{
						self.Upgrade(verifier, settings, toLevel);
					}
					finally
					{
						// Native storages are cleared whether or not Upgrade throws.
						self.ClearNativeStorages();
					}
					if (self.Flags > 1)
					{
						self.RefreshSignatureInfo(index);
					}
				}
				finally
				{
					self.EndOperation(self.ValidationDataAdded);
					self.ActiveNewSignature = self.NewSignature;
					self.FSignatureHandler = null;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception e)
			{
				StreamUtils.ThrowWithMessage(e, "Operation failed");
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			// Every instance returns the same shared factory object as its converter.
			return ClassFactory.Instance11;
		}

		public class ClassFactory : SoapSigner.SoapSignerFactory
		{
			public static readonly SoapXadesSigner.ClassFactory Instance11;

			protected internal ClassFactory()
			{
			}

			/// <summary>
			/// The static constructor creates the single Instance11 before the class is first used.
			/// </summary>
			static ClassFactory()
			{
				SoapXadesSigner.ClassFactory.Instance11 = new SoapXadesSigner.ClassFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(SoapXadesSigner);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new SoapXadesSigner(owner, context);
			}
		}
	}
}
