/*
 * Carries one component of a composite element: its text value, an optional schema that supplies
 * its name and description, and a flag used when naming it. DataElement creates these per position
 * and outputs them through Write, which hands the schema and value to OUx.g.
 */
using braranex;
namespace braranex
{
	internal sealed class ComponentValue : Lz
	{
		private OLL schema = null;
		private bool useDescription = false;
		private dk value = new dk();
		private dk name = new dk();
		private dk description = new dk();
		public ComponentValue()
		{
		}
		public void SetSchema(OLL newSchema)
		{
			SetSchema(newSchema, "");
			return;
		}
		/// <summary>
		/// Unlike UpdateSchema, this also replaces the value and, when the schema is null, clears
		/// the name and description.
		/// </summary>
		public void SetSchema(OLL newSchema, string newValue)
		{
			schema = newSchema;
			value.d(newValue);
			if (schema != null)
			{
				this.name.d(schema.g());
				description.d(schema.j());
			}
			else
			{
				this.name.w();
				description.w();
			}
			return;
		}
		public string GetName()
		{
			// The description is returned only when useDescription is set and description.Q() is
			// above zero; otherwise the name is returned.
			if (useDescription && (description.Q() > 0))
			{
				return description.h();
			}
			return this.name.h();
		}
		public void SetName(string newName)
		{
			this.name.d(newName);
			return;
		}
		public void SetUseDescription(bool enabled)
		{
			useDescription = enabled;
			return;
		}
		public string GetValue()
		{
			return value.h();
		}
		public void SetValue(string newValue)
		{
			value.d(newValue);
			return;
		}
		public OLL GetSchema()
		{
			return schema;
		}
		public void UpdateSchema(OLL newSchema)
		{
			schema = newSchema;
			if (schema != null)
			{
				this.name.d(schema.g());
				description.d(schema.j());
			}
			return;
		}
		public bool IsOptional()
		{
			// A component with no schema counts as optional, so Write skips it whenever IsEmpty is
			// also true.
			return (schema == null) || schema.n();
		}
		public bool IsEmpty()
		{
			return value.Q() <= 0;
		}
		public int GetDataType()
		{
			if (schema == null)
				return 0;
			else
				return schema.Y();
		}
		public void Write(OUg target, dk output)
		{
			if (!(IsOptional() && IsEmpty()))
			{
				OUx.g(schema, value.h(), target, output);
			}
			return;
		}
		public override object Clone()
		{
			ComponentValue copy = new ComponentValue();
			copy.schema = schema;
			copy.value.ee(value);
			copy.name.ee(this.name);
			copy.description.ee(description);
			copy.SetUseDescription(useDescription);
			return copy;
		}
	}
}
