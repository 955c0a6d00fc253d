/*
 * Holds the search criteria for finding CRLs in a TElCustomCRLStorage: issuer RDN, distribution
 * point, CRL number, reasons, authority key identifier, base CRL number, a criteria value and
 * options. FLastIndex holds a position that starts at -1 and goes back to -1 whenever the criteria
 * change. The byte-array properties store the CloneArray result of what they are given. Destroy
 * frees the issuer RDN that the constructor creates.
 */
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBSHA;
using SBCustomCertStorage;
using SBCRL;
using SBUtils;
using SBRDN;
using SBX509Ext;
using SBStrUtils;
using SBBufferUtils;


namespace SBCRLStorage
{
	public class TElCRLLookup : SBBaseClasses.TSBControlBase
	{
		

	protected internal int FCriteria;
	protected internal short FOptions;
	protected internal SBRDN.TElRelativeDistinguishedName FIssuerRDN;
	protected internal SBX509Ext.TElGeneralName FDistributionPoint;
	protected internal byte[] FNumber;
	protected internal int FReasons;
	protected internal byte[] FAuthorityKeyIdentifier;
	protected internal byte[] FBaseCRLNumber;
	/// <summary>
	/// Set to -1 by the constructor and by SetCriteria.
	/// </summary>
	protected internal int FLastIndex;

	/// <summary>
	/// This base version ignores Storage and always returns -1.
	/// </summary>
	protected internal virtual int FindNext(TElCustomCRLStorage Storage)
	{
		int result;
		result = (int)(-1);
		return result;
	}

	/// <summary>
	/// Changing the criteria resets FLastIndex to -1 before the new value is stored.
	/// </summary>
	protected internal void SetCriteria(int Value)
	{
			this.FLastIndex = (int)(-1);
		this.FCriteria = (int)(Value);
	}

	protected internal void SetNumber(byte[] V)
	{
		this.FNumber = SBBufferUtils.__Global.CloneArray(V);
	}

	protected internal void SetAuthorityKeyIdentifier(byte[] V)
	{
		this.FAuthorityKeyIdentifier = SBBufferUtils.__Global.CloneArray(V);
	}

	protected internal void SetBaseCRLNumber(byte[] V)
	{
		this.FBaseCRLNumber = SBBufferUtils.__Global.CloneArray(V);
	}


	public TElCRLLookup(SBBaseClasses.TSBComponentBase AOwner) :
			base()
	{
		this.FLastIndex = (int)(-1);
		// IssuerRDN has no setter, so callers fill in this object; Destroy frees it.
		this.FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
	}


        public TElCRLLookup() :this(null) { }

        public override void Destroy()
	{
		// FreeAndNil takes an object by ref, so the field goes through a temporary and the result
		// is written back.
		object TempObj = this.FIssuerRDN;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		this.FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)(TempObj);
		base.Destroy();
	}

	public SBRDN.TElRelativeDistinguishedName IssuerRDN { get { return this.FIssuerRDN; } }
	/// <summary>
	/// Has no setter and is never assigned here, so it stays null in this class.
	/// </summary>
	public SBX509Ext.TElGeneralName DistributionPoint { get { return this.FDistributionPoint; } }
	public byte[] Number { get { return this.FNumber; } set { this.SetNumber((value)); } }
	public int Reasons { get { return this.FReasons; } set { this.FReasons = (int)(value); } }
	public byte[] AuthorityKeyIdentifier { get { return this.FAuthorityKeyIdentifier; } set { this.SetAuthorityKeyIdentifier((value)); } }
	public byte[] BaseCRLNumber { get { return this.FBaseCRLNumber; } set { this.SetBaseCRLNumber((value)); } }
	public int Criteria { get { return this.FCriteria; } set { this.SetCriteria((value)); } }
	public short Options { get { return this.FOptions; } set { this.FOptions = (short)(value); } }

	}
}
