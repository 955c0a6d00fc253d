using System;
namespace PaymentGateway
{
	/// <summary>
	/// Package measures kept both as integers and as free text, with extra text fields for amounts.
	/// </summary>
	internal sealed class Dimensions : ICloneable
	{
		private int length;

		private int width;

		private int height;

		private int weight;

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		protected internal TextBuffer totalText = new TextBuffer();

		protected internal TextBuffer taxText = new TextBuffer();

		protected internal TextBuffer finalText = new TextBuffer();

		private TextBuffer lengthText = new TextBuffer();

		private TextBuffer widthText = new TextBuffer();

		private TextBuffer heightText = new TextBuffer();

		private TextBuffer weightText = new TextBuffer();

		private TextBuffer volumeText = new TextBuffer();

		private TextBuffer rateText = new TextBuffer();

		private TextBuffer surchargeText = new TextBuffer();

		private TextBuffer discountText = new TextBuffer();

		public Dimensions()
		{
			this.Reset();
		}

		public int SetLength(int value)
		{
			length = value;
			return 0;
		}

		/// <summary>
		/// Parses the text through a temporary buffer. The stored text field for length is left
		/// unchanged.
		/// </summary>
		public int SetLengthFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			length = buffer.B();
			return 0;
		}

		public int SetWidth(int value)
		{
			width = value;
			return 0;
		}

		/// <summary>
		/// Same parse-through-buffer step as for length, and the width text is untouched.
		/// </summary>
		public int SetWidthFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			width = buffer.B();
			return 0;
		}

		public int SetLengthText(string value)
		{
			return this.lengthText.P(value);
		}

		public int SetWidthText(string value)
		{
			return this.widthText.P(value);
		}

		public int SetHeightText(string value)
		{
			return this.heightText.P(value);
		}

		public int SetWeightText(string value)
		{
			return this.weightText.P(value);
		}

		public int SetVolumeText(string value)
		{
			return this.volumeText.P(value);
		}

		public int SetRateText(string value)
		{
			return this.rateText.P(value);
		}

		public int SetSurchargeText(string value)
		{
			return this.surchargeText.P(value);
		}

		public int SetHeight(int value)
		{
			height = value;
			return 0;
		}

		/// <summary>
		/// Parses the text into the integer height. The height text field is left unchanged.
		/// </summary>
		public int SetHeightFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			height = buffer.B();
			return 0;
		}

		public int SetDiscountText(string value)
		{
			return this.discountText.P(value);
		}

		public int SetTotalText(string value)
		{
			return this.totalText.P(value);
		}

		public int SetTaxText(string value)
		{
			return this.taxText.P(value);
		}

		public int SetFinalText(string value)
		{
			return this.finalText.P(value);
		}

		public int SetWeight(int value)
		{
			weight = value;
			return 0;
		}

		/// <summary>
		/// Parses the text into the integer weight. The weight text field is left unchanged.
		/// </summary>
		public int SetWeightFromText(string value)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.P(value);
			weight = buffer.B();
			return 0;
		}

		public int GetLength()
		{
			return length;
		}

		public int GetWidth()
		{
			return width;
		}

		public string GetLengthText()
		{
			return this.lengthText.K();
		}

		public string GetWidthText()
		{
			return this.widthText.K();
		}

		public string GetHeightText()
		{
			return this.heightText.K();
		}

		public string GetWeightText()
		{
			return this.weightText.K();
		}

		public string GetVolumeText()
		{
			return this.volumeText.K();
		}

		public string GetRateText()
		{
			return this.rateText.K();
		}

		public string GetSurchargeText()
		{
			return this.surchargeText.K();
		}

		public int GetHeight()
		{
			return height;
		}

		public string GetDiscountText()
		{
			return this.discountText.K();
		}

		public string GetTotalText()
		{
			return this.totalText.K();
		}

		public string GetTaxText()
		{
			return this.taxText.K();
		}

		public string GetFinalText()
		{
			return this.finalText.K();
		}

		public int GetWeight()
		{
			return weight;
		}

		/// <summary>
		/// Clears all text and sets length, width and weight to 0.
		/// </summary>
		protected internal int Reset()
		{
			int result = 0;
			this.SetLength(0);
			this.SetWidth(0);
			this.lengthText.a();
			this.widthText.a();
			this.heightText.a();
			this.weightText.a();
			this.volumeText.a();
			this.rateText.a();
			this.surchargeText.a();
			// Height is set to -1 rather than 0, so after a reset GetHeight returns -1 until a
			// value is given.
			this.SetHeight(-1);
			this.discountText.a();
			this.totalText.a();
			this.taxText.a();
			this.finalText.a();
			this.SetWeight(0);
			return result;
		}
	}
}
