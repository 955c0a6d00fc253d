/*
 * Holds one segment element that may repeat. values keeps each repetition's plain text, and
 * repetitions keeps a Xum of XuY components per repetition, both indexed by repeatIndex. Y selects
 * a repetition and KN appends one, and most accessors act on the current repetition only. The
 * definition's N() decides between simple and composite; composite definitions are cast to Xuu to
 * find component definitions by position. The validation methods walk every repetition and finish
 * with repetition 0 selected.
 */
using System;
using System.Web;
using System.Windows;

namespace calvoTro{
	internal sealed class Xug : XuC
	{
		private XuX definition;
		/// <summary>
		/// Cursor into the current repetition's components; Y resets it to 0 and j bounds-checks
		/// it.
		/// </summary>
		private int componentIndex;
		/// <summary>
		/// Starts at 1 and is reset to 1 by T; only KN raises it, so at least one repetition
		/// exists.
		/// </summary>
		private int repeatCount;
		private int repeatIndex;
		private bool useNames;
		private fg elementId = new fg();
		private fg elementName = new fg();
		private fO values = new fO();
		/// <summary>
		/// The constructor and T seed values and repetitions with one entry each, and KN appends to
		/// both, keeping them aligned.
		/// </summary>
		private aB repetitions = new aB();

		public Xug()
		{
			definition = null;
			componentIndex = 0;
			repeatCount = 1;
			repeatIndex = 0;
			Xum components = new Xum();
			this.repetitions.Add(components);
			values.b("");
			useNames = false;
		}

		public void a(XuX element)
		{
			this.T(element, "");
		}

		/// <summary>
		/// Drops all repetitions and components and starts over with a single repetition holding
		/// value.
		/// </summary>
		public void T(XuX element, string value)
		{
			componentIndex = 0;
			repeatCount = 1;
			repeatIndex = 0;
			definition = element;
			if (definition != null)
			{
				elementId.N(definition.F());
				elementName.N(definition.k());
			}
			else
			{
				elementId.I();
				elementName.I();
			}
			Xum components = new Xum();
			values.V();
			this.repetitions.Clear();
			this.repetitions.Add(components);
			values.b(value);
		}

		public string e()
		{
			return useNames && elementName.a() > 0 ? elementName.e() : elementId.e();
		}

		public void w(string id)
		{
			elementId.N(id);
		}

		public string l()
		{
			return elementName.e();
		}

		public Xum T()
		{
			return ((Xum) this.repetitions.M(KC()));
		}

		/// <summary>
		/// Sets useNames on every existing component of every repetition. Components added later
		/// through x keep their own setting.
		/// </summary>
		public void P(bool names)
		{
			useNames = names;
			int repetition = 0;
			for (; repetition < this.repetitions.Q(); repetition++)
			{
				Xum components = ((Xum) this.repetitions.M(repetition));
				int position = 0;
				for (; position < components.O(); position++)
				{
					components.Y(position).c(useNames);
				}
			}
		}

		public string a()
		{
			return values.x(KC());
		}

		/// <summary>
		/// A null value is stored as an empty string.
		/// </summary>
		public void F(string value)
		{
			if(value == null)
			{
				value = "";
			}
			values.n(KC(), value);
		}

		/// <summary>
		/// Returns the first character of the current value, or char 0 when it is empty.
		/// </summary>
		public char Q()
		{
			fg text = new fg();
			text.N(this.a());
			if (text.a() > 0) return text.bj(0); else
			return (char) 0;
		}

		public int Y()
		{
			return XHJ.l(this.a());
		}

		public string I()
		{
			return this.a();
		}

		/// <summary>
		/// The upper bound is the composite's component count, or 999999999 with no definition.
		/// Out-of-range indexes throw the XHJ.a error.
		/// </summary>
		public void x(int index, string value)
		{
			bool outOfRange = !(index >= 0 && index < MaxComponents());
			if (!outOfRange)
			{
				XuY component = GetOrCreateComponent(index);
				component.Q(value);
			}
			else
			{
				throw XHJ.a(e(), index);
			}
		}

		public XuX N()
		{
			return definition;
		}

		/// <summary>
		/// A null element leaves the id and name unchanged. For a composite, each existing
		/// component in the first values.w() repetitions is relinked to composite.d at its
		/// position.
		/// </summary>
		public void c(XuX element)
		{
			definition = element;
			bool assigned = !(definition == null);
			if (!assigned)
			{
				return;
			}
			else
			{
				elementId.N(definition.F());
				elementName.N(definition.k());
				assigned = !(definition.N());
				if (!assigned)
				{
					Xuu composite = ((Xuu) definition);
					int repetition = 0;
					for (; repetition < values.w(); repetition++)
					{
						Xum components = ((Xum) this.repetitions.M(repetition));
						int position = 0;
						for (; position < components.O(); position++)
						{
							XuY component = components.Y(position);
							component.O(composite.d(position));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 for a single repetition, e.g. 1 gives 0 while 3 gives 3.
		/// </summary>
		public int O()
		{
			return repeatCount > 1 ? repeatCount : 0;
		}

		/// <summary>
		/// Walks down from the last repetition to find the last non-empty one. A composite
		/// repetition is empty when Ke() is 0, and a simple one when Kl() is true. With three
		/// repetitions and data only in the first, this returns 1. Restoring the index through Y
		/// also resets componentIndex to 0.
		/// </summary>
		public int V()
		{
			int count = repeatCount;
			int savedIndex = KC();
			for (; count > 0; count--)
			{
				Y(count - 1);
				bool empty = (!KK() || Ke() <= 0) && (KK() || Kl());
				if (!empty)
				{
					break;
				}
			}
			Y(savedIndex);
			return count;
		}

		public int KC()
		{
			return repeatIndex;
		}

		/// <summary>
		/// Selecting a repetition always moves the component cursor back to 0. Indexes outside 0 to
		/// repeatCount-1 throw VC 1022.
		/// </summary>
		public void Y(int index)
		{
			bool outOfRange = !(index >= 0 && index < repeatCount);
			if (!outOfRange)
			{
				repeatIndex = index;
				componentIndex = 0;
			}
			else
			{
				throw new VC(1022, "Invalid repeat index value.");
			}
		}

		/// <summary>
		/// Without a definition, any existing component makes the element count as composite.
		/// </summary>
		public bool KK()
		{
			if (definition != null) return definition.N(); else
			return this.Kg() > 0;
		}

		public XuY O(int index)
		{
			Xum components = T();
			return !(components.O() > index) ? null : components.Y(index);
		}

		public int Kg()
		{
			Xum components = T();
			return components.O();
		}

		/// <summary>
		/// Drops trailing components that have an empty value and either the element's KU() or the
		/// component's own a() true. For components "A", "", "" under such rules, this returns 1.
		/// </summary>
		public int Ke()
		{
			int count = this.Kg();
			for (; count > 0; count--)
			{
				XuY component = this.O(count - 1);
				bool empty = component.r() && (this.KU() || component.a());
				if (!empty)
				{
					break;
				}
			}
			return count;
		}

		public bool KU()
		{
			return definition == null || definition.S();
		}

		public bool Kl()
		{
			return XHJ.G(this.a());
		}

		public string KT()
		{
			return XHJ.j(Ka());
		}

		/// <summary>
		/// Returns 0 with no definition, 9 for a composite, and otherwise the simple definition's
		/// a().
		/// </summary>
		public int Ka()
		{
			bool assigned = !(definition == null);
			if (!assigned)
			{
				return 0;
			}
			else
			{
				assigned = !(KK());
				if (!assigned)
				{
					return 9;
				}
				else
				{
					Xfp simple = ((Xfp) definition);
					return simple.a();
				}
			}
		}

		public int KB()
		{
			return componentIndex;
		}

		public void j(int index)
		{
			bool outOfRange = !(index >= 0 && index < this.Kg());
			if (!outOfRange)
			{
				componentIndex = index;
			}
			else
			{
				throw XHJ.a(elementId.e(), index);
			}
		}

		public string KQ()
		{
			if (KK())
			{
				XuY component = this.O(componentIndex);
				return component.Q();
			}
			else return "";
		}

		public string KY()
		{
			int type = 0;
			if (KK())
			{
				XuY component = this.O(componentIndex);
				type = component.k();
			}
			return XHJ.j(type);
		}

		public string Kp()
		{
			if (KK())
			{
				XuY component = this.O(componentIndex);
				return component.l();
			}
			else return this.a();
		}

		public string KD()
		{
			Xfp component = CurrentComponentDefinition();
			if (component != null) return ((XuX) component).j(); else
			return "";
		}

		public string Kh()
		{
			Xfp component = CurrentComponentDefinition();
			if (component != null) return component.M(); else
			return "";
		}

		public string KW()
		{
			if (definition != null) return definition.M(); else
			return "";
		}

		public string KI()
		{
			if (definition != null) return definition.j(); else
			return "";
		}

		/// <summary>
		/// Checks only the first component whose id or name matches, and answers whether its value
		/// is non-empty. It returns false when nothing matches.
		/// </summary>
		public override bool hf(string name)
		{
			int index = 0;
			for (; index < Kg(); index++)
			{
				XuY component = this.O(index);
				bool skip = !(XHJ.O(name, component.Q()));
				if (!skip)
				{
					return !(component.r());
				}
			}
			return false;
		}

		/// <summary>
		/// The new repetition becomes current, but unlike Y this leaves componentIndex unchanged.
		/// </summary>
		public void KN()
		{
			Xum components = new Xum();
			this.repetitions.Add(components);
			values.b("");
			repeatCount++;
			repeatIndex = repeatCount - 1;
		}

		/// <summary>
		/// A component without a definition takes the composite's definition at the next position.
		/// With two components present it gets composite.d(2). A simple definition throws VC 1099
		/// instead.
		/// </summary>
		public void x(XuY component)
		{
			Xum components = T();
			int count = components.O();
			bool skip = component.e() != null || definition == null;
			if (!skip)
			{
				bool simple = !(definition.N());
				if (!simple)
				{
					Xuu composite = ((Xuu) definition);
					component.O(composite.d(count));
				}
				else
				{
					fg message = new fg();
					message.N("Schema says element ");
					message.b(e());
					message.b(" is simple, but document contains composites.");
					throw new VC(1099, message.e());
				}
			}
			components.e(component);
		}

		/// <summary>
		/// Writes either all components or the trimmed Ke() count, with writer.P() between
		/// components but not after the last. A simple element is skipped when KU() and Kl() are
		/// both true.
		/// </summary>
		public void G(XHO writer, bool allComponents, fg output)
		{
			bool simple = !(KK());
			if (!simple)
			{
				int count = allComponents ? Kg() : Ke();
				int index = 0;
				for (; index < count; index++)
				{
					XuY component = this.O(index);
					component.l(writer, output);
					bool last = index >= count - 1;
					if (!last)
					{
						output.T(writer.P());
					}
				}
			}
			else
			{
				bool empty = this.KU() && this.Kl();
				if (!empty)
				{
					XHd.Y(((Xfp) definition), a(), writer, output);
				}
			}
		}

		/// <summary>
		/// An excess repeat count is reported but does not stop the per-repetition checks.
		/// Afterwards repetition 0 is current, not the one selected before.
		/// </summary>
		public void l(Xwa segment, int position, XuS validator)
		{
			bool skip = !(definition != null && validator != null);
			if (!skip)
			{
				bool withinLimit = !(repeatCount > definition.d());
				if (!withinLimit)
				{
					fg message = new fg();
					message.N("Field ");
					message.b(e());
					message.b(" has ");
					message.M(repeatCount);
					message.b(" repetitions, but schema only allows ");
					message.M(definition.d());
					message.b(".");
					validator.m(32, message.e(), segment.r(), segment.c(), "000", "8", "12", position);
				}
				int repetition = 0;
				for (; repetition < repeatCount; repetition++)
				{
					Y(repetition);
					bool simple = !(KK());
					if (!simple)
					{
						ValidateComponents(segment, position, validator);
					}
					else
					{
						Xwa.e(segment, validator, ((Xfp) definition), a(), position, 0);
					}
				}
				Y(0);
			}
		}

		/// <summary>
		/// Checks against the supplied element instead of this element's own definition. Composites
		/// go to Xwa.v with components from ComponentsForValidation.
		/// </summary>
		public void G(XuX element, int position, Xwa segment, XuS validator)
		{
			bool skip = !(element != null && validator != null);
			if (!skip)
			{
				bool withinLimit = !(repeatCount > element.d());
				if (!withinLimit)
				{
					fg message = new fg();
					message.N("Field ");
					message.b(e());
					message.b(" has ");
					message.M(repeatCount);
					message.b(" repetitions, but schema only allows ");
					message.M(element.d());
					message.b(".");
					validator.m(32, message.e(), segment.r(), segment.c(), "000", "8", "12", position);
				}
				int repetition = 0;
				for (; repetition < repeatCount; repetition++)
				{
					Y(repetition);
					bool simple = !(element.N());
					if (!simple)
					{
						Xwa.v(segment, validator, ((Xuu) element), position, ComponentsForValidation());
					}
					else
					{
						Xwa.e(segment, validator, ((Xfp) element), a(), position, 0);
					}
				}
				Y(0);
			}
		}

		public void l(int segmentNumber, string segmentTag, int position, XuS validator)
		{
			bool skip = !(definition != null && validator != null && KK());
			if (!skip)
			{
				Xuu composite = ((Xuu) definition);
				int repetition = 0;
				for (; repetition < repeatCount; repetition++)
				{
					Y(repetition);
					composite.a(this, segmentNumber, segmentTag, position, validator);
				}
				Y(0);
			}
		}

		/// <summary>
		/// Missing positions are filled first. With two components and index 4, fillers are added
		/// at 2 and 3, each with its composite definition, and then the new one at 4. An existing
		/// null slot below the count is filled with components.G instead.
		/// </summary>
		private XuY GetOrCreateComponent(int index)
		{
			Xum components = T();
			Xuu composite = ((Xuu) definition);
			int count = components.O();
			XuY component = null;
			bool check = index >= count;
			if (!check)
			{
				component = components.Y(index);
			}
			check = !(component == null);
			if (!check)
			{
				XuY created = new XuY();
				AssignDefinition(created, composite, index);
				check = index >= count;
				if (!check)
				{
					components.G(created, index);
				}
				else
				{
					check = index < count;
					if (!check)
					{
						int position = count;
						for (; position < index; position++)
						{
							XuY filler = new XuY();
							AssignDefinition(filler, composite, position);
							components.e(filler);
						}
						components.e(created);
					}
				}
				component = components.Y(index);
			}
			return component;
		}

		private Xfp CurrentComponentDefinition()
		{
			if (KK())
			{
				XuY component = this.O(componentIndex);
				return component.e();
			}
			else return null;
		}

		private int MaxComponents()
		{
			if (definition == null)
			{
				return 999999999;
			}
			else
			{
				Xuu composite = ((Xuu) definition);
				return composite.l();
			}
		}

		private void AssignDefinition(XuY component, Xuu composite, int index)
		{
			if (composite != null)
			{
				Xfp element = composite.d(index);
				component.Y(element);
			}
		}

		/// <summary>
		/// EnsureComponents first turns plain text into a component. When KU() is true, the method
		/// returns early if there are no components or the first one is empty. Each component that
		/// has a definition is checked at its 1-based position. Only the first absent component is
		/// considered: with five defined and three present, composite.d(3) is reported with code 13
		/// when its S() is false.
		/// </summary>
		private void ValidateComponents(Xwa segment, int position, XuS validator)
		{
			this.EnsureComponents();
			bool present = !(validator == null);
			if (!present)
			{
				return;
			}
			else
			{
				XuY component = null;
				bool skip = !(this.KU());
				if (!skip)
				{
					skip = this.Kg() > 0;
					if (!skip)
					{
						return;
					}
					else
					{
						component = this.O(0);
						skip = !(component.r());
						if (!skip)
						{
							return;
						}
					}
				}
				int index = 0;
				for (; index < this.Kg(); index++)
				{
					component = this.O(index);
					skip = component.e() == null;
					if (!skip)
					{
						ValidateValue(segment, validator, component.e(), component.l(), position, index + 1);
					}
				}
				skip = !(definition == null);
				if (!skip)
				{
					return;
				}
				else
				{
					Xuu composite = ((Xuu) definition);
					skip = !(composite.l() <= this.Kg());
					if (!skip)
					{
						return;
					}
					else
					{
						Xfp missing = composite.d(this.Kg());
						skip = !(missing.S());
						if (!skip)
						{
							return;
						}
						else
						{
							fg message = new fg();
							message.N("Component ");
							message.b(missing.F());
							message.b(" is required, but it's missing.");
							this.Report(validator, 13, message.e(), segment, "1", position);
							return;
						}
					}
				}
			}
		}

		private void Report(XuS validator, int errorCode, string message, Xwa segment, string errorType, int position)
		{
			validator.m(errorCode, message, segment.r(), segment.c(), "000", "8", errorType, position);
		}

		private void ValidateValue(Xwa segment, XuS validator, Xfp element, string value, int position, int componentPosition)
		{
			Xwa.e(segment, validator, element, value, position, componentPosition);
		}

		/// <summary>
		/// When the current repetition has no components and XHJ.G is false for its text, a
		/// component holding that text is added to the stored list itself.
		/// </summary>
		private Xum ComponentsForValidation()
		{
			Xum components = null;
			try
			{
				components = T();
			}
			catch(Exception )
			{
			}
			bool skip = components.O() > 0 || XHJ.G(this.a());
			if (!skip)
			{
				XuY component = new XuY();
				component.Q(this.a());
				components.e(component);
			}
			return components;
		}

		/// <summary>
		/// For each repetition up to values.w(), repetitions is grown if it is short. A repetition
		/// with text but no components gets one component carrying that text and the first
		/// component definition.
		/// </summary>
		private void EnsureComponents()
		{
			bool skip = !(KK());
			if (!skip)
			{
				Xuu composite = ((Xuu) this.N());
				Xfp firstComponent = composite.d(0);
				int repetition = 0;
				for (; repetition < values.w(); repetition++)
				{
					while (this.repetitions.Q() <= repetition)
					{
						Xum added = new Xum();
						this.repetitions.Add(added);
					}
					Xum components = ((Xum) this.repetitions.M(repetition));
					skip = components.O() > 0 || XHJ.G(values.x(repetition));
					if (!skip)
					{
						XuY component = new XuY();
						component.Q(values.x(repetition));
						component.O(firstComponent);
						components.e(component);
					}
				}
			}
		}

		/// <summary>
		/// Copies only the current repetition: either its components, which are passed to x as the
		/// same objects, or its plain value.
		/// </summary>
		public override object Clone()
		{
			Xug copy = new Xug();
			copy.definition = definition;
			copy.elementId.bb(elementId);
			copy.elementName.bb(elementName);
			copy.P(useNames);
			bool simple = !(KK());
			if (!simple)
			{
				int index = 0;
				for (; index < Kg(); index++)
				{
					copy.x(this.O(index));
				}
			}
			else
			{
				copy.F(this.a());
			}
			return copy;
		}
	}
}
