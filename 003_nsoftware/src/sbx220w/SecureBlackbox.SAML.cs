/*
 * Declares a set of list classes derived from zm, each also implementing IList, which differ only
 * in the object their Lq override creates and in the exact type ku accepts as a copy source. It
 * also declares QTx, a string-valued item whose format strings carry entries keyed by the SAML
 * name-ID attribute names Format, NameQualifier, IDType, SPNameQualifier, SPProvidedID and Value.
 * QTx reads a single key with LD, or compares two format strings through its shared type-info
 * singleton rm, whose O method parses a format into a QcD. QJy is a plain field holder with no
 * logic.
 */
using System;
using System.Collections;

#pragma warning disable  2300, 2301, 2313, 2415, 2416, 2419, 618

namespace sbx220w {
/// <summary>
/// Lc returns a new empty QTr and Lq a new QTG, so each new list class below must override both
/// with its own pair.
/// </summary>
public class QTr : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTr();
	}
	public override zs Lq() {
		return new QTG();
	}
	
	#region Constructors
	public QTr()
		: base() {
	} // QTr
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	/// <summary>
	/// The is test passes QTr and any subclass; a null source or another zm type is routed to
	/// zE.Y() before base.ku is reached.
	/// </summary>
	public override void ku(zm source) {
		if (!(source is QTr)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTr

/// <summary>
/// Same pattern as QTr, paired with QTO, and copies only from a QTf.
/// </summary>
public class QTf : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTf();
	}
	public override zs Lq() {
		return new QTO();
	}
	
	#region Constructors
	public QTf()
		: base() {
	} // QTf
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTf)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTf

/// <summary>
/// Same pattern, paired with QcJ.
/// </summary>
public class QTU : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTU();
	}
	public override zs Lq() {
		return new QcJ();
	}
	
	#region Constructors
	public QTU()
		: base() {
	} // QTU
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTU)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTU

/// <summary>
/// Same pattern, paired with Qcv.
/// </summary>
public class QTK : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTK();
	}
	public override zs Lq() {
		return new Qcv();
	}
	
	#region Constructors
	public QTK()
		: base() {
	} // QTK
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTK)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTK

/// <summary>
/// Same pattern, paired with Qca.
/// </summary>
public class QTc : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTc();
	}
	public override zs Lq() {
		return new Qca();
	}
	
	#region Constructors
	public QTc()
		: base() {
	} // QTc
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTc)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTc

/// <summary>
/// Same pattern, paired with QcH.
/// </summary>
public class QTT : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTT();
	}
	public override zs Lq() {
		return new QcH();
	}
	
	#region Constructors
	public QTT()
		: base() {
	} // QTT
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTT)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTT

/// <summary>
/// Same pattern, paired with Qcp.
/// </summary>
public class QTJ : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTJ();
	}
	public override zs Lq() {
		return new Qcp();
	}
	
	#region Constructors
	public QTJ()
		: base() {
	} // QTJ
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTJ)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTJ

/// <summary>
/// Same pattern, paired with Qcs.
/// </summary>
public class QTv : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTv();
	}
	public override zs Lq() {
		return new Qcs();
	}
	
	#region Constructors
	public QTv()
		: base() {
	} // QTv
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTv)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTv

/// <summary>
/// Same pattern, paired with Qcm.
/// </summary>
public class QTa : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTa();
	}
	public override zs Lq() {
		return new Qcm();
	}
	
	#region Constructors
	public QTa()
		: base() {
	} // QTa
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTa)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTa

/// <summary>
/// Same pattern, paired with QcE.
/// </summary>
public class QTH : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTH();
	}
	public override zs Lq() {
		return new QcE();
	}
	
	#region Constructors
	public QTH()
		: base() {
	} // QTH
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTH)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTH

/// <summary>
/// Same pattern, paired with Qcb.
/// </summary>
public class QTp : zm, System.Collections.IList {
	internal static char[] C;
	public override zm Lc() {
		return new QTp();
	}
	public override zs Lq() {
		return new Qcb();
	}
	
	#region Constructors
	public QTp()
		: base() {
	} // QTp
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTp)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTp

/// <summary>
/// Same pattern, paired with QcL.
/// </summary>
public class QTs : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTs();
	}
	public override zs Lq() {
		return new QcL();
	}
	
	#region Constructors
	public QTs()
		: base() {
	} // QTs
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTs)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTs

/// <summary>
/// Same pattern, paired with Qci.
/// </summary>
public class QTm : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTm();
	}
	public override zs Lq() {
		return new Qci();
	}
	
	#region Constructors
	public QTm()
		: base() {
	} // QTm
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTm)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTm

/// <summary>
/// Same pattern, paired with Qcx.
/// </summary>
public class QTE : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTE();
	}
	public override zs Lq() {
		return new Qcx();
	}
	
	#region Constructors
	public QTE()
		: base() {
	} // QTE
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTE)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTE

/// <summary>
/// Same pattern, paired with QTy.
/// </summary>
public class QTb : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTb();
	}
	public override zs Lq() {
		return new QTy();
	}
	
	#region Constructors
	public QTb()
		: base() {
	} // QTb
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTb)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTb

/// <summary>
/// Same pattern, paired with QTQ.
/// </summary>
public class QTL : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTL();
	}
	public override zs Lq() {
		return new QTQ();
	}
	
	#region Constructors
	public QTL()
		: base() {
	} // QTL
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTL)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTL

/// <summary>
/// Same pattern, paired with QTn.
/// </summary>
public class QTi : zm, System.Collections.IList {
	public override zm Lc() {
		return new QTi();
	}
	public override zs Lq() {
		return new QTn();
	}
	
	#region Constructors
	public QTi()
		: base() {
	} // QTi
	#endregion
	
	#region Public Methods
	public override void Lu() {
		base.Lu();
	}
	public override void ku(zm source) {
		if (!(source is QTi)) zE.Y();
		base.ku(source);
	}
	#endregion
} // QTi

public class QTx : QyD {
	/// <summary>
	/// Raw value; Q and H read and write it without checks, so a null is stored as given.
	/// </summary>
	protected string FValue;
	
	#region Public Methods
	public string Q() {
		return FValue;
	}
	public void H(string Value) {
		FValue = Value;
	}
	
	/// <summary>
	/// Returns the value for one key from Format, or the zE.f() result when the key is absent;
	/// unknown keys in Format are skipped here, whereas O throws on them.
	/// </summary>
	public string LD(string Format, string Name) {
		string Result = zE.f();
		// Only Name is validated against the six known keys, case-insensitively; any other name
		// throws error 1048580 before Format is looked at.
		if (!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "Format") && 
			!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "NameQualifier") &&
			!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "IDType") &&
			!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "SPNameQualifier") &&
			!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "SPProvidedID") &&
			!SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "Value"))
				throw new zi(1048580, "Invalid property name");
		// A null or empty result from zE.o counts as no entries and returns the default Result.
		string[] FormatArray =  zE.o(Format, ';', true);
		if ((FormatArray != null ? ((Array)FormatArray).Length : 0) == 0) 
			return Result;
		for (int I = 0; I <= ((FormatArray != null ? ((Array)FormatArray).Length : 0) - 1); I++) 
		{
			string[] FormatPair = zE.o(FormatArray[I], '=', true);
			// Scanning stops at the first piece that does not split into exactly two parts, so a
			// key placed after such a piece is never found, unlike in O, which reads an entry
			// without '=' as a Value.
			if ((FormatPair != null ? ((Array)FormatPair).Length : 0) != 2) 
				return Result;
			// Example: for pieces {"NameQualifier","x"} and Name "namequalifier", "x" is returned
			// at once; the first matching entry wins.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, FormatPair[0])) 
			{
				Result = FormatPair[1];
				return Result;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Parses both strings through the rm singleton's O into separate QcD objects and returns
	/// A.n(B); an unknown key in either string makes O throw before the comparison runs.
	/// </summary>
	public bool LB(string FormatA, string FormatB) {
		QcD FormAttrValuesA = new QcD();
		QcD FormAttrValuesB = new QcD();
		try
		{
			((QTx.rm) this.Ly()).O(FormatA, FormAttrValuesA);
			((QTx.rm) this.Ly()).O(FormatB, FormAttrValuesB);
			return FormAttrValuesA.n(FormAttrValuesB);
		}
		finally
		{
			// zE.J takes an object by ref, and C# requires a ref argument's type to match exactly,
			// so each QcD passes through an object temporary and is then cast back.
			object Temp = FormAttrValuesA;
			zE.J(ref Temp);
			FormAttrValuesA = (QcD) Temp;
			Temp = FormAttrValuesB;
			zE.J(ref Temp);
			FormAttrValuesB = (QcD) Temp;
		}
	}
	#endregion
	
	#region Internal Methods
	/// <summary>
	/// Every QTx shares the one rm instance, which is also what LB uses for parsing.
	/// </summary>
	public override zp.GL Ly() {
		return rm.y;
	}
	#endregion
	
	#region Constructors
	public QTx(object Owner, object Parent)
		: base(Owner, Parent) {
	} // QTx
	#endregion
	
	#region Type info
	/// <summary>
	/// Type info for QTx: Lr reports typeof(QTx), kF builds new QTx instances, and O turns a format
	/// string into QcD fields.
	/// </summary>
	public class rm : QyD.Gi {
		/// <summary>
		/// Created once, when the type is initialised; l and Ly both hand out this instance.
		/// </summary>
		internal static readonly rm y = new rm();
		public rm() {
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static rm l() {
			return rm.y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override System.Type Lr() {
			return typeof(QTx);
		}
		
		#region Public Methods
		public override void Lz() {
			base.Lz();
		}
		public override void IF() {
			base.IF();
		}
		/// <summary>
		/// FormAttrV is filled in place, so the caller owns it and must supply it non-null whenever
		/// the format has entries.
		/// </summary>
		public virtual void O(string Format, QcD FormAttrV) {
			string[] FormatArray = zE.o(Format, ';', true);
			// With no entries, FormAttrV is left untouched and l() is not called, so it keeps its
			// earlier content.
			if ((FormatArray != null ? ((Array)FormatArray).Length : 0) == 0) return;
			FormAttrV.l();
			string[] FormatPair = default;
			// One two-slot array is reused for every entry; both slots are overwritten each pass,
			// so no key or value carries over.
			FormatPair = zE.l(FormatPair, 2);
			for (int I = 0; I <= ((FormatArray != null ? ((Array)FormatArray).Length : 0) - 1); I++) 
			{
				int FormatSeparator = zE.E(FormatArray[I], "=");
				// A position below zE.S() marks an entry with no '=', and the whole entry is taken
				// as the Value.
				if (FormatSeparator < zE.S()) 
				{
					FormatPair[0] = "Value";
					FormatPair[1] = FormatArray[I];
				} else 
				{
					// The key is the text before the first '=' and the value everything after it,
					// so in "Format=a=b" the value keeps its second '='.
					FormatPair[0] = zE.M(FormatArray[I], zE.S(), (int) (FormatSeparator - zE.S()));
					FormatPair[1] = zE.O(FormatArray[I], (int) (FormatSeparator + 1));
				}
				// Keys match case-insensitively, each going to its own QcD setter; any other key
				// throws "Invalid SAML ID format" with FormAttrV already partly filled.
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "Format")) 
					FormAttrV.W(FormatPair[1]);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "NameQualifier")) 
					FormAttrV.DD(FormatPair[1]);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "IDType")) 
					FormAttrV.Dy(FormatPair[1]);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "SPNameQualifier")) 
					FormAttrV.E(FormatPair[1]);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "SPProvidedID")) 
					FormAttrV.i(FormatPair[1]);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FormatPair[0], "Value")) 
					FormAttrV.DP(FormatPair[1]);
				else
					throw new zi(1048580, "Invalid SAML ID format");
			}
		}
		/// <summary>
		/// Factory used to create QTx items with the given owner and parent.
		/// </summary>
		public override object kF(object Owner, object Parent) {
			return new QTx(Owner, Parent);
		}
		#endregion
	}
	#endregion
} // QTx

/// <summary>
/// A mutable holder for a string, a flag and a byte array; it has no logic and sets nothing in its
/// constructor.
/// </summary>
internal sealed class QJy {
	public string y;
	public bool fha;
	public byte[] B;
	public QJy() {
	}
} // QJy
}
