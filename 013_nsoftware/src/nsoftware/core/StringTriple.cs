#if !(NOSECURITY || PORTABLE || MONO)
using System.Security.Permissions;
#endif
#if WEBDEPLOY
using System.Web.UI;
#endif

namespace nsoftware.core {
	// *************************************************************************
	/// <summary>Holds three string values.</summary>

	internal class StringTriple : ips80h5
	{
		#region Private Fields

		private string first;
		private string second;
		private string third;
		#endregion


		#region Constructors

		public StringTriple() : this("", "", "")
		{
		}

		public StringTriple(string first, string second) : this(first, second, "")
		{
		}

		public StringTriple(string first, string second, string third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}
		#endregion


		#region Properties

		public string GetFirst()
		{
			return first;
		}


		public string GetSecond()
		{
			return second;
		}


		public string GetThird()
		{
			return third;
		}

		#endregion


		#region Property Mutators

		public void SetFirst(string first)
		{
			this.first = first;
		}


		public void SetSecond(string second)
		{
			this.second = second;
		}


		public void SetThird(string third)
		{
			this.third = third;
		}
		#endregion

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
