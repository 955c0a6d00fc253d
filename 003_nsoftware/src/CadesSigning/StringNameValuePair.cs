/*
 * Name/value pair of strings with an optional group name and an order number. Each field is
 * public, so it can be read or written either directly or through the Get/Set methods and the
 * matching properties, which add no checks. CopyFrom and both constructors set only the name and
 * value.
 */
namespace CadesSigning
{
	[ElementInfo("StringNameValuePair", 2305, "")]
	public class StringNameValuePair : SettingsItem
	{
		public string NameValue;
		public string ValueText;
		public string GroupName;
		public int OrderNumber;

		public string GetName()
		{
			string result = NameValue;


			return result;
		}

		public void SetName(string value)
		{
			NameValue = value;
		}

		public string GetValue()
		{
			string result = ValueText;


			return result;
		}

		public void SetValue(string value)
		{
			ValueText = value;
		}

		public string GetGroup()
		{
			string result = GroupName;


			return result;
		}

		public void SetGroup(string value)
		{
			GroupName = value;
		}

		public int GetOrder()
		{
			int result = OrderNumber;


			return result;
		}

		public void SetOrder(int value)
		{
			OrderNumber = value;
		}

		/// <summary>
		/// Copies the name and value from another StringNameValuePair.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is StringNameValuePair))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			NameValue = ((StringNameValuePair)source).NameValue;
			ValueText = ((StringNameValuePair)source).ValueText;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new StringNameValuePair();


			return item;
		}

		/// <summary>
		/// Group stays null and Order stays 0 after construction.
		/// </summary>
		public StringNameValuePair()
		{
			NameValue = "";
			ValueText = "";
		}

		/// <summary>
		/// Does not chain to the parameterless constructor, so null arguments are stored as null
		/// rather than "".
		/// </summary>
		[ActionAttribute("", true)]
		public StringNameValuePair(string name, string value)
		{
			NameValue = name;
			ValueText = value;
		}

		public override void Reset()
		{
			base.Reset();
		}

		public string Name
		{
			get
			{
				StringNameValuePair self = this;


				return self.GetName();
			}

			set
			{
				StringNameValuePair self = this;


				self.SetName(value);
			}
		}

		public string Value
		{
			get
			{
				StringNameValuePair self = this;


				return self.GetValue();
			}

			set
			{
				StringNameValuePair self = this;


				self.SetValue(value);
			}
		}

		public string Group
		{
			get
			{
				StringNameValuePair self = this;


				return self.GetGroup();
			}

			set
			{
				StringNameValuePair self = this;


				self.SetGroup(value);
			}
		}

		public int Order
		{
			get
			{
				StringNameValuePair self = this;


				return self.GetOrder();
			}

			set
			{
				StringNameValuePair self = this;


				self.SetOrder(value);
			}
		}
	}
}
