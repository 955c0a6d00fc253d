/*
 * Holds what schema components share: a name, an alias, a description, and minimum and maximum
 * occurrence counts, with getters, setters, equality and copying. Subclasses report through QR()
 * whether they are composite, and they supply Qt() and, optionally, an XML form from QL().
 */
using System;

namespace ibe160C
{
	internal abstract class IvA : uK
	{
		public IvA()
		{
			this.minOccurs = 1;
			this.maxOccurs = 1;
			this.name = "";
			this.alias = "";
			this.description = "";
		}

		// Methods (public)
		public virtual void b() {
			// Restores the constructor defaults: exactly one occurrence and empty strings.
			this.minOccurs = 1;
			this.maxOccurs = 1;
			this.description = "";
			this.name = "";
			this.alias = "";
		}

		public int U() {
			return this.maxOccurs;
		}

		public void y(int value) {
			this.maxOccurs = value;
		}

		public int F() {
			return this.minOccurs;
		}

		public void S(int value) {
			this.minOccurs = value;
		}

		public string K() {
			return this.name;
		}

		public void b(string value) {
			this.name = value;
		}

		public string A() {
			return this.alias;
		}

		public void l(string value) {
			this.alias = value;
		}

		public string j() {
			return this.description;
		}

		public void i(string value) {
			this.description = value;
		}

		/// <summary>
		/// A minimum of zero or less marks the component optional; Ivf sets 0 for optional
		/// elements.
		/// </summary>
		public bool m() {
			return this.F() <= 0;
		}

		/// <summary>
		/// Prefers a non-empty alias and falls back to name, so an alias of "" or null yields the
		/// name.
		/// </summary>
		public string i() {
			if (!((this.alias == null) || this.alias.Length <= 0))
			{
				return this.alias;
			}
			return this.name;
		}

		public virtual bool ku(IvA other) {
			return this.name.Equals(other.name) && this.alias.Equals(other.alias) && this.minOccurs == other.minOccurs && this.maxOccurs == other.maxOccurs && this.description.Equals(other.description);
		}

		public bool H() {
			return this.QR() == 2;
		}

		public abstract int QR();

		public virtual XmlElementNode QL() {
			return null;
		}

		public abstract int Qt();

		public virtual void cc(IvA source) {
			base.cc(source);
			this.name = source.name;
			this.alias = source.alias;
			this.description = source.description;
			this.minOccurs = source.F();
			this.maxOccurs = source.U();
		}

		// Fields
		private int minOccurs;
		private int maxOccurs;
		private string name;
		private string alias;
		private string description;
	}
}
