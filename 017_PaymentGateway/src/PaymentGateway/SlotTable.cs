using System;
using System.ComponentModel;

#region nsoftware.InPay
namespace PaymentGateway
{
		/// <summary>
		/// Holds a fixed set of eighteen text buffers. Reads go through K and writes through P.
		/// </summary>
		internal class SlotTable : ICloneable
		{
			/// <summary>
			/// Name, Summary and GetId have no matching setter here, so within this class only
			/// ClearAll touches their buffers.
			/// </summary>
			public string Name() {return name.K();}
			public string GetBusiness() {return business.K();}
			public string GetCity() {return city.K();}
			public string GetCountryCode() {return countryCode.K();}
			public string Summary() {return summary.K();}
			public string GetEmail() {return email.K();}
			public string GetFirstName() {return firstName.K();}
			public string GetId() {return id.K();}
			public string GetLastName() {return lastName.K();}
			public string GetMiddleName() {return middleName.K();}
			public string GetSalutation() {return salutation.K();}
			public string GetState() {return state.K();}
			public string GetPayerStatus() {return payerStatus.K();}
			public string GetStreet() {return street.K();}
			public string GetStreet2() {return street2.K();}
			public string GetZip() {return zip.K();}
			/// <summary>
			/// Each setter passes P's int result back unchanged, so callers receive whatever status
			/// P reports.
			/// </summary>
			public int SetBusiness(string value) {return business.P(value);}
			public int SetCity(string value) {return city.P(value);}
			public int SetCountryCode(string value) {return countryCode.P(value);}
			public int SetEmail(string value) {return email.P(value);}
			public int SetFirstName(string value) {return firstName.P(value);}
			public int SetLastName(string value) {return lastName.P(value);}
			public int SetMiddleName(string value) {return middleName.P(value);}
			public int SetSalutation(string value) {return salutation.P(value);}
			public int SetState(string value) {return state.P(value);}
			public int SetPayerStatus(string value) {return payerStatus.P(value);}
			public int SetStreet(string value) {return street.P(value);}
			public int SetStreet2(string value) {return street2.P(value);}
			/// <summary>
			/// Alias can be set but has no getter in this class.
			/// </summary>
			public int SetAlias(string value) {return alias.P(value);}
			public int SetZip(string value) {return zip.P(value);}
			/// <summary>
			/// reserved has neither getter nor setter; ClearAll is the only member here that uses
			/// it.
			/// </summary>
			private TextBuffer name,reserved,business,city,countryCode,summary,email,firstName,id,lastName,middleName,salutation,state,payerStatus,street,street2,alias,zip;
			/// <summary>
			/// Every field gets its own TextBuffer, so no two slots share a buffer and none is null
			/// after construction. The getters, setters and ClearAll rely on this, since they use
			/// the fields without null checks.
			/// </summary>
			public SlotTable() {name = new TextBuffer(); reserved = new TextBuffer(); business = new TextBuffer(); city = new TextBuffer(); countryCode = new TextBuffer(); summary = new TextBuffer(); email = new TextBuffer(); firstName = new TextBuffer(); id = new TextBuffer(); lastName = new TextBuffer(); middleName = new TextBuffer(); salutation = new TextBuffer(); state = new TextBuffer(); payerStatus = new TextBuffer(); street = new TextBuffer(); street2 = new TextBuffer(); alias = new TextBuffer(); zip = new TextBuffer(); }
			/// <summary>
			/// Calls a on all eighteen buffers, reserved included, and returns 0 whatever happens;
			/// being virtual, a subclass may change what clearing does.
			/// </summary>
			public virtual int ClearAll() {name.a(); reserved.a(); business.a(); city.a(); countryCode.a(); summary.a(); email.a(); firstName.a(); id.a(); lastName.a(); middleName.a(); salutation.a(); state.a(); payerStatus.a(); street.a(); street2.a(); alias.a(); zip.a(); return 0; }
			/// <summary>
			/// MemberwiseClone copies only the references, so the clone shares all eighteen
			/// TextBuffer objects with the original and a write through either one's setters shows
			/// up in both.
			/// </summary>
			public Object Clone() { return this.MemberwiseClone(); }
		}
	
}
#endregion
