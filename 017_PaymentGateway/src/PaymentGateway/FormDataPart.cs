/*
 * Holds a form-data part with a value and a field name and an empty prefix; setting its content
 * type also records a flag and clears the inherited all collection.
 */
namespace PaymentGateway {
	using System;
	
	
	internal sealed class FormDataPart : FormContentBase {
		private String fieldName;
		
		public FormDataPart() : this("", "") {
		}
		
		private bool contentTypeFlag = false;
		
		public FormDataPart(String value, String fieldName) {
			P(value);
			SetFieldName(fieldName);
			this.K("form-data");
		}
		
		protected internal override String GetPrefix() {
			return "";
		}
		
		public String GetFieldName() {
			return fieldName;
		}
		
		public void SetFieldName(String value) {
			fieldName = value;
		}
		
		/// <summary>
		/// The flag is computed from the new value before the base setter runs, and all is cleared
		/// only after it.
		/// </summary>
		public override void SetContentType(String value) {
			contentTypeFlag = ByteTransform.aE(value);
			base.SetContentType(value);
			all.Clear();
		}
		
		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares any reference fields with this part.
		/// </summary>
		public override Object Clone() {
			return MemberwiseClone();
		}
	}
}
