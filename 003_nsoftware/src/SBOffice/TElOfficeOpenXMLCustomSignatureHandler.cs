using System;
using System.Collections.Generic;
using SBOfficeCommon;
using SBOfficePackage;

namespace SBOffice
{
	/// <summary>The base of the office signature handlers (absent from the first commit; named by the document and the
	/// engines).</summary>
	public abstract class TElOfficeCustomSignatureHandler : TElOfficeCustomSecurityHandler
	{
		public TElOfficeCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public new abstract class MetaClass : TElOfficeCustomSecurityHandler.MetaClass
		{
		}
	}

	/// <summary>
	/// The base of the Open XML package signature handlers (absent from the first commit), written from its callers (the
	/// first-commit base/XPS handlers and TElOfficeOpenXMLPackage/Document): the package, origin part and signature part
	/// a handler is bound to, its calculated state (a handler loaded from a signature part is calculated), and the
	/// signature view (signature line) it is attached to.
	/// </summary>
	public abstract class TElOfficeOpenXMLCustomSignatureHandler : TElOfficeCustomSignatureHandler
	{
		protected internal TElOfficePackage FPackage;
		protected internal TElOfficePackagePart FOriginPart;
		protected internal TElOfficePackagePart FSignaturePart;
		protected internal TElOfficeOpenXMLSignatureView FSignatureView;
		protected internal bool FCalculated;

		public TElOfficeOpenXMLCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public bool IsCalculated { get { return FCalculated; } }

		public TElOfficePackage Package { get { return FPackage; } }

		public TElOfficePackagePart SignaturePart { get { return FSignaturePart; } }

		public override void Reset()
		{
			FSignaturePart = null;
			FCalculated = false;
		}

		/// <summary>A handler read from a signature part is bound to that part's package and is calculated.</summary>
		protected internal virtual void LoadFromPart(TElOfficePackagePart Part)
		{
			Reset();
			FSignaturePart = Part;
			FPackage = Part.FPackage;
			FCalculated = true;
		}

		protected internal virtual bool IsSignatureTypeSupported(string RelType, TSBOfficeDocumentFormat DocumentFormat)
		{
			return false;
		}

		protected internal virtual void AttachToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
		{
			FSignatureView = ASignatureView;
		}

		protected internal virtual void DetachFromSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
		{
			FSignatureView = null;
		}

		protected internal virtual bool IsAttachedToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
		{
			return false;
		}

		public virtual void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			throw new EElOfficeError(733202, "Unsupported signature handler: " + GetName());
		}

		public new abstract class MetaClass : TElOfficeCustomSignatureHandler.MetaClass
		{
		}
	}

	/// <summary>A signature part of a type no registered handler takes (absent from the first commit): listed, not
	/// validated.</summary>
	public class TElOfficeOpenXMLUnsupportedSignatureHandler : TElOfficeOpenXMLCustomSignatureHandler
	{
		public TElOfficeOpenXMLUnsupportedSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "Unsupported"; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { return new TElOfficeOpenXMLUnsupportedSignatureHandler(null); }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeError(733202, "Unsupported signature handler: " + GetName()); }
	}

	/// <summary>A signature part its handler failed to load (absent from the first commit): the load error is kept.</summary>
	public class TElOfficeOpenXMLInvalidSignatureHandler : TElOfficeOpenXMLUnsupportedSignatureHandler
	{
		protected internal string FErrorMessage = "";

		public TElOfficeOpenXMLInvalidSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string ErrorMessage { get { return FErrorMessage; } }

		public override string GetName() { return "Invalid"; }
	}

	/// <summary>A signature line of an Open XML document (absent from the first commit): the o:signatureline settings
	/// the document reads; a signature handler may be attached to it.</summary>
	public class TElOfficeOpenXMLSignatureLine : TElOfficeOpenXMLSignatureView
	{
		protected internal string FID = "";
		protected internal string FAdditionalSignatureInfo = "";
		protected internal bool FAllowComments;
		protected internal bool FShowSignDate = true;
		protected internal string FSignatureProviderId = "";
		protected internal string FSignatureProviderUrl = "";
		protected internal string FSigningInstructions = "";
		protected internal string FSuggestedSigner = "";
		protected internal string FSuggestedSigner2 = "";
		protected internal string FSuggestedSignerEmail = "";
		protected internal string FImageDataID = "";

		public TElOfficeOpenXMLSignatureLine(TElOfficeOpenXMLPackage APackage) : base(APackage) { }

		public string ID { get { return FID; } }
	}

	/// <summary>The unit's functions named by the Open XML package (absent from the first commit): the handler class
	/// registry a loaded signature's handler is chosen from, and the trial tick counter.</summary>
	public partial class __Global
	{
		static readonly List<TElOfficeCustomSecurityHandler.MetaClass> FSignatureHandlerClasses = new List<TElOfficeCustomSecurityHandler.MetaClass>();

		internal static long G_TickCounter;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		public static void RegisterSignatureHandler(TElOfficeCustomSecurityHandler.MetaClass HandlerClass)
		{
			lock (FSignatureHandlerClasses)
			{
				if (FSignatureHandlerClasses.IndexOf(HandlerClass) < 0)
					FSignatureHandlerClasses.Add(HandlerClass);
			}
		}

		/// <summary>A new handler of the first registered Open XML class taking the relationship type in this document
		/// format; null when none does.</summary>
		public static TElOfficeOpenXMLCustomSignatureHandler GetOpenXMLSignatureHandler(string RelType, TSBOfficeDocumentFormat DocumentFormat)
		{
			lock (FSignatureHandlerClasses)
			{
				foreach (TElOfficeCustomSecurityHandler.MetaClass C in FSignatureHandlerClasses)
				{
					TElOfficeOpenXMLCustomSignatureHandler H = C.@new(null) as TElOfficeOpenXMLCustomSignatureHandler;
					if (H != null && H.IsSignatureTypeSupported(RelType, DocumentFormat))
						return H;
				}
			}
			return null;
		}
	}
}
