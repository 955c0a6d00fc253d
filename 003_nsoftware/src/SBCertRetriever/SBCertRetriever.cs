namespace SBCertRetriever
{
	using System;
	using SBASN1;
	using SBASN1Tree;
	using SBCertAccessDescriptions;
	using SBCertificateAssertions;
	using SBConstants;
	using SBHTTPConnection;
	using SBRDN;
	using SBUtils;
	using SBWinsockCert;
#if NET_4_0
	using SBWinInet;
#else
	using SBWinHTTP;
#endif
	using SBWinsockLDAPCore;
	using SBWinsockLDAP;
	using SBWinsockParsedURL;
	using SBInternetTransport;
	using SBX509Ext;
	using SBX509;

	using TStringArray = System.String[];
	
	public delegate void TSBCertificateRetrievalEvent(Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, String Location, ref TElX509Certificate CACertificate);
	}
