using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42b8 : ibq42di  {
		//Constants
		private const int adb = 0;
		private const int adc = 1;
		private const int ade = 2;
		private const int adf = 3;
		private const int adg = 4;
		private const int adh = 5;
		private const int adi = 6;
		private const int h = 7;
		private const int i = 8;
		private const int j = 9;
		private const int k = 10;
		private const int l = 11;
		private const int m = 12;
		private const int n = 13;
		private const int o = 14;
		private const int p = 15;
		private const int q = 16;
		private const int r = 17;

		//Attributes
		internal ibq42a8 s;
		internal ibq42a8 t;
		internal ibq42er u;
		internal ibq42e5 v;
		internal override ibq42d dz()  {
			ibq42d cy = ibq42d.a("Check");
			return cy;
		}

		internal override int dc()  {
			int cy = n;
			return cy;
		}

		internal override int dd()  {
			int cy = o;
			return cy;
		}

		protected internal override void d0()  {
			base.d0();
			((ibq42a7) this).k = new ibq42do[18];
			((ibq42a7) this).l = 18;
			s = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Payee"), ibq42d.a("PayeeEntityRef"), 1, 2, 2);
			t = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Account"), ibq42d.a("AccountRef"), 0, 2, 2);
			aco = new ibq42gl(this, 0, ibq42d.a("Amount"), ibq42d.a("Amount"), 2, 2, 0);
			u = new ibq42er(this, ibq42d.a(""), ibq42d.a("Address"), ibq42d.a("Address"), 1, 2, 2);
			u.af();
			v = new ibq42e5(this, false, ibq42d.a("IsToBePrinted"), ibq42d.a("IsToBePrinted"), 1, 2, 2);
			acm = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 0, 2, 2);
			((ibq42a7) this).k[0] = ach;
			((ibq42a7) this).k[1] = acj;
			((ibq42a7) this).k[2] = ack;
			((ibq42a7) this).k[3] = acl;
			((ibq42a7) this).k[4] = aci;
			((ibq42a7) this).k[6] = s;
			((ibq42a7) this).k[8] = acm;
			((ibq42a7) this).k[5] = t;
			((ibq42a7) this).k[9] = aco;
			((ibq42a7) this).k[n] = acq;
			((ibq42a7) this).k[o] = ace;
			((ibq42a7) this).k[l] = u;
			((ibq42a7) this).k[10] = acn;
			((ibq42a7) this).k[7] = acp;
			((ibq42a7) this).k[m] = v;
			((ibq42a7) this).k[p] = ((ibq42b) this).b;
			((ibq42a7) this).k[q] = ((ibq42b) this).c;
			((ibq42a7) this).k[r] = abr;
		}

		public ibq42b8(object A_0, object A_1): base(A_1) {
			if (A_0 is ibq42dg)  {
				((ibq42ci) this).bo = (ibq42dg) A_0;
			}
			d0();
		}

		/// <summary>
		/// Gets  the entity reference.
		/// </summary>
		public ibq42d GetPayeeName()  {
			ibq42d cy = s.GetFullName();
			return cy;
		}

		/// <summary>
		/// Sets  the entity reference.
		/// </summary>
		public void SetPayeeName(ibq42d A_0)  {
			s.SetFullName(A_0);
		}

		/// <summary>
		/// Gets  the entity full name.
		/// </summary>
		public ibq42d GetPayeeId()  {
			ibq42d cy = s.GetListId();
			return cy;
		}

		/// <summary>
		/// Sets  the entity full name.
		/// </summary>
		public void SetPayeeId(ibq42d A_0)  {
			s.SetListId(A_0);
		}

		/// <summary>
		/// Gets  the account reference.
		/// </summary>
		public ibq42d GetAccountName()  {
			ibq42d cy = t.GetFullName();
			return cy;
		}

		/// <summary>
		/// Sets  the account reference.
		/// </summary>
		public void SetAccountName(ibq42d A_0)  {
			t.SetFullName(A_0);
		}

		/// <summary>
		/// Gets  the account full name.
		/// </summary>
		public ibq42d GetAccountId()  {
			ibq42d cy = t.GetListId();
			return cy;
		}

		/// <summary>
		/// Sets  the account full name.
		/// </summary>
		public void SetAccountId(ibq42d A_0)  {
			t.SetListId(A_0);
		}

		/// <summary>
		/// Gets  address.
		/// </summary>
		public ibq42d GetAddress()  {
			ibq42d cy = u.GetAggregate();
			return cy;
		}

		/// <summary>
		/// Sets  address.
		/// </summary>
		public void SetAddress(ibq42d A_0)  {
			u.b(A_0);
		}

		/// <summary>
		/// Gets  is to be printed.
		/// </summary>
		public bool GetIsToBePrinted()  {
			bool cy = v.GetFlag();
			return cy;
		}

		/// <summary>
		/// Sets  is to be printed.
		/// </summary>
		public void SetIsToBePrinted(bool A_0)  {
			v.b(A_0);
		}
	}
}
