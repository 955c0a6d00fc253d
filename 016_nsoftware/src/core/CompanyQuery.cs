using System;
using nsoftware;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	/// <include file="doc_ibq42.xml" path="//CompanyQueryRq/class/*" />
	internal class CompanyQuery : ibq42a7 {

		/// <include file="doc_ibq42.xml" path="//CompanyQueryRq/RqOnly/*" />
		internal override nsoftware.core.j2cs.ibq42d dz() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("Company");
			return cy;
		}
		/// <summary>Returns the xml tag name for each of the supported Rq versions.</summary>
		/// <returns>tag name as a String</returns>
		internal override nsoftware.core.j2cs.ibq42d di() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("");
			return cy;
		}
		/// <summary>Returns the xml tag name for each of the supported Rs versions.</summary>
		/// <returns>tag name as a String</returns>
		internal override nsoftware.core.j2cs.ibq42d dj() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("");
			return cy;
		}
		/// <summary>Returns the buildtype field for each of the supported Rq versions.</summary>
		/// <returns>buildd attribute as a String</returns>
		internal override nsoftware.core.j2cs.ibq42d dk() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("");
			return cy;
		}
		/// <summary>Returns the buildtype field for each of the supported Rs versions.</summary>
		/// <returns>buildd attribute as a String</returns>
		internal override nsoftware.core.j2cs.ibq42d dl() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("");
			return cy;
		}

		/// <summary>Method to populate the data elements array.</summary>
		protected internal override void d0() {
			l = 16;
			k = new ibq42do[(int) (checked((uint) l))];
			int cy = 0;
			isSampleCompany = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsSampleCompany"), nsoftware.core.j2cs.ibq42d.a("IsSampleCompany"), 2, 2, 0);
			k[cy++] = isSampleCompany;
			companyName = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CompanyName"), nsoftware.core.j2cs.ibq42d.a("CompanyName"), 2, 2, 0);
			k[cy++] = companyName;
			legalCompanyName = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("LegalName"), nsoftware.core.j2cs.ibq42d.a("LegalCompanyName"), 2, 2, 0);
			k[cy++] = legalCompanyName;
			address = new ibq42er((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Address"), nsoftware.core.j2cs.ibq42d.a("Address"), 2, 2, 0);
			k[cy++] = address;
			legalAddress = new ibq42er((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("LegalAddress"), nsoftware.core.j2cs.ibq42d.a("LegalAddress"), 2, 2, 0);
			k[cy++] = legalAddress;
			companyAddressForCustomer = new ibq42er((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ShipToAddress"), nsoftware.core.j2cs.ibq42d.a("CompanyAddressForCustomer"), 2, 2, 0);
			k[cy++] = companyAddressForCustomer;
			phone = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Phone"), nsoftware.core.j2cs.ibq42d.a("Phone"), 2, 2, 0);
			k[cy++] = phone;
			fax = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Fax"), nsoftware.core.j2cs.ibq42d.a("Fax"), 2, 2, 0);
			k[cy++] = fax;
			email = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Email"), nsoftware.core.j2cs.ibq42d.a("Email"), 2, 2, 0);
			k[cy++] = email;
			website = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Website"), nsoftware.core.j2cs.ibq42d.a("CompanyWebSite"), 2, 2, 0);
			k[cy++] = website;
			firstMonthFiscalYear = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("FirstMonthFiscal"), nsoftware.core.j2cs.ibq42d.a("FirstMonthFiscalYear"), 2, 2, 0);
			k[cy++] = firstMonthFiscalYear;
			firstMonthIncomeTaxYear = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("FirstMonthTax"), nsoftware.core.j2cs.ibq42d.a("FirstMonthIncomeTaxYear"), 2, 2, 0);
			k[cy++] = firstMonthIncomeTaxYear;
			companyType = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CompanyType"), nsoftware.core.j2cs.ibq42d.a("CompanyType"), 2, 2, 0);
			k[cy++] = companyType;
			ein = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("EIN"), nsoftware.core.j2cs.ibq42d.a("EIN"), 2, 2, 0);
			k[cy++] = ein;
			ssn = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("SSN"), nsoftware.core.j2cs.ibq42d.a("SSN"), 2, 2, 0);
			k[cy++] = ssn;
			taxForm = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TaxForm"), nsoftware.core.j2cs.ibq42d.a("TaxForm"), 2, 2, 0);
			k[cy++] = taxForm;
		}

		/// <summary>The CompanyName field of the company info block.</summary>
		internal ibq42q companyName = null;
		/// <summary>The LegalCompanyName field of the company info block.</summary>
		internal ibq42q legalCompanyName = null;
		/// <summary>Compound field that stores the company's address.</summary>
		internal ibq42er address = null;
		/// <summary>Compound field that stores the company's legal address.</summary>
		internal ibq42er legalAddress = null;
		/// <summary>Compound field that stores the company address shown to customers.</summary>
		internal ibq42er companyAddressForCustomer = null;
		/// <summary>Phone number for the company.</summary>
		internal ibq42q phone = null;
		/// <summary>Fax number for the company.</summary>
		internal ibq42q fax = null;
		/// <summary>Company e-mail address.</summary>
		internal ibq42q email = null;
		/// <summary>Company web URL.</summary>
		internal ibq42q website = null;
		/// <summary>The month that the fiscal year starts.</summary>
		internal ibq42q firstMonthFiscalYear = null;
		/// <summary>The month that the tax year starts.</summary>
		internal ibq42q firstMonthIncomeTaxYear = null;
		/// <summary>Company's corporate structure. i.e. partnership, S corporation, etc.</summary>
		internal ibq42q companyType = null;
		/// <summary>Company's employer identification no.</summary>
		internal ibq42q ein = null;
		/// <summary>Company's social security no.</summary>
		internal ibq42q ssn = null;
		/// <summary>The tax form being used.</summary>
		internal ibq42q taxForm = null;
		/// <summary>Boolean value representing if the company is a sample company or not.</summary>
		internal ibq42e5 isSampleCompany = null;
		/// <summary>Constructor for the class.</summary>
		/// <param name="A_0">The owning object; assigned as owner when it is of the expected type.</param>
		/// <param name="A_1">An object that will be this Rq class's parent.</param>
		public CompanyQuery(object A_0, object A_1) : base(A_1) {
			if (A_0 is ibq42dh) {
				((ibq42ci) this).bo = (ibq42dh) A_0;
			}
			d0();
		}

		/// <summary>
		/// Builds and sends the CompanyQueryRq.
		/// </summary>
		public void Query() {
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(bs(), nsoftware.core.j2cs.ibq42d.a("<CompanyQueryRq />")), by());
			a(cy, 3);
		}
		/// <summary>
		/// Returns the CompanyName element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetCompanyName() {
			nsoftware.core.j2cs.ibq42d cy = companyName.GetText();
			return cy;
		}
		
		/// <summary>
		/// Returns the LegalCompanyName element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetLegalCompanyName() {
			nsoftware.core.j2cs.ibq42d cy = legalCompanyName.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the Address element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetAddress() {
			nsoftware.core.j2cs.ibq42d cy = address.GetAggregate();
			return cy;
		}
		/// <summary>
		/// Returns the LegalAddress element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetLegalAddress() {
			nsoftware.core.j2cs.ibq42d cy = legalAddress.GetAggregate();
			return cy;
		}
		/// <summary>
		/// Returns the CompanyAddressForCustomer element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetCompanyAddressForCustomer() {
			nsoftware.core.j2cs.ibq42d cy = companyAddressForCustomer.GetAggregate();
			return cy;
		}
		/// <summary>
		/// Returns the Phone element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetPhone() {
			nsoftware.core.j2cs.ibq42d cy = phone.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the Fax element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetFax() {
			nsoftware.core.j2cs.ibq42d cy = fax.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the Email element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetEmail() {
			nsoftware.core.j2cs.ibq42d cy = email.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the CompanyWebSite element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetWebsite() {
			nsoftware.core.j2cs.ibq42d cy = website.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the FirstMonthFiscalYear element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetFirstMonthFiscalYear() {
			nsoftware.core.j2cs.ibq42d cy = firstMonthFiscalYear.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the FirstMonthIncomeTaxYear element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetFirstMonthIncomeTaxYear() {
			nsoftware.core.j2cs.ibq42d cy = firstMonthIncomeTaxYear.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the CompanyType element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetCompanyType() {
			nsoftware.core.j2cs.ibq42d cy = companyType.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the EIN element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetEin() {
			nsoftware.core.j2cs.ibq42d cy = ein.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the SSN element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetSsn() {
			nsoftware.core.j2cs.ibq42d cy = ssn.GetText();
			return cy;
		}
		/// <summary>
		/// Returns the TaxForm element.
		/// </summary>
		/// <returns> A String with the element value. Empty if no value is present.</returns>
		public nsoftware.core.j2cs.ibq42d GetTaxForm() {
			nsoftware.core.j2cs.ibq42d cy = taxForm.GetText();
			return cy;
		}
	}
}
