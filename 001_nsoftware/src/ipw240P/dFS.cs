/*
 * Pairs a from string x with a to string j, both empty by default, read by R and m and replaced by
 * g and X. Clone returns a memberwise copy, so both copies hold the same string references until a
 * setter replaces one.
 */
using dxN = AeadCipher.CloneableBase;
using System;

namespace ipw240P
{
#pragma warning disable

/// <summary>
///  Holds the from and to information of an event.
/// </summary>
internal sealed class dFS : dxN
	{
		internal System.String x; 
		internal System.String j; 

		/// <summary>
		///  Creates a new dFS instance with default characteristics.
		/// </summary>
		/// <remarks>
		///  This constructor sets the from and to members of the dFS object to equal
		/// <code>""</code>.
		/// </remarks>
		public dFS() : this("", "")
		{
		}

		/// <summary>
		///  Creates a new dFS instance with the given from to information.
		/// </summary>
		public dFS(System.String pFrom, System.String pTo)
		{
			this.x = pFrom; 
			this.j = pTo; 
		}
		
		public System.String R()
		{
			return this.x; 
		}

		public System.String m()
		{
			return this.j; 
		}

		public void g(System.String pFrom)
		{
			this.x = pFrom;
		}

		public void X(System.String pTo)
		{
			this.j = pTo;
		}

		public override System.Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}// end package ipw240P
