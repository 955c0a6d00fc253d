/*
 * Stores one field of a record definition: its name, a usage character, minimum and maximum
 * length, a data type string and an optional list of child fields that make it a composite. Ifv.F
 * fills it through the setters, and Ifl reads it back, treating it as a composite when it has at
 * least one child.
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
	 * Holds an element of a record definition.
	 */
	sealed class IfA : uK
	{

		// ***************************************************************************
		// Class vars
		private string name = null;

		private char usage = '\0';

		/// <summary>
		/// Stays 1 when the definition gives only a maximum length, because Ifv.F sets the minimum
		/// only when a "(" min "," max ")" pair is present.
		/// </summary>
		private int minLength = 1;

		private int maxLength = 1;

		private string dataType = null;

		private EngineArrayList children = null;

		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public IfA()
		{
		}



		// ***************************************************************************
		public string x() {return name;}

		public void v(string value) {name = value;}

		public char d() {return usage;}

		public void e(char value) {usage = value;}

		public int m() {return minLength;}

		public void r(int value) {minLength = value;}

		public int j() {return maxLength;}

		public void G(int value) {maxLength = value;}

		public string v() {return this.dataType;}

		public void U(string value) {this.dataType = value;}

		/// <summary>
		/// True only after at least one child was added; a null list and an empty list both mean a
		/// simple field.
		/// </summary>
		public bool w() {return children != null && children.j() > 0;}

		public EngineArrayList e() {return children;}

		/// <summary>
		/// The child list is created on the first child. Each added child resets the data type to
		/// "", so a composite never keeps a type set earlier.
		/// </summary>
		public void j(IfA child)
		{
			if (children == null) children = new EngineArrayList();
			children.Add(child);
			this.dataType = "";
		}
	}
}
