/*
 * Represents one component line of an item group or inventory assembly, holding an item reference,
 * a quantity and a unit of measure. A single flag switches the line's tag and list names, and the
 * item reference's element name, between the group form and the assembly form. Add and modify use
 * the same tags.
 */
using System;

namespace App.Transactions
{
	internal sealed class ItemLine3 : AddModField, ICloneable
	{
		private ReferenceField itemRef;

		#region SDK Methods

		public ItemLine3()	
		{
			Initialize("ItemGroupLine", 1, 1, 2);
		}

		/// <summary>
		/// The assembly flag is applied after this() and before SetValue. The tag base, list name
		/// and item reference name are therefore already switched when the XML is read.
		/// </summary>
		public ItemLine3(string s, bool invAssem) : this()
		{
			SetInventoryAssembly(invAssem);
			SetValue(s);
		}


		public object Clone()										
		{ 
			return this.MemberwiseClone(); 
		}

		override protected internal void InitFields()
		{
			itemRef = new ReferenceField(null, "", "Item", "ItemRef", 1, 0, 2);
			SubRecord = new RateField(null, "", "Quantity", "Quantity", 1, 1, 2);
			ExtraField = new TextField(null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);

			ChildCount = 0;
			this.Children = new QbField[3];

			Children[ChildCount++] = itemRef;
			Children[ChildCount++] = SubRecord;
			Children[ChildCount++] = ExtraField;

			// UnitOfMeasure is gated to version 7.0. The call that follows puts the line in the
			// group form, ItemGroupLine with ItemRef.
			ExtraField.SetRequiredVersion("7.0");

			SetInventoryAssembly(false);
		}

		#endregion

		#region SDK- Public Methods

		public string GetQuantity()
		{
			return SubRecord.GetFormattedValue();
		}

		public string GetItemName()
		{
			return itemRef.GetFullName();
		}

		public string GetItemId()
		{
			return itemRef.GetListId();
		}

		public string GetUnitOfMeasure()
		{
			return ExtraField.GetText();
		}

		public void SetQuantity(string s)
		{
			SubRecord.AssignRate(s);
		}

		public void SetItemName(string s)
		{
			itemRef.SetFullName(s);
		}

		public void SetItemId(string s)
		{
			itemRef.SetListId(s);
		}

		public void SetUnitOfMeasure(string s)
		{
			ExtraField.AssignValue(s);
		}

		public void SetInventoryAssembly(bool value)
		{
			if (value)
			{
				SetTagBase("ItemInventoryAssemblyLine");
				SetListName("ItemInventoryAssemblyLine");
				itemRef.SetName("ItemInventoryRef");
			}
			else
			{
				SetTagBase("ItemGroupLine");
				SetListName("ItemGroupLine");
				itemRef.SetName("ItemRef");
			}
		}

		#endregion



		#region SDK- Protected & Internal Methods

		public override string OpenTag()
		{
			return "<" + GetTagName() + ">";
		}

		public override string CloseTag()
		{
			return "</" + GetTagName() + ">";
		}

		public override string OpenModTag()
		{
			return OpenTag();
		}

		public override string CloseModTag()
		{
			return CloseTag();
		}


		#endregion //Protected & Internal Methods
	}
}
