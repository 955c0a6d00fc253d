/*
 * Runs a SAML identity provider on top of a TElSimpleSAMLIdPServer and relays its events to the
 * owning QaG object. The constructor builds the server with in-memory session, artifact and
 * password stores and subscribes the Handle* methods to its events. Every handler checks owner
 * before firing owner events, and converts by-ref flags and XML strings to arrays for the owner,
 * then copies the owner's answer back. Some setters write straight to server. Others only fill
 * fields that take effect later: certificate holders through ApplyCertificates, certificate lists
 * when IH starts the server, and organization, contact and signature settings when metadata is
 * prepared. IS stops the server and clears the certificate storages, and Lu releases the owned
 * objects.
 */
using System;
using SBUtils;

using SBHTTPSConstants;

using SBCustomCertStorage;

using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSec;
using SBXMLSAMLMetadata;


using System.IO;
using SBTCPServer;

using SBSAMLIdentityProvider;





namespace sbx220w
{
	public class Qaw : QyD
	{
		/// <summary>
		/// Set only when the constructor's owner argument is a QaG. While it is null, no owner
		/// events fire, but metadata is still decorated and HandleException still calls Qys.V.
		/// </summary>
		protected QaG owner;
		protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
		protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;
		protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;
		/// <summary>
		/// serverCertList is the list this object owns. serverCerts is what the getter returns: the
		/// owned list, or null after null is assigned. IH loads serverCertList into
		/// serverCertStorage only when it has entries.
		/// </summary>
		protected QnT serverCertList;
		protected QnT serverCerts;
		protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
		/// <summary>
		/// Same owned-list and public-reference pairing as the server certificates, loaded into
		/// signingCertStorage by IH.
		/// </summary>
		protected QnT signingCertList;
		protected QnT signingCerts;
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		/// <summary>
		/// Each *Holder is the object whose A property ApplyCertificates pushes to the server. The
		/// paired public field is the holder itself, or null after null was assigned through a
		/// setter.
		/// </summary>
		protected Qnc signingCertHolder;
		protected Qnc signingCert;
		protected Qnc encryptionCertHolder;
		protected Qnc encryptionCert;
		protected Qnc metaSigningCertHolder;
		protected Qnc metaSigningCert;
		protected Qnc confirmationCertHolder;
		protected Qnc confirmationCert;
		protected bool offlineMode;
		/// <summary>
		/// Written by HandleSSLError before the owner's error event fires: errorOrigin becomes 1
		/// for a remote error and 0 for a local one, and errorSeverity becomes 2 when fatal and 1
		/// otherwise. Jh and Je can also overwrite them.
		/// </summary>
		protected int errorOrigin;
		protected int errorSeverity;
		protected string tempPath;
		protected bool dualStack;
		/// <summary>
		/// Read only by IH. 0 turns client authentication off, 1 requests a client certificate, and
		/// any other value requires one.
		/// </summary>
		protected int clientAuthMode;
		protected Db socketSettings;
		protected Dx tlsSettings;
		protected QOQ additionalSettings;
		/// <summary>
		/// These organization and contact strings are applied only in HandleMetadataPrepared. A
		/// null or empty value skips its element.
		/// </summary>
		protected string organizationName;
		protected string organizationDisplayName;
		protected string organizationURL;
		protected string organizationLang;
		protected string contactPerson;
		/// <summary>
		/// These are URI strings, converted to library enums only when metadata is prepared. Empty
		/// strings leave the signature handler's own settings in place.
		/// </summary>
		protected string canonicalizationMethod;
		protected bool sigAfterIssuer;
		protected string signatureMethod;
		protected string digestMethod;

		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (owner != null)
			{
				// The owner's answer replaces accept, so the owner can refuse a connection that
				// the server would otherwise take.
				bool[] acceptRef = zE.GP(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = zE.GQ(acceptRef);
			}
		}

		protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (owner != null)
				owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}

		protected void HandleDisconnect(object sender)
		{
			if (owner != null)
			{
				long connectionId;
				// Only IdP session threads carry a connection id. Any other sender is reported as
				// connection -1.
				if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
					connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
				else
					connectionId = -1L;
				owner.FireDisconnect(connectionId);
			}
		}

		protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
		{
			// Severity and origin are stored before FireError, so an owner handler can read them
			// through ND and Nl while the event runs. The message passed with the error is empty.
			if (fatal)
				errorSeverity = 2;
			else
				errorSeverity = 1;
			if (remote)
				errorOrigin = 1;
			else
				errorOrigin = 0;
			if (owner != null)
				owner.FireError(errorCode, "");
		}

		/// <summary>
		/// Serves both OnSessionCreate and OnSessionDestroy. A session at stage 0 fires
		/// SessionEstablished with its login, stage 13 fires SessionClosed, and every other stage
		/// is ignored.
		/// </summary>
		protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (owner == null)
				return;
			SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = (object)session as SBSAMLIdentityProvider.TElSAMLIDPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if ((int)idpSession.Stage == 0)
				owner.FireSessionEstablished(thread.ConnectionId, idpSession.Login);
			else
				if ((int)idpSession.Stage == 13)
				owner.FireSessionClosed(thread.ConnectionId);
		}

		/// <summary>
		/// Decorates freshly prepared metadata with organization, contact and signature settings,
		/// then lets the owner view and rewrite it as text.
		/// </summary>
		protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool handled)
		{
			// Only an entity descriptor root is handled. Any other root returns here, so signature
			// settings and the owner event are skipped as well.
			if (!((object)metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
				return;
			SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity = (object)metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
			string orgName = organizationName;
			int orgNameLength;
			if (orgName != null)
				orgNameLength = orgName.Length;
			else
			{
				orgNameLength = 0;
			}
			// The organization element exists only when organizationName is non-empty. Display
			// name and URL are dropped without a name. All three share organizationLang.
			if (orgNameLength > 0)
			{
				entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
				SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
				nameElement.Value = organizationName;
				nameElement.Lang = organizationLang;
				entity.Organization.OrganizationNames.Add(nameElement);
				string displayName = organizationDisplayName;
				int displayNameLength;
				if (displayName != null)
					displayNameLength = displayName.Length;
				else
				{
					displayNameLength = 0;
				}
				if (displayNameLength > 0)
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
					displayNameElement.Value = organizationDisplayName;
					displayNameElement.Lang = organizationLang;
					entity.Organization.OrganizationDisplayNames.Add(displayNameElement);
				}
				string url = organizationURL;
				int urlLength;
				if (url != null)
					urlLength = url.Length;
				else
				{
					urlLength = 0;
				}
				if (urlLength > 0)
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
					urlElement.Value = organizationURL;
					urlElement.Lang = organizationLang;
					entity.Organization.OrganizationURLs.Add(urlElement);
				}
			}
			string contact = contactPerson;
			int contactLength;
			if (contact != null)
				contactLength = contact.Length;
			else
			{
				contactLength = 0;
			}
			if (contactLength > 0)
			{
				SBXMLSAMLMetadata.TElSAMLContactPersonElement person = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
				// sctOther is the default. A type entry with an unrecognized value leaves the type
				// set before it.
				person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
				// Each entry is expected in the form key=value, for example "email=x" adds x to
				// EmailAddresses.
				string[] entries = zE.o(contactPerson, ';', true);
				string[] entriesCopy = entries;
				int entryCount;
				if (entries != null)
					entryCount = ((System.Array)entriesCopy).Length;
				else
				{
					entryCount = 0;
				}
				int lastIndex = entryCount - 1;
				int index = 0;
				// lastIndex is raised by one to act as an exclusive bound for the do-while. With
				// zero entries the loop is skipped entirely.
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						string entry = entries[index];
						int entryLength;
						if (entry != null)
							entryLength = entry.Length;
						else
						{
							entryLength = 0;
						}
						// Empty entries are skipped and produce no element.
						if (entryLength == 0)
						{
						}
						else
						{
							int separatorPos = zE.E(entries[index], "=");
							// key is the text before separatorPos and value the text after it.
							// lowerKey is compared with the fixed names, while key keeps its
							// original form for extension tag names.
							string key = zE.Y(zE.M(entries[index], zE.S(), separatorPos - zE.a() - 1));
							string lowerKey = zE.Gr(key);
							string value = zE.O(entries[index], separatorPos + 1);
							// Later entries overwrite earlier ones for type, company, given name
							// and surname. Email and telephone entries accumulate.
							if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
							{
								value = zE.Y(zE.Gr(value));
								if (SBStrUtils.__Global.StringEquals(value, "technical"))
									person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
								else
									if (SBStrUtils.__Global.StringEquals(value, "support"))
									person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
								else
									if (SBStrUtils.__Global.StringEquals(value, "administrative"))
									person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
								else
									if (SBStrUtils.__Global.StringEquals(value, "billing"))
									person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
								else
									if (SBStrUtils.__Global.StringEquals(value, "other"))
									person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
							}
							else
								if (SBStrUtils.__Global.StringEquals(lowerKey, "company"))
								person.Company = value;
							else
								if (SBStrUtils.__Global.StringEquals(lowerKey, "email"))
								person.EmailAddresses.Add(value);
							else
								if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone"))
								person.TelephoneNumbers.Add(value);
							else
								if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname"))
								person.GivenName = value;
							else
								if (SBStrUtils.__Global.StringEquals(lowerKey, "surname"))
								person.SurName = value;
							else
							{
								// Any key that matches no known name becomes an extension element.
								// A leading "extension." is dropped first; the 10 added is that
								// prefix's length.
								if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension."))
									key = zE.O(key, zE.S() + 10);
								// The text after the last '.' is the tag name and the text before
								// it is the namespace. For example, key urn:x.Foo gives namespace
								// urn:x and tag Foo, and a key without a dot gets an empty
								// namespace.
								separatorPos = SBStrUtils.__Global.StringLastIndexOf(key, '.');
								string tagNamespace, tagName;
								if (!(separatorPos < 0))
								{
									tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separatorPos);
									tagName = SBStrUtils.__Global.StringSubstring(key, separatorPos + 1);
								}
								else
								{
									tagNamespace = "";
									tagName = key;
								}
								SBXMLSAMLCore.TElSAMLElement element = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
								(element as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
								(element as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
								(element as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
								person.Extensions.Add(element);
							}
						}
						index++;
					} while (index != lastIndex);
				}
				// The contact person is added once whenever contactPerson is non-empty, even if no
				// entry matched a known key.
				entity.ContactPersons.Add(person);
			}
			// Signature settings apply only when the metadata handler is a signature handler.
			// sigAfterIssuer is always copied, and it defaults to true from the constructor.
			if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			{
				string canon = canonicalizationMethod;
				int canonLength;
				if (canon != null)
					canonLength = canon.Length;
				else
				{
					canonLength = 0;
				}
				if (canonLength > 0)
					(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(canonicalizationMethod);
				(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = sigAfterIssuer;
				string sigMethod = signatureMethod;
				int sigMethodLength;
				if (sigMethod != null)
					sigMethodLength = sigMethod.Length;
				else
				{
					sigMethodLength = 0;
				}
				if (sigMethodLength > 0)
					(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureMethod);
				string digest = digestMethod;
				int digestLength;
				if (digest != null)
					digestLength = digest.Length;
				else
				{
					digestLength = 0;
				}
				if (digestLength > 0)
					(metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(digestMethod);
			}
			// The owner receives the serialized metadata as UTF-8 text converted to an editable
			// array, and may change it.
			if (owner != null)
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				byte[] data;
				object streamObject;
				try
				{
					metadata.SaveToStream(stream);
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					streamObject = stream;
					zE.J(ref streamObject);
					stream = (System.IO.MemoryStream)streamObject;
				}
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else
					connectionId = -1L;
				string[] lines = zE.Gc(SBStrUtils.__Global.UTF8ToStr(data));
				owner.FireMetadataRequest(connectionId, lines);
				data = SBStrUtils.__Global.StrToUTF8(zE.GA(lines));
				byte[] dataCopy = data;
				int dataLength;
				if (data != null)
					dataLength = ((System.Array)dataCopy).Length;
				else
				{
					dataLength = 0;
				}
				// Non-empty edited text is loaded back into metadata and handled is set to false.
				// Empty text, or a load that throws, sets handled to true instead.
				if (dataLength > 0)
				{
					stream = new System.IO.MemoryStream();
					try
					{
						try
						{
							SBStreams.__Global.StreamWrite(stream, data);
							// The stream is rewound after writing so that LoadFromStream reads
							// from the start.
							SBStreams.__Global.SetStreamPosition(stream, 0L);
							metadata.LoadFromStream(stream);
							handled = false;
						}
						catch (Exception)
						{
							handled = true;
						}
					}
					finally
					{
						streamObject = stream;
						zE.J(ref streamObject);
						stream = (System.IO.MemoryStream)streamObject;
					}
				}
				else
					handled = true;
			}
		}

		protected void HandleBindingXMLPrepared(object sender, bool outgoing, string assertionId, ref string xml)
		{
			if (owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else
					connectionId = -1L;
				// Direction is 1 for outgoing XML and 2 for incoming. The owner may replace xml,
				// and the replacement is what the server continues with.
				int direction;
				if (outgoing)
					direction = 1;
				else
					direction = 2;
				string[] xmlRef = zE.Gc(xml);
				owner.FireAssertionCreated(connectionId, direction, assertionId, xmlRef);
				xml = zE.GA(xmlRef);
			}
		}

		protected void HandleBindingXMLReceived(object sender, bool outgoing, ref string xml)
		{
			if (owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else
					connectionId = -1L;
				// Uses the same direction coding as HandleBindingXMLPrepared, and the owner may
				// likewise replace the received XML.
				int direction;
				if (outgoing)
					direction = 1;
				else
					direction = 2;
				string[] xmlRef = zE.Gc(xml);
				owner.FireAssertionReceived(connectionId, direction, xmlRef);
				xml = zE.GA(xmlRef);
			}
		}

		protected void HandleVerifyCredentials(object sender, string login, string password, string domain, ref bool valid)
		{
			if (owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else
					connectionId = -1L;
				// The library's valid flag goes in as the starting value. Whatever the owner
				// leaves in the array becomes the result.
				bool[] validRef = zE.GP(valid);
				owner.FireVerifyCredentials(connectionId, login, password, domain, validRef);
				valid = zE.GQ(validRef);
			}
		}

		protected void HandleListeningStarted(object sender, string host, int port)
		{
			if (owner != null)
				owner.FireNotification("ListeningStarted", host + ":" + zE.Gi(port));
		}

		protected void HandleListeningStopped(object sender, string host, int port)
		{
			if (owner != null)
				owner.FireNotification("ListeningStopped", host + ":" + zE.Gi(port));
		}

		protected void HandleException(object sender, Exception error)
		{
			if (owner != null)
			{
				// Picks the code from a TCP server error, then from a SecureBlackbox error, and
				// otherwise uses 425721857.
				int errorCode;
				if (error is SBTCPServer.EElTCPServerError)
					errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
				else
					if (error is SBBaseClasses.ESecureBlackboxError)
					errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else
					errorCode = 425721857;
				owner.FireError(errorCode, error.Message);
			}
			// Runs whether or not an owner is attached.
			Qys.V(error, 425721857, "Server listener error");
		}

		/// <summary>
		/// Copies each holder's current certificate to the server. JK, Jn and IH call it so that
		/// saved metadata and a started server use the latest assignments.
		/// </summary>
		protected void ApplyCertificates()
		{
			if (signingCertHolder != null)
				server.SigningCertificate = signingCertHolder.A;
			if (encryptionCertHolder != null)
				server.EncryptionCertificate = encryptionCertHolder.A;
			if (metaSigningCertHolder != null)
				server.MetaSigningCertificate = metaSigningCertHolder.A;
			if (confirmationCertHolder != null)
				server.ConfirmationCertificate = confirmationCertHolder.A;
		}

		/// <summary>
		/// These accessors read or write server directly, so changes reach it immediately.
		/// Field-backed accessors below take effect only at start or when metadata is prepared.
		/// </summary>
		public bool H()
		{
			return server.Active;
		}

		public string S()
		{
			return server.Host;
		}

		public void J(string value)
		{
			server.Host = value;
		}

		public string U()
		{
			return server.URL;
		}

		public void x(string value)
		{
			server.URL = value;
		}

		public int M()
		{
			return server.Port;
		}

		public void b(int value)
		{
			server.Port = value;
		}

		/// <summary>
		/// When offlineMode is true, IH configures the server fully but never activates it.
		/// </summary>
		public bool W()
		{
			return offlineMode;
		}

		public void C(bool value)
		{
			offlineMode = value;
		}

		public QnT x()
		{
			return serverCerts;
		}

		/// <summary>
		/// Assigning the list already returned does nothing. Otherwise the owned list receives
		/// value and becomes what the getter returns. null empties the list and makes the getter
		/// return null.
		/// </summary>
		public void Q(QnT value)
		{
			if (value != serverCerts && value != serverCertList)
				if (value != null)
				{
					serverCertList.ku((zm)value);
					serverCerts = serverCertList;
				}
				else
				{
					serverCertList.Clear();
					serverCerts = null;
				}
		}

		public QnT Y()
		{
			return signingCerts;
		}

		/// <summary>
		/// Follows the same rules as Q, using the signing list.
		/// </summary>
		public void d(QnT value)
		{
			if (value != signingCerts && value != signingCertList)
				if (value != null)
				{
					signingCertList.ku((zm)value);
					signingCerts = signingCertList;
				}
				else
				{
					signingCertList.Clear();
					signingCerts = null;
				}
		}

		public Qnc V()
		{
			return signingCert;
		}

		/// <summary>
		/// A non-null value is loaded into signingCertHolder, and the getter then returns the
		/// holder. null calls Invalidate on the holder's certificate and returns null from then on;
		/// ApplyCertificates still pushes the holder's A.
		/// </summary>
		public void p(Qnc value)
		{
			if (value != signingCert)
				if (value != null)
				{
					signingCertHolder.ko((zs)value);
					signingCert = signingCertHolder;
				}
				else
				{
					if (signingCertHolder.A != null)
						signingCertHolder.A.Invalidate();
					signingCert = null;
				}
		}

		public Qnc l()
		{
			return encryptionCert;
		}

		/// <summary>
		/// Follows the same holder rules as p, for the encryption certificate.
		/// </summary>
		public void M(Qnc value)
		{
			if (value != encryptionCert)
				if (value != null)
				{
					encryptionCertHolder.ko((zs)value);
					encryptionCert = encryptionCertHolder;
				}
				else
				{
					if (encryptionCertHolder.A != null)
						encryptionCertHolder.A.Invalidate();
					encryptionCert = null;
				}
		}

		public Qnc Q()
		{
			return metaSigningCert;
		}

		/// <summary>
		/// Follows the same holder rules as p, for the metadata signing certificate.
		/// </summary>
		public void g(Qnc value)
		{
			if (value != metaSigningCert)
				if (value != null)
				{
					metaSigningCertHolder.ko((zs)value);
					metaSigningCert = metaSigningCertHolder;
				}
				else
				{
					if (metaSigningCertHolder.A != null)
						metaSigningCertHolder.A.Invalidate();
					metaSigningCert = null;
				}
		}

		public string Z()
		{
			return server.MetadataURL;
		}

		public void K(string value)
		{
			server.MetadataURL = value;
		}

		public bool NO()
		{
			return server.SignMetadata;
		}

		public void U(bool value)
		{
			server.SignMetadata = value;
		}

		public string NN()
		{
			return server.SingleSignOnService;
		}

		public void n(string value)
		{
			server.SingleSignOnService = value;
		}

		public string NI()
		{
			return server.SingleLogoutService;
		}

		public void O(string value)
		{
			server.SingleLogoutService = value;
		}

		public string NH()
		{
			return server.ArtifactResolutionService;
		}

		public void f(string value)
		{
			server.ArtifactResolutionService = value;
		}

		public string NS()
		{
			return server.AttributeQueryService;
		}

		public void JS(string value)
		{
			server.AttributeQueryService = value;
		}

		public bool NU()
		{
			return server.SignResponse;
		}

		public void JJ(bool value)
		{
			server.SignResponse = value;
		}

		public bool Nr()
		{
			return server.SignAssertions;
		}

		public void JA(bool value)
		{
			server.SignAssertions = value;
		}

		public bool NF()
		{
			return server.EncryptAssertions;
		}

		public void Jx(bool value)
		{
			server.EncryptAssertions = value;
		}

		public bool Ne()
		{
			return server.AllowIDPSSO;
		}

		public void Jb(bool value)
		{
			server.AllowIDPSSO = value;
		}

		public string NT()
		{
			return Qar.Is(server.SingleLogoutServiceBindings);
		}

		public void Jw(string value)
		{
			server.SingleLogoutServiceBindings = Qar.Ih(value);
		}

		public string NA()
		{
			return Qar.Is(server.SingleSignOnServiceBindings);
		}

		public void JC(string value)
		{
			server.SingleSignOnServiceBindings = Qar.Ih(value);
		}

		public int NM()
		{
			return Qar.IP(server.PreferredSingleSignOnResponseBinding);
		}

		public void JL(int value)
		{
			server.PreferredSingleSignOnResponseBinding = Qar.Ie(value);
		}

		public int NW()
		{
			return Qar.IP(server.PreferredSingleLogoutResponseBinding);
		}

		public void Jr(int value)
		{
			server.PreferredSingleLogoutResponseBinding = Qar.Ie(value);
		}

		public string Nx()
		{
			return server.IDPSSOPage;
		}

		public void Jy(string value)
		{
			server.IDPSSOPage = value;
		}

		public string NP()
		{
			return server.AuthFormTemplate;
		}

		public void JQ(string value)
		{
			server.AuthFormTemplate = value;
		}

		public int Nc()
		{
			return server.LoginAttemptsLimit;
		}

		public void Jv(int value)
		{
			server.LoginAttemptsLimit = value;
		}

		public int Nk()
		{
			return clientAuthMode;
		}

		/// <summary>
		/// Takes effect at the next IH call (0 off, 1 request, other values require).
		/// </summary>
		public void Jd(int value)
		{
			clientAuthMode = value;
		}

		public string Nj()
		{
			return canonicalizationMethod;
		}

		/// <summary>
		/// Applied only when metadata is next prepared.
		/// </summary>
		public void JI(string value)
		{
			canonicalizationMethod = value;
		}

		public string NY()
		{
			return digestMethod;
		}

		public void Jp(string value)
		{
			digestMethod = value;
		}

		public string NV()
		{
			return signatureMethod;
		}

		public void JM(string value)
		{
			signatureMethod = value;
		}

		public string NG()
		{
			return server.IDPSSOPageContent;
		}

		public void Jg(string value)
		{
			server.IDPSSOPageContent = value;
		}

		public int Nl()
		{
			return errorOrigin;
		}

		/// <summary>
		/// The next SSL error overwrites errorOrigin and errorSeverity regardless of values set
		/// here.
		/// </summary>
		public void Jh(int value)
		{
			errorOrigin = value;
		}

		public int ND()
		{
			return errorSeverity;
		}

		public void Je(int value)
		{
			errorSeverity = value;
		}

		public Db NB()
		{
			return socketSettings;
		}

		public zQ NQ()
		{
			return tlsSettings;
		}

		public QOQ NZ()
		{
			return additionalSettings;
		}

		/// <summary>
		/// Looks up a configuration value by name. Names not listed here go to base.km. BoundPort
		/// can be read here, but z has no branch for it, so setting BoundPort falls through to
		/// base.z.
		/// </summary>
		protected override string km(string name)
		{
			if (zE.K(name, "AssertionsOneTimeUse"))
				return Ly().LB(server.AssertionsOneTimeUse);
			else
				if (zE.K(name, "ServerName"))
				return Ly().LB(server.ServerName);
			else
				if (zE.K(name, "MaxIssueInstantTimeDiff"))
				return Ly().LB(server.MaxIssueInstantTimeDiff);
			else
				if (zE.K(name, "AssertionsTTL"))
				return Ly().LB(server.AssertionsTTL);
			else
				if (zE.K(name, "DefaultPassiveAuthnContextClassRef"))
				return Ly().LB(server.DefaultPassiveAuthnContextClassRef);
			else
				if (zE.K(name, "SubjectConfirmationMethod"))
				return Ly().LB(server.SubjectConfirmationMethod);
			else
				if (zE.K(name, "DefaultNameIDPolicyFormat"))
				return Ly().LB(server.DefaultNameIDPolicyFormat);
			else
				if (zE.K(name, "NotBeforeTimeout"))
				return Ly().LB(server.NotBeforeTimeout);
			else
				if (zE.K(name, "PortRangeFrom"))
				return Ly().LB(server.PortRangeFrom);
			else
				if (zE.K(name, "PortRangeTo"))
				return Ly().LB(server.PortRangeTo);
			else
				if (zE.K(name, "BoundPort"))
				return Ly().LB(server.BoundPort);
			else
				if (zE.K(name, "SessionTTL"))
				return Ly().LB(server.SessionTTL);
			else
				if (zE.K(name, "SessionTimeout"))
				return Ly().LB(server.SessionTimeout);
			else
				if (zE.K(name, "HandshakeTimeout"))
				return Ly().LB(server.HandshakeTimeout);
			else
				if (zE.K(name, "TempPath"))
				return Ly().LB(tempPath);
			else
				if (zE.K(name, "DualStack"))
				return Ly().LB(dualStack);
			else
				if (zE.K(name, "OrganizationName"))
				return Ly().LB(organizationName);
			else
				if (zE.K(name, "OrganizationDisplayName"))
				return Ly().LB(organizationDisplayName);
			else
				if (zE.K(name, "OrganizationURL"))
				return Ly().LB(organizationURL);
			else
				if (zE.K(name, "OrganizationLang"))
				return Ly().LB(organizationLang);
			else
				if (zE.K(name, "ContactPerson"))
				return Ly().LB(contactPerson);
			else
				if (zE.K(name, "SigAfterIssuer"))
				return Ly().LB(sigAfterIssuer);
			else
				return base.km(name);
		}

		/// <summary>
		/// Server-backed names change the live server at once. TempPath, DualStack and the
		/// organization fields only update fields, read later by IH or by metadata preparation.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (zE.K(name, "AssertionsOneTimeUse"))
				server.AssertionsOneTimeUse = Ly().S(value);
			else
				if (zE.K(name, "ServerName"))
				server.ServerName = Ly().R(value);
			else
				if (zE.K(name, "MaxIssueInstantTimeDiff"))
				server.MaxIssueInstantTimeDiff = Ly().M(value);
			else
				if (zE.K(name, "AssertionsTTL"))
				server.AssertionsTTL = Ly().M(value);
			else
				if (zE.K(name, "DefaultPassiveAuthnContextClassRef"))
				server.DefaultPassiveAuthnContextClassRef = Ly().R(value);
			else
				if (zE.K(name, "SubjectConfirmationMethod"))
				server.SubjectConfirmationMethod = Ly().R(value);
			else
				if (zE.K(name, "DefaultNameIDPolicyFormat"))
				server.DefaultNameIDPolicyFormat = Ly().R(value);
			else
				if (zE.K(name, "NotBeforeTimeout"))
				server.NotBeforeTimeout = Ly().M(value);
			else
				if (zE.K(name, "PortRangeFrom"))
				server.PortRangeFrom = Ly().M(value);
			else
				if (zE.K(name, "PortRangeTo"))
				server.PortRangeTo = Ly().M(value);
			else
				if (zE.K(name, "SessionTTL"))
				server.SessionTTL = Ly().M(value);
			else
				if (zE.K(name, "SessionTimeout"))
				server.SessionTimeout = Ly().M(value);
			else
				if (zE.K(name, "HandshakeTimeout"))
				server.HandshakeTimeout = Ly().M(value);
			else
				if (zE.K(name, "TempPath"))
				tempPath = Ly().R(value);
			else
				if (zE.K(name, "DualStack"))
				dualStack = Ly().S(value);
			else
				if (zE.K(name, "OrganizationName"))
				organizationName = Ly().R(value);
			else
				if (zE.K(name, "OrganizationDisplayName"))
				organizationDisplayName = Ly().R(value);
			else
				if (zE.K(name, "OrganizationURL"))
				organizationURL = Ly().R(value);
			else
				if (zE.K(name, "OrganizationLang"))
				organizationLang = Ly().R(value);
			else
				if (zE.K(name, "ContactPerson"))
				contactPerson = Ly().R(value);
			else
				if (zE.K(name, "SigAfterIssuer"))
				sigAfterIssuer = Ly().S(value);
			else
				base.z(name, value);
		}

		/// <summary>
		/// Order matters here. SAML support is initialized and the in-memory collaborators are
		/// created before the server so they can be attached to it. Then every handler is
		/// subscribed; session create and destroy share HandleSessionEvent. Each holder starts as
		/// its own public reference.
		/// </summary>
		public Qaw(object owner, object context) : base(owner, context)
		{
			if (owner is QaG)
				this.owner = (QaG)owner;
			SBXMLSAMLCore.__Global.Initialize();
			offlineMode = false;
			tempPath = "";
			dualStack = false;
			errorSeverity = 1;
			sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
			artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
			serverCertList = new QnT();
			serverCerts = serverCertList;
			serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			signingCertList = new QnT();
			signingCerts = signingCertList;
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			signingCertHolder = new Qnc();
			signingCert = signingCertHolder;
			encryptionCertHolder = new Qnc();
			encryptionCert = encryptionCertHolder;
			metaSigningCertHolder = new Qnc();
			metaSigningCert = metaSigningCertHolder;
			confirmationCertHolder = new Qnc();
			confirmationCert = confirmationCertHolder;
			canonicalizationMethod = "";
			sigAfterIssuer = true;
			signatureMethod = "";
			digestMethod = "";
			server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
			server.SessionManager = sessionManager;
			server.AuthSource = authSource;
			server.ArtifactStorage = artifactStorage;
			server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(this.HandleAccept);
			server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(this.HandleConnect);
			server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(this.HandleDisconnect);
			server.OnSSLError += new SBUtils.TSBErrorEvent(this.HandleSSLError);
			server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSessionEvent);
			server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSessionEvent);
			server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(this.HandleMetadataPrepared);
			server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(this.HandleBindingXMLPrepared);
			server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(this.HandleBindingXMLReceived);
			server.OnVerifyCredentials += new SBXMLSAMLCommon.TSBSAMLVerifyCredentialsEvent(this.HandleVerifyCredentials);
			server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(this.HandleListeningStarted);
			server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(this.HandleListeningStopped);
			server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(this.HandleException);
			socketSettings = new Db();
			tlsSettings = new Dx();
			additionalSettings = new QOQ();
			QOy.f().Q();
		}

		/// <summary>
		/// Passes each owned object through zE.J, stores the result back, and finally calls
		/// base.Lu.
		/// </summary>
		public override void Lu()
		{
			object obj = server;
			zE.J(ref obj);
			server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer)obj;
			obj = sessionManager;
			zE.J(ref obj);
			sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)obj;
			obj = artifactStorage;
			zE.J(ref obj);
			artifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage)obj;
			obj = serverCertStorage;
			zE.J(ref obj);
			serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = serverCertList;
			zE.J(ref obj);
			serverCertList = (QnT)obj;
			obj = signingCertStorage;
			zE.J(ref obj);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = signingCertList;
			zE.J(ref obj);
			signingCertList = (QnT)obj;
			obj = signingCertHolder;
			zE.J(ref obj);
			signingCertHolder = (Qnc)obj;
			obj = encryptionCertHolder;
			zE.J(ref obj);
			encryptionCertHolder = (Qnc)obj;
			obj = metaSigningCertHolder;
			zE.J(ref obj);
			metaSigningCertHolder = (Qnc)obj;
			obj = confirmationCertHolder;
			zE.J(ref obj);
			confirmationCertHolder = (Qnc)obj;
			obj = authSource;
			zE.J(ref obj);
			authSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource)obj;
			obj = socketSettings;
			zE.J(ref obj);
			socketSettings = (Db)obj;
			obj = tlsSettings;
			zE.J(ref obj);
			tlsSettings = (Dx)obj;
			obj = additionalSettings;
			zE.J(ref obj);
			additionalSettings = (QOQ)obj;
			base.Lu();
		}

		/// <summary>
		/// Certificates are applied first so the saved metadata reflects the current assignments. A
		/// failure goes to Qys.H with a message instead of escaping here.
		/// </summary>
		public void JK(string fileName)
		{
			Qaw self = this;
			try
			{
				self.ApplyCertificates();
				server.SaveMetadata(fileName);
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Failed to save the SAMP SP metadata to a file");
			}
		}

		/// <summary>
		/// Registers the service provider described by the metadata file and returns the server's
		/// index for it, which JT and b take. On failure info is passed to zE.J and the exception
		/// is rethrown.
		/// </summary>
		public int JU(string fileName)
		{
			SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
			try
			{
				info.LoadMetadata(fileName);
				return server.AddServiceProvider(info);
			}
			catch (Exception)
			{
				object obj = info;
				zE.J(ref obj);
				info = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo)obj;
				throw;
			}
		}

		/// <summary>
		/// Same as JK, but writes the metadata to a stream.
		/// </summary>
		public void Jn(Stream stream)
		{
			Qaw self = this;
			try
			{
				self.ApplyCertificates();
				server.SaveMetadata(stream);
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Failed to save the SAMP SP metadata to a file");
			}
		}

		public void JT(int index)
		{
			server.RemoveServiceProvider(index);
		}

		/// <summary>
		/// Builds an IdP-initiated SSO link to the service provider at spIndex and returns its
		/// index for JO. On failure the link is passed to zE.J and the exception is rethrown.
		/// </summary>
		public int b(int spIndex, string url, string relayState)
		{
			SBSAMLIdentityProvider.TElSAMLIdPSSOLink link = new SBSAMLIdentityProvider.TElSAMLIdPSSOLink();
			try
			{
				link.URL = url;
				link.RelayState = relayState;
				link.SPIndex = spIndex;
				return server.AddIdPSSOLink(link);
			}
			catch (Exception)
			{
				object obj = link;
				zE.J(ref obj);
				link = (SBSAMLIdentityProvider.TElSAMLIdPSSOLink)obj;
				throw;
			}
		}

		public void JO(int index)
		{
			server.RemoveIdPSSOLink(index);
		}

		/// <summary>
		/// Delegates to t with an empty email, so no email identifier is stored.
		/// </summary>
		public void O(string login, string password)
		{
			Qaw self = this;
			self.t(login, "", password);
		}

		/// <summary>
		/// The email is recorded as the user's identifier in the email NameID format only when it
		/// is non-empty.
		/// </summary>
		public void t(string login, string email, string password)
		{
			authSource.Add(login, password);
			string emailValue = email;
			int emailLength;
			if (emailValue != null)
				emailLength = emailValue.Length;
			else
			{
				emailLength = 0;
			}
			if (emailLength > 0)
				authSource.SetIdentifier(login, "urn:oasis:names:tc:SAML:2.0:nameid-format:email", email);
		}

		public void Jf(string login)
		{
			authSource.Remove(login);
		}

		public void IO()
		{
			authSource.Clear();
		}

		/// <summary>
		/// Returns "" for any name not listed, and b ignores such names.
		/// </summary>
		public string Jz(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
				return contactPerson;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
				return organizationName;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
				return organizationDisplayName;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
				return organizationURL;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
				return organizationLang;
			else
				return "";
		}

		public void b(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
				contactPerson = value;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
				organizationName = value;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
				organizationDisplayName = value;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
				organizationURL = value;
			else
				if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
				organizationLang = value;
		}

		/// <summary>
		/// Processes one raw request through the server, with no listener involved, after the hook
		/// l has seen the server.
		/// </summary>
		public byte[] AS(byte[] request)
		{
			Qaw self = this;
			byte[] response = null;
			self.l(0, "SAMLSPServer.BeforeProcessGenericRequest.SAMLSPServer", server);
			server.ProcessGenericRequest(request, ref response);
			return zE.GT(response);
		}

		/// <summary>
		/// Starts the server. Steps run in this order: check the active state, apply TLS and socket
		/// settings, load non-empty certificate lists into storages, push certificates, set client
		/// authentication, call the hook, then activate unless offline. For example, clientAuthMode
		/// 2 enables client authentication with alRequireCert.
		/// </summary>
		public void IH()
		{
			Qaw self = this;
			if (server.Active)
				zE.R(1048579, "The server is already in active state");
			tlsSettings.V(server);
			server.UseIPv6 = socketSettings.GQ();
			server.SocketSettings.DualStack = dualStack;
			// A storage is attached only when its list has entries, so an empty list leaves the
			// server's storage property unchanged.
			if (serverCertList != null && serverCertList.K() > 0)
			{
				QOf.R(serverCertList, serverCertStorage, true);
				server.CertStorage = serverCertStorage;
			}
			if (signingCertList != null && signingCertList.K() > 0)
			{
				QOf.R(signingCertList, signingCertStorage, true);
				server.SigningCertStorage = signingCertStorage;
			}
			self.ApplyCertificates();
			if (clientAuthMode == 0)
				server.ClientAuthentication = false;
			else
			{
				server.ClientAuthentication = true;
				if (clientAuthMode == 1)
					server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				else
					server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
			}
			self.l(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", server);
			if (!offlineMode)
			{
				try
				{
					server.Active = true;
				}
				catch (Exception ex)
				{
					Qys.H(ex, "Failed to start the server");
				}
			}
		}

		/// <summary>
		/// The storages are cleared in finally even if stopping fails or the server was not active,
		/// and the next IH reloads them from the lists.
		/// </summary>
		public void IS()
		{
			try
			{
				if (server.Active)
				{
					try
					{
						server.Active = false;
					}
					catch (Exception ex)
					{
						Qys.H(ex, "Failed to stop the server");
					}
				}
			}
			finally
			{
				serverCertStorage.Clear();
				signingCertStorage.Clear();
			}
		}

		/// <summary>
		/// Every Qaw returns the same shared ff instance.
		/// </summary>
		public override zp.GL Ly()
		{
			return Qaw.ff.Instance;
		}

		/// <summary>
		/// A single shared instance is built by the static constructor. kF creates a new Qaw for a
		/// given owner and context, and Lr reports Qaw as the created type.
		/// </summary>
		public class ff : QyD.Gi
		{
			internal static readonly Qaw.ff Instance;

			public ff()
			{
			}

			public override Type Lr()
			{
				return typeof(Qaw);
			}

			static ff()
			{
				Instance = new Qaw.ff();
			}

			public override object kF(object owner, object context)
			{
				return new Qaw(owner, context);
			}

			public override void Lz()
			{
				base.Lz();
			}

			public override void IF()
			{
				base.IF();
			}
		}
	}
}
