/*
 * A plain item holding a number, a stamp and a label. Clone and Assign copy all three fields, and
 * Reset gives zeros and an empty label.
 */
namespace App.Items
{
	public class ValueItem : CryptoKeyBase
	{
		protected internal int number;

		protected internal long stamp;

		protected internal string label;

		protected internal void Reset()
		{
			number = 0;
			stamp = 0L;
			label = ApiHelper.EmptyString();
		}

		public override void Assign(CryptoKeyBase a)
		{
			// A null source resets the fields instead of going to the type check.
			if (a == null)
			{
				Reset();
				return;
			}
			if (!(a is ValueItem))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			// Unlike the other items shown, this one runs the base Assign before copying its own
			// fields.
			base.Assign(a);
			ValueItem source = a as ValueItem;
			number = source.number;
			stamp = source.stamp;
			label = source.label;
		}

		public override CryptoKeyBase Clone()
		{
			ValueItem result = new ValueItem();
			result.Assign(this);
			return result;
		}

		public ValueItem()
		{
			Reset();
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public int GetNumber()
		{
			return number;
		}

		public long GetStamp()
		{
			return stamp;
		}

		public string GetLabel()
		{
			return label;
		}

		public int Number
		{
			get
			{
				return GetNumber();
			}
			set
			{
				number = value;
			}
		}

		public long Stamp
		{
			get
			{
				return GetStamp();
			}
			set
			{
				stamp = value;
			}
		}

		public string Label
		{
			get
			{
				return GetLabel();
			}
			set
			{
				label = value;
			}
		}
	}
}
