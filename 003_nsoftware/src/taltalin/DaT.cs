/*
 * Holds nine strings, three flags and one long for a WebDAVListEntry. Each has a getter and a
 * same-named setter overload that read or write it with no checks or conversion. Instances come
 * from the default constructor, which starts every string as empty text, or from the
 * thirteen-argument constructor that sets all fields at once.
 */
namespace taltalin
{

	[pD("WebDAVListEntry", 2050, "")]
	public class DaT : pn
	{
		
		private string gValue;
		
		private string uValue;
		
		private string lValue;
		
		private string kValue;
		
		private string iValue;
		
		private bool tFlag;
		
		private string fValue;
		
		private string qValue;
		
		private string mValue;
		
		private long wSize;
		
		private bool pFlag;
		
		private bool xFlag;
		
		private string bValue;
		
		/// <summary>
		/// Getter and setter share each name: the overload without a parameter reads, the one with
		/// a parameter writes.
		/// </summary>
		public string G()
		{
			string result = gValue;
			return result;
		}
		
		public string u()
		{
			string result = uValue;
			return result;
		}
		
		public string L()
		{
			string result = lValue;
			return result;
		}
		
		public string K()
		{
			string result = kValue;
			return result;
		}
		
		public string i()
		{
			string result = this.iValue;
			return result;
		}
		
		public bool t()
		{
			bool result = tFlag;
			return result;
		}
		
		public string f()
		{
			string result = fValue;
			return result;
		}
		
		public string Q()
		{
			string result = this.qValue;
			return result;
		}
		
		public string m()
		{
			string result = mValue;
			return result;
		}
		
		public long w()
		{
			long result = this.wSize;
			return result;
		}
		
		public bool P()
		{
			bool result = pFlag;
			return result;
		}
		
		public bool x()
		{
			bool result = xFlag;
			return result;
		}
		
		public string b()
		{
			string result = bValue;
			return result;
		}
		
		public void G(string value)
		{
			gValue = value;
		}
		
		public void u(string value)
		{
			uValue = value;
		}
		
		public void L(string value)
		{
			lValue = value;
		}
		
		public void K(string value)
		{
			kValue = value;
		}
		
		public void i(string value)
		{
			this.iValue = value;
		}
		
		public void t(bool value)
		{
			tFlag = value;
		}
		
		public void f(string value)
		{
			fValue = value;
		}
		
		public void Q(string value)
		{
			this.qValue = value;
		}
		
		public void m(string value)
		{
			mValue = value;
		}
		
		public void w(long value)
		{
			this.wSize = value;
		}
		
		public void P(bool value)
		{
			pFlag = value;
		}
		
		public void x(bool value)
		{
			xFlag = value;
		}
		
		public void b(string value)
		{
			bValue = value;
		}
		
		/// <summary>
		/// Strings begin as empty text rather than null; wSize stays 0 and the three flags stay
		/// false.
		/// </summary>
		public DaT()
		{
			gValue = "";
			uValue = "";
			lValue = "";
			kValue = "";
			this.iValue = "";
			fValue = "";
			this.qValue = "";
			mValue = "";
			bValue = "";
		}
		
		/// <summary>
		/// Arguments are stored as given, in field order; a null string stays null here, unlike in
		/// the default constructor.
		/// </summary>
		public DaT(string gText, string uText, string lText, string kText, string iText, bool tState, string fText, string qText, string mText, long size, bool pState, bool xState, string bText) : base()
		{
			gValue = gText;
			uValue = uText;
			lValue = lText;
			kValue = kText;
			this.iValue = iText;
			tFlag = tState;
			fValue = fText;
			this.qValue = qText;
			mValue = mText;
			this.wSize = size;
			pFlag = pState;
			xFlag = xState;
			bValue = bText;
		}
		
		/// <summary>
		/// The fields are strings, flags and a long, so teardown is left to the base class.
		/// </summary>
		public override void ys()
		{
			base.ys();
		}
	}
}
