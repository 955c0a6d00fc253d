namespace SBCertRetriever
{
	using System;
	using SBASN1;
	using SBASN1Tree;
	using SBConstants;
	using SBRDN;
	using SBUtils;
#if NET_4_0
	using SBWinInet;
#else
#endif
	using SBX509Ext;
	using SBX509;

	using TStringArray = System.String[];
	
	public delegate void TSBCertificateRetrievalEvent(Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, String Location, ref TElX509Certificate CACertificate);
	}
