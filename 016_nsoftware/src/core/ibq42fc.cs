using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42fc : ibq42di  {
		//Attributes
		internal ibq42a8 a;
		internal ibq42a8 b;

		public ibq42fc(object A_0) : base(A_0) {
		}
		protected internal override void d0()  {
			base.d0();
			a = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Vendor"), ibq42d.a("VendorRef"), 0, 1, 2);
			b = new ibq42a8(this, ibq42d.a(""), ibq42d.a("APAccount"), ibq42d.a("APAccountRef"), 1, 1, 2);
			acm = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 0, 1, 2);
			b.r(ibq42d.a("2.0"));
		}

		/// <summary>
		/// Gets  the accounts payable account reference.
		/// </summary>
		public ibq42d f()  {
			ibq42d cy = b.GetFullName();
			return cy;
		}

		/// <summary>
		/// Gets  the accounts payable account full name.
		/// </summary>
		public ibq42d i()  {
			ibq42d cy = b.GetListId();
			return cy;
		}

		/// <summary>
		/// Gets  the entity reference.
		/// </summary>
		public ibq42d h()  {
			ibq42d cy = a.GetFullName();
			return cy;
		}

		/// <summary>
		/// Gets  the entity full name.
		/// </summary>
		public ibq42d g()  {
			ibq42d cy = a.GetListId();
			return cy;
		}

		/// <summary>
		/// Sets  the accounts payable account reference.
		/// </summary>
		public void h(ibq42d A_0)  {
			b.SetFullName(A_0);
		}

		/// <summary>
		/// Sets  the accounts payable account full name.
		/// </summary>
		public void f(ibq42d A_0)  {
			b.SetListId(A_0);
		}

		/// <summary>
		/// Sets  the entity reference.
		/// </summary>
		public void d(ibq42d A_0)  {
			a.SetFullName(A_0);
		}

		/// <summary>
		/// Sets  the entity full name.
		/// </summary>
		public void g(ibq42d A_0)  {
			a.SetListId(A_0);
		}
	}
}
