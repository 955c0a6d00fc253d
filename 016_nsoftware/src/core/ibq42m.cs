/*
 * A Bill transaction built on the vendor and accounts-payable layout of ibq42fc. d0 runs the
 * inherited setup, then adds a due date, terms, a link-to-transaction id, the linked transaction
 * list and a paid flag. It also replaces the amount with one mapped to the AmountDue element and
 * fills all 21 slots of table k. The constructor keeps A_0 as bo only when it is an ibq42et, then
 * calls d0; cz guards adds and modifies.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42m : ibq42fc  {
		//Constants
		private const int acr = 0;
		private const int acs = 1;
		private const int act = 2;
		private const int acu = 3;
		private const int acv = 4;
		private const int f = 5;
		private const int g = 6;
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
		private const int s = 18;
		private const int t = 19;
		private const int u = 20;

		//Attributes
		internal ibq42co v;
		internal ibq42a8 w;
		internal ibq42q x;
		internal ibq42e5 y;
		internal override ibq42d dz()  {
			ibq42d cy = ibq42d.a("Bill");
			return cy;
		}

		/// <summary>
		/// Slot 15 holds acq (expenses) and slot 16 holds ace (items); dc and dd must match those
		/// assignments in d0.
		/// </summary>
		internal override int dc()  {
			int cy = p;
			return cy;
		}

		internal override int dd()  {
			int cy = q;
			return cy;
		}

		protected internal override void d0()  {
			// Must come first: the table below refers to a, b and acm, which ibq42fc.d0 creates,
			// and to the common fields made in ibq42di.
			base.d0();
			((ibq42a7) this).k = new ibq42do[21];
			((ibq42a7) this).l = 21;
			v = new ibq42co(this, ibq42d.a(""), ibq42d.a("DueDate"), ibq42d.a("DueDate"), 1, 1, 2);
			// Named Amount but bound to AmountDue, so GetAmount in ibq42di returns the amount due
			// for a bill, in cents.
			aco = new ibq42gl(this, 0, ibq42d.a("Amount"), ibq42d.a("AmountDue"), 2, 2, 0);
			x = new ibq42q(this, ibq42d.a(""), ibq42d.a("LinkToTxnID"), ibq42d.a("LinkToTxnID"), 1, 2, 2);
			w = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Terms"), ibq42d.a("TermsRef"), 1, 1, 2);
			acf = new ibq42cv(this, ibq42d.a("LinkedTxnList"), ibq42d.a("LinkedTxn"), 2, 2, 0);
			y = new ibq42e5(this, false, ibq42d.a("IsPaid"), ibq42d.a("IsPaid"), 2, 2, 0);
			x.r(ibq42d.a("4.0"));
			x.af();
			((ibq42a7) this).k[0] = ach;
			((ibq42a7) this).k[1] = acj;
			((ibq42a7) this).k[2] = ack;
			((ibq42a7) this).k[3] = acl;
			((ibq42a7) this).k[4] = aci;
			((ibq42a7) this).k[5] = ((ibq42fc) (this)).a;
			((ibq42a7) this).k[7] = acm;
			((ibq42a7) this).k[6] = ((ibq42fc) (this)).b;
			((ibq42a7) this).k[8] = v;
			((ibq42a7) this).k[9] = aco;
			((ibq42a7) this).k[o] = x;
			((ibq42a7) this).k[10] = acp;
			((ibq42a7) this).k[l] = w;
			((ibq42a7) this).k[m] = acn;
			((ibq42a7) this).k[q] = ace;
			((ibq42a7) this).k[p] = acq;
			((ibq42a7) this).k[r] = acf;
			((ibq42a7) this).k[n] = y;
			((ibq42a7) this).k[s] = ((ibq42b) this).b;
			((ibq42a7) this).k[t] = ((ibq42b) this).c;
			((ibq42a7) this).k[u] = abr;
		}

		public ibq42m(object A_0, object A_1): base(A_1) {
			// Any other A_0 type leaves bo untouched; A_1 alone goes to the base constructor.
			if (A_0 is ibq42et)  {
				((ibq42ci) this).bo = (ibq42et) A_0;
			}
			// Builds every field and the slot table; all accessors below depend on this call
			// having run.
			d0();
		}

		// Checks to see if the add/modify is valid
		protected internal override void cz()  {
			// Throws error 752 whenever ar returns false for "3.0"; otherwise cz returns with no
			// effect.
			if (!ar(ibq42d.a("3.0")))  {
				throw new ibq42cx(752, ibq42d.a("QBXMLVersion must be 2.1 or higher to modify invoices."));
			}
		}

		/// <summary>
		/// Gets  the due date.
		/// </summary>
		public ibq42d b()  {
			// b() returns the due date but b(A_0) sets the terms list id; c() and c(A_0) are
			// likewise split between terms name and due date.
			ibq42d cy = v.GetText();
			return cy;
		}

		/// <summary>
		/// Sets  the due date.
		/// </summary>
		public void c(ibq42d A_0)  {
			v.SetText(A_0);
		}

		/// <summary>
		/// Gets  the terms full name.
		/// </summary>
		public ibq42d d()  {
			// Terms list id; this d() reads terms, while the inherited d(A_0) from ibq42fc sets
			// the vendor full name.
			ibq42d cy = w.GetListId();
			return cy;
		}

		/// <summary>
		/// Sets  the terms full name.
		/// </summary>
		public void b(ibq42d A_0)  {
			w.SetListId(A_0);
		}

		/// <summary>
		/// Gets  the terms reference.
		/// </summary>
		public ibq42d c()  {
			ibq42d cy = w.GetFullName();
			return cy;
		}

		/// <summary>
		/// Sets  the terms reference.
		/// </summary>
		public void a(ibq42d A_0)  {
			w.SetFullName(A_0);
		}

		/// <summary>
		/// Gets  is paid
		/// </summary>
		public bool e()  {
			// Reads the IsPaid flag; this class offers no setter for it.
			bool cy = y.GetFlag();
			return cy;
		}
	}
}
