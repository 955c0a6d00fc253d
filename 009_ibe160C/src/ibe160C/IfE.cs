/*
 * Holds one named record block from the records file and its fields in the order Ifv.q read them.
 * Iff.G returns blocks from the table Ifv.P keys by this name.
 */
using ibe160C;
using System.CodeDom.Compiler;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace ibe160C
{
	/**
	 * Holds information about a Record block.
	 */
	sealed class IfE : uK
	{

		// ***************************************************************************
		// Class vars
		private string name = null;

		/// <summary>
		/// Created empty, so fields can be added at once. K returns this same list rather than a
		/// copy.
		/// </summary>
		private EngineArrayList elements = new EngineArrayList();

		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public IfE(string recordName)
		{
			name = recordName;
		}
		// ***************************************************************************

		public string i() {return name;}

		public EngineArrayList K() {return elements;}

		public void o(IfA element) {elements.Add(element);}
	}
}
