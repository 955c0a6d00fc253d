/*
 * A code-list rule that works out a set of allowed values from its owner list, an optional parent
 * rule and its own included, extra and excluded values. It also matches OLf conditions. b()
 * computes the set once and keeps it in resolvedValues, so later changes to values or settings are
 * not reflected. OLd.L sets the owner, through which parent rules are found by id.
 */
using System;

namespace braranex
{
	sealed internal class OLp : Lz
	{
		private braranex.OLd owner;
		private int id;
		private int parentId;
		private bool excludeOwnerValues;
		private braranex.dR includedValues = new braranex.dR();
		private braranex.dR extraValues = new braranex.dR();
		private braranex.dR excludedValues = new braranex.dR();
		private braranex.fL conditions = new braranex.fL();
		/// <summary>
		/// null marks the set as not yet computed.
		/// </summary>
		private braranex.dR resolvedValues = null;
		public OLp()
		{
			this.id = 0;
			this.parentId = 0;
			this.excludeOwnerValues = false;
			this.owner = null;
		}
		public int d() {
			return this.id;
		}
		public void Q( braranex.OLd owner) {
			this.owner = owner;
		}
		public void h( int id) {
			this.id = id;
		}
		public void j( int parentId) {
			this.parentId = parentId;
		}
		public void Y( bool exclude) {
			this.excludeOwnerValues = exclude;
		}
		public void Y( string value,  bool extra) {
			if (extra) {
				this.extraValues.d(value);
			} else {
				this.includedValues.d(value);
			}
		}
		public void w( string value) {
			this.excludedValues.d(value);
		}
		public void c( braranex.OLf condition) {
			this.conditions.Add(condition);
		}
		public braranex.dR b() {
			if (this.resolvedValues == null) {
				this.resolvedValues = new braranex.dR();
				// With excludeOwnerValues on, the owner's expanded values go into excludedValues,
				// not the result, so RemoveValues later strips them. This changes excludedValues
				// for good.
				if (this.excludeOwnerValues && this.owner != null) {
					this.AppendValues(this.excludedValues, this.owner.k(), false);
				}
				// Parent values are copied without expansion, since the parent's own b() has
				// already expanded them.
				if (this.parentId > 0 && this.owner != null) {
					braranex.OLp parentRule = this.owner.u(this.parentId);
					if (parentRule != null) {
						this.AppendValues(this.resolvedValues, parentRule.b(), false);
					}
				}
				// Included values are skipped when owner values are excluded, but extra values are
				// always added, with expansion.
				if (!this.excludeOwnerValues) {
					this.AppendValues(this.resolvedValues, this.includedValues, true);
				}
				this.AppendValues(this.resolvedValues, this.extraValues, true);
				// For each excluded value, only the first equal entry is passed to k(s) because of
				// the break, so a value listed twice in the result needs two exclusions.
				this.RemoveValues(this.resolvedValues, this.excludedValues);
			}
			return this.resolvedValues;
		}
		/// <summary>
		/// Returns false when there are no conditions, and true as soon as one condition matches.
		/// When E is 0, a condition compares firstKey with m and number with A; otherwise it
		/// compares secondKey with g and ignores number. Both branches also compare position with P
		/// and level with L.
		/// </summary>
		public bool j( string firstKey,  string secondKey,  int number,  int position,  int level) {
			if (this.conditions.e() == 0) return false;
			for (int i = 0; i < this.conditions.e(); i++) {
				braranex.OLf condition = (braranex.OLf) this.conditions.d(i);
				if (condition.E == 0) {
					if (condition.m.R(firstKey) && condition.A == number && condition.P == position && condition.L == level) {
						return true;
					}
				} else {
					if (condition.g.R(secondKey) && condition.P == position && condition.L == level) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// With expand set, any value that Odk.e accepts goes through Odk.c into the target; every
		/// other value is added as it is.
		/// </summary>
		private void AppendValues( braranex.dR target,  braranex.dR source,  bool expand) {
			if (expand) {
				for (int i = 0; i < source.j(); i++) {
					string value = source.c(i);
					if (braranex.Odk.e(value)) {
						braranex.Odk.c(value, target);
					} else {
						target.d(value);
					}
				}
			} else {
				for (int i = 0; i < source.j(); i++) {
					string value = source.c(i);
					target.d(value);
				}
			}
		}
		private void RemoveValues( braranex.dR target,  braranex.dR toRemove) {
			for (int n = 0; n < toRemove.j(); n++) {
				string value = toRemove.c(n);
				for (int s = 0; s < target.j(); s++) {
					if (value.Equals(target.c(s))) {
						target.k(s);
						break;
					}
				}
			}
		}
	} // End class
} // End namespace
