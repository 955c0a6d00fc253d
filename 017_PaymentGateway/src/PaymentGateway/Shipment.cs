/*
 * Holds one line item with twelve text fields and two plain values, an integer quantity and a
 * taxable flag. The text fields cover codes, name, description, unit cost, units, discount, tax
 * and total. The constructor runs Reset, so every new instance starts with a called on each
 * buffer, quantity 0 and taxable false. Text setters return the buffer's P result, the quantity
 * and taxable setters always return 0, and no setter checks its input. Clone gives the copy its
 * own buffers, so the copy and the original hold separate buffer objects.
 */
using System;

namespace PaymentGateway
{
	/// <summary>
	/// Level 3 line item record. Unlike the other records, it has no base class.
	/// </summary>
	internal sealed class Shipment : ICloneable
	{
		/// <summary>
		/// Kept as an int separately from the units text, and nothing in this class keeps the two
		/// in step.
		/// </summary>
		private int quantity;

		/// <summary>
		/// False after Reset, and copied by value in Clone.
		/// </summary>
		private bool taxable;

		public object Clone()
		{
			// MemberwiseClone already copies quantity and taxable; all twelve buffers are then
			// replaced, so any buffer added to the class must also be listed here or the copy
			// would share it.
			Shipment copy = (Shipment)this.MemberwiseClone();
			copy.commodityCode = CopyBuffer(this.commodityCode);
			copy.description = CopyBuffer(this.description);
			copy.discountAmount = CopyBuffer(this.discountAmount);
			copy.discountRate = CopyBuffer(this.discountRate);
			copy.name = CopyBuffer(this.name);
			copy.productCode = CopyBuffer(this.productCode);
			copy.taxAmount = CopyBuffer(this.taxAmount);
			copy.taxRate = CopyBuffer(this.taxRate);
			copy.taxType = CopyBuffer(this.taxType);
			copy.total = CopyBuffer(this.total);
			copy.unitCost = CopyBuffer(this.unitCost);
			copy.units = CopyBuffer(this.units);
			return copy;
		}

		private static TextBuffer CopyBuffer(TextBuffer source)
		{
			TextBuffer copy = new TextBuffer();
			copy.P(source.K());
			return copy;
		}

		private TextBuffer commodityCode = new TextBuffer();

		private TextBuffer description = new TextBuffer();

		private TextBuffer discountAmount = new TextBuffer();

		private TextBuffer discountRate = new TextBuffer();

		private TextBuffer name = new TextBuffer();

		private TextBuffer productCode = new TextBuffer();

		private TextBuffer taxAmount = new TextBuffer();

		private TextBuffer taxRate = new TextBuffer();

		private TextBuffer taxType = new TextBuffer();

		private TextBuffer total = new TextBuffer();

		private TextBuffer unitCost = new TextBuffer();

		private TextBuffer units = new TextBuffer();

		public Shipment()
		{
			this.Reset();
		}

		public string GetCommodityCode()
		{
			return this.commodityCode.K();
		}

		public string GetDescription()
		{
			return this.description.K();
		}

		public string GetDiscountAmount()
		{
			return this.discountAmount.K();
		}

		public string GetDiscountRate()
		{
			return this.discountRate.K();
		}

		public string GetName()
		{
			return this.name.K();
		}

		public string GetProductCode()
		{
			return this.productCode.K();
		}

		public int GetQuantity()
		{
			return quantity;
		}

		public bool GetTaxable()
		{
			return taxable;
		}

		public string GetTaxAmount()
		{
			return this.taxAmount.K();
		}

		public string GetTaxRate()
		{
			return this.taxRate.K();
		}

		public string GetTaxType()
		{
			return this.taxType.K();
		}

		public string GetTotal()
		{
			return this.total.K();
		}

		public string GetUnitCost()
		{
			return this.unitCost.K();
		}

		public string GetUnits()
		{
			return this.units.K();
		}

		public int SetCommodityCode(string value)
		{
			return this.commodityCode.P(value);
		}

		public int SetDescription(string value)
		{
			return this.description.P(value);
		}

		public int SetDiscountAmount(string value)
		{
			return this.discountAmount.P(value);
		}

		public int SetDiscountRate(string value)
		{
			return this.discountRate.P(value);
		}

		public int SetName(string value)
		{
			return this.name.P(value);
		}

		public int SetProductCode(string value)
		{
			return this.productCode.P(value);
		}

		/// <summary>
		/// Any int is accepted, including 0 and negative values.
		/// </summary>
		public int SetQuantity(int value)
		{
			quantity = value;
			return 0;
		}

		public int SetTaxable(bool value)
		{
			taxable = value;
			return 0;
		}

		public int SetTaxAmount(string value)
		{
			return this.taxAmount.P(value);
		}

		public int SetTaxRate(string value)
		{
			return this.taxRate.P(value);
		}

		public int SetTaxType(string value)
		{
			return this.taxType.P(value);
		}

		public int SetTotal(string value)
		{
			return this.total.P(value);
		}

		public int SetUnitCost(string value)
		{
			return this.unitCost.P(value);
		}

		/// <summary>
		/// Text only, and independent of the integer quantity set by SetQuantity.
		/// </summary>
		public int SetUnits(string value)
		{
			return this.units.P(value);
		}

		/// <summary>
		/// Clears the text fields directly instead of going through the setters. Quantity returns
		/// to 0 and the taxable flag to false.
		/// </summary>
		public int Reset()
		{
			int result = 0;
			this.commodityCode.a();
			this.description.a();
			this.discountAmount.a();
			this.discountRate.a();
			this.name.a();
			this.productCode.a();
			this.taxAmount.a();
			this.taxRate.a();
			this.taxType.a();
			this.total.a();
			this.unitCost.a();
			this.units.a();
			quantity = 0;
			taxable = false;
			return result;
		}
	}
}
