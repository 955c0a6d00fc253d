/*
 * Shared layout for transactions that carry a payee reference and an account reference; ibq42a1
 * and ibq42em use it without overriding d0. The constructor runs d0. d0 lets ibq42di build the
 * common fields, then adds the payee, account, date and amount fields. It then places every field
 * in a 16-slot table k. dc and dd report which slots hold the expense and item lists.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42dk : ibq42di  {
		//Constants
		protected internal const int acw = 0;
		protected internal const int acx = 1;
		protected internal const int acy = 2;
		protected internal const int acz = 3;
		protected internal const int ada = 4;
		protected internal const int f = 5;
		protected internal const int g = 6;
		protected internal const int h = 7;
		protected internal const int i = 8;
		protected internal const int j = 9;
		protected internal const int k = 10;
		protected internal const int l = 11;
		protected internal const int m = 12;
		protected internal const int n = 13;
		protected internal const int o = 14;
		protected internal const int p = 15;

		//Attributes
		internal ibq42a8 q;
		internal ibq42a8 r;
		/// <summary>
		/// Slot 11 of k holds acq, the expense list, so this value must change together with that
		/// assignment in d0.
		/// </summary>
		internal override int dc()  {
			int cy = l;
			return cy;
		}

		/// <summary>
		/// Slot 12 holds ace, the item list; dd and that d0 assignment must stay in step.
		/// </summary>
		internal override int dd()  {
			int cy = m;
			return cy;
		}

		protected internal override void d0()  {
			((ibq42a7) this).k = new ibq42do[16];
			((ibq42a7) this).l = 16;
			// Must run before the table is filled, because it creates ach, acq, ace and the other
			// shared fields placed in k; acm and aco are created only below, not in ibq42di.
			base.d0();
			q = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Payee"), ibq42d.a("PayeeEntityRef"), 1, 2, 2);
			r = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Account"), ibq42d.a("AccountRef"), 0, 2, 2);
			acm = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 1, 2, 2);
			aco = new ibq42gl(this, 0, ibq42d.a("Amount"), ibq42d.a("Amount"), 2, 2, 0);
			((ibq42a7) this).k[0] = ach;
			((ibq42a7) this).k[4] = aci;
			((ibq42a7) this).k[6] = q;
			((ibq42a7) this).k[5] = r;
			((ibq42a7) this).k[9] = acp;
			((ibq42a7) this).k[7] = acm;
			((ibq42a7) this).k[l] = acq;
			((ibq42a7) this).k[m] = ace;
			((ibq42a7) this).k[8] = aco;
			((ibq42a7) this).k[10] = acn;
			((ibq42a7) this).k[1] = acj;
			((ibq42a7) this).k[2] = ack;
			((ibq42a7) this).k[3] = acl;
			((ibq42a7) this).k[n] = ((ibq42b) this).b;
			((ibq42a7) this).k[o] = ((ibq42b) this).c;
			((ibq42a7) this).k[p] = abr;
		}

		public ibq42dk(object A_0): base(A_0) {
			// ibq42a1 and ibq42em only forward to this constructor, so this call is what gives
			// them their fields and full table.
			d0();
		}

		/// <summary>
		/// Gets  the entity reference.
		/// </summary>
		public ibq42d e()  {
			ibq42d cy = q.GetFullName();
			return cy;
		}

		/// <summary>
		/// Gets  the entity full name.
		/// </summary>
		public ibq42d d()  {
			// Returns the payee list id, while the overload d(A_0) below sets the payee full name
			// instead.
			ibq42d cy = q.GetListId();
			return cy;
		}

		/// <summary>
		/// Gets  the account reference.
		/// </summary>
		public ibq42d c()  {
			// c() reads the account full name but c(A_0) sets the account list id; b() and b(A_0)
			// are crossed the same way.
			ibq42d cy = r.GetFullName();
			return cy;
		}

		/// <summary>
		/// Gets  the account full name.
		/// </summary>
		public ibq42d b()  {
			ibq42d cy = r.GetListId();
			return cy;
		}

		/// <summary>
		/// Sets  the entity reference.
		/// </summary>
		public void d(ibq42d A_0)  {
			q.SetFullName(A_0);
		}

		/// <summary>
		/// Sets  the entity full name.
		/// </summary>
		public void a(ibq42d A_0)  {
			q.SetListId(A_0);
		}

		/// <summary>
		/// Sets  the account reference.
		/// </summary>
		public void b(ibq42d A_0)  {
			r.SetFullName(A_0);
		}

		/// <summary>
		/// Sets  the account full name.
		/// </summary>
		public void c(ibq42d A_0)  {
			r.SetListId(A_0);
		}
	}
}
