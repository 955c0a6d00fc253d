/*
 * Read-only SOAP signature verifier built on the shared signature processor. Verify loads the
 * document when FProcessorMode is 0 and runs each signature handler through IntProcessSignature,
 * with FHasSignatures recording whether any exist. GetSignedData writes the data of one reference
 * of a labelled signature to the configured output. Unsign removes one labelled signature or, for
 * an empty label, all of them. FProcessorMode counts nesting: Verify raises it around its loop and
 * lowers it afterwards.
 */
namespace MivaZo.SecureBlackbox.SOAPSignature
{
	using SecureBlackbox.Base;

	[MapID("SOAPVerifier", 924, "")]
	public class __SOAPVerifier : __SOAPSignatureProcessor
	{
		public __SOAPVerifier(object AOwner, object AParent) : base(AOwner, AParent)
		{
			if (AOwner is __SOAPVerifierMessage)
				FMessage = (__SOAPVerifierMessage)AOwner;
			FInstanceClassName = "SOAPVerifier";
			// Set after the base constructor, so it overrides whatever the base set.
			FReadOnly = true;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[MethodIsAction("Open")]
		public void Open()
		{
			__SOAPVerifier _ = this;
			_.IntOpen();
		}

		[MethodIsAction("Close")]
		public void Close(bool ACheckResult)
		{
			__SOAPVerifier tmp = this;
			tmp.IntClose(ACheckResult);
		}

		[MethodIsAction("GetSignedData")]
		public void GetSignedData(string ASigLabel, int ATargetIndex)
		{
			__SOAPVerifier _ = this;

			FOutputBytes = Sbutils.EmptyBuffer();

			try
			{
				_.IntOpen();

				try
				{
					int i = FSignatureList.IndexOfName(SignatureUtils.NormalizeLabel(ASigLabel));
					// The label lookup raises when nothing matches; the check below also rejects
					// indexes past the handler count.
					if (i < 0)
						SignatureUtils.RaiseSignatureNotFound();

					if (i >= FSignedXml.SignatureHandlerCount)
						Sbutils.RaiseError("Failed to load signature data");

					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FSignedXml[i];

					if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						Sbutils.ExceptionByCode(33554436, "Unsupported signature type");

					SBXMLSOAP.TElXMLSOAPBaseSignatureHandler Sig = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);

					// With two references, only indexes 0 and 1 are accepted.
					if (ATargetIndex < 0 || ATargetIndex >= Sig.References.Count)
						Sbutils.RaiseError("Index out of bounds");

					SBXMLSec.TElXMLReference Ref = Sig.References[ATargetIndex];

					// The referenced data goes to SaveOutput together with the output file, stream
					// and options, and the returned bytes are kept in FOutputBytes.
					FOutputBytes = CommonUtils.SaveOutput(Ref.GetReferencedData(1), FOutputFile, FOutputStream, FOutputOptions);
				}
				finally
				{
					FProcessorMode--;
				}
			}
			catch (ESBException)
			{
				throw;
			}
			catch (System.Exception E)
			{
				CommonUtils.TranslateAndRethrowException(E, "Operation failed");
			}
		}

		[MethodIsAction("Verify")]
		public void Verify()
		{
			__SOAPVerifier _ = this;
			FHasSignatures = false;

			// Only the outermost call loads the document and fires the pre-processing events; a
			// nested call reuses what is already loaded.
			if (FProcessorMode == 0)
			{
				_.IntOpenTransaction();
				try
				{
					_.IntLoadTransaction();

					_.IntCallPreProcessingEvents();
				}
				catch (ESBException)
				{
					throw;
				}
				catch (System.Exception E)
				{
					CommonUtils.TranslateAndRethrowException(E, "Failed to load the file");
				}
			}

			FProcessorMode++;
			try
			{
				// Read before the loop; a document with no handlers leaves FHasSignatures false
				// and runs no iterations.
				FHasSignatures = FSignedXml.SignatureHandlerCount > 0;
				int Count = FSignedXml.SignatureHandlerCount;
				for (int i = 0; i < Count; i++)
					_.IntProcessSignature(i);
			}
			finally
			{
				FProcessorMode--;
				_.LeaveOperation();
			}
		}

		[MethodIsAction("Unsign")]
		public void Unsign(string ASigLabel)
		{
			__SOAPVerifier _ = this;

			FOutputBytes = Sbutils.EmptyBuffer();

			try
			{
				bool Succeeded = false;
				_.IntOpen();

				try
				{
					int i;
					// An empty label means every signature and is coded as -1, which the bounds
					// check below allows.
					if (Sbutils.IsEmptyStr(ASigLabel))
						i = -1;
					else
					{
						i = FSignatureList.IndexOfName(SignatureUtils.NormalizeLabel(ASigLabel));
						if (i < 0)
							SignatureUtils.RaiseSignatureNotFound();
					}

					if (i < -1 || i >= FSignedXml.SignatureHandlerCount)
						Sbutils.RaiseError("Failed to load signature data");

					if (i >= 0)
					{
						FSignedXml.RemoveSignature(i);
					}
					else
					{
						// Removes from the end so the remaining indexes stay valid while the count
						// shrinks.
						while (true)
						{
							if (FSignedXml.SignatureHandlerCount <= 0)
								break;

							FSignedXml.RemoveSignature(FSignedXml.SignatureHandlerCount - 1);
						}
					}

					if (FProcessorMode > 1)
						_.IntLoadTransaction();

					// Set only after removal and any reload succeeded, so IntClose receives false
					// whenever a step threw.
					Succeeded = true;
				}
				finally
				{
					_.IntClose(Succeeded);
				}
			}
			catch (ESBException)
			{
				throw;
			}
			catch (System.Exception E)
			{
				CommonUtils.TranslateAndRethrowException(E, "Operation failed");
			}
		}

		public override TypesUtils.ClassUtils GetClassInfo()
		{
			return __CDClassUtils_Impl.__CDClassInstanceInstance__;
		}

		public class __CDClassUtils_Impl : __SOAPSignatureProcessor.__SignatureProcessorClassUtils
		{
			internal static readonly __CDClassUtils_Impl __CDClassInstanceInstance__;

			public override System.Type ClassType()
			{
				return typeof(__SOAPVerifier);
			}

			static __CDClassUtils_Impl()
			{
				__CDClassInstanceInstance__ = new __CDClassUtils_Impl();
			}

			public override object InitInstance(object AOwner, object AParent)
			{
				return new __SOAPVerifier(AOwner, AParent);
			}
		}
	}
}
