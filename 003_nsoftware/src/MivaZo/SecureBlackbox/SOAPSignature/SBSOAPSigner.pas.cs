/*
 * Settings object and signing component for SOAP message signatures. __SOAPSignatureSettings adds
 * a signature type, an actor and two security-token IDs to the inherited settings; it ties the
 * encoding to the chosen type and copies its fields in CloneFrom. __SOAPSigner hooks into the
 * processor's signing pipeline through overrides. PrepareSigner can build a XAdES signer, and
 * LoadSigner, AfterSigPrepared and AfterSigned then load, clean up and unload SOAP state in that
 * order. Timestamp and Upgrade open the document, find a signature by label, apply a XAdES
 * timestamp or form upgrade to it, and close again, passing FTransactionPrepared to IntClose.
 */
namespace MivaZo.SecureBlackbox.SOAPSignature
{
	using SecureBlackbox.Base;

	#pragma warning disable 1591

	[SettingsMapID("SOAPSignature", 926, "")]
	public class __SOAPSignatureSettings : SecureBlackbox.Base.TSBConfigurableObject
	{
		/// <summary>
		/// Held as 0, 1 or 2; SetSOAPSignatureType turns any other value into 0.
		/// </summary>
		protected internal int FSOAPSignatureType;
		protected internal string FActor;
		protected internal string FBinarySecurityTokenID;
		protected internal string FSecurityTokenReferenceID;

		/// <summary>
		/// Only the two token-ID names are added to the keywords the base class accepts.
		/// </summary>
		protected internal override bool IntIsConfigKeywordValid(string AName)
		{
			return (base.IntIsConfigKeywordValid(AName) || Sbutils.SameName(AName, "BinarySecurityTokenID") || Sbutils.SameName(AName, "SecurityTokenReferenceID"));
		}

		/// <summary>
		/// Names are matched with SameName. The IDs are stored as raw byte strings and converted on
		/// the way in and out.
		/// </summary>
		protected internal override string IntGetConfig(string AName)
		{
			if (Sbutils.SameName(AName, "BinarySecurityTokenID"))
				return TypesUtils.ClassUtils.Default().RawByteStringToStrConv(FBinarySecurityTokenID);
			else if (Sbutils.SameName(AName, "SecurityTokenReferenceID"))
				return TypesUtils.ClassUtils.Default().RawByteStringToStrConv(FSecurityTokenReferenceID);
			else
				return base.IntGetConfig(AName);
		}

		protected internal override void IntSetConfig(string AName, string AValue)
		{
			if (Sbutils.SameName(AName, "BinarySecurityTokenID"))
				FBinarySecurityTokenID = TypesUtils.ClassUtils.Default().StrToRawByteStringConv(AValue);
			else if (Sbutils.SameName(AName, "SecurityTokenReferenceID"))
				FSecurityTokenReferenceID = TypesUtils.ClassUtils.Default().StrToRawByteStringConv(AValue);
			else
				base.IntSetConfig(AName, AValue);
		}

		/// <summary>
		/// Must set the same defaults as the constructor, encoding 3 and type 0, or a reset object
		/// would differ from a new one.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FEncoding = 3;
			FSOAPSignatureType = 0;
			FActor = "";
			FBinarySecurityTokenID = "";
			FSecurityTokenReferenceID = "";
		}

		public override SecureBlackbox.Base.StringPersistable CreateInstance()
		{
			return new __SOAPSignatureSettings();
		}

		public override void CloneFrom(SecureBlackbox.Base.StringPersistable AOriginal)
		{
			// The type check comes first. Then the SOAP fields are copied, and base.CloneFrom
			// copies the inherited fields.
			if (!(AOriginal is __SOAPSignatureSettings))
				Sbutils.RaiseInvalidClass();
			FSOAPSignatureType = (AOriginal as __SOAPSignatureSettings).FSOAPSignatureType;
			FActor = (AOriginal as __SOAPSignatureSettings).FActor;
			FBinarySecurityTokenID = (AOriginal as __SOAPSignatureSettings).FBinarySecurityTokenID;
			FSecurityTokenReferenceID = (AOriginal as __SOAPSignatureSettings).FSecurityTokenReferenceID;
			base.CloneFrom(AOriginal);
		}

		public int GetSOAPSignatureType()
		{
			return FSOAPSignatureType;
		}

		public void SetSOAPSignatureType([MivazoAttributes.IntDomain("SOAPSignatureType")]int Value)
		{
			// Setting the current value returns early, leaving the encoding untouched.
			if (FSOAPSignatureType == Value)
				return;
			// Type 1 sets encoding 3 and type 2 sets encoding 1. Any other value sets type 0 and
			// keeps the encoding: for example, setting 2 and then 5 leaves type 0 with encoding 1.
			if (Value == 1)
			{
				FEncoding = 3;
				FSOAPSignatureType = Value;
			}
			else if (Value == 2)
			{
				FEncoding = 1;
				FSOAPSignatureType = Value;
			}
			else
				FSOAPSignatureType = 0;
		}

		public string GetActor()
		{
			return FActor;
		}

		public void SetActor(string Value)
		{
			FActor = Value;
		}

		public __SOAPSignatureSettings() : base()
		{
			FEncoding = 3;
			FSOAPSignatureType = 0;
			FActor = "";
			FBinarySecurityTokenID = "";
			FSecurityTokenReferenceID = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[MivazoAttributes.IntDomain("SOAPSignatureType")]
		public int SOAPSignatureType
		{
			get { return GetSOAPSignatureType(); }
			set { SetSOAPSignatureType(value); }
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Actor(string value)
		{
			SetActor(value);
		}
	}

	#pragma warning restore 1591

	[MapID("SOAPSigner", 923, "")]
	public class __SOAPSigner : __SOAPProcessor
	{
		protected override void SetMessage(object AMessage)
		{
			// FInput is cleared on every call; FMessage changes only for a __SOAPSignerMessage.
			FInput = null;
			if (AMessage is __SOAPSignerMessage)
				FMessage = (__SOAPSignerMessage)AMessage;
		}

		protected override SBXMLAdESIntf.TElXAdESSigner PrepareSigner()
		{
			__SOAPSigner _ = this;

			__SOAPSignatureSettings Sett = (__SOAPSignatureSettings)FSettings;

			// The form must be either "none" or a XAdES form. "None" returns null, so no XAdES
			// signer takes part.
			if (!SignatureUtils.IsXAdESNone(Sett.FXAdESForm) && !SignatureUtils.IsXAdES(Sett.FXAdESForm))
				Sbutils.ExceptionByCode(1048578, "Invalid XAdES level");

			if (SignatureUtils.IsXAdESNone(Sett.FXAdESForm))
				return null;

			// Reserving and entering the operation happen only when a XAdES signer is really
			// built.
			_.IntReserveProcedure(true);
			_.EnterOperation();

			SBXMLAdESIntf.TElXAdESSigner Result = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			try
			{
				_.IntSetupXAdESSigner(Result, Sett.FXAdESVersion);
			}
			catch (System.Exception)
			{
				// If setup fails, the half-built signer is released and the original exception is
				// rethrown.
				object Obj = Result;
				Sbutils.ReleaseObject(ref Obj);
				Result = (SBXMLAdESIntf.TElXAdESSigner)Obj;
				throw;
			}

			// Handlers of this event receive the configured signer before it is used.
			_.IntRaisePOEvent(0, FInstanceClassName + ".AfterPrepareSigner.XAdESSigner", Result);
			return Result;
		}

		protected override void LoadSigner(SBXMLSig.TElXMLSigner ASigner)
		{
			__SOAPSigner _ = this;

			base.LoadSigner(ASigner);

			// The SOAP-specific load runs after the base load.
			_.IntLoadSOAPSigner(ASigner);
		}

		protected override void AfterSigPrepared(SBXMLSig.TElXMLSigner ASigner)
		{
			__SOAPSigner _ = this;

			base.AfterSigPrepared(ASigner);

			// SOAP cleanup runs before the XAdES object from the current handler's processor is
			// added.
			_.IntCleanupSOAPSigner(ASigner);
			_.IntAddXAdESObject(ASigner, (SBXMLAdESIntf.TElXAdESSigner)FXMLHandler.XAdESProcessor);
		}

		protected override void AfterSigned(SBXMLSig.TElXMLSigner ASigner)
		{
			__SOAPSigner _ = this;

			base.AfterSigned(ASigner);

			// Unloading SOAP state runs after the base AfterSigned.
			_.IntUnloadSOAPSigner(ASigner);
		}

		protected override void DoTimestampRequest(string ATimeStampServer, string AHashAlgorithm, string[] ATargets, bool[] ADetachedTargets)
		{
			// With no message object set, timestamp requests are dropped.
			if (FMessage != null)
				(FMessage as __SOAPSignerMessage).FireTimestampRequest(ATimeStampServer, AHashAlgorithm, ATargets, ADetachedTargets);
		}

		public __SOAPSignatureSettings Configuration()
		{
			return (__SOAPSignatureSettings)FSettings;
		}

		/// <summary>
		/// After the base constructor has created FSettings, its signature kind is set to 2.
		/// </summary>
		public __SOAPSigner(object AOwner, object AParent) : base(AOwner, AParent)
		{
			((__SOAPSignatureSettings)FSettings).FSignatureKind = 2;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[MethodIsAction("Open")]
		public void Open()
		{
			__SOAPSigner _ = this;
			_.IntOpen();
		}

		[MethodIsAction("Close")]
		public void Close(bool ACheckResult)
		{
			__SOAPSigner tmp = this;
			tmp.IntClose(ACheckResult);
		}

		[MethodIsAction("Timestamp")]
		public void Timestamp(string ASigLabel, int ATimestampType)
		{
			__SOAPSigner _ = this;

			// A timestamp server is required before the document is even opened.
			if (Sbutils.IsEmptyStr(FTimestampServer))
				Sbutils.ExceptionByCode(1048578, "No timestamp server specified");

			FOutputBytes = Sbutils.EmptyBuffer();

			try
			{
				// Cleared so a value left over from an earlier operation cannot reach IntClose.
				FTransactionPrepared = false;
				_.IntOpen();

				try
				{
					// The label is normalized before lookup. The index must also be below the
					// handler count, because FSignatureList and FSignedXml are indexed alike.
					int i = FSignatureList.IndexOfName(SignatureUtils.NormalizeLabel(ASigLabel));
					if (i < 0)
						SignatureUtils.RaiseSignatureNotFound();
					if (i < 0 || i >= FSignedXml.SignatureHandlerCount)
						Sbutils.RaiseError("Failed to load signature data");

					FSignedInfo = FSignatureList.GetItem(i);

					__SOAPSignatureSettings Sig = (__SOAPSignatureSettings)FSignedInfo;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FSignedXml[i];

					// Only a base signature handler gives access to a XAdES processor.
					if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						Sbutils.ExceptionByCode(33554436, "Unsupported signature type");
					FXMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);

					SBXMLAdESIntf.TElXAdESVerifier W = (SBXMLAdESIntf.TElXAdESVerifier)FXMLHandler.XAdESProcessor;
					if (!CommonUtils.Assigned(W))
						Sbutils.RaiseError("Unsupported signature type");

					// A signature that is not XAdES is rejected even when its handler has a
					// processor.
					if (!SignatureUtils.IsXAdES(Sig.FXAdESForm))
						Sbutils.ExceptionByCode(1048579, "The signature is not a XAdES signature");

					_.IntLoadVerifier(W);

					_.IntProcessSettings(W, Sig, ATimestampType);

					if (FProcessorMode > 1)
						_.IntAddSignature(i);
				}
				finally
				{
					// Runs even on error: it closes with the flag, restores FSignedInfo to
					// FSettings and drops the handler, so later calls do not see this signature.
					_.IntClose(FTransactionPrepared);

					FSignedInfo = FSettings;
					FXMLHandler = null;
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

		[MethodIsAction("Upgrade")]
		public void Upgrade(string ASigLabel, int AToForm)
		{
			__SOAPSigner _ = this;

			// Output bytes are emptied first so a failed upgrade leaves no stale result.
			FOutputBytes = Sbutils.EmptyBuffer();

			try
			{
				FTransactionPrepared = false;
				_.IntOpen();

				try
				{
					int i = FSignatureList.IndexOfName(SignatureUtils.NormalizeLabel(ASigLabel));
					if (i < 0)
						SignatureUtils.RaiseSignatureNotFound();
					if (i < 0 || i >= FSignedXml.SignatureHandlerCount)
						Sbutils.RaiseError("Failed to load signature data");

					FSignedInfo = FSignatureList.GetItem(i);

					__SOAPSignatureSettings Sig = (__SOAPSignatureSettings)FSignedInfo;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FSignedXml[i];

					if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
						Sbutils.ExceptionByCode(33554436, "Unsupported signature type");
					FXMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);

					SBXMLAdESIntf.TElXAdESVerifier W1 = (SBXMLAdESIntf.TElXAdESVerifier)FXMLHandler.XAdESProcessor;
					if (!CommonUtils.Assigned(W1))
						Sbutils.RaiseError("Unsupported signature type");

					if (!SignatureUtils.IsXAdES(Sig.FXAdESForm))
						Sbutils.ExceptionByCode(1048579, "The signature is not a XAdES signature");

					_.IntLoadVerifier(W1);

					_.EnterOperation();
					try
					{
						_.IntProcessSettingsUpgrade(W1, Sig, AToForm);
					}
					finally
					{
						// LeaveOperation in finally keeps the enter/leave pair balanced when the
						// upgrade throws.
						_.LeaveOperation();
					}

					if (FProcessorMode > 1)
						_.IntAddSignature(i);
				}
				finally
				{
					_.IntClose(FTransactionPrepared);

					FSignedInfo = FSettings;
					FXMLHandler = null;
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

		/// <summary>
		/// Only ClassType and InitInstance are overridden; the rest comes from the processor's
		/// class utils.
		/// </summary>
		public class __CDClassUtils_Impl : __SOAPProcessor.__ProcessorClassUtils
		{
			internal static readonly __CDClassUtils_Impl __CDClassInstanceInstance__;

			public override System.Type ClassType()
			{
				return typeof(__SOAPSigner);
			}

			static __CDClassUtils_Impl()
			{
				__CDClassInstanceInstance__ = new __CDClassUtils_Impl();
			}

			public override object InitInstance(object AOwner, object AParent)
			{
				return new __SOAPSigner(AOwner, AParent);
			}
		}
	}
}
