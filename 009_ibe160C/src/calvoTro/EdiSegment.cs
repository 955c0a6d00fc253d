/*
 * Holds one segment: its tag, an ordered element list, raw text, a position and an optional schema
 * that names it and supplies element schemas. Values are set by index through GetOrCreateElement,
 * which pads the list with schema-bound elements as needed. Write serializes the tag and elements
 * with the delimiters passed in. The Validate methods walk the elements and report problems
 * through errors.m with a code, message, position, tag and 1-based element position.
 */
namespace calvoTro
{
	internal sealed class EdiSegment: XuC
	{
		private int position;

		private Xaw schema;

		private fg tag = new fg();

		private aB elements = new aB();

		private fg text = new fg();

		public EdiSegment()
		{
			schema = (null);
			position = 0;
		}

		/// <summary>
		/// Readies the object for reuse: the tag is taken from the schema or cleared, and position,
		/// elements and text are reset.
		/// </summary>
		public void Initialize(Xaw segmentSchema)
		{
			schema = segmentSchema;
			position = 0;
			if(schema != (null))
			{
				tag.N(schema.gE());
			} else
			{
				tag.I();
			}
			this.elements.Clear();
			text.I();
		}

		public aB GetElements()
		{
			return(this.elements);
		}

		public int GetPosition()
		{
			return(position);
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		public Xaw GetSchema()
		{
			return(schema);
		}

		/// <summary>
		/// Rebinds existing elements to the new schema's entries, bounded by both GetElementCount
		/// and schema.e(); elements past either bound keep their old binding.
		/// </summary>
		public void SetSchema(Xaw segmentSchema)
		{
			schema = segmentSchema;
			if (schema != (null) && this.GetElementCount() > 0)
			{
				for (int index = 0; index < this.GetElementCount() && index < schema.e(); index++)
				{
					Xug element = this.GetElement(index);
					element.c(schema.S(index));
				}
			}
		}

		/// <summary>
		/// Empty unless a schema exists and its container's V() is 2.
		/// </summary>
		public string GetContainerName()
		{
			if (schema == (null))
			{
				return "";
			}
			XfX container = schema.Q();
			if (container != (null) && container.V() == 2)
			{
				return (container.u());
			} else return "";
		}

		/// <summary>
		/// Without a schema, the tag is returned as the name.
		/// </summary>
		public string GetName()
		{
			if(schema != (null))
			{
				return (schema.u());
			} else return GetTag();
		}

		public string GetTag()
		{
			return (tag.e());
		}

		public void SetTag(string value)
		{
			tag.N(value);
		}

		public string GetText()
		{
			return (text.e());
		}

		public void SetText(string value)
		{
			text.N(value);
		}

		/// <summary>
		/// Linear search in which an element matches on either e() or l(); when names repeat, the
		/// first match wins.
		/// </summary>
		public Xug FindElement(string name)
		{
			for (int index = 0; index < this.elements.Q(); index++)
			{
				Xug element = (Xug)this.elements.M(index);
				if (XHJ.O(name, element.e()) || XHJ.O(name, element.l()))
				{
					return(element);
				}
			}
			return((null));
		}

		public Xug GetElement(int index)
		{
			return((Xug)this.elements.M(index));
		}

		public int GetElementCount()
		{
			return(this.elements.Q());
		}

		/// <summary>
		/// Drops trailing elements that are null, or KU() with no V() above zero: five elements
		/// whose last two are empty give 3. Empty elements in the middle still count.
		/// </summary>
		public int GetUsedElementCount()
		{
			int count = this.GetElementCount();
			while (count > 0)
			{
				Xug element = this.GetElement(count - 1);
				if (!(element == (null) || element.KU() && !(element.V() > 0)))
				{
					break;
				}
				count--;
			}
			return(count);
		}

		public Xug GetLastElement()
		{
			if(this.elements.Q() > 0)
			{
				return (
				(Xug)this.elements.M(this.elements.Q() - 1));
			} else return (null);
		}

		/// <summary>
		/// An index below zero, or at or past the count, gives false instead of throwing.
		/// </summary>
		public bool HasValue(int index)
		{
			if(!(index < 0? false: index < this.GetElementCount()))
			{
				return(false);
			} else
			{
				Xug element = this.GetElement(index);
				return(!XHJ.G(element.I()));
			}
		}

		/// <summary>
		/// Unlike HasValue, an out-of-range index throws the exception built by XHJ.G.
		/// </summary>
		public void AppendValue(int index, fg output)
		{
			if(!(index < 0? false: index < this.GetElementCount()))
			{
				throw (XHJ.G(this.GetName(), index));
			}
			Xug element = this.GetElement(index);
			output.b(element.I());
		}

		public void SetValue(int index, int value)
		{
			fg number = new fg();
			number.M(value);
			SetValue(index, number.e());
		}

		/// <summary>
		/// The element is created if needed; a KK() element refuses a plain value and throws XHJ.Y.
		/// </summary>
		public void SetValue(int index, string value)
		{
			Xug element = GetOrCreateElement(index);
			if (element == (null))
			{
				throw (XHJ.G(this.GetName(), index));
			}
			if (!element.KK())
			{
				element.F(value);
			} else
			{
				throw (XHJ.Y(this.GetName(), index));
			}
		}

		/// <summary>
		/// A component value is allowed only when N() is null or KK() holds; otherwise XHJ.T is
		/// thrown.
		/// </summary>
		public void SetComponentValue(int index, int componentIndex, string value)
		{
			Xug element = GetOrCreateElement(index);
			if (element != (null))
			{
				if (!(element.N() == (null) || element.KK()))
				{
					throw (XHJ.T(this.GetName(), index));
				}
				element.x(componentIndex, value);
			} else
			{
				throw (XHJ.G(this.GetName(), index));
			}
		}

		public XuX GetElementSchema(int index)
		{
			if(schema == (null))
			{
				return (null);
			} else return (schema.S(index));
		}

		/// <summary>
		/// An unnamed element gets a name from XHJ.l built from the tag and its 1-based position,
		/// so the third element added passes 3.
		/// </summary>
		public void AddElement(Xug element)
		{
			if(XHJ.G(element.e()))
			{
				fg name = new fg();
				XHJ.l(GetTag(), this.GetElementCount() + 1, name);
				element.w(name.e());
			}
			this.elements.Add((object)element);
		}

		/// <summary>
		/// This and the next two methods act on the last element only, and do nothing when the list
		/// is empty.
		/// </summary>
		public void AddComponentToLast(XuY component)
		{
			if(this.elements.Q() > 0)
			{
				Xug last = (Xug)this.elements.M(this.elements.Q() - 1);
				last.x(component);
			}
		}

		public void FinishLastElement()
		{
			if(this.elements.Q() > 0)
			{
				Xug last = (Xug)this.elements.M(this.elements.Q() - 1);
				last.KN();
			}
		}

		/// <summary>
		/// Writes the last element through G with empty parts included, then stores that text back
		/// into it with F.
		/// </summary>
		public void FlattenLastElement(XHO delimiters)
		{
			if(this.elements.Q() > 0)
			{
				Xug last = (Xug)this.elements.M(this.elements.Q() - 1);
				fg output = new fg();
				last.G(delimiters, true, output);
				last.F(output.e());
			}
		}

		/// <summary>
		/// Write leaves each repeated element at its last repetition through Y; this returns every
		/// element to repetition 0.
		/// </summary>
		public void ResetRepetitions()
		{
			for
			(
				int index = 0;
			index < this.GetElementCount(); index++)
			{
				Xug element = this.GetElement(index);
				element.Y(0);
			}
		}

		public void EnsureElement(int index)
		{
			if(GetOrCreateElement(index) == (null))
			{
				throw (XHJ.G(this.GetName(), index));
			}
		}

		/// <summary>
		/// Returns !Kl() for the first element whose e() matches h; no match gives false.
		/// </summary>
		public override bool hf(string h)
		{
			for (int index = 0; index < this.elements.Q(); index++)
			{
				Xug element = (Xug)this.elements.M(index);
				if (XHJ.O(h, element.e()))
				{
					return(!element.Kl());
				}
			}
			return(false);
		}

		public override string ToString()
		{
			return (this.GetName());
		}

		/// <summary>
		/// Layout: the tag, then before each element k() (for the first, when nonzero) or r();
		/// repetitions joined by M(); and G() at the end unless it is '\0'. A null element still
		/// gets its separator. When includeEmpty is false, only GetUsedElementCount elements are
		/// written and V() sets the repetition count; zero repetitions write the element once.
		/// </summary>
		public void Write(XHO delimiters, bool includeEmpty, fg output)
		{
			output.b(GetTag());
			int count = includeEmpty? this.GetElementCount(): GetUsedElementCount();
			for (int index = 0; index < count; index++)
			{
				if (index == 0 && delimiters.k() != 0)
				{
					output.T(delimiters.k());
				} else
				{
					output.T(delimiters.r());
				}
				Xug element = this.GetElement(index);
				if (element != (null))
				{
					int repetitions = includeEmpty? element.O(): element.V();
					if (repetitions > 0)
					{
						for (int repetition = 0; repetition < repetitions; repetition++)
						{
							element.Y(repetition);
							element.G(delimiters, includeEmpty, output);
							if (repetition < repetitions - 1)
							{
								output.T(delimiters.M());
							}
						}
					} else
					{
						element.G(delimiters, includeEmpty, output);
					}
				}
			}
			char terminator = delimiters.G();
			if (terminator != '\0')
			{
				output.T(terminator);
			}
		}

		/// <summary>
		/// Does nothing when the schema or errors is null.
		/// </summary>
		public void Validate(XuS errors, bool allowTrailingDelimiter)
		{
			if (schema == (null) || errors == (null))
			{
				return;
			}
			int count = this.GetElementCount();
			for (int index = 0; index < count; index++)
			{
				Xug element = this.GetElement(index);
				element.l(this, index + 1, errors);
				// Only the last element is checked for a trailing delimiter, reported with code 14
				// at the element count.
				if (!allowTrailingDelimiter && index + 1 == count && element.Kl() && element.KU())
				{
					string message = "Segment has trailing delimiter.";
					errors.m(14, message, GetPosition(), GetTag(), "000", "8", "6", count);
				}
			}
			// Only the first missing schema element is checked: with 3 elements and 5 in the
			// schema, schema.S(3) is tested and reported at position 4.
			if (schema.e() > this.GetElementCount())
			{
				XuX elementSchema = schema.S(this.GetElementCount());
				if (!elementSchema.S())
				{
					fg message = new fg();
					message.N("Data Element ");
					message.b(elementSchema.F());
					message.b(" is required, but it's missing.");
					errors.m(10, message.e(), GetPosition(), GetTag(), "000", "8", "1", this.GetElementCount() + 1);
				}
			}
		}

		/// <summary>
		/// Like Validate, but against the given schema. When the segment is longer than the schema,
		/// every extra element is reported with code 14 at its 1-based position.
		/// </summary>
		public void ValidateAgainst(Xaw segmentSchema, XuS errors)
		{
			if (segmentSchema == (null) || errors == (null))
			{
				return;
			}
			for (int index = 0; index < this.GetElementCount(); index++)
			{
				Xug element = this.GetElement(index);
				element.G(segmentSchema.S(index), index + 1, this, errors);
			}
			if (segmentSchema.e() > this.GetElementCount())
			{
				XuX elementSchema = segmentSchema.S(this.GetElementCount());
				if (!elementSchema.S())
				{
					fg message = new fg();
					message.N("Data Element ");
					message.b(elementSchema.F());
					message.b(" is required, but it's missing.");
					errors.m(10, message.e(), GetPosition(), GetTag(), "000", "8", "1", this.GetElementCount() + 1);
				}
			} else if (segmentSchema.e() < this.GetElementCount())
			{
				fg message = new fg();
				for (int index = segmentSchema.e(); index < this.GetElementCount(); index++)
				{
					Xug element = this.GetElement(index);
					message.I();
					message.N("Element ");
					message.b(element.e());
					message.b(" is not defined in the schema, but is present.");
					errors.m(14, message.e(), GetPosition(), GetTag(), "000", "8", "13", index + 1);
				}
			}
		}

		/// <summary>
		/// The schema checks the whole segment first; then each element is checked with the
		/// segment's position and tag.
		/// </summary>
		public void ValidateSchema(XuS errors)
		{
			if (schema == (null) || errors == (null))
			{
				return;
			}
			schema.N(this, GetPosition(), GetTag(), 0, errors);
			for (int index = 0; index < this.GetElementCount(); index++)
			{
				Xug element = this.GetElement(index);
				element.l(GetPosition(), GetTag(), index + 1, errors);
			}
		}

		/// <summary>
		/// Skipped unless all inputs are present and compositeSchema.N() holds. When
		/// compositeSchema.S() is set, an empty composite, or one whose first component passes r(),
		/// is also skipped.
		/// </summary>
		public static void ValidateComposite(EdiSegment segment, XuS errors, Xuu compositeSchema, int elementPosition, Xum composite)
		{
			if (!(compositeSchema != (null) && errors != (null) && composite != (null) && compositeSchema.N()))
			{
				return;
			}
			XuY component = (null);
			if (compositeSchema.S())
			{
				if (composite.O() <= 0)
				{
					return;
				}
				component = composite.Y(0);
				if (component.r())
				{
					return;
				}
			}
			fg message = new fg();
			Xfp componentSchema;
			// Components with a schema entry are checked one by one, and those without one are
			// reported with code 0. As with segments, only the first missing component is tested.
			for (int index = 0; index < composite.O(); index++)
			{
				component = composite.Y(index);
				componentSchema = compositeSchema.d(index);
				if (componentSchema != (null))
				{
					ValidateComponent(segment, errors, componentSchema, component.l(), elementPosition, index + 1);
				} else
				{
					message.I();
					message.N("Component at ");
					message.M(index);
					message.b(" is not required, but is present.");
					errors.m(0, message.e(), segment.GetPosition(), segment.GetTag(), "000", "8", "13", elementPosition);
				}
			}
			if (compositeSchema.l() > composite.O())
			{
				componentSchema = compositeSchema.d(composite.O());
				if (!componentSchema.S())
				{
					message.I();
					message.N("Component ");
					message.b(componentSchema.F());
					message.b(" is required, but it's missing.");
					errors.m(13, message.e(), segment.GetPosition(), segment.GetTag(), "000", "8", "1", elementPosition);
				}
			}
		}

		/// <summary>
		/// Length and enumeration are checked separately, so one value can give two errors; a short
		/// value is reported with "4" and a long one with "5".
		/// </summary>
		public static void ValidateComponent(EdiSegment segment, XuS errors, Xfp componentSchema, string value, int elementPosition, int componentPosition)
		{
			if (errors == (null) || componentSchema == (null))
			{
				return;
			}
			fg message = new fg();
			fg valueText = new fg();
			valueText.N(value);
			if (!IsLengthValid(valueText, componentSchema.H(), componentSchema.O(), componentSchema.S()))
			{
				message.N("Value for field ");
				message.b(componentSchema.F());
				message.b(" has length (");
				message.M(valueText.a());
				message.b(") outside of range [");
				message.M(componentSchema.H());
				message.b(",");
				message.M(componentSchema.O());
				message.b("].");
				errors.m(11, message.e(), segment.GetPosition(), segment.GetTag(), "000", "8", valueText.a() < componentSchema.H()? "4": "5", elementPosition);
			}
			if (!componentSchema.S(value))
			{
				message.I();
				message.N("Value for field ");
				message.b(componentSchema.F());
				message.b(" has value (");
				message.b(value);
				message.b(") not included in enumeration.");
				errors.m(12, message.e(), segment.GetPosition(), segment.GetTag(), "000", "8", "7", elementPosition);
			}
		}

		/// <summary>
		/// Lengths come from value.a(). An empty optional value passes, and the maximum applies
		/// only when above zero, so min 2 and max 0 accept a length of 10.
		/// </summary>
		private static bool IsLengthValid(fg value, int minLength, int maxLength, bool optional)
		{
			if (value.a() <= 0 && optional)
			{
				return(true);
			}
			if (value.a() < minLength)
			{
				return(false);
			}
			if (maxLength > 0 && value.a() > maxLength)
			{
				return(false);
			}
			return(true);
		}

		/// <summary>
		/// An in-range slot holding an element is returned as is, and a null slot gets a new
		/// element through elements.I. Past the end, schema-bound fillers close the gap: with 2
		/// elements and index 4, fillers go to 2 and 3 and the new element to 4.
		/// </summary>
		private Xug GetOrCreateElement(int index)
		{
			int count = this.elements.Q();
			Xug element = (null);

			if (index < count)
			{
				element = (Xug)this.elements.M(index);
			}
			if (element == (null))
			{
				Xug created = new Xug();
				ApplyElementSchema(index, created);
				if (index < count)
				{
					this.elements.I(created, index);
				} else
				{
					for (int pad = count; pad < index; pad++)
					{
						Xug filler = new Xug();
						ApplyElementSchema(pad, filler);
						this.elements.Add((object)filler);
					}
					this.elements.Add((object)created);
				}
				element = (Xug)this.elements.M(index);
			}
			return(element);
		}

		/// <summary>
		/// With no schema, the element is left unbound.
		/// </summary>
		private void ApplyElementSchema(int index, Xug element)
		{
			if(schema != (null))
			{
				XuX elementSchema = schema.S(index);
				element.a(elementSchema);
			}
		}
	}
}
