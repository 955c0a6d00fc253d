//external references

using sbhashfunction200N;
using sbpkcs12200N;
using sbPDF200N;
using sbcstmcert200N;
using sbtsp200N;
using sbtypes200N;
using sbcore200N;
using sbx200N;
using sbPDFUtils200N;

namespace sbx200N {
	/// <summary>
	/// Holds eight PDF permission flags as plain booleans and copies them to and from an
	/// SBPDFUtils.TElPDFPermissions object, field by field under the same names.
	/// </summary>
	[ff("PDFPermissions", 2052, "")]
	public class TElPDFPermissions : Dy {
		protected bool FAnnotations;
		
		protected bool FAssemble;
		
		protected bool FModify;
		
		protected bool FExtract;
		
		protected bool FExtractAcc;
		
		protected bool FFillInForms;
		
		protected bool FLowQualityPrint;
		
		protected bool FHighQualityPrint;
		
		/// <summary>
		/// Each Get/Set pair below reads or writes one flag directly with no validation and no link
		/// between flags, so HighQualityPrint can be true while LowQualityPrint is false.
		/// </summary>
		public bool GetAnnotations() {
			return FAnnotations;
		}
		
		public void SetAnnotations(bool AValue) {
			FAnnotations = AValue;
		}
		
		public bool GetAssemble() {
			return FAssemble;
		}
		
		public void SetAssemble(bool AValue) {
			FAssemble = AValue;
		}
		
		public bool GetModify() {
			return FModify;
		}
		
		public void SetModify(bool AValue) {
			FModify = AValue;
		}
		
		public bool GetExtract() {
			return FExtract;
		}
		
		public void SetExtract(bool AValue) {
			FExtract = AValue;
		}
		
		public bool GetExtractAcc() {
			return FExtractAcc;
		}
		
		public void SetExtractAcc(bool AValue) {
			FExtractAcc = AValue;
		}
		
		public bool GetFillInForms() {
			return FFillInForms;
		}
		
		public void SetFillInForms(bool AValue) {
			FFillInForms = AValue;
		}
		
		public bool GetLowQualityPrint() {
			return FLowQualityPrint;
		}
		
		public void SetLowQualityPrint(bool AValue) {
			FLowQualityPrint = AValue;
		}
		
		public bool GetHighQualityPrint() {
			return FHighQualityPrint;
		}
		
		public void SetHighQualityPrint(bool AValue) {
			FHighQualityPrint = AValue;
		}
		
		/// <summary>
		/// Every flag starts true, so a new object grants all eight permissions until a setter or
		/// LoadFrom clears some.
		/// </summary>
		public TElPDFPermissions() : base() {
			FAnnotations = true;
			FAssemble = true;
			FModify = true;
			FExtract = true;
			FExtractAcc = true;
			FFillInForms = true;
			FLowQualityPrint = true;
			FHighQualityPrint = true;
		}

		/// <summary>
		/// Adds nothing beyond the base cleanup, as this class owns no state beyond its flags.
		/// </summary>
		public override void oh() {
			base.oh();
		}
		
		/// <summary>
		/// Writes all eight flags onto AObject and overwrites whatever it held; AObject must not be
		/// null, since its properties are set directly.
		/// </summary>
		public void SaveTo(SBPDFUtils.TElPDFPermissions AObject) {
			AObject.Annotations = FAnnotations;
			AObject.Assemble = FAssemble;
			AObject.Modify = FModify;
			AObject.Extract = FExtract;
			AObject.ExtractAcc = FExtractAcc;
			AObject.FillInForms = FFillInForms;
			AObject.LowQualityPrint = FLowQualityPrint;
			AObject.HighQualityPrint = FHighQualityPrint;
		}
		
		/// <summary>
		/// Inverse of SaveTo: SaveTo followed by LoadFrom on the same object leaves every flag
		/// unchanged.
		/// </summary>
		public void LoadFrom(SBPDFUtils.TElPDFPermissions AObject) {
			FAnnotations = AObject.Annotations;
			FAssemble = AObject.Assemble;
			FModify = AObject.Modify;
			FExtract = AObject.Extract;
			FExtractAcc = AObject.ExtractAcc;
			FFillInForms = AObject.FillInForms;
			FLowQualityPrint = AObject.LowQualityPrint;
			FHighQualityPrint = AObject.HighQualityPrint;
		}
	}

}
