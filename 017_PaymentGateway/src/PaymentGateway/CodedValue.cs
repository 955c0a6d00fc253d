/*
 * Pairs a code with a description and treats two values as equal when their codes match.
 */
using System;
namespace PaymentGateway
{
	internal sealed class CodedValue : RecordBase
	{
		private string code = "";

		private string description = "";

		public CodedValue()
			: this("", "")
		{
		}

		public string GetCode()
		{
			return this.code;
		}

		public string GetDescription()
		{
			return this.description;
		}

		public CodedValue(string code, string description) : base()
		{
			this.SetCode(code);
			this.SetDescription(description);
		}

		public void SetCode(string value)
		{
			this.code = value;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		/// <summary>
		/// The description is ignored: a CodedValue with code "A" equals the string "A" and any
		/// CodedValue with code "A", while null and other types give false; string Equals makes the
		/// match case-sensitive.
		/// </summary>
		public override bool Equals(object other)
		{
			bool flag = other is string;
			bool result;
			if (flag)
			{
				result = this.GetCode().Equals((string)other);
			}
			else
			{
				flag = (other is CodedValue);
				if (flag)
				{
					result = this.GetCode().Equals(((CodedValue)other).GetCode());
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		public override object Clone()
		{
			return this.MemberwiseClone();
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
