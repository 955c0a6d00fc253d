/*
 * Signs office documents with XAdES through a component built on OfficeSigner3, and adds Timestamp
 * and Upgrade operations for a signature already in the document. Both operations follow the same
 * order. They clear the signing data, bind the stores, reset ValidationDataAdded and open a
 * session. Then they find the signature by label, check the index and the verifier, set up the
 * verifier and do the work. The handler is written back only when validation data was added. Last,
 * they close the session, saving only in that case, and restore ActiveNewSignature. Events go to a
 * Listener set by AssignSigner, and the nested factory singleton also serves as the value
 * converter.
 */
using System;
namespace Core
{
	[TypeInfoAttribute("OfficeSigner", 4355, "")]
	public class OfficeSigner2 : OfficeSigner3
	{
		protected internal override void AssignSigner(object handler)
		{
			// The external signer is always cleared, but Listener changes only when handler
			// implements IDocumentSigningEvents; the "as" cast leaves it null if handler lacks
			// ISignatureValidationEvents2.
			ExternalSigner = null;
			if (handler is IDocumentSigningEvents)
			{
				Listener = (object)(IDocumentSigningEvents)handler as ISignatureValidationEvents2;
			}
		}
		
		protected internal override SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner()
		{
			OfficeSigner2 signer = this;
			OfficeSignatureCore signature = (OfficeSignatureCore)(object)NewSignature;
			// Levels that pass neither TspHelpers check fail here with code 1048578; levels
			// passing IsOne return null below, so no XAdES signer is built.
			if (!TspHelpers.IsOne(signature.AdesSignatureLevels) && !TspHelpers.IsAllowedChar(signature.AdesSignatureLevels))
			{
				ValueUtilities.ThrowWithCode(1048578, "Invalid XAdES level");
			}
			SBXMLAdESIntf.TElXAdESSigner xadesSigner;
			if (TspHelpers.IsOne(signature.AdesSignatureLevels))
			{
				xadesSigner = null;
				return xadesSigner;
			}
			// The signing chain is rebuilt and storages copied to native before the XAdES signer
			// is created and set up.
			signer.RebuildSigningChain(true);
			signer.CopyStoragesToNative();
			xadesSigner = new SBXMLAdESIntf.TElXAdESSigner((SBBaseClasses.Component)null);
			try
			{
				signer.SetupXAdESSigner(xadesSigner, signature.DigestAlgorithmName);
			}
			catch (Exception)
			{
				object temp = xadesSigner;
				ValueUtilities.DisposeAndNull(ref temp);
				xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)temp;
				throw;
			}
			// Handlers registered for Label + ".AfterPrepareSigner.XAdESSigner" see the configured
			// signer before it is returned.
			signer.RaiseIntercept(0, Label + ".AfterPrepareSigner.XAdESSigner", xadesSigner);
			return xadesSigner;
		}
		
		protected internal override void OnDocumentLoaded(bool[] args)
		{
			// Nothing is raised when no listener is set; args, reply and handled are arrays, so
			// elements a handler changes are visible to the caller afterwards.
			if (Listener != null)
			{
				((object)Listener as IDocumentSigningEvents).FireDocumentLoaded(args);
			}
		}
		
		protected internal override void RequestTimestampFromServer(string url, string digest, string[] reply, bool[] handled)
		{
			if (Listener != null)
			{
				((object)Listener as IDocumentSigningEvents).FireTimestampRequest(url, digest, reply, handled);
			}
		}
		
		public class OfficeSignerFactory : OfficeSigner3.OfficeSignerFactory
		{
			/// <summary>
			/// Single shared factory, created once by the static constructor and returned by
			/// GetConverter.
			/// </summary>
			public static readonly OfficeSigner2.OfficeSignerFactory Instance61;
			
			protected internal OfficeSignerFactory()
			{
			}
			
			static OfficeSignerFactory()
			{
				Instance61 = new OfficeSigner2.OfficeSignerFactory();
			}
			
			public override System.Type GetComponentType()
			{
				return typeof(OfficeSigner2);
			}
			
			public override object CreateComponent(object owner, object context)
			{
				return new OfficeSigner2(owner, context);
			}
		}
		
		public OfficeSignatureCore GetSignatureCore()
		{
			OfficeSignatureCore signature = (OfficeSignatureCore)(object)NewSignature;
			return signature;
		}
		
		public void SetSignatureCore(OfficeSignatureCore value)
		{
			// The values are copied into the existing NewSignature instead of replacing it, so
			// GetSignatureCore and Signature keep returning the same object.
			NewSignature.CopyFrom(value);
		}
		
		public OfficeSigner2(object owner, object context) : base(owner, context)
		{
			// The new signature starts with SignatureLevelValue set to 6.
			Label = "OfficeSigner";
			((OfficeSignatureCore)(object)NewSignature).SignatureLevelValue = 6;
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		[MethodInfoAttribute("Open")]
		public void Open()
		{
			OfficeSigner2 signer = this;
			signer.BeginComponentSession(true);
		}
		
		[MethodInfoAttribute("Close")]
		public void Close(bool save)
		{
			OfficeSigner2 signer = this;
			signer.EndSession(save);
		}
		
		[MethodInfoAttribute("Timestamp")]
		public void Timestamp(string sigLabel, int timestampType)
		{
			OfficeSigner2 signer = this;
			// The timestamp hash setting is checked before any state is changed or a session
			// opened.
			if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
			{
				ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
			}
			try
			{
				SigningData = ValueUtilities.EmptyBytes();
				((OfficeSignatureComponent)(object)this).BindActiveStores();
				ValidationDataAdded = false;
				bool updated = false;
				signer.BeginComponentSession(true);
				try
				{
					// A label that is not found raises an invalid-label error; an index past
					// FDocument's handler count also fails, because the entry list and the
					// document's handlers are indexed alike.
					int index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(sigLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}
					if (index < 0 || index >= FDocument.SignatureHandlerCount)
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
					ActiveNewSignature = NewSignatures.GetEntry(index);
					OfficeSignatureCore signature = (OfficeSignatureCore)(object)ActiveNewSignature;
					SBOffice.TElOfficeCustomSignatureHandler handler = FDocument[index];
					SBXMLAdESIntf.TElXAdESVerifier verifier = signer.GetXAdESVerifier(handler);
					if (!StreamUtils.IsNotNull(verifier))
					{
						ValueUtilities.ThrowError("Unsupported signature type");
					}
					// Only signatures whose levels pass IsAllowedChar can be timestamped; others
					// fail with code 1048579.
					if (!TspHelpers.IsAllowedChar(signature.AdesSignatureLevels))
					{
						ValueUtilities.ThrowWithCode(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(verifier);
					signer.AddTimestamp(verifier, signature, timestampType);
					// The handler is updated only when the timestamp added validation data, and
					// updated tells EndSession whether to save.
					if (ValidationDataAdded)
					{
						signer.UpdateSignature(handler);
						updated = true;
					}
					// When OpenDepth is above 1, the signature at this index is refreshed before
					// the session closes.
					if (OpenDepth > 1)
					{
						signer.RefreshXAdESSignature(index);
					}
				}
				finally
				{
					signer.EndSession(updated);
					// Runs even when the operation fails, so later calls again work on
					// NewSignature rather than on the entry chosen here.
					ActiveNewSignature = NewSignature;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				// Library errors pass through unchanged; any other exception is rethrown by
				// ThrowWithMessage with "Operation failed".
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		
		[MethodInfoAttribute("Upgrade")]
		public void Upgrade3(string sigLabel, int toLevel)
		{
			OfficeSigner2 signer = this;
			try
			{
				SigningData = ValueUtilities.EmptyBytes();
				((OfficeSignatureComponent)(object)this).BindActiveStores();
				ValidationDataAdded = false;
				bool updated = false;
				signer.BeginComponentSession(true);
				try
				{
					int index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(sigLabel));
					if (index < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}
					if (index < 0 || index >= FDocument.SignatureHandlerCount)
					{
						ValueUtilities.ThrowError("Failed to load signature data");
					}
					ActiveNewSignature = NewSignatures.GetEntry(index);
					OfficeSignatureCore signature = (OfficeSignatureCore)(object)ActiveNewSignature;
					SBOffice.TElOfficeCustomSignatureHandler handler = FDocument[index];
					SBXMLAdESIntf.TElXAdESVerifier verifier = signer.GetXAdESVerifier(handler);
					if (!StreamUtils.IsNotNull(verifier))
					{
						ValueUtilities.ThrowError("Unsupported signature type");
					}
					if (!TspHelpers.IsAllowedChar(signature.AdesSignatureLevels))
					{
						ValueUtilities.ThrowWithCode(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(verifier);
					// Unlike Timestamp, Upgrade copies storages to native form and clears them in
					// a finally block, so they are cleared even if Upgrade throws.
					signer.CopyStoragesToNative();
					try
					{
						signer.Upgrade(verifier, signature, toLevel);
					}
					finally
					{
						signer.ClearNativeStorages();
					}
					if (ValidationDataAdded)
					{
						signer.UpdateSignature(handler);
						updated = true;
					}
					if (OpenDepth > 1)
					{
						signer.RefreshXAdESSignature(index);
					}
				}
				finally
				{
					signer.EndSession(updated);
					ActiveNewSignature = NewSignature;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		
		public OfficeSignatureCore Signature
		{
			get
			{
				OfficeSigner2 signer = this;
				return signer.GetSignatureCore();
			}
		}
		
		public override ComponentBase.ValueConverter GetConverter()
		{
			// The factory singleton doubles as the value converter for this component.
			return OfficeSigner2.OfficeSignerFactory.Instance61;
		}
	}
}
