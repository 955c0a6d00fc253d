/*
 * Holds one element of a segment: a text value when simple, or child Ivg components in the
 * inherited IvP list when composite. When an IvA schema item is set, its H() decides which case
 * applies, and it supplies the name and alternate name. With no schema item, an element is
 * composite only once it has children, and C() holds for it. U(index, text) writes into a child
 * slot, creating children and fillers from the composite schema, while m attaches a parsed child.
 * A writes the element with separators, and w validates it through an Ivw handler.
 */
namespace ibe160C {
	internal sealed class Ivg : IvP {
		private string elementValue;
		
		private string name;
		
		private string alternateName;
		
		private IvA schemaItem;
		
		private bool useAlternateName;
		
		private int offset;
		
		public Ivg() {
			this.schemaItem = null;
			this.useAlternateName = false;
			this.offset = 0;
		}
		
		public void b(IvA item) {
			this.b(item, "");
		}
		
		public void b(IvA item, string text) {
			this.schemaItem = item;
			this.elementValue = ((text == null) ? "" : text);
			this.offset = 0;
			this.v();
			if (this.schemaItem != null) {
				this.name = this.schemaItem.K();
				this.alternateName = this.schemaItem.A();
			} else {
				this.name = "";
				this.alternateName = "";
			}
		}
		
		public string F() {
			return (this.useAlternateName && this.alternateName.Length > 0) ? this.alternateName : this.name;
		}
		
		public void U(string text) {
			this.name = text;
		}
		
		/// <summary>
		/// Passes the flag to every current child, which passes it on to its own children; children
		/// added later are not updated.
		/// </summary>
		public void F(bool useAlternate) {
			this.useAlternateName = useAlternate;
			for (int i = 0; i < base.e(); i++) {
				this.q(i).F(this.useAlternateName);
			}
		}
		
		public string l() {
			return this.elementValue;
		}
		
		public void K(string text) {
			this.elementValue = text;
			if (this.elementValue == null) {
				this.elementValue = "";
			}
		}
		
		/// <summary>
		/// With a composite whose b() is 5 and one child present, U(3, "x") appends fillers for
		/// slots 1 and 2, then slot 3, and sets its value. An index below 0 or at or above b()
		/// throws what Iul.TD builds.
		/// </summary>
		public void U(int index, string text) {
			if (index < 0 || index >= this.MaxComponents()) {
				throw Iul.TD(this.F(), index);
			}
			this.GetOrCreateComponent(index).K(text);
		}
		
		public IvA S() {
			return this.schemaItem;
		}
		
		public void A(IvA item) {
			this.schemaItem = item;
			if (this.schemaItem != null) {
				this.name = this.schemaItem.K();
				this.alternateName = this.schemaItem.A();
				if (this.schemaItem.H()) {
					Ivf composite = (Ivf)this.schemaItem;
					for (int i = 0; i < base.e(); i++) {
						this.q(i).A(composite.w(i));
					}
				}
			}
		}
		
		public bool A() {
			if (this.schemaItem != null) {
				return this.schemaItem.H();
			}
			return base.e() > 0;
		}
		
		public Ivg j(int index) {
			if (base.e() <= index) {
				return null;
			}
			return this.q(index);
		}
		
		public int r() {
			return base.e();
		}
		
		/// <summary>
		/// Trims trailing empty children while C() holds for this element or for that child. For
		/// example, values "a", "", "" under an element where C() holds give r() 3 and e() 1. This
		/// e hides IvP.e, so calls through an IvP reference get the untrimmed count, and this class
		/// uses base.e() for it.
		/// </summary>
		public int e() {
			int count = base.e();
			while (count > 0) {
				Ivg last = this.q(count - 1);
				if (!(last.H() && (this.C() || last.C()))) {
					break;
				}
				count--;
			}
			return count;
		}
		
		public bool C() {
			return this.schemaItem == null || this.schemaItem.m();
		}
		
		public bool H() {
			return this.elementValue == null || this.elementValue.Length == 0;
		}
		
		public int K() {
			if (this.schemaItem == null) {
				return 0;
			}
			if (this.A()) {
				return 9;
			}
			IJO simple = (IJO)this.schemaItem;
			return simple.U();
		}
		
		/// <summary>
		/// A component with no schema of its own takes the schema of the next slot. A simple parent
		/// with composite children throws EdiEngineException 1099.
		/// </summary>
		public void m(Ivg component) {
			// count is read before adding, so the new child takes the schema entry of its own
			// slot: with 2 children, the third gets composite.w(2).
			int count = base.e();
			if (component.S() == null && this.schemaItem != null) {
				if (this.schemaItem.H()) {
					Ivf composite = (Ivf)this.schemaItem;
					component.A(composite.w(count));
				} else {
					string message = "Schema says component " + this.F() + " is simple, but document contains composites.";
					throw new EdiEngineException(1099, message);
				}
			}
			this.F(component);
		}
		
		/// <summary>
		/// includeEmpty picks r() over e(), and a separator goes only between children. So the
		/// trimmed "a", "", "" case writes only the first child, while the untrimmed case writes
		/// all three with two separators between them.
		/// </summary>
		public void A(EdiDelimiters delimiters, bool includeEmpty, TextBuilder output) {
			if (!this.A()) {
				if (!(this.C() && this.H())) {
					EdiStandardHandler.v((IJO)this.schemaItem, this.l(), delimiters, output);
				}
			} else {
				int count = includeEmpty ? this.r() : this.e();
				for (int i = 0; i < count; i++) {
					this.q(i).A(delimiters, includeEmpty, output);
					if (i < count - 1) {
						output.hg(delimiters.l());
					}
				}
			}
		}
		
		public void w(EdiSegment segment, int position, Ivw handler) {
			if (this.A()) {
				this.ValidateComponents(segment, position, handler);
			} else {
				EdiSegment.e(segment, handler, (IJO)this.schemaItem, this.l(), position, 0);
			}
		}
		
		/// <summary>
		/// The flag is copied before any child is added, so each cloned child keeps its own flag; m
		/// gives a schema entry only to cloned children that lack one.
		/// </summary>
		public override object Clone() {
			Ivg copy = new Ivg();
			copy.schemaItem = this.schemaItem;
			copy.name = this.name;
			copy.alternateName = this.alternateName;
			copy.F(this.useAlternateName);
			if (this.A()) {
				for (int i = 0; i < base.e(); i++) {
					// Children are cloned, so the copy holds its own component objects.
					copy.m((Ivg)this.q(i).Clone());
				}
			} else {
				copy.elementValue = this.elementValue;
			}
			return copy;
		}
		
		private Ivg GetOrCreateComponent(int index) {
			Ivf composite = (Ivf)this.schemaItem;
			int count = base.e();
			Ivg component = null;
			if (index < count) {
				component = this.q(index);
			}
			if (component == null) {
				component = new Ivg();
				this.ApplySchema(component, composite, index);
				if (index < count) {
					this.P(component, index);
				} else {
					for (int i = count; i < index; i++) {
						Ivg filler = new Ivg();
						this.ApplySchema(filler, composite, i);
						this.F(filler);
					}
					this.F(component);
				}
				component = this.q(index);
			}
			return component;
		}
		
		private int MaxComponents() {
			if (this.schemaItem == null) {
				return 999999999;
			}
			return ((Ivf)this.schemaItem).b();
		}
		
		private void ApplySchema(Ivg component, Ivf composite, int index) {
			if (composite != null) {
				component.b(composite.w(index));
			}
		}
		
		private void ReportError(Ivw handler, int code, string message, EdiSegment segment, string level, int position) {
			handler.s(code, message, segment.C(), segment.T(), "000", "8", level, position);
		}
		
		/// <summary>
		/// With C() true, an element with no children or an empty first child is not checked at
		/// all. Children get 1-based positions. When the composite's b() exceeds the child count,
		/// only the first absent slot is looked at, and it is reported with code 13 if its m() is
		/// false.
		/// </summary>
		private void ValidateComponents(EdiSegment segment, int position, Ivw handler) {
			if (handler == null) {
				return;
			}
			Ivg component = null;
			if (this.C()) {
				if (base.e() <= 0) {
					return;
				}
				component = this.q(0);
				if (component.H()) {
					return;
				}
			}
			for (int i = 0; i < base.e(); i++) {
				component = this.q(i);
				component.w(segment, i + 1, handler);
			}
			if (this.schemaItem != null) {
				Ivf composite = (Ivf)this.schemaItem;
				if (composite.b() <= base.e()) {
					return;
				}
				IvA missing = composite.w(base.e());
				if (!missing.m()) {
					string message = "Sub component " + missing.K() + " is required, but it's missing.";
					this.ReportError(handler, 13, message, segment, "1", position);
				}
			}
		}
	}
}
