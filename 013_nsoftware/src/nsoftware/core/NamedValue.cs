#if !(NOSECURITY || PORTABLE || MONO)
using System.Security.Permissions;
#endif
#if WEBDEPLOY
using System.Web.UI;
#endif

namespace nsoftware.core {
	// *************************************************************************
	/// <summary>Holds a name together with an integer value.</summary>

	internal class NamedValue 	: ips80h5
	{
		#region Private Fields

		private string name;
		private int value;
		#endregion


		#region Constructors

		public NamedValue() : this("", 0)
		{
		}

		public NamedValue(string name) : this(name, 0)
		{
		}

		public NamedValue(string name, int value)
		{
			this.name = name;
			this.value = value;
		}
		#endregion


		#region Properties

		public string GetName()
		{
			return name;
		}


		public int GetValue()
		{
			return value;
		}

		#endregion


		#region Property Mutators

		public void SetName(string name)
		{
			this.name = name;
		}


		public void SetValue(int value)
		{
			this.value = value;
		}
		#endregion

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
