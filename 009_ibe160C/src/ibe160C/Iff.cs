/*
 * Carries the result of parsing a record definition: document type, version, a numeric standard
 * that Ifv sets to 0 or 1 from the file name, the root of the Ifu segment structure tree, and the
 * record blocks keyed by record name. Ifv fills it and Ifl reads it.
 */
using ibe160C;
using System.CodeDom.Compiler;
using System.Collections;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace ibe160C
{
	/**
	 * Holds a parsed record definition: standard, document type, version,
	 * segment structure and record blocks.
	 */
	sealed class Iff : uK
	{

		// ***************************************************************************
		// Class vars
		private string documentType = null;

		private string version = null;

		private int standard = 0;

		private Ifu structure = null;

		private System.Collections.Hashtable records = null;

		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public Iff() {}
		// ***************************************************************************

		public string F() {return documentType;}

		public void v(string value) {documentType = value;}

		public string G() {return version;}

		public void o(string value) {version = value;}

		public int P() {return standard;}

		public void x(int value) {standard = value;}

		public Ifu d() {return structure;}

		public void C(Ifu value) {structure = value;}

		public void H(System.Collections.Hashtable value) {records = value;}

		/// <summary>
		/// Looks up a record block by segment tag through wx.M. The table must have been set with H
		/// first.
		/// </summary>
		public IfE G(string segmentName) {return(IfE) wx.M(records, segmentName);}
	}
}
