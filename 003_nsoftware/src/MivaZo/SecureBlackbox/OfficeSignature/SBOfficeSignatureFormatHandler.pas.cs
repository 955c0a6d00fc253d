/*
 * Base component that opens an Office document for signature work. Input comes from a file name, a
 * caller's stream or a byte array. IntOpen checks these inputs, opens a TElOfficeDocument over the
 * chosen one and keeps it in FDocument until IntClose closes and releases it. A stream the
 * component builds itself is tracked in FDocStream and released on failure or close, while the
 * caller's stream is left alone. Config names starting with SignatureLine, and TempPath, are
 * handled here; all other names go to the base class.
 */
namespace MivaZo.SecureBlackbox.OfficeSignature
{
	using SecureBlackbox.Base;

	#pragma warning disable 1591

	/// <summary>
	/// These empty classes only name value domains; OfficeDocumentFormat is the domain used by the
	/// IntDomain attribute on the property below.
	/// </summary>
	[EnumDomain("OfficeDocumentFormat")]
	public class OfficeDocumentFormat
	{
	}

	[EnumDomain("OfficeSignatureType")]
	public class OfficeSignatureType
	{
	}

	[EnumDomain("OfficeEncryptionType")]
	public class OfficeEncryptionType
	{
	}

	#pragma warning restore 1591

	/// <summary>
	/// Typed collection of signed parts: NewInstance and NewItem produce this collection type and
	/// its item type for the base class.
	/// </summary>
	[CollectionMapping("OfficeSignedPartList", "OfficeSignedPart")]
	public class __ElOfficeSignedPartCollection : SecureBlackbox.Base.TElCollectionBase, System.Collections.IList
	{
		public override SecureBlackbox.Base.TElCollectionBase NewInstance()
		{
			return new __ElOfficeSignedPartCollection();
		}

		public override SecureBlackbox.Base.StringPersistable NewItem()
		{
			return new __ElOfficeSignedPart();
		}

		public __ElOfficeSignedPart GetItem(int Index)
		{
			__ElOfficeSignedPartCollection _ = this;
			return (__ElOfficeSignedPart)_.ItemImpl(Index);
		}

		public __ElOfficeSignedPartCollection() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(SecureBlackbox.Base.TElCollectionBase ACollection)
		{
			// Assigning from any other collection class raises an invalid-class error before the
			// base copy starts.
			if (!(ACollection is __ElOfficeSignedPartCollection))
				Sbutils.RaiseInvalidClass();
			base.Assign(ACollection);
		}
	}

	public class __OfficeSignatureFormatHandler : SecureBlackbox.Base.TSBComponentBase
	{
		protected SBOffice.TElOfficeDocument FDocument;
		protected System.IO.Stream FDocStream;
		protected string FInput;
		protected byte[] FByteInput;
		protected System.IO.Stream FInputStream;
		protected string FTempPath;

		/// <summary>
		/// Releases an open document and clears all inputs and the temp path; the streams are only
		/// dropped, not released.
		/// </summary>
		private void InitFields()
		{
			if (FDocument != null)
			{
				object Obj = FDocument;
				Sbutils.ReleaseObject(ref Obj);
				FDocument = (SBOffice.TElOfficeDocument)Obj;
			}

			FInput = "";
			FByteInput = null;
			FInputStream = null;
			FDocStream = null;
			FTempPath = "";
		}

		protected void IntOpen()
		{
			// At least one source is required, and a file name together with a stream is rejected.
			// A file name plus a byte array passes, and the file wins because of the order of the
			// checks below.
			if (Sbutils.IsEmptyStr(FInput) && FInputStream == null && (FByteInput == null || FByteInput.Length == 0))
				Sbutils.ExceptionByCode(1048578, "Neither input filename nor an input stream have been provided");
			if (!Sbutils.IsEmptyStr(FInput) && FInputStream != null)
				Sbutils.ExceptionByCode(1048578, "Either input filename or input stream should be specified, but not both");
			// A missing file is reported before any document object is created.
			if (!Sbutils.IsEmptyStr(FInput) && !System.IO.File.Exists(FInput))
				Sbutils.ExceptionByCode(24117249, "The input file does not exist");
			FDocument = new SBOffice.TElOfficeDocument();
			try
			{
				if (!Sbutils.IsEmptyStr(FInput))
					FDocument.Open(FInput, true);
				else
				{
					// A byte array is wrapped in a new memory stream that this component owns. A
					// caller's stream is used directly and is never released here.
					if (FInputStream == null)
						FDocStream = CommonUtils.CreateMemoryStream(FByteInput);
					else
						FDocStream = FInputStream;
					FDocument.Open(FDocStream, false, true);
				}
			}
			catch (System.Exception E)
			{
				// On failure the document is released, and the stream is released only if the
				// component made it. The error is then rethrown with a load-failure message.
				object Obj = FDocument;
				Sbutils.ReleaseObject(ref Obj);
				FDocument = (SBOffice.TElOfficeDocument)Obj;
				if (FDocStream != null && FDocStream != FInputStream)
				{
					Obj = FDocStream;
					Sbutils.ReleaseObject(ref Obj);
					FDocStream = (System.IO.Stream)Obj;
					FDocStream = null;
				}
				CommonUtils.TranslateAndRethrowException(E, "Failed to load the Office file");
			}
		}

		/// <summary>
		/// Needs a successful IntOpen. Close runs inside try so the release steps in finally run
		/// even if Close throws.
		/// </summary>
		protected void IntClose()
		{
			try
			{
				FDocument.Close();
			}
			finally
			{
				object Obj = FDocument;
				Sbutils.ReleaseObject(ref Obj);
				FDocument = (SBOffice.TElOfficeDocument)Obj;
				if (FDocStream != null && FDocStream != FInputStream)
				{
					Obj = FDocStream;
					Sbutils.ReleaseObject(ref Obj);
					FDocStream = (System.IO.Stream)Obj;
					FDocStream = null;
				}
			}
		}

		public string GetInput()
		{
			return FInput;
		}

		public void SetInput(string Value)
		{
			FInput = Value;
		}

		public System.IO.Stream GetInputStream()
		{
			return FInputStream;
		}

		public void SetInputStream(System.IO.Stream Value)
		{
			FInputStream = Value;
		}

		public byte[] GetByteInput()
		{
			return FByteInput;
		}

		public void SetByteInput(byte[] Value)
		{
			FByteInput = Sbutils.CheckEmptyBuffer(Value);
		}

		/// <summary>
		/// Reads from FDocument, so the format is meaningful only while a document is open.
		/// </summary>
		public int GetOfficeDocumentFormat()
		{
			return OfficeSignatureUtils.GetDocumentFormat(FDocument);
		}

		public string GetOfficeFriendlyFormat()
		{
			return OfficeSignatureUtils.GetDocumentFriendlyFormat(FDocument);
		}

		protected override string IntGetConfig(string AName)
		{
			// Any name starting with SignatureLine is passed whole to GetSignatureLine, which
			// reads from the open document.
			if (SBStrUtils.__Global.StringStartsWith(AName, "SignatureLine", true))
				return OfficeSignatureUtils.GetSignatureLine(FDocument, AName);
			else if (SBStrUtils.__Global.StringEquals(AName, "TempPath", true))
				return GetClassInfo().RawByteStringToStrConv(FTempPath);
			else
				return base.IntGetConfig(AName);
		}

		protected override void IntSetConfig(string AName, string AValue)
		{
			// TempPath is stored as a raw byte string and converted back in IntGetConfig.
			if (SBStrUtils.__Global.StringEquals(AName, "TempPath", true))
				FTempPath = GetClassInfo().StrToRawByteStringConv(AValue);
			else
				base.IntSetConfig(AName, AValue);
		}

		protected override void Reset()
		{
			__OfficeSignatureFormatHandler _ = this;
			base.Reset();
			_.InitFields();
		}

		public __OfficeSignatureFormatHandler(object AOwner, object AParent) : base(AOwner, AParent)
		{
			__OfficeSignatureFormatHandler _ = this;
			FDocument = null;
			_.InitFields();

			// Office security initialization runs on every construction, after the fields are set.
			SBOfficeSecurity.__Global.Initialize();
		}

		public override void Destroy()
		{
			// Only the document is released; a caller's input stream is left to the caller.
			object Obj = FDocument;
			Sbutils.ReleaseObject(ref Obj);
			FDocument = (SBOffice.TElOfficeDocument)Obj;

			base.Destroy();
		}

		[MivazoAttributes.IntDomain("OfficeDocumentFormat")]
		public int OfficeDocumentFormat { get { return GetOfficeDocumentFormat(); } }

		public override TypesUtils.ClassUtils GetClassInfo()
		{
			return __CDClassUtils_Impl.__CDClassInstanceInstance__;
		}

		public class __CDClassUtils_Impl : __ClassUtils
		{
			internal static readonly __CDClassUtils_Impl __CDClassInstanceInstance__;

			public override System.Type ClassType()
			{
				return typeof(__OfficeSignatureFormatHandler);
			}

			static __CDClassUtils_Impl()
			{
				__CDClassInstanceInstance__ = new __CDClassUtils_Impl();
			}

			public override object InitInstance(object AOwner, object AParent)
			{
				return new __OfficeSignatureFormatHandler(AOwner, AParent);
			}

			public override void RegisterClass()
			{
				base.RegisterClass();
			}

			public override void UnregisterClass()
			{
				base.UnregisterClass();
			}
		}
	}
}
