/*
 * Describes a customer record as a fixed table of 44 field objects plus one composite contact
 * name, and exposes typed getters and setters over them. The constructor stores the source as bo
 * when it is an ibq42gg, then calls d0, which creates each field, stores it in its slot of base.k
 * and sets base.l to 44. Every accessor relies on d0 having run, since each field reference starts
 * as null. Getters and setters hand the value to a field object (text, flag, cents, number,
 * aggregate, full name or list id), so the values live in those objects, not in this class. The
 * contact name has no slot and is reached through index -1 in d1 and d2.
 */
using System;

using nsoftware.core.j2cs;
using nsoftware.core;

namespace nsoftware.core
{
	/// <summary>
	/// Each field object receives this record as its first constructor argument, so the fields
	/// belong to the record that builds them.
	/// </summary>
	internal class ibq42gw : ibq42fa
	{
		/// <summary>
		/// The values 1 to 6 are the same numbers d0 registers on jobStatus for None, Pending,
		/// Awarded, InProgress, Closed and NotAwarded, in that order.
		/// </summary>
		public const int aez = 1;
		public const int afa = 2;
		public const int afb = 3;
		public const int afc = 4;
		public const int afd = 5;
		public const int afe = 6;
		
		/// <summary>
		/// ContactNameIndex is -1 because the composite contact name has no slot in base.k. d1
		/// compares against this constant while d2 uses the literal -1, so both must change
		/// together. The other constants match the slots d0 fills, 0 to 43, so a slot change must
		/// be made in both places.
		/// </summary>
		private const int ContactNameIndex = -1;
		private const int IdIndex = 0;
		private const int TimeCreatedIndex = 1;
		private const int TimeModifiedIndex = 2;
		private const int EditSequenceIndex = 3;
		private const int CustomerNameIndex = 4;
		private const int FullNameIndex = 5;
		private const int IsActiveIndex = 6;
		private const int ParentIndex = 7;
		private const int SublevelIndex = 8;
		private const int CompanyNameIndex = 9;
		private const int SalutationIndex = 10;
		private const int FirstNameIndex = 11;
		private const int MiddleInitialIndex = 12;
		private const int LastNameIndex = 13;
		private const int BillingAddressIndex = 14;
		private const int ShippingAddressIndex = 15;
		private const int PhoneIndex = 16;
		private const int AltPhoneIndex = 17;
		private const int FaxIndex = 18;
		private const int EmailIndex = 19;
		private const int SeparateContactIndex = 20;
		private const int AltContactNameIndex = 21;
		private const int CustomerTypeIndex = 22;
		private const int TermsIndex = 23;
		private const int SalesRepIndex = 24;
		private const int NonInclusiveBalanceIndex = 25;
		private const int OpeningBalanceIndex = 26;
		private const int OpeningBalanceDateIndex = 27;
		private const int BalanceIndex = 28;
		private const int TaxCodeIndex = 29;
		private const int TaxItemIndex = 30;
		private const int ResaleNumberIndex = 31;
		private const int AccountNumberIndex = 32;
		private const int CreditLimitIndex = 33;
		private const int PreferredPaymentMethodIndex = 34;
		private const int CreditCardInfoIndex = 35;
		private const int JobStatusIndex = 36;
		private const int JobStartDateIndex = 37;
		private const int JobProjectedEndDateIndex = 38;
		private const int JobEndDateIndex = 39;
		private const int JobDescriptionIndex = 40;
		private const int JobTypeIndex = 41;
		private const int NotesIndex = 42;
		private const int PriceLevelIndex = 43;
		
		 /// <summary>
		 /// Direct references kept alongside base.k so accessors can reach a field without going
		 /// through its slot; each is null until d0 runs.
		 /// </summary>
		 internal ibq42q listId=null;
		
		 internal ibq42q timeCreated=null;
		
		 internal ibq42q timeModified=null;
		
		 internal ibq42q editSequence=null;
		
		 internal ibq42q customerName=null;
		
		 internal ibq42q fullName=null;
		
		 internal ibq42q companyName=null;
		
		 internal ibq42q salutation=null;
		
		 internal ibq42q firstName=null;
		
		 internal ibq42q middleInitial=null;
		
		 internal ibq42q lastName=null;
		
		 internal ibq42q jobDescription=null;
		
		 internal ibq42q notes=null;
		
		 internal ibq42q phone=null;
		
		 internal ibq42q altPhone=null;
		
		 internal ibq42q fax=null;
		
		 internal ibq42q email=null;
		
		 internal ibq42q contact=null;
		
		 internal ibq42q altContact=null;
		
		 internal ibq42q resaleNumber=null;
		
		 internal ibq42q accountNumber=null;
		
		 /// <summary>
		 /// Money fields, read through GetCents as an int.
		 /// </summary>
		 internal ibq42gl nonInclusiveBalance=null;
		
		 internal ibq42gl openingBalance=null;
		
		 internal ibq42gl balance=null;
		
		 internal ibq42gl creditLimit=null;
		
		 /// <summary>
		 /// Date fields; none of them has a getter or setter in this class.
		 /// </summary>
		 internal ibq42co jobStartDate=null;
		
		 internal ibq42co jobProjectedEndDate=null;
		
		 internal ibq42co jobEndDate=null;
		
		 internal ibq42co openingBalanceDate=null;
		
		 /// <summary>
		 /// Addresses are read and written whole through GetAggregate and SetAggregate.
		 /// </summary>
		 internal ibq42er billingAddress=null;
		
		 internal ibq42er shippingAddress=null;
		
		 /// <summary>
		 /// Reference fields: each is read and written both by full name and by list id, so one
		 /// field backs two getter and setter pairs.
		 /// </summary>
		 internal ibq42a8 jobType=null;
		
		 internal ibq42a8 priceLevel=null;
		
		 internal ibq42a8 taxCode=null;
		
		 internal ibq42a8 taxItem=null;
		
		 internal ibq42a8 parent=null;
		
		 internal ibq42a8 customerType=null;
		
		 internal ibq42a8 terms=null;
		
		 internal ibq42a8 salesRep=null;
		
		 internal ibq42a8 preferredPaymentMethod=null;
		
		 internal ibq42e5 isActive=null;
		
		 internal ibq42dw jobStatus=null;
		
		 internal ibq42fu creditCardInfo=null;
		
		 /// <summary>
		 /// contactName has no slot of its own; d0 builds it from contact, salutation, firstName,
		 /// middleInitial and lastName.
		 /// </summary>
		 internal ibq42ey contactName=null;
		
		 internal ibq42dn sublevel=null;

		/// <summary>
		/// Returns the record's element name, Customer, built anew on each call.
		/// </summary>
		internal override ibq42d dz()
		{
			
			ibq42d result = ibq42d.a("Customer");
			return result;
		}

		/// <summary>
		/// Creates every field and files it under the slot given by the index constants. The
		/// statements are not in slot order: parent at 7 comes before fullName at 5, and slots 34,
		/// 35 and 42 are filled last. This works because each assignment names its slot. Every slot
		/// from 0 to 43 receives a field, so base.k has no null entries once d0 returns.
		/// </summary>
		protected internal override void d0()
		{
			// The array length and base.l must both stay equal to the slot count, 44 for slots 0
			// to 43; adding a field means raising both and adding a constant.
			base.k = new ibq42do[44];
			base.l = 44;
			// Each field gets an empty default, the external name that the accessors follow and an
			// element name, which can differ: Id maps to ListID, CustomerName to Name,
			// MiddleInitial to MiddleName.
			listId = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a("ListID"), 2, 0, 2);
			base.k[0] = listId;
			 timeCreated=new ibq42q(this, ibq42d.a(""),ibq42d.a("TimeCreated"),ibq42d.a("TimeCreated"),2,2,0);
			base.k[1]= timeCreated;
			 timeModified=new ibq42q(this, ibq42d.a(""),ibq42d.a("TimeModified"),ibq42d.a("TimeModified"),2,2,0);
			base.k[2]= timeModified;
			 editSequence=new ibq42q(this, ibq42d.a(""),ibq42d.a("EditSequence"),ibq42d.a("EditSequence"),2,0,2,16);
			base.k[3]= editSequence;
			 customerName=new ibq42q(this, ibq42d.a(""),ibq42d.a("CustomerName"),ibq42d.a("Name"),0,1, 2,41);
			base.k[4]= customerName;
			 parent=new ibq42a8(this, ibq42d.a(""),ibq42d.a("Parent"),ibq42d.a("ParentRef"),1,1, 2);
			base.k[7]= parent;
			// The s call comes after parent is stored in base.k. The slot holds the same object,
			// since these fields are reference types (they start as null), so later calls on
			// parent still affect the slot's entry.
			parent.s(ibq42d.a("3.0"));
			 fullName=new ibq42q(this, ibq42d.a(""),ibq42d.a("FullName"),ibq42d.a("FullName"),2,2,0,209);
			base.k[5]= fullName;
			 // isActive starts with true, unlike the text fields, which start empty.
			 isActive=new ibq42e5(this, true, ibq42d.a("IsActive"),ibq42d.a("IsActive"),1,1, 2);
			base.k[6]= isActive;
			isActive.s(ibq42d.a("3.0"));
			 // sublevel starts at 0.
			 sublevel=new ibq42dn(this, 0, ibq42d.a("Sublevel"),ibq42d.a("Sublevel"),2,2,0);
			base.k[8]= sublevel;
			 companyName=new ibq42q(this, ibq42d.a(""),ibq42d.a("CompanyName"),ibq42d.a("CompanyName"),1,1, 2,41);
			base.k[9]= companyName;
			 salutation=new ibq42q(this, ibq42d.a(""),ibq42d.a("Salutation"),ibq42d.a("Salutation"),1,1, 2,15);
			base.k[10]= salutation;
			 firstName=new ibq42q(this,ibq42d.a(""), ibq42d.a("FirstName"),ibq42d.a("FirstName"), 1,1,2,25);
			base.k[11]= firstName;
			 middleInitial=new ibq42q(this, ibq42d.a(""),ibq42d.a("MiddleInitial"),ibq42d.a("MiddleName"),1,1,2,25);
			base.k[12]= middleInitial;
			 lastName=new ibq42q(this, ibq42d.a(""),ibq42d.a("LastName"),ibq42d.a("LastName"),1,1,2,25);
			base.k[13]= lastName;
			 billingAddress=new ibq42er(this, ibq42d.a(""),ibq42d.a("BillingAddress"),ibq42d.a("BillAddress"),1,1,2);
			base.k[14]= billingAddress;
			 shippingAddress=new ibq42er(this, ibq42d.a(""),ibq42d.a("ShippingAddress"),ibq42d.a("ShipAddress"),1,1,2);
			base.k[15]= shippingAddress;
			 phone=new ibq42q(this, ibq42d.a(""),ibq42d.a("Phone"),ibq42d.a("Phone"),1,1, 2,21);
			base.k[16]= phone;
			 altPhone=new ibq42q(this, ibq42d.a(""),ibq42d.a("AltPhone"),ibq42d.a("AltPhone"),1,1, 2,21);
			base.k[17]= altPhone;
			 fax=new ibq42q(this, ibq42d.a(""),ibq42d.a("Fax"),ibq42d.a("Fax"),1,1,2,21);
			base.k[18]= fax;
			 email=new ibq42q(this, ibq42d.a(""),ibq42d.a("Email"),ibq42d.a("Email"),1,1,2,99);
			base.k[19]= email;
			 contact=new ibq42q(this, ibq42d.a(""),ibq42d.a("SeparateContact"),ibq42d.a("Contact"),1,1, 2,41);
			base.k[20]= contact;
			 altContact=new ibq42q(this, ibq42d.a(""),ibq42d.a("AltContactName"),ibq42d.a("AltContact"),1,1, 2,41);
			base.k[21]= altContact;
			 customerType=new ibq42a8(this, ibq42d.a(""),ibq42d.a("CustomerType"),ibq42d.a("CustomerTypeRef"),1,1,2);
			base.k[22]= customerType;
			customerType.s(ibq42d.a("3.0"));
			 terms=new ibq42a8(this, ibq42d.a(""),ibq42d.a("Terms"),ibq42d.a("TermsRef"),1,1,2);
			base.k[23]= terms;
			terms.s(ibq42d.a("3.0"));
			 salesRep=new ibq42a8(this, ibq42d.a(""),ibq42d.a("SalesRep"),ibq42d.a("SalesRepRef"),1,1,2);
			base.k[24]= salesRep;
			salesRep.s(ibq42d.a("3.0"));
			 // nonInclusiveBalance maps to the element Balance, while the balance field below maps
			 // to TotalBalance, so the getter GetBalance reads TotalBalance.
			 nonInclusiveBalance=new ibq42gl(this, 0, ibq42d.a("NonInclusiveBalance"),ibq42d.a("Balance"),2,2,2);
			base.k[25]= nonInclusiveBalance;
			 openingBalance=new ibq42gl(this, 0, ibq42d.a("OpeningBalance"),ibq42d.a("OpenBalance"),1,2,2);
			base.k[26]= openingBalance;
			 openingBalanceDate=new ibq42co(this, ibq42d.a(""),ibq42d.a("OpeningBalanceDate"),ibq42d.a("OpenBalanceDate"),1,2,2);
			base.k[27]= openingBalanceDate;
			 balance=new ibq42gl(this, 0, ibq42d.a("Balance"),ibq42d.a("TotalBalance"),2,2,2);
			base.k[28]= balance;
			 taxCode=new ibq42a8(this, ibq42d.a(""),ibq42d.a("TaxCode"),ibq42d.a("SalesTaxCodeRef"),1,1,2);
			// taxCode is the only field given TaxCodeRef through q; taxItem and priceLevel get
			// EXCLUDE through the same method.
			taxCode.q(ibq42d.a("TaxCodeRef"));
			base.k[29]= taxCode;
			taxCode.s(ibq42d.a("3.0"));
			 taxItem=new ibq42a8(this, ibq42d.a(""),ibq42d.a("TaxItem"),ibq42d.a("ItemSalesTaxRef"),1,1,2);
			taxItem.q(ibq42d.a("EXCLUDE"));
			base.k[30]= taxItem;
			taxItem.s(ibq42d.a("3.0"));
			 resaleNumber=new ibq42q(this, ibq42d.a(""),ibq42d.a("ResaleNumber"),ibq42d.a("ResaleNumber"),1,1, 2,15);
			base.k[31]= resaleNumber;
			resaleNumber.s(ibq42d.a("3.0"));
			 accountNumber=new ibq42q(this, ibq42d.a(""),ibq42d.a("AccountNumber"),ibq42d.a("AccountNumber"),1,1,2,99);
			base.k[32]= accountNumber;
			 creditLimit=new ibq42gl(this, 0, ibq42d.a("CreditLimit"),ibq42d.a("CreditLimit"),1,2,2);
			base.k[33]= creditLimit;
			 priceLevel=new ibq42a8(this, ibq42d.a(""),ibq42d.a("PriceLevel"),ibq42d.a("PriceLevelRef"),1,1,2);
			 // priceLevel is the one field given r with 4.0 and the only one on which af is
			 // called. Most other optional fields here get s with 3.0. notes,
			 // preferredPaymentMethod and creditCardInfo get r with 3.0 instead.
			 priceLevel.r(ibq42d.a("4.0"));
			priceLevel.af();

			priceLevel.q(ibq42d.a("EXCLUDE"));
			base.k[43]= priceLevel;
			 // The codes registered below run from 1 to 6 and match the public constants aez to
			 // afe; the starting value 0 passed here is not one of them.
			 jobStatus=new ibq42dw(this, 0, ibq42d.a("JobStatus"),ibq42d.a("JobStatus"),1,1,2, 6);
			 jobStatus.a(ibq42d.a("None"),1);
			 jobStatus.a(ibq42d.a("Pending"),2);
			 jobStatus.a(ibq42d.a("Awarded"),3);
			 jobStatus.a(ibq42d.a("InProgress"),4);
			 jobStatus.a(ibq42d.a("Closed"),5);
			 jobStatus.a(ibq42d.a("NotAwarded"),6);
			base.k[36]= jobStatus;
			jobStatus.s(ibq42d.a("3.0"));
			 jobStartDate=new ibq42co(this, ibq42d.a(""),ibq42d.a("JobStartDate"),ibq42d.a("JobStartDate"),1,1,2);
			base.k[37]= jobStartDate;
			jobStartDate.s(ibq42d.a("3.0"));
			 jobProjectedEndDate=new ibq42co(this, ibq42d.a(""),ibq42d.a("JobProjectedEndDate"),ibq42d.a("JobProjectedEndDate"),1,1,2);
			base.k[38]= jobProjectedEndDate;
			jobProjectedEndDate.s(ibq42d.a("3.0"));
			 jobEndDate=new ibq42co(this, ibq42d.a(""),ibq42d.a("JobEndDate"),ibq42d.a("JobEndDate"),1,1,2);
			base.k[39]= jobEndDate;
			jobEndDate.s(ibq42d.a("3.0"));
			 jobDescription=new ibq42q(this, ibq42d.a(""),ibq42d.a("JobDescription"),ibq42d.a("JobDesc"),1,1, 2,99);
			base.k[40]= jobDescription;
			jobDescription.s(ibq42d.a("3.0"));
			 jobType=new ibq42a8(this, ibq42d.a(""),ibq42d.a("JobType"),ibq42d.a("JobTypeRef"),1,1,2);
			base.k[41]= jobType;
			jobType.s(ibq42d.a("3.0"));
			 // Must come after contact, salutation, firstName, middleInitial and lastName are
			 // assigned; placed earlier it would receive their null initial values.
			 contactName=new ibq42ey(contact, salutation, firstName, middleInitial, lastName);
			 notes=new ibq42q(this, ibq42d.a(""),ibq42d.a("Notes"),ibq42d.a("Notes"),1,1, 2);
			 creditCardInfo=new ibq42fu(this, ibq42d.a("CreditCardInfo"),ibq42d.a("CreditCardInfo"),1,1, 2);
			 preferredPaymentMethod=new ibq42a8(this, ibq42d.a(""),ibq42d.a("PreferredPaymentMethod"),ibq42d.a("PreferredPaymentMethodRef"),1,1, 2);
			// These three fields are created first and then stored in slots 42, 34 and 35, out of
			// slot order.
			base.k[42]= notes;
			base.k[34]= preferredPaymentMethod;
			base.k[35]= creditCardInfo;
			notes.r(ibq42d.a("3.0"));
			preferredPaymentMethod.r(ibq42d.a("3.0"));
			creditCardInfo.r(ibq42d.a("3.0"));
		}

		/// <summary>
		/// When source is not an ibq42gg, bo keeps whatever the base constructor left in it. d0
		/// runs in both cases, so the fields exist before any accessor is called.
		/// </summary>
		public ibq42gw(Object source, Object owner)
			: base(owner)
		{
			if (source is ibq42gg)
			{
				 bo=(ibq42gg)source;
			}
			d0();
		}

		/// <summary>
		/// RefId reads the listId field, whose element name is ListID.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetRefId()
		{
			
			ibq42d result = listId.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCustomerName()
		{
			
			ibq42d result = customerName.GetText();
			return result;
		}

		public bool GetIsActive()
		{
			
			bool result = isActive.GetFlag();
			return result;
		}

		/// <summary>
		/// Parent name and parent id are two views of the single parent reference field, read
		/// through its full name and its list id.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetParentName()
		{
			
			ibq42d result = parent.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetParentId()
		{
			
			ibq42d result = parent.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCompanyName()
		{
			
			ibq42d result = companyName.GetText();
			return result;
		}

		/// <summary>
		/// Uses SetTextUnmarked rather than SetText, as do SetEditSequence, SetNotes and the credit
		/// card setters; the other text setters call SetText.
		/// </summary>
		public void SetRefId(nsoftware.core.j2cs.ibq42d value)
		{
			listId.SetTextUnmarked(value);
		}

		public void SetCustomerName(nsoftware.core.j2cs.ibq42d value)
		{
			customerName.SetText(value);
		}

		public void SetIsActive(bool value)
		{
			isActive.SetFlag(value);
		}

		public void SetParentName(nsoftware.core.j2cs.ibq42d value)
		{
			parent.SetFullName(value);
		}

		public void SetParentId(nsoftware.core.j2cs.ibq42d value)
		{
			parent.SetListId(value);
		}

		public void SetCompanyName(nsoftware.core.j2cs.ibq42d value)
		{
			companyName.SetText(value);
		}

		/// <summary>
		/// Reads the composite built from the contact, salutation, first, middle and last name
		/// fields, not a single field.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetContactName()
		{
			
			ibq42d result = contactName.a();
			return result;
		}

		/// <summary>
		/// AltContactName maps to the altContact field, element AltContact, not to the composite.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetAltContactName()
		{
			
			ibq42d result = altContact.GetText();
			return result;
		}

		/// <summary>
		/// Writes through contactName.a, the same composite that GetContactName reads.
		/// </summary>
		public void SetContactName(nsoftware.core.j2cs.ibq42d value)
		{
			contactName.a(value);
		}

		public void SetAltContactName(nsoftware.core.j2cs.ibq42d value)
		{
			altContact.SetText(value);
		}

		/// <summary>
		/// The whole address comes back as one aggregate value from the address field.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetBillingAddress()
		{
			
			ibq42d result = billingAddress.GetAggregate();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetShippingAddress()
		{
			
			ibq42d result = shippingAddress.GetAggregate();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetPhone()
		{
			
			ibq42d result = phone.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetAltPhone()
		{
			
			ibq42d result = altPhone.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetFax()
		{
			
			ibq42d result = fax.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetEmail()
		{
			
			ibq42d result = email.GetText();
			return result;
		}

		/// <summary>
		/// Tax code, tax item, customer type, terms and sales rep accessors all follow the same
		/// pattern: Name goes to the reference field's full name, Id to its list id.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetTaxCodeName()
		{
			
			ibq42d result = taxCode.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTaxCodeId()
		{
			
			ibq42d result = taxCode.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTaxItemName()
		{
			
			ibq42d result = taxItem.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTaxItemId()
		{
			
			ibq42d result = taxItem.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetResaleNumber()
		{
			
			ibq42d result = resaleNumber.GetText();
			return result;
		}

		/// <summary>
		/// Returns the int from GetCents on the balance field, whose element name is TotalBalance.
		/// </summary>
		public int GetBalance()
		{
			
			int result = balance.GetCents();
			return result;
		}

		public int GetCreditLimit()
		{
			
			int result = creditLimit.GetCents();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetAccountNumber()
		{
			
			ibq42d result = accountNumber.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCustomerTypeName()
		{
			
			ibq42d result = customerType.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCustomerTypeId()
		{
			
			ibq42d result = customerType.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTermsName()
		{
			
			ibq42d result = terms.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTermsId()
		{
			
			ibq42d result = terms.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetSalesRepName()
		{
			
			ibq42d result = salesRep.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetSalesRepId()
		{
			
			ibq42d result = salesRep.GetListId();
			return result;
		}

		/// <summary>
		/// Sets the address as one aggregate value, the same form GetBillingAddress returns.
		/// </summary>
		public void SetBillingAddress(nsoftware.core.j2cs.ibq42d value)
		{
			billingAddress.SetAggregate(value);
		}

		public void SetShippingAddress(nsoftware.core.j2cs.ibq42d value)
		{
			shippingAddress.SetAggregate(value);
		}

		public void SetPhone(nsoftware.core.j2cs.ibq42d value)
		{
			phone.SetText(value);
		}

		public void SetAltPhone(nsoftware.core.j2cs.ibq42d value)
		{
			altPhone.SetText(value);
		}

		public void SetFax(nsoftware.core.j2cs.ibq42d value)
		{
			fax.SetText(value);
		}

		public void SetEmail(nsoftware.core.j2cs.ibq42d value)
		{
			email.SetText(value);
		}

		public void SetTaxCodeName(nsoftware.core.j2cs.ibq42d value)
		{
			taxCode.SetFullName(value);
		}

		public void SetTaxCodeId(nsoftware.core.j2cs.ibq42d value)
		{
			taxCode.SetListId(value);
		}

		public void SetTaxItemName(nsoftware.core.j2cs.ibq42d value)
		{
			taxItem.SetFullName(value);
		}

		public void SetTaxItemId(nsoftware.core.j2cs.ibq42d value)
		{
			taxItem.SetListId(value);
		}

		public void SetResaleNumber(nsoftware.core.j2cs.ibq42d value)
		{
			resaleNumber.SetText(value);
		}

		/// <summary>
		/// Credit limit is written as an int through SetCents, in the same unit that GetCreditLimit
		/// returns.
		/// </summary>
		public void SetCreditLimit(int value)
		{
			creditLimit.SetCents(value);
		}

		public void SetAccountNumber(nsoftware.core.j2cs.ibq42d value)
		{
			accountNumber.SetText(value);
		}

		public void SetCustomerTypeName(nsoftware.core.j2cs.ibq42d value)
		{
			customerType.SetFullName(value);
		}

		public void SetCustomerTypeId(nsoftware.core.j2cs.ibq42d value)
		{
			customerType.SetListId(value);
		}

		public void SetTermsName(nsoftware.core.j2cs.ibq42d value)
		{
			terms.SetFullName(value);
		}

		public void SetTermsId(nsoftware.core.j2cs.ibq42d value)
		{
			terms.SetListId(value);
		}

		public void SetSalesRepName(nsoftware.core.j2cs.ibq42d value)
		{
			salesRep.SetFullName(value);
		}

		public void SetSalesRepId(nsoftware.core.j2cs.ibq42d value)
		{
			salesRep.SetListId(value);
		}

		/// <summary>
		/// Only index -1 is accepted; it hands the int to the composite contact name. Example:
		/// d1(-1, 3) calls contactName.b(3), while d1(0, 3) throws ibq42cx with code 902 and
		/// message "Invalid field index 0", even though slot 0 holds listId.
		/// </summary>
		protected internal override void d1(int index, int value)
		{
			if (index == ContactNameIndex)
			{
				contactName.b(value);
			}
			else
			{
				throw new ibq42cx(902,ibq42d.a("Invalid field index "+index));
			}
		}

		/// <summary>
		/// Names only the composite index: d2(-1) returns ContactName, and any other index,
		/// including a real slot such as 5, returns Unknown.
		/// </summary>
		protected internal override ibq42d d2(int index)
		{
			ibq42d result;
			switch (index)
			{
				case -1:
				{
					result = ibq42d.a("ContactName");
					break;
				}
				default:
				{
					result = ibq42d.a("Unknown");
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Notes are read as text from the notes field in slot 42.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetNotes()
		{
			
			ibq42d result = notes.GetText();
			return result;
		}

		/// <summary>
		/// Every credit card accessor goes through a sub-field of creditCardInfo, the object in
		/// slot 35, so all of them act on that one object.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetCreditCardNumber()
		{
			
			ibq42d result = creditCardInfo.a.GetText();
			return result;
		}

		/// <summary>
		/// Expiry year and month are read through GetNumber as ints, not as text.
		/// </summary>
		public int GetCreditCardExpYear()
		{
			
			int result = creditCardInfo.c.GetNumber();
			return result;
		}

		public int GetCreditCardExpMonth()
		{
			
			int result = creditCardInfo.b.GetNumber();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCreditCardAddress()
		{
			
			ibq42d result = creditCardInfo.e.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetCreditCardPostalCode()
		{
			
			ibq42d result = creditCardInfo.f.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetNameOnCard()
		{
			
			ibq42d result = creditCardInfo.d.GetText();
			return result;
		}

		/// <summary>
		/// Set without marking, like SetRefId.
		/// </summary>
		public void SetNotes(nsoftware.core.j2cs.ibq42d value)
		{
			notes.SetTextUnmarked(value);
		}

		/// <summary>
		/// Credit card setters use SetTextUnmarked for text parts and SetNumber for the expiry
		/// parts, matching how the getters read them.
		/// </summary>
		public void SetCreditCardNumber(nsoftware.core.j2cs.ibq42d value)
		{
			creditCardInfo.a.SetTextUnmarked(value);
		}

		public void SetCreditCardExpYear(int value)
		{
			creditCardInfo.c.SetNumber(value);
		}

		public void SetCreditCardExpMonth(int value)
		{
			creditCardInfo.b.SetNumber(value);
		}

		public void SetCreditCardAddress(nsoftware.core.j2cs.ibq42d value)
		{
			creditCardInfo.e.SetTextUnmarked(value);
		}

		public void SetCreditCardPostalCode(nsoftware.core.j2cs.ibq42d value)
		{
			creditCardInfo.f.SetTextUnmarked(value);
		}

		public void SetNameOnCard(nsoftware.core.j2cs.ibq42d value)
		{
			creditCardInfo.d.SetTextUnmarked(value);
		}

		/// <summary>
		/// Reads editSequence, slot 3, as text.
		/// </summary>
		public nsoftware.core.j2cs.ibq42d GetEditSequence()
		{
			
			ibq42d result = editSequence.GetText();
			return result;
		}

		/// <summary>
		/// Set without marking, like SetRefId and SetNotes.
		/// </summary>
		public void SetEditSequence(nsoftware.core.j2cs.ibq42d value)
		{
			editSequence.SetTextUnmarked(value);
		}
	}
}
