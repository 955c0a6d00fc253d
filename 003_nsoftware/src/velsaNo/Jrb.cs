/*
 * Builds outgoing SAML protocol messages, either requests or responses, from settings objects and
 * collections held in fields. It then serializes them with optional signing, encryption and a
 * transport binding. Pr picks a content type, creates the matching request or response element and
 * fills its body and header. Later calls such as sa, m, sg, f, s, n, q and p add assertions,
 * attributes, statements, conditions, IDP entries and subject confirmations to the shared
 * collections. PA, PX, sW and si need Pr first: each one refreshes the element through
 * UpdateDocument, renders it into an XML DOM document, and writes plain XML or the output of
 * ApplyBinding.
 */
using System;
using System.Collections;

namespace velsaNo
{
	/// <summary>
	/// Each settings collection is held twice: once as the owned instance and once as a Ref field.
	/// The Ref field either points at that instance or is null, and the getters return the Ref
	/// field, so a caller can see null after assigning a value that was rejected.
	/// </summary>
	public class Jrb : JMM
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is a JMN; otherwise it stays null.
		/// </summary>
		protected JMN ownerComponent;
		/// <summary>
		/// Pr passes both request and response through aT.j and then builds one of them. Whichever
		/// is non-null decides which header filler runs and which Save method ApplyBinding calls.
		/// </summary>
		protected SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
		protected SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
		/// <summary>
		/// Pr recreates this as a TElSAMLEncryptionHandler. SetupEncryption casts it back to that
		/// type, and the fill methods pass it to every settings object that writes elements.
		/// </summary>
		protected SBXMLSAMLCore.TElSAMLSecurityHandler securityHandler;
		/// <summary>
		/// Live assertion list of the current Response, or of the Evidence of an
		/// AuthzDecisionQuery. When it is null, sa throws and sf reports 0.
		/// </summary>
		protected ArrayList documentAssertions;
		/// <summary>
		/// Every assertion that sa created, top-level and nested, in creation order. Its indexes
		/// are what sa returns, and a parent index from assertionSettings.JT() refers to them.
		/// </summary>
		protected ArrayList addedAssertions;
		protected JMP signer;
		/// <summary>
		/// Holds one JMP for each signed assertion built by FillAssertion. Pr and xC empty it.
		/// </summary>
		protected ArrayList assertionSigners;
		protected Jrl messageSettings;
		protected JMs conditions;
		protected JMs conditionsRef;
		protected JrX statements;
		protected JrX statementsRef;
		protected JMe subjectConfirmations;
		protected JMe subjectConfirmationsRef;
		protected JMd idpEntries;
		protected JMd idpEntriesRef;
		/// <summary>
		/// Replaced by t rather than changed in place; it is null until an accepted certificate is
		/// assigned.
		/// </summary>
		protected JJP signingCertificate;
		protected JJN signingChain;
		protected JJN signingChainRef;
		protected Jrs manageNameID;
		protected Jrk assertionSettings;
		/// <summary>
		/// For content type 1 this is split by JPl.R, and each piece becomes one AssertionIDRef
		/// element.
		/// </summary>
		protected string assertionIDRefs;
		protected JrT logoutRequest;
		protected Jre authnQuery;
		protected string resolveArtifact;
		protected JrV nameIDMapping;
		protected Jrc authzDecisionQuery;
		protected Jrd artifactSettings;
		protected Tr bindingKey;
		protected JrH responseSettings;
		protected JrP authnRequest;
		protected Jrq bindingSettings;
		protected Jro attributes;
		protected Jro attributesRef;
		protected JJP encryptionCertificate;
		protected string protocolPrefix;
		protected string assertionPrefix;
		/// <summary>
		/// Content type 12 forces this to true in Pr. PA and PX copy it onto a
		/// TElSAMLResponseElement at save time.
		/// </summary>
		protected bool bodyOnly;
		/// <summary>
		/// When non-empty, this overrides the key-data list that SetupSignatureHandler derives from
		/// flag bits.
		/// </summary>
		protected string keyDataElements;

		/// <summary>
		/// Restores defaults without replacing the containers: collections are cleared, settings
		/// objects are reset in place, and the encryption certificate, signing certificate and
		/// binding key go through their setters with null. The handler, request and response each
		/// pass through aT.j. Both the constructor and xN call this.
		/// </summary>
		private void ResetState()
		{
			messageSettings.L();
			conditions.Clear();
			statements.Clear();
			subjectConfirmations.Clear();
			idpEntries.Clear();
			attributes.Clear();
			signingChain.Clear();
			signer.I();
			assertionSigners.Clear();
			addedAssertions.Clear();
			manageNameID.f();
			logoutRequest.U();
			authnQuery.L();
			assertionSettings.L();
			nameIDMapping.e();
			authzDecisionQuery.L();
			artifactSettings.f();
			responseSettings.f();
			authnRequest.f();
			bindingSettings.K();
			PP(null);
			t(null);
			G(null);
			object o = securityHandler;
			aT.j(ref o);
			securityHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)o;
			o = request;
			aT.j(ref o);
			request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)o;
			o = response;
			aT.j(ref o);
			response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)o;
			assertionIDRefs = "";
			resolveArtifact = "";
			gas = "";
			assertionPrefix = "";
			protocolPrefix = "";
			bodyOnly = false;
			keyDataElements = "";
		}

		/// <summary>
		/// Guards the save paths: a document exists only once Pr has assigned a request or a
		/// response.
		/// </summary>
		protected void CheckDocumentCreated()
		{
			if ((request == null) && (response == null))
				throw new aY(30408711, "New document is not created");
		}

		/// <summary>
		/// Consent, destination and version are copied from messageSettings. ID and IssueInstant
		/// come from messageSettings unless aT.a holds for the stored value. In that case a
		/// generated ID or the current UTC time is used and handed back through Jd or a.
		/// </summary>
		protected void FillRequestHeader(SBXMLSAMLProtocol.TElSAMLRequestAbstractType target)
		{
			target.Consent = messageSettings.JJ();
			target.Destination = messageSettings.JS();
			target.Version = messageSettings.JL();
			if (aT.a(messageSettings.JI()))
			{
				target.ID = SBXMLSAMLCore.__Global.GenerateID();
				messageSettings.Jd(target.ID);
			}
			else
				target.ID = messageSettings.JI();
			if (aT.a(messageSettings.z()))
			{
				target.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
				messageSettings.a(aT.U(target.IssueInstant));
			}
			else
				target.IssueInstant = aT.e(messageSettings.z());
			// An existing Issuer element is reused, and messageSettings.JT() writes into it with
			// the security handler.
			if (target.Issuer == null)
				target.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
			messageSettings.JT().q((SBXMLSAMLCore.TElSAMLID)target.Issuer, securityHandler);
			// messageSettings.c() decides signing for the whole message. The handler comes from
			// signer, which SetupSigner prepared earlier in the same UpdateDocument or Pr call.
			target.Signed = messageSettings.c();
			if (messageSettings.c())
				target.Handler = signer.f;
			else
				target.Handler = null;
		}

		/// <summary>
		/// Same steps as FillRequestHeader, plus InResponseTo from messageSettings.JK(). Keep the
		/// two in step when changing header rules.
		/// </summary>
		protected void FillResponseHeader(SBXMLSAMLProtocol.TElSAMLStatusResponseType target)
		{
			target.Consent = messageSettings.JJ();
			target.Destination = messageSettings.JS();
			target.Version = messageSettings.JL();
			target.InResponseTo = messageSettings.JK();
			if (aT.a(messageSettings.JI()))
			{
				target.ID = SBXMLSAMLCore.__Global.GenerateID();
				messageSettings.Jd(target.ID);
			}
			else
				target.ID = messageSettings.JI();
			if (aT.a(messageSettings.z()))
			{
				target.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
				messageSettings.a(aT.U(target.IssueInstant));
			}
			else
				target.IssueInstant = aT.e(messageSettings.z());
			if (target.Issuer == null)
				target.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
			messageSettings.JT().q((SBXMLSAMLCore.TElSAMLID)target.Issuer, securityHandler);
			target.Signed = messageSettings.c();
			if (messageSettings.c())
				target.Handler = signer.f;
			else
				target.Handler = null;
		}

		/// <summary>
		/// Rebuilds subject from scratch. It is cleared first, and NameID is written only when
		/// nameID.M() is false; otherwise the ID is set to null. Then one SubjectConfirmation is
		/// appended for each entry of confirmations, in order, and each entry is treated as a Jrr.
		/// </summary>
		protected void FillSubject(JrN nameID, ac confirmations, SBXMLSAMLCore.TElSAMLSubjectElement subject)
		{
			subject.Clear();
			if (!nameID.M())
			{
				if (subject.ID == null)
					subject.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
				nameID.q(subject.ID, securityHandler);
			}
			else
				subject.ID = null;
			int count = confirmations.get_Count();
			for (int index = 0; index < count; index++)
			{
				int added = subject.AddSubjectConfirmation();
				SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation = subject[added];
				(confirmations.c(index) as Jrr).o(confirmation, securityHandler);
			}
		}

		/// <summary>
		/// Fills one assertion element from assertionSettings and the shared conditions,
		/// statements, subject confirmations and attributes. An issuer is required
		/// (assertionSettings.Jb().M() false) or aY is thrown. Subject and conditions are simply
		/// left out when empty.
		/// </summary>
		protected void FillAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
		{
			if (aT.a(assertionSettings.JS()))
				assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
			else
				assertion.ID = assertionSettings.JS();
			if (aT.a(assertionSettings.z()))
				assertion.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
			else
				assertion.IssueInstant = aT.e(assertionSettings.z());
			// The Conditions element is created only when at least one condition is stored;
			// FillConditions then clears and fills it.
			if (conditions.get_Count() > 0)
			{
				assertion.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
				FillConditions(conditions, assertion.Conditions);
			}
			assertion.Version = assertionSettings.JL();
			assertion.Signed = assertionSettings.e();
			// Each signed assertion gets its own JMP, set up with forSigning true from the same
			// certificate, chain and flag fields as the message signer. The JMP is then kept in
			// assertionSigners.
			if (assertion.Signed)
			{
				JMP assertionSigner = new JMP();
				SetupSignatureHandler(true, assertionSigner);
				assertion.Handler = assertionSigner.f;
				assertionSigners.Add(assertionSigner);
			}
			if (!assertionSettings.Jb().M())
			{
				assertion.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
				assertionSettings.Jb().q((SBXMLSAMLCore.TElSAMLID)assertion.Issuer, securityHandler);
			}
			else
				throw new aY(30408708, "Assertion issuer is not set");
			if (!assertionSettings.JO().M())
			{
				assertion.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				FillSubject(assertionSettings.JO(), (ac)subjectConfirmations, assertion.Subject);
			}
			// Statements are added in stored order. For attribute statements (lM() == 1) the
			// element is emptied and refilled with every stored attribute whose X() equals the
			// statement's index. For example, attributes tagged 0, 2 and 0 put two attributes
			// under statement 0 and one under statement 2.
			int statementCount = statements.get_Count();
			for (int index = 0; index < statementCount; index++)
			{
				Jrf statement = statements.c(index) as Jrf;
				SBXMLSAMLCore.TElSAMLStatementAbstractType element = statement.U(securityHandler);
				assertion.AddStatement(element);
				if (statement.lM() == 1)
				{
					(element as SBXMLSAMLCore.TElSAMLAttributeStatementElement).Clear();
					int attributeCount = attributes.get_Count();
					for (int attributeIndex = 0; attributeIndex < attributeCount; attributeIndex++)
					{
						JrJ attribute = attributes.c(attributeIndex) as JrJ;
						if (attribute.X() == index)
						{
							SBXMLSAMLCore.TElSAMLAttributeElement attributeElement = new SBXMLSAMLCore.TElSAMLAttributeElement();
							attribute.f(attributeElement, securityHandler);
							(element as SBXMLSAMLCore.TElSAMLAttributeStatementElement).AddAttribute(attributeElement);
						}
					}
				}
			}
		}

		/// <summary>
		/// Conditions of type 3 and 4 do not become child elements: their U() value goes through
		/// aT.e into NotBefore or NotOnOrAfter. Every other type is added via condition.f(). When
		/// several entries share type 3 or 4, the last one wins.
		/// </summary>
		protected void FillConditions(JMs source, SBXMLSAMLCore.TElSAMLConditionsElement target)
		{
			target.Clear();
			int count = source.get_Count();
			for (int index = 0; index < count; index++)
			{
				JrM condition = source.c(index) as JrM;
				if (condition.a() == 3)
					target.NotBefore = aT.e(condition.U());
				else if (condition.a() == 4)
					target.NotOnOrAfter = aT.e(condition.U());
				else
					target.AddCondition(condition.f());
			}
		}

		/// <summary>
		/// Chooses the element from assertionSettings.c(): 0 gives an AssertionIDRef holding JI(),
		/// 1 an AssertionURIRef holding JJ(), 2 a full assertion and 3 an encrypted assertion. Any
		/// other value throws aY. For type 3 the security handler is attached before FillAssertion
		/// fills the element through the TElSAMLAssertionElement cast.
		/// </summary>
		protected SBXMLSAMLCore.TElSAMLAssertionType CreateAssertion()
		{
			SBXMLSAMLCore.TElSAMLAssertionType result;
			if (assertionSettings.c() == 0)
			{
				result = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
				(result as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value = assertionSettings.JI();
			}
			else if (assertionSettings.c() == 1)
			{
				result = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
				(result as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value = assertionSettings.JJ();
			}
			else if (assertionSettings.c() == 2)
			{
				result = new SBXMLSAMLCore.TElSAMLAssertionElement();
				FillAssertion(result as SBXMLSAMLCore.TElSAMLAssertionElement);
			}
			else if (assertionSettings.c() == 3)
			{
				result = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
				result.Handler = securityHandler;
				FillAssertion((SBXMLSAMLCore.TElSAMLAssertionElement)result);
			}
			else
				throw new aY(30408708, "Invalid assertion type");
			return result;
		}

		/// <summary>
		/// Creates or truncates the file and writes data; null or empty data leaves an empty file.
		/// FileShare.Read lets readers open the file during the write, and the finally closes the
		/// stream even when Write throws.
		/// </summary>
		protected void WriteFile(string fileName, byte[] data)
		{
			System.IO.Stream st = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			try
			{
				if ((data != null) && (data.Length != 0))
					st.Write(data, 0, data.Length);
			}
			finally
			{
				st.Close();
			}
		}

		/// <summary>
		/// Wraps the rendered document in the binding chosen by bindingSettings.Kf(): 3 is
		/// redirect, 5 is redirect carrying an artifact, 4 is POST and 1 is SOAP. Content types 11
		/// and 12 are saved as responses and all others as requests. The binding's string output is
		/// returned as UTF-8 bytes. The artifact and binding objects go through aT.j in finally
		/// whether or not saving succeeds.
		/// </summary>
		protected byte[] ApplyBinding(SBXMLCore.TElXMLDOMDocument document)
		{
			byte[] buffer = null;
			SBXMLSAMLBind.TElSAMLArtifact artifactObject = null;
			SBXMLSAMLBind.TElSAMLBinding binding = null;
			try
			{
				if ((bindingSettings.Kf() == 3) || (bindingSettings.Kf() == 5))
				{
					binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
					(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).URL = bindingSettings.Ki();
					(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = bindingSettings.KK();
					(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).ForceSign = bindingSettings.KX();
					if (!string.IsNullOrEmpty(bindingSettings.Ka()))
						(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg = bindingSettings.Ka();
					if (!string.IsNullOrEmpty(bindingSettings.Kr()))
						(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Encoding = bindingSettings.Kr();
					// The key is applied only when Kc() is set, a binding key exists and its L is
					// TElPublicKeyMaterial; otherwise KeyMaterial is not assigned.
					if (bindingSettings.Kc() && (bindingKey != null) && (bindingKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial))
						(binding as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = bindingKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial;
					// For type 5 the artifact is built from artifactSettings. SaveToBuffer runs
					// once with an empty array and size 0, then again on the array that aT.El
					// returns for that size.
					if (bindingSettings.Kf() == 5)
					{
						artifactObject = new SBXMLSAMLBind.TElSAMLArtifact();
						artifactObject.Initialize(artifactSettings.v());
						artifactObject.EndPointIndex = (ushort)artifactSettings.M();
						artifactObject.SourceID = artifactSettings.h();
						int size = 0;
						buffer = SBUtils.__Global.EmptyArray();
						artifactObject.SaveToBuffer(ref buffer, ref size);
						buffer = aT.El(buffer, size);
						artifactObject.SaveToBuffer(ref buffer, ref size);
					}
				}
				else if (bindingSettings.Kf() == 4)
				{
					binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
					(binding as SBXMLSAMLBind.TElSAMLPOSTBinding).URL = bindingSettings.Ki();
					(binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = JPl.G(bindingSettings.KL());
					(binding as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState = bindingSettings.KK();
					(binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Body = bindingSettings.KO();
					if (!string.IsNullOrEmpty(bindingSettings.KB()))
						(binding as SBXMLSAMLBind.TElSAMLPOSTBinding).FormTemplate = bindingSettings.KB();
				}
				else if (bindingSettings.Kf() == 1)
					binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
				else
					aT.Ed(30408706, "Invalid SAML binding type");
				// With the artifact binding, only the artifact buffer is saved, so document is not
				// used on that path.
				if (bindingSettings.Kf() == 5)
					return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(buffer));
				else if ((messageSettings.Jq() == 11) || (messageSettings.Jq() == 12))
					return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
				else
					return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
			}
			finally
			{
				object o;
				if (artifactObject != null)
				{
					o = artifactObject;
					aT.j(ref o);
					artifactObject = (SBXMLSAMLBind.TElSAMLArtifact)o;
				}
				if (binding != null)
				{
					o = binding;
					aT.j(ref o);
					binding = (SBXMLSAMLBind.TElSAMLBinding)o;
				}
			}
		}

		/// <summary>
		/// Prepares the message signer. forSigning follows messageSettings.c(), so for an unsigned
		/// message only the certificate, chain and key-data settings are applied.
		/// </summary>
		protected void SetupSigner()
		{
			SetupSignatureHandler(messageSettings.c(), signer);
		}

		/// <summary>
		/// Puts the encryption certificate returned by sT() on the handler, or clears it when none
		/// is set. The algorithm is resolved only when a certificate is present. JTa.w maps gat.U()
		/// into a JMw whose a and q give EncryptionMethod and KeyBits; a name it does not match
		/// goes to aT.Ed with the name in the message.
		/// </summary>
		protected void SetupEncryption()
		{
			if (encryptionCertificate != null)
				(securityHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = encryptionCertificate.sT();
			else
				(securityHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = null;
			if ((securityHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate != null)
			{
				JMw algorithm = new JMw();
				try
				{
					if (JTa.w(gat.U(), algorithm))
					{
						(securityHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).EncryptionMethod = (short)algorithm.a;
						(securityHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).KeyBits = algorithm.q;
					}
					else
						aT.Ed(1048584, "Unsupported encryption algorithm: " + gat.U());
				}
				finally
				{
					object o = algorithm;
					aT.j(ref o);
					algorithm = (JMw)o;
				}
			}
		}

		/// <summary>
		/// Configures target's signature handler from signingCertificate, signingChain and the flag
		/// word gat.VV(). The certificate is cloned into target.C rather than shared. The chain is
		/// copied into target.gau only when signingChainRef is set and the chain is non-empty.
		/// forSigning gates the algorithm and placement settings, while the key-data settings apply
		/// either way.
		/// </summary>
		protected void SetupSignatureHandler(bool forSigning, JMP target)
		{
			(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = true;
			if (signingCertificate != null)
			{
				signingCertificate.sT().Clone(target.C, true);
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = target.C;
			}
			else
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = null;
			if ((signingChainRef != null) && (signingChain.get_Count() > 0))
			{
				JfM.f(signingChain, (SBCustomCertStorage.TElCustomCertStorage)target.gau, true);
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).CertStorage = target.gau;
			}
			else
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).CertStorage = null;
			if (forSigning)
			{
				if (!string.IsNullOrEmpty(gat.M()))
					(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(gat.M());
				// An explicit signature method wins. Without one, an EC key in target.C selects
				// ecdsa-sha256, and any other key leaves the handler's method unchanged.
				if (!string.IsNullOrEmpty(gat.VS()))
					(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(gat.VS());
				else if ((target.C != null) && (target.C.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
					(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
				// A digest name without an http prefix is first mapped by JPl.R and stored back
				// through gat.j. From then on se() also returns the mapped value.
				if (!string.IsNullOrEmpty(gat.w()))
				{
					if (!SBStrUtils.__Global.StringStartsWith(gat.w(), "http", true))
						gat.j(JPl.R(gat.w(), true));
					(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(gat.w());
				}
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = (gat.VV() & 1) == 1;
				(target.f as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = (gat.VV() & 2) == 2;
			}
			// A non-empty keyDataElements string wins. Otherwise bits 4, 8, 16, 32 and 64 each add
			// a name followed by a comma; for example, flags 20 (4 + 16) give
			// IssuerSerial,SubjectName,. When none of those bits is set, target.U is not assigned.
			if (!string.IsNullOrEmpty(keyDataElements))
				target.U = keyDataElements;
			else
			{
				string elements = "";
				if ((gat.VV() & 4) == 4)
					elements += "IssuerSerial,";
				if ((gat.VV() & 8) == 8)
					elements += "SKI,";
				if ((gat.VV() & 16) == 16)
					elements += "SubjectName,";
				if ((gat.VV() & 32) == 32)
					elements += "Certificate,";
				if ((gat.VV() & 64) == 64)
					elements += "CRL,";
				if (elements.Length > 0)
					target.U = elements;
			}
		}

		protected void ClearAssertionSigners() => assertionSigners.Clear();
		public JMs j() => conditionsRef;
		/// <summary>
		/// Assigning the current Ref does nothing. An accepted value (zq.ka) has its contents
		/// copied by Ep into the owned conditions collection, which becomes the Ref again. A
		/// rejected value empties the owned collection and leaves the getter returning null. The
		/// other collection setters below follow the same pattern.
		/// </summary>
		public void L(JMs value)
		{
			if (!(value == conditionsRef))
				if (zq.ka(value))
				{
					conditions.Ep((ac)value);
					conditionsRef = conditions;
				}
				else
				{
					conditions.Clear();
					conditionsRef = null;
				}
		}
		public JrX M() => statementsRef;
		/// <summary>
		/// Same pattern as L, for statements. The statement indexes that attributes carry refer to
		/// positions in this collection.
		/// </summary>
		public void j(JrX value)
		{
			if (!(value == statementsRef))
				if (zq.ka(value))
				{
					statements.Ep((ac)value);
					statementsRef = statements;
				}
				else
				{
					statements.Clear();
					statementsRef = null;
				}
		}
		public JMe c() => subjectConfirmationsRef;
		/// <summary>
		/// Same pattern, for the subject confirmations that FillSubject writes into every subject.
		/// </summary>
		public void n(JMe value)
		{
			if (!(value == subjectConfirmationsRef))
				if (zq.ka(value))
				{
					subjectConfirmations.Ep((ac)value);
					subjectConfirmationsRef = subjectConfirmations;
				}
				else
				{
					subjectConfirmations.Clear();
					subjectConfirmationsRef = null;
				}
		}
		public JMd L() => idpEntriesRef;
		/// <summary>
		/// Same pattern, for the IDP entries that become Scoping in an AuthnRequest.
		/// </summary>
		public void M(JMd value)
		{
			if (!(value == idpEntriesRef))
				if (zq.ka(value))
				{
					idpEntries.Ep((ac)value);
					idpEntriesRef = idpEntries;
				}
				else
				{
					idpEntries.Clear();
					idpEntriesRef = null;
				}
		}
		public JJP X() => signingCertificate;
		/// <summary>
		/// The old certificate passes through aT.j. If zq.ka accepts value, a new JJP is built from
		/// it via ES, so the field never holds the caller's object; otherwise the field keeps what
		/// aT.j returned.
		/// </summary>
		public void t(JJP value)
		{
			object obj = signingCertificate;
			aT.j(ref obj);
			signingCertificate = (JJP)obj;
			if (zq.ka(value))
			{
				signingCertificate = new JJP();
				signingCertificate.ES((aw)value);
			}
		}
		public Jrs h() => manageNameID;
		public string v() => assertionIDRefs;
		public void U(string value) => assertionIDRefs = value;
		public JrT kf() => logoutRequest;
		public Jre ks() => authnQuery;
		public string ke() => resolveArtifact;
		public void e(string value) => resolveArtifact = value;
		public Jrk kP() => assertionSettings;
		public JrV ka() => nameIDMapping;
		public Jrc kU() => authzDecisionQuery;
		public Jrd kj() => artifactSettings;
		/// <summary>
		/// Same replace-and-rebuild pattern as t, for artifact settings.
		/// </summary>
		public void h(Jrd value)
		{
			object obj = artifactSettings;
			aT.j(ref obj);
			artifactSettings = (Jrd)obj;
			if (zq.ka(value))
			{
				artifactSettings = new Jrd();
				artifactSettings.ES((aw)value);
			}
		}
		public Tr kM() => bindingKey;
		/// <summary>
		/// Same replace-and-rebuild pattern as t, for the key that ApplyBinding may put on a
		/// redirect binding.
		/// </summary>
		public void G(Tr value)
		{
			object obj = bindingKey;
			aT.j(ref obj);
			bindingKey = (Tr)obj;
			if (zq.ka(value))
			{
				bindingKey = new Tr();
				bindingKey.ES((aw)value);
			}
		}
		public JrH kc() => responseSettings;
		public JrP kL() => authnRequest;
		public Jrq kX() => bindingSettings;
		public Jrl kh() => messageSettings;
		public Jro kv() => attributesRef;
		/// <summary>
		/// Same pattern as L, for attributes used by attribute statements and attribute queries.
		/// </summary>
		public void PI(Jro value)
		{
			if (!(value == attributesRef))
				if (zq.ka(value))
				{
					attributes.Ep((ac)value);
					attributesRef = attributes;
				}
				else
				{
					attributes.Clear();
					attributesRef = null;
				}
		}
		/// <summary>
		/// Counts the current document's assertion list. It also returns 0 for content types that
		/// have no such list.
		/// </summary>
		public int sf()
		{
			if (documentAssertions != null)
				return documentAssertions.Count;
			else
				return 0;
		}
		public JJP sk() => encryptionCertificate;
		/// <summary>
		/// Same replace-and-rebuild pattern as t, for the certificate that SetupEncryption reads.
		/// </summary>
		public void PP(JJP value)
		{
			object obj = encryptionCertificate;
			aT.j(ref obj);
			encryptionCertificate = (JJP)obj;
			if (zq.ka(value))
			{
				encryptionCertificate = new JJP();
				encryptionCertificate.ES((aw)value);
			}
		}
		public JJN ss() => signingChainRef;
		/// <summary>
		/// Same pattern as L. A null Ref here also turns off chain inclusion in
		/// SetupSignatureHandler.
		/// </summary>
		public void Pq(JJN value)
		{
			if (!(value == signingChainRef))
				if (zq.ka(value))
				{
					signingChain.Ep((ac)value);
					signingChainRef = signingChain;
				}
				else
				{
					signingChain.Clear();
					signingChainRef = null;
				}
		}
		public string sr()
		{
			return gat.M();
		}
		public void Pd(string value)
		{
			gat.P(value);
		}
		public bool sN()
		{
			return (gat.VV() & 1) == 1;
		}
		/// <summary>
		/// Sets or clears bit 1 of the flag word and leaves the other bits alone. The &amp; -2
		/// clears only the lowest bit, so 7 becomes 6.
		/// </summary>
		public void PO(bool value)
		{
			if (value)
				gat.Y(gat.VV() | 1);
			else
				gat.Y(gat.VV() & -2);
		}
		public string sd()
		{
			return gat.VS();
		}
		public void PC(string value)
		{
			gat.v(value);
		}
		public string se()
		{
			return gat.w();
		}
		public void PF(string value)
		{
			gat.j(value);
		}
		/// <summary>
		/// Answers the named settings this class owns and hands every other name to the base. Names
		/// are compared with aT.EW, and most values pass through xT().xA.
		/// </summary>
		protected override string EQ(string name)
		{
			string result;
			if (aT.EW(name, "SigCanonicalizationMethod"))
				result = xT().xA(sr());
			else if (aT.EW(name, "SigAfterIssuer"))
				result = xT().xA(sN());
			else if (aT.EW(name, "SigMethod"))
				result = xT().xA(sd());
			else if (aT.EW(name, "SigDigestMethod"))
				result = xT().xA(se());
			else if (aT.EW(name, "TimeZoneOffset"))
				result = xT().xA((long)SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
			else if (aT.EW(name, "DateTimeFormat"))
			{
				// The format is reported as a lower-case pattern. An unlisted enum value reports
				// the seconds pattern, which is also what S stores for an unrecognised string.
				switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat)
				{
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfYear:
						result = "yyyy";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth:
						result = "yyyy-mm";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate:
						result = "yyyy-mm-dd";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes:
						result = "yyyy-mm-ddthh:mmtzd";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds:
						result = "yyyy-mm-ddthh:mm:sstzd";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
						result = "yyyy-mm-ddthh:mm:ss.stzd";
						break;
					case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime:
						result = "yyyy-mm-ddthh:mm:ss.ssstzd";
						break;
					default:
						result = "yyyy-mm-ddthh:mm:sstzd";
						break;
				}
			}
			else if (aT.EW(name, "SAMLPrefix"))
				result = xT().xA(assertionPrefix);
			else if (aT.EW(name, "SAMLProtocolPrefix"))
				result = xT().xA(protocolPrefix);
			else if (aT.EW(name, "BodyOnly"))
				result = xT().xA(bodyOnly);
			else if (aT.EW(name, "KeyDataElements"))
				result = xT().xA(keyDataElements);
			else
				result = base.EQ(name);
			return result;
		}

		/// <summary>
		/// Mirror of EQ: each value is read through xT() and stored, and unknown names go to the
		/// base.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "SigCanonicalizationMethod"))
				Pd(xT().L(value));
			else if (aT.EW(name, "SigAfterIssuer"))
				PO(xT().q(value));
			else if (aT.EW(name, "SigMethod"))
				PC(xT().L(value));
			else if (aT.EW(name, "SigDigestMethod"))
				PF(xT().L(value));
			else if (aT.EW(name, "TimeZoneOffset"))
				SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = xT().K(value);
			else if (aT.EW(name, "DateTimeFormat"))
			{
				// Input is lower-cased before matching, so YYYY-MM-DD selects the full-date
				// format. Anything unmatched falls to xdfDateTimeWithSeconds, including the
				// seconds pattern itself.
				string format = SBStrUtils.__Global.StringToLower(value);
				if (aT.EW(format, "yyyy"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
				else if (aT.EW(format, "yyyy-mm"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
				else if (aT.EW(format, "yyyy-mm-dd"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
				else if (aT.EW(format, "yyyy-mm-ddthh:mmtzd"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
				else if (aT.EW(format, "yyyy-mm-ddthh:mm:ss.stzd"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
				else if (aT.EW(format, "yyyy-mm-ddthh:mm:ss.ssstzd"))
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
				else
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
			}
			else if (aT.EW(name, "SAMLPrefix"))
				assertionPrefix = xT().L(value);
			else if (aT.EW(name, "SAMLProtocolPrefix"))
				protocolPrefix = xT().L(value);
			else if (aT.EW(name, "BodyOnly"))
				bodyOnly = xT().q(value);
			else if (aT.EW(name, "KeyDataElements"))
				keyDataElements = xT().L(value);
			else
				base.S(name, value);
		}

		/// <summary>
		/// Runs the base reset first, then ResetState.
		/// </summary>
		protected override void xN()
		{
			base.xN();
			ResetState();
		}

		/// <summary>
		/// Refreshes the element Pr created so that settings changed after Pr show up at save time.
		/// The existing element objects and any existing Subject or Scoping are reused. References,
		/// attributes, IDP entries and conditions are cleared before refilling, so repeated saves
		/// do not duplicate children. Encryption and the signer are set up again first because the
		/// header fill reads signer.f.
		/// </summary>
		protected void UpdateDocument()
		{
			SetupEncryption();
			SetupSigner();
			if (messageSettings.Jq() == 1)
			{
				string[] references = JPl.R(assertionIDRefs);
				(request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).Clear();
				// A null result from JPl.R adds no references.
				int count = (references != null) ? references.Length : 0;
				for (int index = 0; index < count; index++)
				{
					int added = (request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).AddReference();
					SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference = (request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)[added];
					reference.Value = references[index];
				}
			}
			else if (messageSettings.Jq() == 2)
			{
				// A subject is written when a NameID is set (Jb().M() false) or any confirmation
				// exists; otherwise an existing Subject is not changed.
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject == null)
						(request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject);
				}
			}
			else if (messageSettings.Jq() == 3)
			{
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject == null)
						(request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject);
				}
				authnQuery.o(request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement);
			}
			else if (messageSettings.Jq() == 4)
			{
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject == null)
						(request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject);
				}
				(request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).ClearAttributes();
				int count = attributes.get_Count();
				for (int index = 0; index < count; index++)
				{
					int added = (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).AddAttribute();
					(attributes.c(index) as JrJ).f((request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)[added], securityHandler);
				}
			}
			else if (messageSettings.Jq() == 5)
			{
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject == null)
						(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject);
				}
				authzDecisionQuery.c(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement);
			}
			else if (messageSettings.Jq() == 6)
			{
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject == null)
						(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject);
				}
				// With no IDP entries, Scoping is removed. Otherwise Scoping and IDPList are
				// created when Scoping is missing, and the list is emptied before refilling.
				if (idpEntries.get_Count() > 0)
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping == null)
					{
						(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
						(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
					}
					(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.ClearIDPEntries();
					int count = idpEntries.get_Count();
					for (int index = 0; index < count; index++)
					{
						int added = (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
						(idpEntries.c(index) as Jri).a((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList[added]);
					}
				}
				else
					(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = null;
				// Existing conditions are cleared before authnRequest.o refills them from the
				// shared conditions collection.
				if ((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Conditions != null)
					(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Conditions.ClearConditions();
				authnRequest.o(conditions, request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement);
			}
			else if (messageSettings.Jq() == 7)
				manageNameID.R(request as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, securityHandler, false);
			else if (messageSettings.Jq() == 8)
				logoutRequest.s(request as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, securityHandler);
			else if (messageSettings.Jq() == 9)
				nameIDMapping.s(request as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, securityHandler);
			else if (messageSettings.Jq() == 10)
				(request as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact = resolveArtifact;
			else if ((messageSettings.Jq() == 11) || (messageSettings.Jq() == 12))
				responseSettings.q(response, securityHandler);
			else
				throw new aY(30408708, "Invalid output content type");
			// The header is filled last, after the body, for whichever of request or response
			// exists.
			if (request != null)
				FillRequestHeader(request);
			else if (response != null)
				FillResponseHeader(response);
			else
				throw new aY(30408706, "Invalid output content type");
		}
		/// <summary>
		/// Each Ref field starts out pointing at its owned collection, so the getters return live
		/// collections until a setter rejects a value. Certificates, the binding key, the handler,
		/// request and response start as null before ResetState applies defaults.
		/// </summary>
		public Jrb(object owner, object parameter) : base(owner, parameter)
		{
			if (owner is JMN)
				ownerComponent = (JMN)owner;
			messageSettings = new Jrl();
			conditions = new JMs();
			conditionsRef = conditions;
			statements = new JrX();
			statementsRef = statements;
			subjectConfirmations = new JMe();
			subjectConfirmationsRef = subjectConfirmations;
			idpEntries = new JMd();
			idpEntriesRef = idpEntries;
			manageNameID = new Jrs();
			logoutRequest = new JrT();
			authnQuery = new Jre();
			assertionSettings = new Jrk();
			nameIDMapping = new JrV();
			authzDecisionQuery = new Jrc();
			artifactSettings = new Jrd();
			responseSettings = new JrH();
			authnRequest = new JrP();
			bindingSettings = new Jrq();
			attributes = new Jro();
			attributesRef = attributes;
			signingChain = new JJN();
			signingChainRef = signingChain;
			signer = new JMP();
			assertionSigners = new ArrayList();
			addedAssertions = new ArrayList();
			signingCertificate = null;
			bindingKey = null;
			encryptionCertificate = null;
			securityHandler = null;
			request = null;
			response = null;
			ResetState();
		}
		/// <summary>
		/// Passes every owned object through aT.j and stores the result, then runs the base.
		/// assertionSigners is emptied by ClearAssertionSigners before the list itself goes through
		/// aT.j.
		/// </summary>
		public override void xC()
		{
			object obj = conditions;
			aT.j(ref obj);
			conditions = (JMs)obj;
			obj = statements;
			aT.j(ref obj);
			statements = (JrX)obj;
			obj = subjectConfirmations;
			aT.j(ref obj);
			subjectConfirmations = (JMe)obj;
			obj = idpEntries;
			aT.j(ref obj);
			idpEntries = (JMd)obj;
			obj = signingCertificate;
			aT.j(ref obj);
			signingCertificate = (JJP)obj;
			obj = manageNameID;
			aT.j(ref obj);
			manageNameID = (Jrs)obj;
			obj = logoutRequest;
			aT.j(ref obj);
			logoutRequest = (JrT)obj;
			obj = authnQuery;
			aT.j(ref obj);
			authnQuery = (Jre)obj;
			obj = assertionSettings;
			aT.j(ref obj);
			assertionSettings = (Jrk)obj;
			obj = nameIDMapping;
			aT.j(ref obj);
			nameIDMapping = (JrV)obj;
			obj = authzDecisionQuery;
			aT.j(ref obj);
			authzDecisionQuery = (Jrc)obj;
			obj = artifactSettings;
			aT.j(ref obj);
			artifactSettings = (Jrd)obj;
			obj = bindingKey;
			aT.j(ref obj);
			bindingKey = (Tr)obj;
			obj = responseSettings;
			aT.j(ref obj);
			responseSettings = (JrH)obj;
			obj = authnRequest;
			aT.j(ref obj);
			authnRequest = (JrP)obj;
			obj = bindingSettings;
			aT.j(ref obj);
			bindingSettings = (Jrq)obj;
			obj = attributes;
			aT.j(ref obj);
			attributes = (Jro)obj;
			obj = encryptionCertificate;
			aT.j(ref obj);
			encryptionCertificate = (JJP)obj;
			obj = signingChain;
			aT.j(ref obj);
			signingChain = (JJN)obj;
			obj = securityHandler;
			aT.j(ref obj);
			securityHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
			obj = request;
			aT.j(ref obj);
			request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
			obj = response;
			aT.j(ref obj);
			response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
			obj = messageSettings;
			aT.j(ref obj);
			messageSettings = (Jrl)obj;
			obj = addedAssertions;
			aT.j(ref obj);
			addedAssertions = (ArrayList)obj;
			ClearAssertionSigners();
			obj = assertionSigners;
			aT.j(ref obj);
			assertionSigners = (ArrayList)obj;
			obj = signer;
			aT.j(ref obj);
			signer = (JMP)obj;
			base.xC();
		}

		/// <summary>
		/// Starts a new document of the given content type; 0 is rejected before anything changes.
		/// Earlier assertions and signers are dropped and the handler, request and response are
		/// replaced. Then one element is built for types 1 to 10 (requests) or 11 and 12
		/// (responses), and its header is filled. Any other type throws after the old elements are
		/// gone.
		/// </summary>
		public void Pr(int contentType)
		{
			if (contentType == 0)
				throw new aY(30408708, "Invalid output content type");
			messageSettings.Jf(contentType);
			documentAssertions = null;
			addedAssertions.Clear();
			ClearAssertionSigners();
			signer.I();
			object o = securityHandler;
			aT.j(ref o);
			securityHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)o;
			o = request;
			aT.j(ref o);
			request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)o;
			o = response;
			aT.j(ref o);
			response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)o;
			// A new TElSAMLEncryptionHandler is created for every document, so the casts in
			// SetupEncryption hold.
			securityHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
			SetupEncryption();
			SetupSigner();
			if (messageSettings.Jq() == 1)
			{
				request = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
				// assertionIDRefs is split by JPl.R; a null result adds no references.
				string[] references = JPl.R(assertionIDRefs);
				(request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).Clear();
				int count = (references != null) ? references.Length : 0;
				for (int index = 0; index < count; index++)
				{
					int added = (request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement).AddReference();
					SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference = (request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)[added];
					reference.Value = references[index];
				}
			}
			else if (messageSettings.Jq() == 2)
			{
				request = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					(request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject);
				}
			}
			else if (messageSettings.Jq() == 3)
			{
				request = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					(request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject);
				}
				authnQuery.o(request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement);
			}
			else if (messageSettings.Jq() == 4)
			{
				request = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					(request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject);
				}
				int count = attributes.get_Count();
				for (int index = 0; index < count; index++)
				{
					int added = (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).AddAttribute();
					(attributes.c(index) as JrJ).f((request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)[added], securityHandler);
				}
			}
			else if (messageSettings.Jq() == 5)
			{
				request = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject);
				}
				authzDecisionQuery.c(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement);
			}
			else if (messageSettings.Jq() == 6)
			{
				request = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
				if (!messageSettings.Jb().M() || (subjectConfirmations.get_Count() > 0))
				{
					(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
					FillSubject(messageSettings.Jb(), (ac)subjectConfirmations, (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject);
				}
				// Unlike UpdateDocument, Scoping is created on the first entry, so no entries
				// means no Scoping element.
				int count = idpEntries.get_Count();
				for (int index = 0; index < count; index++)
				{
					if ((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping == null)
					{
						(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
						(request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
					}
					int added = (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
					(idpEntries.c(index) as Jri).a((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList[added]);
				}
				authnRequest.o(conditions, request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement);
			}
			else if (messageSettings.Jq() == 7)
			{
				request = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
				// R receives true here, whereas UpdateDocument passes false for the same element.
				manageNameID.R(request as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, securityHandler, true);
			}
			else if (messageSettings.Jq() == 8)
			{
				request = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
				logoutRequest.s(request as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, securityHandler);
			}
			else if (messageSettings.Jq() == 9)
			{
				request = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
				nameIDMapping.s(request as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, securityHandler);
			}
			else if (messageSettings.Jq() == 10)
			{
				request = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
				(request as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact = resolveArtifact;
			}
			else if (messageSettings.Jq() == 11)
			{
				// responseSettings.L() picks the response element: 0 gives Response, 1
				// ArtifactResponse, 2 ManageNameIDResponse and 3 LogoutResponse.
				if (responseSettings.L() == 0)
					response = new SBXMLSAMLProtocol.TElSAMLResponseElement();
				else if (responseSettings.L() == 1)
					response = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
				else if (responseSettings.L() == 2)
					response = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();
				else if (responseSettings.L() == 3)
					response = new SBXMLSAMLProtocol.TElSAMLLogoutResponseElement();
				responseSettings.q(response, securityHandler);
			}
			else if (messageSettings.Jq() == 12)
			{
				// Type 12 always produces a Response with BodyOnly set. The bodyOnly field is set
				// too, because PA and PX copy that field onto the element when saving.
				response = new SBXMLSAMLProtocol.TElSAMLResponseElement();
				(response as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = true;
				bodyOnly = true;
				responseSettings.q(response, securityHandler);
			}
			else
				throw new aY(30408708, "Invalid output content type");
			if (request != null)
			{
				FillRequestHeader(request);
				// documentAssertions is bound only for an AuthzDecisionQuery that already has
				// Evidence, or for a TElSAMLResponseElement. sa creates Evidence on demand in the
				// query case.
				if ((request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && ((request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence != null))
					documentAssertions = (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
			}
			else if (response != null)
			{
				FillResponseHeader(response);
				if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
					documentAssertions = (response as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
			}
			else
				throw new aY(30408706, "Invalid output content type");
		}
		/// <summary>
		/// Saves the refreshed document to output. With Kf() == 0 no binding applies: Ja() selects
		/// the DOM's own SaveToStream, and otherwise the root's OuterXML is written as UTF-8. Any
		/// other Kf() goes through ApplyBinding. The DOM document passes through aT.j in finally.
		/// </summary>
		public void PA(System.IO.Stream output)
		{
			byte[] data = null;
			CheckDocumentCreated();
			UpdateDocument();
			SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				SBXMLCore.TElXMLDOMElement root;
				if (request != null)
				{
					request.CustomPrefix = protocolPrefix;
					root = request.SaveToXML(document);
				}
				else if (response != null)
				{
					response.CustomPrefix = protocolPrefix;
					// The protocol prefix goes on the message root. In a Response, every assertion
					// gets assertionPrefix and BodyOnly is copied from the field.
					if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
					{
						(response as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = bodyOnly;
						int count = (response as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount;
						for (int index = 0; index < count; index++)
							(response as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = assertionPrefix;
					}
					root = response.SaveToXML(document);
				}
				else
					root = null;
				// When neither request nor response exists, root is null here, but
				// CheckDocumentCreated has already thrown on that state.
				document.AppendChild(root);
				if (bindingSettings.Kf() == 0)
				{
					if (!messageSettings.Ja())
					{
						string xml = document.DocumentElement.OuterXML;
						data = SBStrUtils.__Global.StrToUTF8(xml);
					}
					if (messageSettings.Ja())
						document.SaveToStream(output);
					else
						SBStreams.__Global.StreamWrite(output, data);
				}
				else
				{
					data = ApplyBinding(document);
					SBStreams.__Global.StreamWrite(output, data);
				}
			}
			finally
			{
				object o = document;
				aT.j(ref o);
				document = (SBXMLCore.TElXMLDOMDocument)o;
			}
		}
		/// <summary>
		/// File counterpart of PA. In the plain path the root is written with
		/// GetOuterXMLCanonical((short)1) instead of OuterXML, so the file holds that form as
		/// UTF-8.
		/// </summary>
		public void PX(string fileName)
		{
			CheckDocumentCreated();
			UpdateDocument();
			SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				SBXMLCore.TElXMLDOMElement root;
				if (request != null)
				{
					request.CustomPrefix = protocolPrefix;
					root = request.SaveToXML(document);
				}
				else if (response != null)
				{
					response.CustomPrefix = protocolPrefix;
					if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
					{
						(response as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = bodyOnly;
						int count = (response as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount;
						for (int index = 0; index < count; index++)
							(response as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = assertionPrefix;
					}
					root = response.SaveToXML(document);
				}
				else
					root = null;
				document.AppendChild(root);
				if (bindingSettings.Kf() == 0)
				{
					if (!messageSettings.Ja())
					{
						string xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
						byte[] data = SBStrUtils.__Global.StrToUTF8(xml);
						WriteFile(fileName, data);
					}
					else
						document.SaveToFile(fileName);
				}
				else
				{
					byte[] data = ApplyBinding(document);
					WriteFile(fileName, data);
				}
			}
			finally
			{
				object o = document;
				aT.j(ref o);
				document = (SBXMLCore.TElXMLDOMDocument)o;
			}
		}
		/// <summary>
		/// Runs PA into a memory stream, rewinds to 0 and reads everything, so it shares PA's
		/// preconditions and binding behaviour.
		/// </summary>
		public byte[] sW()
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				PA(stream);
				SBStreams.__Global.StreamSetPosition(stream, 0L);
				return SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				object o = stream;
				aT.j(ref o);
				stream = (System.IO.MemoryStream)o;
			}
		}
		/// <summary>
		/// Decodes the bytes from sW as UTF-8. With a binding set, the string is the binding output
		/// rather than bare XML.
		/// </summary>
		public string si()
		{
			return SBStrUtils.__Global.UTF8ToStr(sW());
		}
		/// <summary>
		/// Clears only the assertion-building input (assertionSettings, conditions, statements and
		/// attributes) so the next sa starts fresh. Assertions already added stay in the document.
		/// </summary>
		public void sP()
		{
			assertionSettings.L();
			conditions.Clear();
			statements.Clear();
			attributes.Clear();
		}
		/// <summary>
		/// Builds one assertion via CreateAssertion and returns its index in addedAssertions, or -1
		/// when nothing was added. It needs a document with an assertion list; an
		/// AuthzDecisionQuery without Evidence gets one created here.
		/// </summary>
		public int sa()
		{
			int result = -1;
			if ((request != null) && (request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && ((request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence == null))
			{
				(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
				documentAssertions = (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
			}
			if (documentAssertions == null)
				throw new aY(30408711, "Document not created or assertions are not supported for selected output type");
			// A non-negative JT() nests the new assertion in the Advice of an earlier one. For
			// example, with two assertions added and JT() = 1, the child goes under the second and
			// gets index 2. Indexes past the end go to aT.ES. A parent that is only a reference
			// element receives nothing, and -1 is returned.
			if (assertionSettings.JT() >= 0)
			{
				if (assertionSettings.JT() >= addedAssertions.Count)
					aT.ES(assertionSettings.JT(), "Parent assertion index is out of bounds");
				SBXMLSAMLCore.TElSAMLAssertionType parent = addedAssertions[assertionSettings.JT()] as SBXMLSAMLCore.TElSAMLAssertionType;
				if (parent is SBXMLSAMLCore.TElSAMLAssertionElement)
				{
					if ((parent as SBXMLSAMLCore.TElSAMLAssertionElement).Advice == null)
						(parent as SBXMLSAMLCore.TElSAMLAssertionElement).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();
					SBXMLSAMLCore.TElSAMLAssertionType child = CreateAssertion();
					(parent as SBXMLSAMLCore.TElSAMLAssertionElement).Advice.AddAssertion(child);
					result = addedAssertions.Add(child);
				}
			}
			else
			{
				// Top-level assertions go into both the document list and addedAssertions. Nested
				// ones go only into addedAssertions, while their parent's Advice holds the
				// element.
				SBXMLSAMLCore.TElSAMLAssertionType assertion = CreateAssertion();
				documentAssertions.Add(assertion);
				result = addedAssertions.Add(assertion);
			}
			return result;
		}
		/// <summary>
		/// Adds a value to a named attribute inside an attribute statement and returns that
		/// attribute's index in the attributes collection.
		/// </summary>
		public int m(string name, string value, string nameFormat, string contentType, int statementIndex)
		{
			int result = -1;
			// A negative statementIndex picks the last attribute statement (lM() == 1), scanning
			// backwards, and creates one via sg() when there is none. An index past the end also
			// creates a new statement, while an existing statement of another kind goes to aT.Ed.
			if (statementIndex < 0)
			{
				for (int index = sU().get_Count() - 1; index >= 0; index--)
				{
					if (sU().X(index).lM() == 1)
					{
						statementIndex = index;
						break;
					}
				}
				if (statementIndex < 0)
					statementIndex = sg();
			}
			else if (!(statementIndex < sU().get_Count()))
				statementIndex = sg();
			else if (sU().X(statementIndex).lM() != 1)
				aT.Ed(30408708, "The type of the provided statement does not match the operation");
			// Each value is stored as a ContentType/Value entry, with xs:string as the default.
			// For example, value 42 with no content type gives ContentType=xs:string;Value=42.
			string entry;
			if (string.IsNullOrEmpty(contentType))
				entry = "ContentType=xs:string;Value=" + value;
			else
				entry = "ContentType=" + contentType + ";Value=" + value;
			// Attributes match on the exact name and the statement index. A match gets the entry
			// appended after CRLF, so one attribute can carry several values, and its existing
			// index is returned.
			JrJ attribute = null;
			int count = attributes.get_Count();
			for (int index = 0; index < count; index++)
			{
				if (SBStrUtils.__Global.StringEquals(attributes.s(index).h(), name) && (attributes.s(index).X() == statementIndex))
				{
					attribute = attributes.s(index);
					result = index;
					break;
				}
			}
			if (attribute == null)
			{
				// A new attribute holds the name, the first entry, the statement index and the
				// name format; attributes.X returns its position.
				attribute = new JrJ();
				try
				{
					attribute.t(name);
					attribute.Y(entry);
					attribute.I(statementIndex);
					attribute.X(nameFormat);
					result = attributes.X(attribute);
				}
				finally
				{
					object o = attribute;
					aT.j(ref o);
					attribute = (JrJ)o;
				}
			}
			else
				attribute.Y(attribute.Y() + "\r\n" + entry);
			return result;
		}
		/// <summary>
		/// Appends an empty statement of kind 1, the kind that FillAssertion and m treat as
		/// attribute statements, and returns its index.
		/// </summary>
		public int sg()
		{
			Jrf statement = new Jrf();
			try
			{
				statement.Uv(1);
				return statements.X(statement);
			}
			finally
			{
				object o = statement;
				aT.j(ref o);
				statement = (Jrf)o;
			}
		}
		/// <summary>
		/// Appends a statement of kind 0 with the four session values stored as given, and returns
		/// its index in statements.
		/// </summary>
		public int f(string authnInstant, string sessionIndex, string sessionNotOnOrAfter, string contextClassRef)
		{
			Jrf statement = new Jrf();
			try
			{
				statement.Uv(0);
				statement.Ue(authnInstant);
				statement.Uh(sessionIndex);
				statement.UW(sessionNotOnOrAfter);
				statement.Ul(contextClassRef);
				return statements.X(statement);
			}
			finally
			{
				object o = statement;
				aT.j(ref o);
				statement = (Jrf)o;
			}
		}
		/// <summary>
		/// Appends a statement of kind 2 holding resource, decision, actions and evidence, and
		/// returns its index.
		/// </summary>
		public int s(int decision, string resource, string actions, string evidence)
		{
			Jrf statement = new Jrf();
			try
			{
				statement.Uv(2);
				statement.UQ(resource);
				statement.UT(decision);
				statement.Uf(actions);
				statement.UN(evidence);
				return statements.X(statement);
			}
			finally
			{
				object o = statement;
				aT.j(ref o);
				statement = (Jrf)o;
			}
		}
		/// <summary>
		/// Stores a condition and returns its index. Types 3 and 4 later become NotBefore and
		/// NotOnOrAfter in FillConditions; all other types become child conditions.
		/// </summary>
		public int n(int conditionType, string value)
		{
			JrM condition = new JrM();
			try
			{
				condition.c(conditionType);
				condition.X(value);
				return conditions.X(condition);
			}
			finally
			{
				object o = condition;
				aT.j(ref o);
				condition = (JrM)o;
			}
		}
		/// <summary>
		/// Stores an IDP entry. Pr and UpdateDocument write these into the Scoping IDPList of an
		/// AuthnRequest (type 6).
		/// </summary>
		public int q(string providerID, string name, string location)
		{
			Jri entry = new Jri();
			try
			{
				entry.j(providerID);
				entry.c(name);
				entry.P(location);
				return idpEntries.X(entry);
			}
			finally
			{
				object o = entry;
				aT.j(ref o);
				entry = (Jri)o;
			}
		}
		/// <summary>
		/// Stores a subject confirmation with all nine strings as given. FillSubject writes it into
		/// each subject built for queries, AuthnRequests and assertions.
		/// </summary>
		public int p(string method, string address, string data, string id, string notBefore, string notOnOrAfter, string recipient, string inResponseTo, string dataType)
		{
			Jrr confirmation = new Jrr();
			try
			{
				confirmation.z(method);
				confirmation.fQ(address);
				confirmation.U(data);
				confirmation.j(id);
				confirmation.D(notBefore);
				confirmation.t(notOnOrAfter);
				confirmation.L(recipient);
				confirmation.fb(inResponseTo);
				confirmation.ff(dataType);
				return subjectConfirmations.X(confirmation);
			}
			finally
			{
				object o = confirmation;
				aT.j(ref o);
				confirmation = (Jrr)o;
			}
		}
		/// <summary>
		/// Delegates to the static JrN.b and does not touch instance state.
		/// </summary>
		public string f(string value, string format, string nameQualifier, string spNameQualifier, string spProvidedID, string idType) => JrN.b(value, format, nameQualifier, spNameQualifier, spProvidedID, idType);
		/// <summary>
		/// sU is an alias of M and returns statementsRef.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public JrX sU()
		{
			return M();
		}
		/// <summary>
		/// Every instance shares the singleton Hl.J.
		/// </summary>
		public override aN.sd xT() => Hl.J;

		/// <summary>
		/// Type descriptor for Jrb: xH reports the type, p builds a new instance from owner and
		/// parameter, and J is created once in the static constructor.
		/// </summary>
		public class Hl : JMM.HG
		{
			internal static readonly Hl J;
			public Hl() : base()
			{
			}

			public override Type xH() => typeof(Jrb);
			static Hl() => J = new Hl();

			public override object p(object owner, object parameter) => new Jrb(owner, parameter);
		}
	}
}
