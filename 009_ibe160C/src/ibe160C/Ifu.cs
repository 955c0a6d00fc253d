/*
 * Holds one node of the record definition structure: a segment tag, minimum and maximum occurrence
 * and an optional list of child nodes. Ifv.v builds the tree and Ifl walks it. The child list is
 * created on the first added child, so q() returns null for a leaf, and e() is true only when a
 * child exists.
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
	 * Holds a segment of a record definition structure and its child segments.
	 */
	sealed class Ifu : uK
	{

		// ***************************************************************************
		// Class vars
		private string tag = null;

		/// <summary>
		/// Both limits stay 0 when the structure entry has no MIN or MAX key.
		/// </summary>
		private int minOccurs = 0;

		private int maxOccurs = 0;

		private EngineArrayList children = null;

		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public Ifu() {}
		// ***************************************************************************

		public string P() {return tag;}

		public void P(string value) {tag = value;}

		public int m() {return minOccurs;}

		public void y(int value) {minOccurs = value;}

		public int C() {return maxOccurs;}

		public void e(int value) {maxOccurs = value;}

		public EngineArrayList q() {return children;}

		public void U(Ifu child)
		{
			if(children == null) {
				children = new EngineArrayList();
			}
			children.Add(child);
		}

		public bool e() {return children != null && children.j() > 0;}
	}
}
