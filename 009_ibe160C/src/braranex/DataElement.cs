/*
 * Holds one element that is either a single value or a list of components, and supports repeated
 * occurrences of it. Storage is kept per repetition: values holds one string and componentLists
 * one ComponentList for each repetition, and repetitionIndex picks which pair the getters and
 * setters act on, with componentIndex then picking a component inside that list. The schema, when
 * set, decides whether the element is composite and supplies the names and the per-position
 * component schemas. Write outputs the current repetition through OUx.g, while the Validate
 * methods step through every repetition and send problems to an ORp reporter.
 */
using System;
using braranex;
namespace braranex
{
	internal sealed class DataElement : ElementBase
	{
		/// <summary>
		/// Code casts this to ORk when schema.a() is true and to OLL otherwise.
		/// </summary>
		private OOz schema = null;
		/// <summary>
		/// Position of the current component inside the current repetition; it goes back to 0
		/// whenever the repetition changes.
		/// </summary>
		private int componentIndex = 0;
		/// <summary>
		/// Starts at 1, grows only through AddRepetition, and goes back to 1 in SetSchema.
		/// </summary>
		private int repetitionCount = 1;
		private int repetitionIndex = 0;
		private bool useDescription = false;
		private dk name = new dk();
		private dk description = new dk();
		/// <summary>
		/// values and componentLists hold one entry per repetition, indexed by repetitionIndex; the
		/// constructor, SetSchema and AddRepetition add to both together.
		/// </summary>
		private dR values = new dR();
		private fL componentLists = new fL();
		/// <summary>
		/// Starts with a single repetition made of an empty component list and an empty value, so
		/// repetition index 0 is valid from the start.
		/// </summary>
		public DataElement()
		{
			ComponentList components = new ComponentList();
			componentLists.Add(components);
			values.d("");
		}
		public void SetSchema(OOz newSchema)
		{
			this.SetSchema(newSchema, "");
			return;
		}
		/// <summary>
		/// Resets the element to one repetition holding value with no components, discarding any
		/// earlier repetitions; UpdateSchema swaps the schema while keeping the data.
		/// </summary>
		public void SetSchema(OOz newSchema, string value)
		{
			componentIndex = 0;
			repetitionCount = 1;
			repetitionIndex = 0;
			schema = newSchema;
			if (schema != null)
			{
				name.d(schema.g());
				description.d(schema.j());
			}
			else
			{
				name.w();
				description.w();
			}
			ComponentList components = new ComponentList();
			values.e();
			componentLists.Clear();
			componentLists.Add(components);
			values.d(value);
			return;
		}
		public string GetName()
		{
			if (useDescription && (description.Q() > 0))
			{
				return description.h();
			}
			return name.h();
		}
		public void SetName(string newName)
		{
			name.d(newName);
			return;
		}
		public string GetDescription()
		{
			return description.h();
		}
		public ComponentList GetComponents()
		{
			// Returns the component list of the current repetition; every component accessor below
			// goes through here.
			return (ComponentList)componentLists.d(GetRepetitionIndex());
		}
		public void SetUseDescription(bool enabled)
		{
			useDescription = enabled;
			// The flag is pushed into every component of every repetition, so component names
			// follow the same choice as the element's.
			for (int listIndex = 0; listIndex < componentLists.e(); listIndex++)
			{
				ComponentList components = (ComponentList)componentLists.d(listIndex);
				for (int i = 0; i < components.GetCount(); i++)
				{
					components.Get(i).SetUseDescription(useDescription);
				}
			}
			return;
		}
		public string GetValue()
		{
			return values.c(GetRepetitionIndex());
		}
		public void SetValue(string value)
		{
			if (value == null)
			{
				value = "";
			}
			// Stores into the current repetition only; other repetitions keep their values.
			values.g(GetRepetitionIndex(), value);
			return;
		}
		public char GetCharValue()
		{
			dk text = new dk();
			text.d(GetValue());
			// Yields the first character, or '\x0000' when text.Q() is zero.
			if (text.Q() > 0)
				return text.eM(0);
			else
				return '\x0000';
		}
		public int GetIntValue()
		{
			return OUy.k(GetValue());
		}
		public string GetValueText()
		{
			return GetValue();
		}
		public void SetComponentValue(int index, string value)
		{
			// Valid indexes run from 0 to one below the composite schema's g(), or up to 999999999
			// when there is no schema; a missing slot is created, and any gap before it is filled.
			if ((index < 0) || (index >= GetMaxComponentCount()))
			{
				throw OUy.c(GetName(), index);
			}
			ComponentValue component = GetOrCreateComponent(index);
			component.SetValue(value);
			return;
		}
		public OOz GetSchema()
		{
			return schema;
		}
		public void UpdateSchema(OOz newSchema)
		{
			// Swaps the schema without touching values or repetitions, then gives each existing
			// component the composite schema entry for its position; a null schema leaves the old
			// name and description in place.
			schema = newSchema;
			if (schema != null)
			{
				name.d(schema.g());
				description.d(schema.j());
				if (schema.a())
				{
					ORk compositeSchema = (ORk)schema;
					for (int listIndex = 0; listIndex < values.j(); listIndex++)
					{
						ComponentList components = (ComponentList)componentLists.d(listIndex);
						for (int i = 0; i < components.GetCount(); i++)
						{
							ComponentValue component = components.Get(i);
							component.UpdateSchema(compositeSchema.w(i));
						}
					}
				}
			}
			return;
		}
		public int GetRepetitionCount()
		{
			// Reports 0 for a single repetition, so callers can tell a plain element from a
			// repeated one: a count of 1 gives 0 and a count of 3 gives 3.
			return (repetitionCount > 1) ? repetitionCount : 0;
		}
		public int GetUsedRepetitionCount()
		{
			// Counts the repetitions up to the last one that holds data by walking back from the
			// end: with 3 repetitions where only the second has a value, index 2 is empty, index 1
			// is not, and the result is 2.
			int count = repetitionCount;
			int savedIndex = GetRepetitionIndex();
			while (count > 0)
			{
				SetRepetitionIndex(count - 1);
				if ((this.IsComposite() && this.GetUsedComponentCount() > 0) || (!this.IsComposite() && !this.IsEmpty()))
				{
					break;
				}
				count--;
			}
			// Restores the caller's repetition; componentIndex ends at 0 because
			// SetRepetitionIndex resets it.
			SetRepetitionIndex(savedIndex);
			return count;
		}
		public int GetRepetitionIndex()
		{
			return repetitionIndex;
		}
		public void SetRepetitionIndex(int index)
		{
			// Indexes must be below repetitionCount; switching repetition resets componentIndex
			// because the old value referred to the previous list.
			if ((index < 0) || (index >= repetitionCount))
			{
				throw new Mz(1022, "Invalid repeat index value.");
			}
			repetitionIndex = index;
			componentIndex = 0;
			return;
		}
		public bool IsComposite()
		{
			// With a schema, the schema decides; without one, the element counts as composite only
			// if the current repetition already has components.
			if (schema != null)
			{
				return schema.a();
			}
			return this.GetComponentCount() > 0;
		}
		public ComponentValue GetComponent(int index)
		{
			ComponentList components = GetComponents();
			// An index at or past the count gives null instead of throwing.
			if (components.GetCount() <= index)
			{
				return null;
			}
			return components.Get(index);
		}
		public int GetComponentCount()
		{
			ComponentList components = GetComponents();
			return components.GetCount();
		}
		public int GetUsedComponentCount()
		{
			// Trims trailing empty components that are optional, or every trailing empty one when
			// the element itself is optional, and stops at the first one from the end that must
			// stay; four components whose last two are empty and optional give 2.
			int count = this.GetComponentCount();
			while (count > 0)
			{
				ComponentValue component = this.GetComponent(count - 1);
				if (component.IsEmpty() && (this.IsOptional() || component.IsOptional()))
				{
					count--;
					continue;
				}
				break;
			}
			return count;
		}
		public bool IsOptional()
		{
			return (schema == null) || schema.n();
		}
		public bool IsEmpty()
		{
			return OUy.d(GetValue());
		}
		public string GetDataTypeName()
		{
			return OUy.j(GetDataType());
		}
		public int GetDataType()
		{
			// Returns 0 without a schema and 9 for composites; simple elements take their type
			// from the OLL schema's Y().
			if (schema == null)
			{
				return 0;
			}
			else if (this.IsComposite())
			{
				return 9;
			}
			else
			{
				OLL simpleSchema = (OLL)schema;
				return simpleSchema.Y();
			}
		}
		public int GetComponentIndex()
		{
			return componentIndex;
		}
		public void SetComponentIndex(int index)
		{
			// Only indexes of components already in the current repetition are accepted.
			if ((index < 0) || (index >= GetComponentCount()))
			{
				throw OUy.c(name.h(), componentIndex);
			}
			componentIndex = index;
			return;
		}
		public string GetComponentName()
		{
			// The component accessors below all read the component at componentIndex; for a simple
			// element GetComponentValue falls back to the element's own value.
			if (this.IsComposite())
			{
				ComponentValue component = this.GetComponent(componentIndex);
				return component.GetName();
			}
			return "";
		}
		public string GetComponentDataTypeName()
		{
			int dataType = 0;
			if (this.IsComposite())
			{
				ComponentValue component = this.GetComponent(componentIndex);
				dataType = component.GetDataType();
			}
			return OUy.j(dataType);
		}
		public string GetComponentValue()
		{
			if (this.IsComposite())
			{
				ComponentValue component = this.GetComponent(componentIndex);
				return component.GetValue();
			}
			return GetValue();
		}
		public string GetComponentSchemaText()
		{
			OLL componentSchema = this.GetCurrentComponentSchema();
			if (componentSchema != null)
				return componentSchema.v();
			else
				return "";
		}
		public string GetComponentSchemaCode()
		{
			OLL componentSchema = this.GetCurrentComponentSchema();
			if (componentSchema != null)
				return componentSchema.c();
			else
				return "";
		}
		public string GetSchemaCode()
		{
			if (schema != null)
				return schema.c();
			else
				return "";
		}
		public string GetSchemaText()
		{
			if (schema != null)
				return schema.v();
			else
				return "";
		}
		public override bool HasComponent(string componentName)
		{
			// Names are matched through OUy.L against GetName, so the description is compared
			// instead when useDescription applies; only the first match counts, and it must hold a
			// value.
			for (int i = 0; i < this.GetComponentCount(); i++)
			{
				ComponentValue component = this.GetComponent(i);
				if (OUy.L(componentName, component.GetName()))
				{
					return !component.IsEmpty();
				}
			}
			return false;
		}
		/// <summary>
		/// Adds a repetition and makes it current. The new index is always the last one, whatever
		/// the current index was.
		/// </summary>
		public void AddRepetition()
		{
			// Both per-repetition lists grow together, which keeps values and componentLists
			// aligned.
			ComponentList components = new ComponentList();
			componentLists.Add(components);
			values.d("");
			repetitionCount++;
			repetitionIndex = repetitionCount - 1;
			return;
		}
		public void AddComponent(ComponentValue component)
		{
			ComponentList components = GetComponents();
			// The new component goes at the end, so a component with no schema of its own takes
			// the composite schema entry for that position; if the element schema is not
			// composite, Mz 1099 is thrown instead.
			int position = components.GetCount();
			if ((component.GetSchema() == null) && (schema != null))
			{
				if (schema.a())
				{
					ORk compositeSchema = (ORk)schema;
					component.UpdateSchema(compositeSchema.w(position));
				}
				else
				{
					dk message = new dk();
					message.d("Schema says element ");
					message.P(GetName());
					message.P(" is simple, but document contains composites.");
					throw new Mz(1099, message.h());
				}
			}
			components.Add(component);
			return;
		}
		public void Write(OUg target, bool includeEmpty, dk output)
		{
			// A simple element writes its value unless it is optional and empty, while a composite
			// writes its components joined by target.b() with no separator after the last one;
			// with includeEmpty false and three used of five components, the output is c0,
			// separator, c1, separator, c2.
			if (!this.IsComposite())
			{
				if (!(this.IsOptional() && this.IsEmpty()))
				{
					OUx.g((OLL)schema, GetValue(), target, output);
				}
			}
			else
			{
				int count;
				if (includeEmpty)
					count = this.GetComponentCount();
				else
					count = this.GetUsedComponentCount();
				for (int i = 0; i < count; i++)
				{
					ComponentValue component = this.GetComponent(i);
					component.Write(target, output);
					if (i < count - 1)
					{
						output.Q(target.b());
					}
				}
			}
			return;
		}
		public void Validate(OWN segment, int elementIndex, ORp reporter)
		{
			if ((schema == null) || (reporter == null))
			{
				return;
			}
			// A repetition count above schema.M() is reported once, before each repetition is
			// checked.
			if (repetitionCount > schema.M())
			{
				dk message = new dk();
				message.d("Field ");
				message.P(GetName());
				message.P(" has ");
				message.a(repetitionCount);
				message.P(" repetitions, but schema only allows ");
				message.a(schema.M());
				message.P(".");
				reporter.A(32, message.h(), segment.b(), segment.w(), "000", "8", "12", elementIndex);
			}
			for (int i = 0; i < repetitionCount; i++)
			{
				// Each repetition becomes current in turn, which resets componentIndex; afterwards
				// the element is left at repetition 0 rather than at the one that was current
				// before the call.
				SetRepetitionIndex(i);
				if (this.IsComposite())
				{
					this.ValidateComposite(segment, elementIndex, reporter);
				}
				else
				{
					OWN.x(segment, reporter, (OLL)schema, GetValue(), elementIndex, 0);
				}
			}
			SetRepetitionIndex(0);
			return;
		}
		/// <summary>
		/// Works like the other Validate but checks against the supplied elementSchema instead of
		/// the stored one, choosing composite handling from elementSchema.a() and passing the list
		/// built by GetComponentsForValidation.
		/// </summary>
		public void Validate(OOz elementSchema, int elementIndex, OWN segment, ORp reporter)
		{
			if ((elementSchema == null) || (reporter == null))
			{
				return;
			}
			if (repetitionCount > elementSchema.M())
			{
				dk message = new dk();
				message.d("Field ");
				message.P(GetName());
				message.P(" has ");
				message.a(repetitionCount);
				message.P(" repetitions, but schema only allows ");
				message.a(elementSchema.M());
				message.P(".");
				reporter.A(32, message.h(), segment.b(), segment.w(), "000", "8", "12", elementIndex);
			}
			for (int i = 0; i < repetitionCount; i++)
			{
				SetRepetitionIndex(i);
				if (elementSchema.a())
				{
					OWN.e(segment, reporter, (ORk)elementSchema, elementIndex, this.GetComponentsForValidation());
				}
				else
				{
					OWN.x(segment, reporter, (OLL)elementSchema, GetValue(), elementIndex, 0);
				}
			}
			SetRepetitionIndex(0);
			return;
		}
		public void ValidateComponents(int segmentNumber, string segmentTag, int elementIndex, ORp reporter)
		{
			if ((schema == null) || (reporter == null) || !this.IsComposite())
			{
				return;
			}
			ORk compositeSchema = (ORk)schema;
			for (int i = 0; i < repetitionCount; i++)
			{
				SetRepetitionIndex(i);
				compositeSchema.I(this, segmentNumber, segmentTag, elementIndex, reporter);
			}
			SetRepetitionIndex(0);
			return;
		}
		private ComponentValue GetOrCreateComponent(int index)
		{
			// Returns the component at index in the current repetition and creates it if needed:
			// with one component and index 3, fillers go in at 1 and 2, each with the composite
			// schema entry for its position, and the new one goes in at 3, leaving four.
			ComponentList components = GetComponents();
			// A null schema casts to null, and InitComponent then leaves new components without a
			// schema.
			ORk compositeSchema = (ORk)schema;
			int count = components.GetCount();
			ComponentValue component = null;
			if (index < count)
			{
				component = components.Get(index);
			}
			if (component == null)
			{
				ComponentValue created = new ComponentValue();
				this.InitComponent(created, compositeSchema, index);
				if (index < count)
				{
					components.Insert(created, index);
				}
				else
				{
					for (int i = count; i < index; i++)
					{
						ComponentValue filler = new ComponentValue();
						this.InitComponent(filler, compositeSchema, i);
						components.Add(filler);
					}
					components.Add(created);
				}
				component = components.Get(index);
			}
			return component;
		}
		private OLL GetCurrentComponentSchema()
		{
			if (this.IsComposite())
			{
				ComponentValue component = this.GetComponent(componentIndex);
				return component.GetSchema();
			}
			return null;
		}
		private int GetMaxComponentCount()
		{
			if (schema == null)
			{
				// Without a schema the bound is the fixed 999999999; otherwise it comes from the
				// composite schema's g().
				return 999999999;
			}
			else
			{
				ORk compositeSchema = (ORk)schema;
				return compositeSchema.g();
			}
		}
		private void InitComponent(ComponentValue component, ORk compositeSchema, int index)
		{
			if (compositeSchema != null)
			{
				OLL componentSchema = compositeSchema.w(index);
				component.SetSchema(componentSchema);
			}
			return;
		}
		private void ValidateComposite(OWN segment, int elementIndex, ORp reporter)
		{
			// SyncComponents runs first, so a plain value stored on a composite element is turned
			// into a component and checked like the others.
			this.SyncComponents();
			if (reporter == null)
			{
				return;
			}
			ComponentValue component = null;
			// An optional element with no components, or with an empty first component, is skipped
			// entirely, so its inner required components raise nothing.
			if (this.IsOptional())
			{
				if (this.GetComponentCount() <= 0)
				{
					return;
				}
				component = this.GetComponent(0);
				if (component.IsEmpty())
				{
					return;
				}
			}
			for (int i = 0; i < this.GetComponentCount(); i++)
			{
				component = this.GetComponent(i);
				if (component.GetSchema() != null)
				{
					// Component positions are reported 1-based, so the first component is position
					// 1.
					this.ValidateComponent(segment, reporter, component.GetSchema(), component.GetValue(), elementIndex, i + 1);
				}
			}
			if (schema != null)
			{
				ORk compositeSchema = (ORk)schema;
				// Only the first absent position is checked: with five components in the schema
				// and three present, index 3 is tested and reported if required, and index 4 is
				// not looked at.
				if (compositeSchema.g() > this.GetComponentCount())
				{
					OLL missingSchema = compositeSchema.w(this.GetComponentCount());
					if (!missingSchema.n())
					{
						dk message = new dk();
						message.d("Component ");
						message.P(missingSchema.g());
						message.P(" is required, but it's missing.");
						this.ReportError(reporter, 13, message.h(), segment, "1", elementIndex);
					}
				}
			}
			return;
		}
		private void ReportError(ORp reporter, int errorCode, string message, OWN segment, string errorLevel, int elementIndex)
		{
			reporter.A(errorCode, message, segment.b(), segment.w(), "000", "8", errorLevel, elementIndex);
			return;
		}
		private void ValidateComponent(OWN segment, ORp reporter, OLL componentSchema, string value, int elementIndex, int componentPosition)
		{
			OWN.x(segment, reporter, componentSchema, value, elementIndex, componentPosition);
			return;
		}
		private ComponentList GetComponentsForValidation()
		{
			// Builds the list that the second Validate passes on: the current repetition's
			// components, or, when there are none and the value passes the same OUy.d test IsEmpty
			// uses as not empty, one schemaless component wrapping that value.
			ComponentList components = null;
			try
			{
				components = this.GetComponents();
			}
			catch (System.Exception)
			{
			}
			if (!((components.GetCount() > 0) || OUy.d(GetValue())))
			{
				ComponentValue component = new ComponentValue();
				component.SetValue(GetValue());
				components.Add(component);
			}
			return components;
		}
		private void SyncComponents()
		{
			if (!this.IsComposite())
			{
				return;
			}
			ORk compositeSchema = (ORk)this.GetSchema();
			OLL firstSchema = compositeSchema.w(0);
			// Gives each stored value a component list if it has none; an empty list whose value
			// is not empty by OUy.d gets one component holding that value and the first component
			// schema.
			for (int i = 0; i < values.j(); i++)
			{
				while (componentLists.e() <= i)
				{
					ComponentList added = new ComponentList();
					componentLists.Add(added);
				}
				ComponentList components = (ComponentList)componentLists.d(i);
				if (!((components.GetCount() > 0) || OUy.d(values.c(i))))
				{
					ComponentValue component = new ComponentValue();
					component.SetValue(values.c(i));
					component.UpdateSchema(firstSchema);
					components.Add(component);
				}
			}
			return;
		}
		public override object Clone()
		{
			// The copy shares the schema object and starts with one repetition; only the current
			// repetition's components, each through its own Clone, or the value of a simple
			// element are carried over.
			DataElement copy = new DataElement();
			copy.schema = schema;
			copy.name.ee(name);
			copy.description.ee(description);
			copy.SetUseDescription(useDescription);
			if (this.IsComposite())
			{
				for (int i = 0; i < this.GetComponentCount(); i++)
				{
					copy.AddComponent((ComponentValue)this.GetComponent(i).Clone());
				}
			}
			else
			{
				copy.SetValue(GetValue());
			}
			return copy;
		}
	}
}
