/*
 * Holds XML signature and XAdES settings, and exposes them both through typed accessors and
 * through string name/value calls. De, DQ and v share one table of fifteen property names plus the
 * Ibh.ve, vw and vT families, and pass any other name to the base class. DQ reads a field through
 * Of.BM.P().aX, and v writes it through aw or aJ. Dv copies these settings from another IIm, ae
 * restores the constructor defaults, and av passes each owned object through Ol.f before the base
 * class runs. Within this class the XML document is requested only when v writes a commitment type
 * indication.
 */
using sbxzmiid0;
using sbxzmiid1;
using sbxzmiid2;
using sbxzmiid3;
using talvilin;
using SBUtils;
using SBUtils.Unicode;
using SBConstants;
using SBAlgorithm;
using SBStrUtils;
using SBX509;
using SBPublicKeyAlgs;
using sbxzmiid4;
using SBXMLCore;
using SBCustomCertStorage;
using SBXMLDefs;
using SBXMLConsts;
using SBXMLEC;
using SBXMLAdES;
using System.Security.Cryptography;
using SBHashTable;
using SBWinCertStorage;
using SBXMLSec;
using SBSmartCardCrypto;
using System.Windows.Forms;
using SBAdHocAlerts;
using SBVolatileCertStorage;
using SBCommonCertStorage;
namespace talvilin
{
	public class IIm : gl
	{
		  protected internal SBXMLCore.TElXMLDOMDocument xmlDocument;
		  /// <summary>
		  /// Stored in the form Ibh.s produces from the public value and returned through Ibh.Y, so
		  /// read and write it through pJ and K; the constructor and ae store 1 without that
		  /// conversion.
		  /// </summary>
		  protected internal short canonicalizationMethod;
		  protected internal string inclusiveNamespacesPrefixList;
		  protected internal bool useHmacSigning;
		  protected internal string keyName;
		  protected internal string signatureId;
		  protected internal string signedInfoId;
		  protected internal string signatureValueId;
		  protected internal string keyInfoId;
		  protected internal int xadesVersion;
		  protected internal int signatureLevel;
		  /// <summary>
		  /// x keeps this in step with xadesVersion: it is true only while the version is 4. Dv
		  /// copies it together with the version so the pair stays consistent.
		  /// </summary>
		  protected internal bool isVersion4;
		  protected internal string claimedRoleText;
		  protected internal string claimedRolesXml;
		  protected internal string signedPropertiesReferenceId;
		  protected internal string signedPropertiesId;
		  protected internal string signedSignaturePropertiesId;
		  protected internal string qualifyingPropertiesId;
		  protected internal string qualifyingPropertiesObjectId;
		  /// <summary>
		  /// The constructor creates this and av passes it through Ol.f, but Dv does not copy it
		  /// and ae does not reset it.
		  /// </summary>
		  protected internal ICO extension;
		  public int pJ() 
		   { return  Ibh.Y(canonicalizationMethod);}
		  public void K([OE("XMLCanonicalizationMethod")] int value)
		   {  canonicalizationMethod = Ibh.s(value);}
		  /// <summary>
		  /// Creates the document when yW.Oi returns false for the current field, then stores it so
		  /// later calls reuse the same instance.
		  /// </summary>
		  protected internal SBXMLCore.TElXMLDOMDocument EnsureDocument() 
		   {
		if (!yW.Oi(xmlDocument))
		 xmlDocument = new SBXMLCore.TElXMLDOMDocument();
		 return xmlDocument;
		   }
		  public int pw() 
		   { return signatureLevel;}
		  public void q(int value)
		   {  
	    // Accepts 0 through 28 inclusive. For example, 28 is stored, while -1 or 29 goes to Ol.C
	    // with code 1048580 and leaves signatureLevel unchanged.
	    if (value < 0 ? false : value <= 28)
	     signatureLevel = value;
	    else
	     Ol.C(1048580, "Unsupported level");
	    
		   }
		  public int pG() 
		   { return xadesVersion;}
		  public void x(int value)
		   {  
			// Returning early on an unchanged value leaves isVersion4 as it is. Otherwise x(4)
			// stores 4 and sets isVersion4, and a later x(3) stores 3 and clears it.
			if (xadesVersion == value) 
			 return;
			  xadesVersion = value;
			if (value == 4) 
			 isVersion4 = true;
			else
			 isVersion4 = false;
		   
		   }
		 protected internal override bool De(string name)
		  {
			// The nested negations form an OR chain. The result is true when base.De(name) is
			// true, when any of the fifteen Ol.E tests is true, or when Ibh.ve, vw or vT is true.
			// Any name added to DQ and v must also be added here.
			return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.De(name) ? Ol.E(name, "UseHMACSigning") : true) ? Ol.E(name, "HMACSigningUsed") : true) ? Ol.E(name, "KeyName") : true) ? Ol.E(name, "InclusiveNamespacesPrefixList") : true)? Ol.E(name, "SignatureID") : true) ? Ol.E(name, "SignedInfoID") : true) ? Ol.E(name, "SignatureValueID") : true) ? Ol.E(name, "KeyInfoID") : true) ? Ol.E(name, "SignedPropertiesReferenceID") : true) ? Ol.E(name, "SignedPropertiesID") : true) ? Ol.E(name, "SignedSignaturePropertiesID") : true) ? Ol.E(name, "QualifyingPropertiesID") : true) ? Ol.E(name, "QualifyingPropertiesObjectID") : true) ? Ol.E(name, "ClaimedRoleText") : true) ? Ol.E(name, "ClaimedRolesXML") : true) ? Ibh.ve(name) : true) ? Ibh.vw(name) : true) ? Ibh.vT(name) : true;
		  }
		 protected internal override string DQ(string name)
		  {
		// UseHMACSigning and HMACSigningUsed both read the same flag. Branches are tested in the
		// same order as in v and De, and a name that no branch takes goes to base.DQ.
		if (!Ol.E(name, "UseHMACSigning") ? Ol.E(name, "HMACSigningUsed") : true) 
		 return Of.BM.P().aX(useHmacSigning);
		else if (Ol.E(name, "KeyName")) 
		 return Of.BM.P().aX(this.keyName);
		else if (Ol.E(name, "InclusiveNamespacesPrefixList")) 
		 return Of.BM.P().aX(inclusiveNamespacesPrefixList);
		else if (Ol.E(name, "SignatureID")) 
		 return Of.BM.P().aX(signatureId);
		else if (Ol.E(name, "SignedInfoID")) 
		 return Of.BM.P().aX(signedInfoId);
		else if (Ol.E(name, "SignatureValueID")) 
		 return Of.BM.P().aX(this.signatureValueId);
		else if (Ol.E(name, "KeyInfoID")) 
		 return Of.BM.P().aX(keyInfoId);
		else if (Ol.E(name, "SignedPropertiesReferenceID")) 
		 return Of.BM.P().aX(signedPropertiesReferenceId);
		else if (Ol.E(name, "SignedPropertiesID")) 
		 return Of.BM.P().aX(signedPropertiesId);
		else if (Ol.E(name, "SignedSignaturePropertiesID")) 
		 return Of.BM.P().aX(signedSignaturePropertiesId);
		else if (Ol.E(name, "QualifyingPropertiesID")) 
		 return Of.BM.P().aX(qualifyingPropertiesId);
		else if (Ol.E(name, "QualifyingPropertiesObjectID")) 
		 return Of.BM.P().aX(qualifyingPropertiesObjectId);
		else if (Ol.E(name, "ClaimedRoleText")) 
		 return Of.BM.P().aX(claimedRoleText);
		else if (Ol.E(name, "ClaimedRolesXML")) 
		 return Of.BM.P().aX(claimedRolesXml);
		else if (Ibh.ve(name)) 
		 return Of.BM.P().aX(Ibh.Y(dataObjectFormats, name));
		else if (Ibh.vw(name)) 
		 return Of.BM.P().aX(Ibh.C(commitmentTypeIndications, name));
		else if (Ibh.vT(name)) 
		 return Of.BM.P().aX(Ibh.K(qualifyingPropertiesReferences, name));
		else 
		 return base.DQ(name);
		
		  }
		 protected internal override void v(string name, string value)
		  {
			IIm self = this;
		// Names take the same branches as DQ. The flag is converted with aw and every string
		// setting with aJ. The commitment type branch passes the document from EnsureDocument, so
		// setting one creates the document if it is missing.
		if (!Ol.E(name, "UseHMACSigning") ? Ol.E(name, "HMACSigningUsed") : true) 
		 useHmacSigning = Of.BM.P().aw(value);
		else if (Ol.E(name, "KeyName")) 
		 this.keyName = Of.BM.P().aJ(value);
		else if (Ol.E(name, "InclusiveNamespacesPrefixList")) 
		 inclusiveNamespacesPrefixList = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignatureID")) 
		 signatureId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignedInfoID")) 
		 signedInfoId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignatureValueID")) 
		 this.signatureValueId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "KeyInfoID")) 
		 keyInfoId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignedPropertiesReferenceID")) 
		 signedPropertiesReferenceId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignedPropertiesID")) 
		 signedPropertiesId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "SignedSignaturePropertiesID")) 
		 signedSignaturePropertiesId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "QualifyingPropertiesID")) 
		 qualifyingPropertiesId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "QualifyingPropertiesObjectID")) 
		 qualifyingPropertiesObjectId = Of.BM.P().aJ(value);
		else if (Ol.E(name, "ClaimedRoleText")) 
		 claimedRoleText = Of.BM.P().aJ(value);
		else if (Ol.E(name, "ClaimedRolesXML")) 
		 claimedRolesXml = Of.BM.P().aJ(value);
		else if (Ibh.ve(name)) 
		 Ibh.O(dataObjectFormats, name, Of.BM.P().aJ(value));
		else if (Ibh.vw(name)) 
		 Ibh.Y(commitmentTypeIndications, self.EnsureDocument(), name, Of.BM.P().aJ(value));
		else if (Ibh.vT(name)) 
		 Ibh.W(qualifyingPropertiesReferences, name, Of.BM.P().aJ(value));
		else 
		 base.v(name, value);
		
		  }
		 public override void Dv(OT source)
		  {
		// The check runs before the as-cast, because other would be null for a source of any other
		// type.
		if (!((object)source is IIm)) 
		 Ol.x();
		 IIm other = (object)source as IIm;
		// Scalar settings are copied field by field. The three lists are filled with Assign, so
		// this object keeps its own list instances. xmlDocument and extension are not copied.
		canonicalizationMethod = other.canonicalizationMethod;
		inclusiveNamespacesPrefixList = other.inclusiveNamespacesPrefixList;
		useHmacSigning = other.useHmacSigning;
		this.keyName = other.keyName;
		signatureId = other.signatureId;
		signedInfoId = other.signedInfoId;
		this.signatureValueId = other.signatureValueId;
		keyInfoId = other.keyInfoId;
		signatureLevel = other.signatureLevel;
		xadesVersion = other.xadesVersion;
		isVersion4 = other.isVersion4;
		signedPropertiesReferenceId = other.signedPropertiesReferenceId;
		signedPropertiesId = other.signedPropertiesId;
		signedSignaturePropertiesId = other.signedSignaturePropertiesId;
		qualifyingPropertiesId = other.qualifyingPropertiesId;
		qualifyingPropertiesObjectId = other.qualifyingPropertiesObjectId;
		claimedRoleText = other.claimedRoleText;
		claimedRolesXml = other.claimedRolesXml;
		     dataObjectFormats.Assign(other.dataObjectFormats);
		     commitmentTypeIndications.Assign(other.commitmentTypeIndications);
		     qualifyingPropertiesReferences.Assign(other.qualifyingPropertiesReferences);
		// The base class copies its own state last, after this class's fields are set.
		base.Dv(source);
		
		  
		  }
		  /// <summary>
		  /// Sets the same defaults that ae restores: canonicalization 1, signature level 2, XAdES
		  /// version 3 with isVersion4 false, empty identifier strings, and the prefix list from
		  /// Ol.h(). It also creates the three lists and extension; ae later clears the lists and
		  /// leaves extension in place rather than recreating them.
		  /// </summary>
		  public IIm() : base()
		  {
			xmlDocument = null;
		canonicalizationMethod = 1;
		inclusiveNamespacesPrefixList = Ol.h();
		useHmacSigning = false;
		this.keyName = "";
		signatureId = "";
		signedInfoId = "";
		this.signatureValueId = "";
		keyInfoId = "";
		signatureLevel = 2;
		xadesVersion = 3;
		isVersion4 = false;
		signedPropertiesReferenceId = "";
		signedPropertiesId = "";
		signedSignaturePropertiesId = "";
		qualifyingPropertiesId = "";
		qualifyingPropertiesObjectId = "";
		claimedRoleText = "";
		claimedRolesXml = "";
		dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
		commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
		qualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
		this.extension = new ICO();
		
		  }
		/// <summary>
		/// Created once by the constructor. Dv refills and ae clears these same instances, while av
		/// passes each one through Ol.f and stores back what comes out.
		/// </summary>
		protected internal SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
		protected internal SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
		protected internal SBXMLAdES.TElXMLQualifyingPropertiesReferenceList qualifyingPropertiesReferences;
		/// <summary>
		/// Each owned object goes to Ol.f by reference through an object temporary and is cast back
		/// to its field type before base.av runs.
		/// </summary>
		public override void av()
		 {
		   	 object obj = dataObjectFormats;Ol.f(ref obj);dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)obj;
			obj = commitmentTypeIndications;Ol.f(ref obj);commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)obj;
			obj = qualifyingPropertiesReferences;Ol.f(ref obj);qualifyingPropertiesReferences = (SBXMLAdES.TElXMLQualifyingPropertiesReferenceList)obj;
			obj = xmlDocument;Ol.f(ref obj);xmlDocument = (SBXMLCore.TElXMLDOMDocument)obj;
		obj = this.extension;
		Ol.f(ref obj);
		this.extension = (ICO)obj;
		base.av();
		
		  }public override void ae()
		 {
		// The base class resets first. The values below match the constructor, the lists are
		// cleared rather than replaced, and xmlDocument and extension stay as they are.
		base.ae();
		canonicalizationMethod = 1;
		inclusiveNamespacesPrefixList = Ol.h();
		useHmacSigning = false;
		this.keyName = "";
		signatureId = "";
		signedInfoId = "";
		this.signatureValueId = "";
		keyInfoId = "";
		signatureLevel = 2;
		xadesVersion = 3;
		isVersion4 = false;
		signedPropertiesReferenceId = "";
		signedPropertiesId = "";
		signedSignaturePropertiesId = "";
		qualifyingPropertiesId = "";
		qualifyingPropertiesObjectId = "";
		claimedRoleText = "";
		claimedRolesXml = "";
		dataObjectFormats.Clear();
		commitmentTypeIndications.Clear();
		qualifyingPropertiesReferences.Clear();
		
		  }
		/// <summary>
		/// P, B and m go through pJ/K, pG/x and pw/q, so the canonicalization conversion, the
		/// version flag and the level range check also apply to property access.
		/// </summary>
		[OE("XMLCanonicalizationMethod")]
		public int P {
			  get {return this.pJ();}
			  set { this.K(value);}
		}
		[OE("XAdESVersionEnum")]
		public int B {
			  get {return this.pG();}
			  set { this.x(value);}
		}
		[OE("AdESSignatureLevels")]
		public int m {
			  get {return this.pw();}
			  set { this.q(value);}
		}
		/// <summary>
		/// pR and C read and write signatureValueId directly. This is the same field that DQ and v
		/// reach under SignatureValueID, but without the Of.BM.P() conversions.
		/// </summary>
		public string pR()
		 { return this.signatureValueId;}
		public void C(string value)
		 { this.signatureValueId = value;}
		
	}
	
}
