/*
 * Holds one element's data across its repetitions: two parallel lists keep one plain string value
 * and one component list per repetition. A current repeat index picks the pair that most getters
 * and setters use. Construction and i() reset the element to one empty repetition, and gC()
 * appends a repetition and makes it current. An element counts as composite when its definition
 * says so, or, with no definition, when it has components. The validation walks move the repeat
 * index through every repetition and leave it at 0, which also resets componentIndex.
 */
using System;
using System.Web;
using System.Collections.Generic;
namespace ibe160C {
	/*
	 * Stores the repetitions of an element and the component values of each repetition.
	 */
	internal sealed class Ivm : Ivh {
		private IvA definition;
		/// <summary>
		/// componentIndex is the position inside the current repetition. repeatCount starts at 1
		/// after construction or reset. repeatIndex selects the current repetition and must stay
		/// below repeatCount.
		/// </summary>
		private int componentIndex, repeatCount, repeatIndex;
		private string elementName = "", alternateName = "";
		/// <summary>
		/// Index i in values and in repetitions belongs to repetition i, so both lists must grow
		/// and shrink together, as in gC() and i().
		/// </summary>
		private List<string> values = new List<string>();
		private EngineArrayList repetitions = new EngineArrayList();
		private bool useAlternateName;
		public Ivm() {
			definition = null;
			componentIndex = 0; repeatCount = 1; repeatIndex = 0;
			IvP components = new IvP();
			repetitions.Add(components); values.Add("");
			useAlternateName = false;
		}
		public void b(IvA element) {
			i(element, "");
		}
		/// <summary>
		/// Drops every earlier repetition and component, leaving one repetition that holds value. A
		/// null element empties both names.
		/// </summary>
		public void i(IvA element, string value) {
			componentIndex = 0; repeatCount = 1; repeatIndex = 0;
			definition = element;
			if (null != definition) {
				elementName = definition.K();
				alternateName = definition.A();
			} else {
				elementName = ""; alternateName = "";
			}
			IvP components = new IvP();
			values.Clear(); repetitions.Clear(); repetitions.Add(components); values.Add(value);
		}
		public string e() {
			// The alternate name is returned only when it is enabled and non-empty. For example,
			// if it is enabled but alternateName is "", elementName is returned.
			return useAlternateName && alternateName.Length > 0 ? alternateName : elementName;
		}
		public void S(string value) {
			elementName = value;
		}
		public string r() {
			return alternateName;
		}
		public IvP C() {
			return (IvP)repetitions.T(QD());
		}
		/// <summary>
		/// Pushes the flag into every component of every repetition, not only the current one.
		/// </summary>
		public void n(bool enabled) {
			useAlternateName = enabled;
			for (int i = 0; i < repetitions.j(); ++i) {
				IvP components = (IvP)repetitions.T(i);
				for (int j = 0; j < components.e(); ++j) {
					components.q(j).F(useAlternateName);
				}
			}
		}
		public string A() {
			return values[QD()];
		}
		public void T(string value) {
			// A null value is stored as "", so this setter never puts null into values.
			if (null == value) value = "";
			values[QD()] = value;
		}
		public char x() {
			string value = A();
			if (null != value && value.Length > 0) return value[0];
			return '\x0000';
		}
		public int H() {
			return Iul.v(A());
		}
		public string i() {
			return A();
		}
		/// <summary>
		/// Reads only from the current repetition, and index must be below the existing count. K
		/// and F(int,int,string) instead allow any index up to the schema maximum.
		/// </summary>
		public string F(int index) {
			if (index < 0 || index >= Qr()) {
				throw Iul.TD(e(), index);
			}
			Ivg component = this.m(index);
			return component.l();
		}
		public void K(int index, string value) {
			if (index < 0 || index >= MaxComponents()) {
				throw Iul.TD(e(), index);
			}
			Ivg component = GetOrCreateComponent(index);
			component.K(value);
		}
		public void F(int index, int subIndex, string value) {
			if (index < 0 || index >= MaxComponents()) {
				throw Iul.TD(e(), index);
			}
			Ivg component = GetOrCreateComponent(index);
			component.U(subIndex, value);
		}
		public IvA v() {
			return definition;
		}
		/// <summary>
		/// Unlike i(), keeps the existing values and components. When the new definition is
		/// composite, it assigns each component of every repetition the schema definition at that
		/// component's position.
		/// </summary>
		public void y(IvA element) {
			definition = element;
			if (definition != null) {
				elementName = definition.K();
				alternateName = definition.A();
				if (definition.H()) {
					Ivf ivf = (Ivf)definition;
					for (int i = 0; i < values.Count; ++i) {
						IvP components = (IvP)repetitions.T(i);
						for (int j = 0; j < components.e(); ++j) {
							components.q(j).A(ivf.w(j));
						}
					}
				}
			}
		}
		public int QM() {
			// A single repetition is reported as 0, not 1.
			return repeatCount > 1 ? repeatCount : 0;
		}
		/// <summary>
		/// Counts repetitions up to the last one with content, walking back from the end. It stops
		/// at a composite whose Qu() is above zero, or at a simple element whose QA() is false. For
		/// example, 3 repetitions where only the third is empty give 2. It then restores the repeat
		/// index it started with.
		/// </summary>
		public int QW() {
			int count = repeatCount;
			int current = QD();
			while (count > 0) {
				o(count - 1);
				if ((Qe() && Qu() > 0) || (!Qe() && !QA())) break;
				--count;
			}
			o(current);
			return count;
		}
		public int QD() {
			return repeatIndex;
		}
		public void o(int index) {
			// Any change of repetition also sets componentIndex back to 0. An index outside 0 to
			// repeatCount-1 throws error 1022.
			if (index < 0 || index >= repeatCount) throw new EdiEngineException(1022, "Invalid repeat index value.");
			repeatIndex = index;
			componentIndex = 0;
		}
		public bool Qe() {
			if (null != definition) return definition.H();
			return Qr() > 0;
		}
		public Ivg m(int index) {
			IvP components = C();
			if (components.e() <= index) return null;
			return components.q(index);
		}
		public int Qr() {
			return C().e();
		}
		/// <summary>
		/// Trims trailing components. From the end, a component is dropped while its H() is true
		/// and either QC() or its own C() holds. l() uses this count when full is false.
		/// </summary>
		public int Qu() {
			int count = Qr();
			while (count > 0) {
				Ivg component = this.m(count - 1);
				if (!component.H() || (!QC() && !component.C())) break;
				--count;
			}
			return count;
		}
		public bool QC() {
			return definition == null || definition.m();
		}
		public bool QA() {
			return Iul.w(A());
		}
		public string Qx() {
			return Iul.G(Qf());
		}
		public int Qf() {
			// Returns 0 without a definition and 9 for a composite. Otherwise it returns the
			// simple definition's own type code, which Qx() converts with Iul.G.
			if (definition == null) return 0;
			if (Qe()) return 9;
			return ((IJO)definition).U();
		}
		public int QH() {
			return componentIndex;
		}
		public void w(int index) {
			if (index < 0 || index >= Qr()) {
				throw Iul.TD(elementName, componentIndex);
			}
			componentIndex = index;
		}
		public string Qi() {
			if (Qe()) return this.m(componentIndex).F();
			return "";
		}
		public string QB() {
			int type = 0;
			if (Qe()) {
				type = this.m(componentIndex).K();
			}
			return Iul.G(type);
		}
		public string QJ() {
			if (Qe()) {
				return this.m(componentIndex).l();
			}
			return A();
		}
		public string Qv() {
			IvA ivA = CurrentComponentDefinition();
			if (null != ivA) return ivA.i();
			return "";
		}
		public string Qz() {
			IvA ivA = CurrentComponentDefinition();
			if (null != ivA) return ivA.j();
			return "";
		}
		public string ge() {
			if (null != definition) return definition.j();
			return "";
		}
		public string gr() {
			if (null != definition) return definition.i();
			return "";
		}
		/// <summary>
		/// Looks only in the current repetition. For the first component whose F() matches key
		/// under Iul.U, it returns the negation of that component's H(). If none matches, it
		/// returns false.
		/// </summary>
		public override bool kz(string key) {
			for (int i = 0; i < Qr(); ++i) {
				Ivg component = this.m(i);
				if (Iul.U(key, component.F())) return !component.H();
			}
			return false;
		}
		public void gC() {
			IvP components = new IvP();
			// The new repetition becomes current, so later setters write into it.
			repetitions.Add(components); values.Add(""); ++repeatCount; o(repeatCount - 1);
		}
		/// <summary>
		/// Appends to the current repetition. A component that already has a definition, or any
		/// component when this element has none, is added unchanged. A composite definition
		/// supplies the component definition for the next position. A simple definition throws
		/// error 1099.
		/// </summary>
		public void d(Ivg component) {
			IvP components = C();
			int index = components.e();
			if (null != component.S() || definition == null) {
			} else if (definition.H()) {
				component.A(((Ivf)definition).w(index));
			} else {
				string message = "Schema says element " + e() + " is simple, but document contains composites.";
				throw new EdiEngineException(1099, message);
			}
			components.F(component);
		}
		/// <summary>
		/// For a composite, writes all components when full is true, or else only the first Qu() of
		/// them, joined by delimiters.b(). A simple value is skipped only when both QC() and QA()
		/// hold.
		/// </summary>
		public void l(EdiDelimiters delimiters, bool full, TextBuilder output) {
			if (Qe()) {
				int count = full ? Qr() : Qu();
				for (int i=0; i<count; ++i) {
					this.m(i).A(delimiters, full, output);
					if (i < count - 1) {
						output.hg(delimiters.b());
					}
				}
			} else if (!QC() || !QA()) {
				EdiStandardHandler.v((IJO)definition, A(), delimiters, output);
			}
		}
		/// <summary>
		/// Reports code 32 once if the repetitions exceed definition.U(), then validates each
		/// repetition in turn.
		/// </summary>
		public void S(EdiSegment segment, int position, Ivw validator) {
			if (definition == null || validator == null) return;
			if (repeatCount > definition.U()) {
				string message = "Field " + e() + " has " + repeatCount + 
					" repetitions, but schema only allows " + definition.U() + ".";
				validator.s(32, message, segment.C(), 
						segment.T(), "000", "8", "12", position);
			}
			for (int i = 0; i < repeatCount; ++i) {
				o(i);
				if (Qe()) {
					ValidateComposite(segment, position, validator);
				} else {
					EdiSegment.e(segment, validator, (IJO)definition, A(), position, 0);
				}
			}
			o(0);
		}
		/// <summary>
		/// Works like S, but checks against the element passed in rather than the stored
		/// definition. Composite repetitions are handed to EdiSegment.M after PrepareComponents().
		/// </summary>
		public void b(IvA element, int position, EdiSegment segment, Ivw validator) {
			if (null == element || validator == null) return;
			if (repeatCount > element.U()) {
				string message = "Field " + e() + " has " + repeatCount +
					" repetitions, but schema only allows " + element.U() + ".";
				validator.s(32, message, segment.C(), segment.T(), "000", "8", "12", position);
			}
			for (int i = 0; i < repeatCount; ++i) {
				o(i);
				if (element.H()) { 
					EdiSegment.M(segment, validator, (Ivf)element, position, PrepareComponents()); 
				}
				else{
					EdiSegment.e(segment, validator, (IJO)element, A(), position, 0);
				}
			}
			o(0);
		}
		public void A(int number, string id, int position, Ivw validator) {
			// Does nothing unless there is a definition, a validator and composite data. Otherwise
			// Ivf.b checks each repetition while it is current.
			if (null == definition || null == validator || !Qe()) return;
			Ivf ivf = (Ivf)definition;
			for (int i = 0; i < repeatCount; ++i) {
				o(i);
				ivf.b(this, number, id, position, validator);
			}
			o(0);
		}
		/// <summary>
		/// Returns the component at index in the current repetition, creating it when that slot is
		/// null or past the end. Past the end, it first pads the gap with new components. For
		/// example, with count 1 and index 3, fillers go at positions 1 and 2 and the new component
		/// at 3.
		/// </summary>
		private Ivg GetOrCreateComponent(int index) {
			IvP components = C();
			Ivf composite = (Ivf)definition;
			int count = components.e();
			Ivg ivg = null;
			if (index < count) { ivg = components.q(index); }
			if (null == ivg) {
				ivg = new Ivg();
				AssignDefinition(ivg, composite, index);
				if (index < count) { components.P(ivg, index); }
				else if (index >= count) {
					for (int i=count; i<index; ++i) {
						Ivg filler = new Ivg();
						AssignDefinition(filler, composite, i);
						components.F(filler);
					}
					components.F(ivg);
				}
				ivg = components.q(index);
			}
			return ivg;
		}
		private IvA CurrentComponentDefinition() {
			if (Qe()) {
				return this.m(componentIndex).S();
			}
			return null;
		}
		private int MaxComponents() {
			if (null != definition) {
				return ((Ivf)definition).b();
			}
			// With no definition, the component index is effectively unbounded.
			return 999999999;
		}
		private void AssignDefinition(Ivg component, Ivf composite, int index) {
			if (null != composite) component.b(composite.w(index));
		}
		/// <summary>
		/// First turns plain values into components. When QC() holds, it checks nothing if there
		/// are no components or the first has H() true. Each component is validated with a 1-based
		/// position. After that, only the first schema component beyond the present count is
		/// checked, and code 13 is reported when its m() is false.
		/// </summary>
		private void ValidateComposite(EdiSegment segment, int position, Ivw validator) {
			FillMissingComponents();
			if (null == validator) return;
			Ivg component = null;
			if (QC()) {
				if (Qr() <= 0) { return; }
				component = this.m(0);
				if (component.H()) { return; }
			}
			for (int i=0; i<this.Qr(); ++i) {
				component = this.m(i);
				component.w(segment, i + 1, validator);
			}
			if (null != definition) {
				Ivf ivf = (Ivf)definition;
				if (ivf.b() > this.Qr()) {
					IvA missing = ivf.w(this.Qr());
					if (!missing.m()) {
						string message = "Component " + missing.K() + " is required, but it's missing.";
						ReportError(validator, 13, message, segment, "1", position);
					}
				}
			}
		}
		private void ReportError(Ivw validator, int code, string message, EdiSegment segment, string level, int position) {
			validator.s(code, message, segment.C(), segment.T(), "000", "8", level, position);
		}
		/// <summary>
		/// Returns null if C() throws. When the current repetition has no components and Iul.w(A())
		/// is false, it wraps the plain value as a single component so the composite check has
		/// something to examine.
		/// </summary>
		private IvP PrepareComponents() {
			IvP components = null;
			try {
				components = C();
			} catch (Exception) {}
			if (null != components && components.e() <= 0 && !Iul.w(A())) {
				Ivg component = new Ivg();
				component.K(A()); components.F(component);
			}
			return components;
		}
		/// <summary>
		/// For each repetition with no components and a value that Iul.w does not reject, it makes
		/// that value the first component, using the schema's first component definition.
		/// </summary>
		private void FillMissingComponents() {
			if (!Qe()) return;
			Ivf ivf = (Ivf)this.v();
			IvA first = ivf.w(0);
			for (int i=0; i<values.Count; ++i) {
				while (repetitions.j() <= i) {
					repetitions.Add(new IvP());
				}
				IvP components = (IvP)repetitions.T(i);
				if (components.e() > 0 || Iul.w(values[i])) continue;
				Ivg component = new Ivg();
				component.K(values[i]); component.A(first); components.F(component);
			}
		}
		/// <summary>
		/// Copies the definition, both names and the flag, but only the current repetition's
		/// content, which goes into the copy's single repetition. Composite components are added
		/// through d().
		/// </summary>
		public override object Clone() {
			Ivm copy = new Ivm();
			copy.definition = definition;
			copy.elementName = elementName;
			copy.alternateName = alternateName;
			copy.n(useAlternateName);
			if (Qe()) {
				for (int i=0; i<Qr(); ++i) {
					copy.d(this.m(i));
				}
			} else {
				copy.T(A());
			}
			return copy;
		}
	}
};
