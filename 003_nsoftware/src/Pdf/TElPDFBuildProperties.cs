/*
 * Groups four sets of build data (application, filter, public-security handler and SigQ) and
 * converts them to and from a PDF dictionary. CreateDict writes the keys Filter, PubSec, App and
 * SigQ only for parts that are not empty. LoadFromDict clears everything first, then reads back
 * each key that holds a dictionary. The constructor creates all four parts, Destroy frees them,
 * and the Set methods write straight into them.
 */
using System;

namespace Pdf
{
	public class TElPDFBuildProperties : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElPDFApplicationBuildData FApplication;
		
		protected internal TElPDFBuildData FFilter;
		
		protected internal TElPDFBuildData FPubSec;
		
		protected internal TElPDFSigQBuildData FSigQ;
		
		/// <summary>
		/// The dictionary belongs to the document's PDF file. When every part is empty it comes
		/// back empty rather than null, so callers that want to leave it out should test IsEmpty
		/// first.
		/// </summary>
		protected internal SBPDFCore.TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			SBPDFCore.TElPDFDictionary result = new SBPDFCore.TElPDFDictionary(Doc.PDFFile);
			if (!FFilter.IsEmpty())
			{
				result.Add("Filter", FFilter.CreateDict(Doc));
			}
			if (!FPubSec.IsEmpty())
			{
				result.Add("PubSec", FPubSec.CreateDict(Doc));
			}
			if (!FApplication.IsEmpty())
			{
				result.Add("App", FApplication.CreateDict(Doc));
			}
			if (!FSigQ.IsEmpty())
			{
				result.Add("SigQ", FSigQ.CreateDict(Doc));
			}
			return result;
		}
		
		protected internal void LoadFromDict(SBPDFCore.TElPDFDictionary Dict)
		{
			// Clearing first means a key missing from Dict, or holding a value that is not a
			// dictionary, leaves that part empty instead of keeping older data. A null Dict
			// therefore just resets the object.
			this.Clear();
			if (Dict == null)
			{
				return ;
			}
			SBPDFCore.TElPDFObject Obj = Dict.GetItemByName("App");
			if (Obj is SBPDFCore.TElPDFDictionary)
			{
				FApplication.LoadFromDict(Obj as SBPDFCore.TElPDFDictionary);
			}
			Obj = Dict.GetItemByName("Filter");
			if (Obj is SBPDFCore.TElPDFDictionary)
			{
				FFilter.LoadFromDict(Obj as SBPDFCore.TElPDFDictionary);
			}
			Obj = Dict.GetItemByName("PubSec");
			if (Obj is SBPDFCore.TElPDFDictionary)
			{
				FPubSec.LoadFromDict(Obj as SBPDFCore.TElPDFDictionary);
			}
			Obj = Dict.GetItemByName("SigQ");
			if (Obj is SBPDFCore.TElPDFDictionary)
			{
				FSigQ.LoadFromDict(Obj as SBPDFCore.TElPDFDictionary);
			}
		}
		
		public TElPDFBuildProperties()
		{
			FApplication = new TElPDFApplicationBuildData();
			FFilter = new TElPDFBuildData();
			FPubSec = new TElPDFBuildData();
			FSigQ = new TElPDFSigQBuildData();
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes an object-typed ref argument, so each field goes through an object
			// local and the nulled value is cast back into the field.
			object applicationObj = FApplication;
			SBUtils.__Global.FreeAndNil(ref applicationObj);
			FApplication = (TElPDFApplicationBuildData) (applicationObj);
			object filterObj = FFilter;
			SBUtils.__Global.FreeAndNil(ref filterObj);
			FFilter = (TElPDFBuildData) (filterObj);
			object pubSecObj = FPubSec;
			SBUtils.__Global.FreeAndNil(ref pubSecObj);
			FPubSec = (TElPDFBuildData) (pubSecObj);
			object sigQObj = FSigQ;
			SBUtils.__Global.FreeAndNil(ref sigQObj);
			FSigQ = (TElPDFSigQBuildData) (sigQObj);
			base.Destroy();
		}
		
		public void Clear()
		{
			FApplication.Clear();
			FFilter.Clear();
			FPubSec.Clear();
			FSigQ.Clear();
		}
		
		/// <summary>
		/// Copies part by part into the destination's own part objects, so DestBuildProps must
		/// already be constructed and not destroyed.
		/// </summary>
		public void CopyTo(TElPDFBuildProperties DestBuildProps)
		{
			FApplication.CopyTo(DestBuildProps.FApplication);
			FFilter.CopyTo(DestBuildProps.FFilter);
			FPubSec.CopyTo(DestBuildProps.FPubSec);
			FSigQ.CopyTo(DestBuildProps.FSigQ);
		}
		
		public bool IsEmpty()
		{
			bool result = FApplication.IsEmpty() && FFilter.IsEmpty() && FPubSec.IsEmpty() && FSigQ.IsEmpty();
			return result;
		}
		
		public void SetApplicationProperties(string Name, int RevisionNumber, string RevisionNumberEx, string OS)
		{
			FApplication.ModuleName = Name;
			FApplication.RevisionNumber = RevisionNumber;
			FApplication.RevisionNumberEx = RevisionNumberEx;
			// The OS is appended rather than replacing the list, so calling this twice with the
			// same value leaves two entries.
			FApplication.OSes.Add(OS);
		}
		
		public void SetFilterProperties(string Name, System.DateTime BuildDate, int RevisionNumber)
		{
			FFilter.ModuleName = Name;
			FFilter.BuildDate = BuildDate;
			FFilter.RevisionNumber = RevisionNumber;
		}
		
		/// <summary>
		/// Unlike the overload above, this leaves the filter's BuildDate as it was.
		/// </summary>
		public void SetFilterProperties(string Name, int RevisionNumber)
		{
			FFilter.ModuleName = Name;
			FFilter.RevisionNumber = RevisionNumber;
		}
		
		public void SetPubSecProperties(System.DateTime BuildDate, int RevisionNumber)
		{
			FPubSec.BuildDate = BuildDate;
			FPubSec.RevisionNumber = RevisionNumber;
		}
		
		public void SetSigQProperties(int RevisionNumber, bool Preview)
		{
			FSigQ.RevisionNumber = RevisionNumber;
			FSigQ.Preview = Preview;
		}
		
		public TElPDFApplicationBuildData Application
		{
			get
			{
				return FApplication;
			}
		}

		public TElPDFBuildData Filter
		{
			get
			{
				return FFilter;
			}
		}

		public TElPDFBuildData PubSec
		{
			get
			{
				return FPubSec;
			}
		}

		public TElPDFSigQBuildData SigQ
		{
			get
			{
				return FSigQ;
			}
		}
	}
}
