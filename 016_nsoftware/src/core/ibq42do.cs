/*
 * Abstract base for one record field, which holds its names, add and default rules, an option
 * value and an include state. For a given action it decides whether the field is written and under
 * which element name. l asks dp for a rule and dt for permission, and then calls j, which exposes
 * the action in aau while the subclass's du renders the text. Edition checks go to the owner when
 * one is set.
 */
using System;

using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42do : ibq42br {

		private ibq42d elementName;

		protected internal ibq42d aas;

		protected internal ibq42d aat;
		protected internal ibq42d e;
		protected internal int f;
		protected internal int g;
		protected internal int h;
		protected internal int i;
		protected internal bool aav;

		internal ibq42d aaw;

		private ibq42a7 owner = null;

		/// <summary>
		/// Holds the current action while du runs inside j, and -1 at all other times.
		/// </summary>
		protected internal int aau = -1;

		internal ibq42d m = ibq42d.a("");

		internal ibq42d n = ibq42d.a("");

		private bool marked = false;

		internal ibq42do() {
		}

		internal ibq42do(object component, ibq42d fieldName, ibq42d xmlName, int addRule, int defaultRule, int option) {
			owner = null;
			if (component is ibq42a7) {
				owner = (ibq42a7) component;
			}

			// In dt, include state 0 forces exclusion, 2 forces inclusion, and 1 leaves the
			// decision to ds.
			i = 1;
			aas = ibq42d.a("");
			aat = ibq42d.a("");
			aaw = ibq42d.a("");
			m = ibq42d.a("");
			elementName = xmlName;
			e = fieldName;
			f = addRule;
			g = defaultRule;
			h = option;
			aav = false;
		}

		internal int x() {
			int result = h;
			return result;
		}

		internal void ah() {
			h = 0;
		}

		internal bool w() {
			bool result = aav;
			return result;
		}

		internal void d(bool value) {
			aav = value;
		}

		public void q(ibq42d value) {
			aas = value;
		}

		public void t(ibq42d value) {
			aat = value;
		}

		public void af() {
			marked = true;
		}

		public bool ab() {
			bool result = marked;
			return result;
		}

		internal int ai() {
			int result = i;
			return result;
		}

		internal void k(int value) {
			i = value;
		}

		public ibq42a7 ag() {
			ibq42a7 result = owner;
			return result;
		}

		public bool ae() {
			bool result;
			if (owner == null) {
				result = false;
			}
			else {
				result = owner.ba();
			}

			return result;
		}

		public bool ad() {
			bool result;
			if (owner == null) {
				result = false;
			}
			else {
				result = owner.IsNonUSEdition();
			}

			return result;
		}

		public bool y() {
			bool result;
			if (owner == null) {
				result = false;
			}
			else {
				result = owner.IsCanadianEdition();
			}

			return result;
		}

		public bool z() {
			bool result;
			if (owner == null) {
				result = false;
			}
			else {
				result = owner.IsUKEdition();
			}

			return result;
		}

		/// <summary>
		/// Unlike the other edition checks, this one reports true when no owner is set.
		/// </summary>
		public bool aa() {
			bool result;
			if (owner == null) {
				result = true;
			}
			else {
				result = owner.b0();
			}

			return result;
		}

		internal abstract void dq(ibq42d A_0);

		internal abstract ibq42d dr();

		internal abstract bool ds();

		internal abstract ibq42d du();

		/// <summary>
		/// A result of 2 suppresses the field, which l turns into empty text. For example, action 5
		/// gives 0 on a field named "Id" but 2 on "Name". Action 0 gives the addRule from the
		/// constructor, and any unlisted action gives the defaultRule.
		/// </summary>
		internal virtual int dp(int action) {
			int result;
			if (aas.c("EXCLUDE") && ad()) {
				result = 2;
			}
			else if (action == 7 || action == 8) {
				result = 1;
			}
			else if (action == 5 || action == 6) {
				result = e.c("Id") ? 0 : 2;
			}
			else if (action == 2) {
				result = 1;
			}
			else if (action == 0) {
				result = f;
			}
			else {
				result = g;
			}

			return result;
		}

		/// <summary>
		/// The owner must accept aaw and m, and for action 1 also n when n is non-empty. A false
		/// answer or any exception gives false, and these checks are skipped when there is no
		/// owner.
		/// </summary>
		internal virtual bool dt(int action) {
			try {
				if (owner != null) {
					if (!owner.ar(aaw)) {
						return false;
					}

					if (!owner.ay(m)) {
						return false;
					}

					if (action == 1 && !n.c("") && !owner.ar(n)) {
						return false;
					}
				}
			}
			catch (System.Exception) {
				return false;
			}

			bool result;
			if (i == 0) {
				result = false;
			}
			else if (i == 2) {
				result = true;
			}
			else if (action == 8) {
				result = ds();
			}
			else if (action == 7) {
				result = ds() || aav;
			}
			else if (action != 1) {
				result = ds();
			}
			else {
				result = ds() || aav;
			}

			return result;
		}

		internal void r(ibq42d value) {
			aaw = value;
		}

		internal void s(ibq42d value) {
			n = value;
		}

		internal void p(ibq42d value) {
			m = value;
		}

		internal ibq42d j(int action) {
			aau = action;
			ibq42d result = du();
			aau = -1;
			return result;
		}

		internal ibq42d l(int action) {
			int rule = dp(action);
			ibq42d result;
			if (rule == 2) {
				result = ibq42d.a("");
			}
			else if (dt(action)) {
				result = j(action);
			}
			else {
				result = ibq42d.a("");
			}

			return result;
		}

		/// <summary>
		/// Raises error 201 naming the field only when this is the required action and dt rejects
		/// it. Otherwise the output is whatever l returns.
		/// </summary>
		internal ibq42d c(int action, int requiredAction) {
			if (action == requiredAction && !dt(action)) {
				throw new ibq42cx(201, ibq42d.a(ibq42d.a(ibq42d.a("Required field "), aj()), ibq42d.a(" not specified.")));
			}

			ibq42d result = l(action);
			return result;
		}

		/// <summary>
		/// With aas set to "EXCLUDE" on a non-US owner this would return "EXCLUDE", but dp then
		/// returns 2, so l writes nothing.
		/// </summary>
		internal ibq42d ac() {
			ibq42d result;
			if (ae() && !aat.c("")) {
				result = aat;
			}
			else if (ad()) {
				result = aas.c("") ? elementName : aas;
			}
			else {
				result = elementName;
			}

			return result;
		}

		internal void o(ibq42d value) {
			elementName = value;
		}

		internal virtual ibq42d aj() {
			ibq42d result = e;
			return result;
		}
	}
}
