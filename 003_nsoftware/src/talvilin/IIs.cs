/*
 * Keeps IIm entries in a list built on gg. Y casts the entry that j returns for an index to IIm.
 * DI accepts only another IIs: any other source is sent to Ol.x before it reaches base.DI.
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
using System.Collections.Generic;
using SBPublicKeyAlgs;
using sbxzmiid4;
using System.Collections;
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
	public class IIs : gg, System.Collections.IList
	{
		  public IIm Y(int index)
		   {IIs list = this; return (IIm)list.j(index);}
		  public override void DI(OW source)
		   {
		if (!((object)source is IIs)) 
		 Ol.x();
		base.DI(source);
		
		  
		  }
		  public IIs() : base()
		  {
		
		  }
	}
	
}
