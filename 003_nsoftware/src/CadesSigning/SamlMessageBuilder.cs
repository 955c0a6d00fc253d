/*
 * Builds SAML protocol messages (requests and responses) from settings held in this object,
 * optionally signed and with parts encrypted, and writes them as raw XML or through a redirect,
 * POST, SOAP or artifact binding. Callers fill the settings and lists, then call BuildOutput with
 * a content type. That call creates the native request or response element, along with fresh
 * signature and encryption handlers and the signing-chain store. Callers may then add assertions
 * built from the assertion settings, and finally write the result with WriteXmlTo, SaveXmlToFile,
 * GetXmlBytes or GetXmlString. The native element, handlers and chain store are shared state that
 * BuildOutput replaces and the writers read, and writing before a build throws. Named string
 * settings pass through GetSetting and SetSetting, encoded by the nested Factory, whose single
 * instance also parses identifier text.
 */
using System;
using System.IO;
using CadesSigning;
using SBBaseClasses;
using SBCertificate;
using SBCustomCertStorage;
using SBDateUtils;
using SBLists;
using SBSharedResource;
using SBStrUtils;
using SBStreams;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSec;
using SBXMLSig;
using SBXMLUtils;

namespace CadesSigning
{
	/// <summary>
	/// List-valued settings are kept as an owned list plus a Ref field. Getters return the Ref,
	/// which becomes null when null is assigned. Message building always reads the owned list,
	/// which is then simply empty.
	/// </summary>
	public class SamlMessageBuilder: SamlIdentifier
	{
		
		/// <summary>
		/// Set only when the owner given to the constructor implements IErrorFeedback; otherwise it
		/// stays null.
		/// </summary>
		protected internal IErrorFeedback OwnerObject;
		
		/// <summary>
		/// Request element made by BuildOutput. After a build at most one of this and
		/// FNativeResponse is non-null, and the writers serialise whichever is set.
		/// </summary>
		protected internal TElSAMLRequestAbstractType FNativeRequest;
		
		/// <summary>
		/// Response element, made by BuildOutput only for content type 11.
		/// </summary>
		protected internal TElSAMLStatusResponseType FNativeResponse;
		
		/// <summary>
		/// Handler passed to every ExportNative call. BuildOutput recreates it and loads the
		/// encryption certificate when one is set.
		/// </summary>
		protected internal TElSAMLSecurityHandler FEncryptionHandler;
		
		/// <summary>
		/// Signature handler attached to the message and to signed assertions. The Sig* properties
		/// read and change its methods, so they only act while it exists.
		/// </summary>
		protected internal TElSAMLSecurityHandler FSignHandler;
		
		/// <summary>
		/// Points at the assertion list of the built native element: a Response, or the Evidence of
		/// an authorization decision query. The list is not created here, and BuildOutput resets
		/// this field to null before rebuilding.
		/// </summary>
		protected internal ArrayList FAssertionsList;
		
		/// <summary>
		/// Store built from SigningChainList for the signature handler. Each write frees it in its
		/// finally block, and RestoreSigningChain rebuilds it before the next write.
		/// </summary>
		protected internal TElMemoryCertStorage FNativeSigningChain;
		
		protected internal string ReferenceValue;
		
		/// <summary>
		/// When true and no binding is used, the writers output the whole document instead of only
		/// the root element's XML.
		/// </summary>
		protected internal bool DocumentOutputFlag;
		
		protected internal string ResponseToIdValue;
		
		/// <summary>
		/// Owned condition list read by SaveAssertionBody; ConditionsListRef is its public face and
		/// is null after a null assignment.
		/// </summary>
		protected internal SamlConditionList ConditionsList;
		
		protected internal SamlConditionList ConditionsListRef;
		
		protected internal BindingOptions BindingSettingsData;
		
		protected internal string DestinationValue;
		
		protected internal NameIdentity SubjectIdentity;
		
		protected internal StatementCollection StatementList;
		
		protected internal StatementCollection StatementListRef;
		
		protected internal ConfirmationList SubjectConfirmationList;
		
		protected internal ConfirmationList SubjectConfirmationListRef;
		
		protected internal SamlStatementList IdpEntryList;
		
		protected internal SamlStatementList IdpEntryListRef;
		
		protected internal NameIdentity IssuerIdentity;
		
		/// <summary>
		/// Owned copy of the signing certificate, or null. SetSignCertificate frees it and stores a
		/// fresh copy.
		/// </summary>
		protected internal CertificateInfo SignCertificateHolder;
		
		/// <summary>
		/// SigningChainList is the owned collection that the chain store is built from.
		/// SigningChainHolder plays the Ref role and is what GetSigningChain returns.
		/// </summary>
		protected internal CertificateCollection SigningChainList;
		
		protected internal CertificateCollection SigningChainHolder;
		
		protected internal ConditionItem ManageNameIdRequest;
		
		protected internal ConfirmationList AssertionSubjectConfirmationList;
		
		protected internal ConfirmationList AssertionSubjectConfirmationListRef;
		
		/// <summary>
		/// Empty means the current UTC time is used for IssueInstant; any other text is parsed.
		/// </summary>
		protected internal string IssueInstantText;
		
		protected internal SamlAssertionIdRequest AssertionIdRequestHolder;
		
		protected internal string ConsentValue;
		
		protected internal string VersionValue;
		
		protected internal SamlReferenceList AttributeQueryList;
		
		protected internal SamlReferenceList AttributeQueryListRef;
		
		protected internal SamlConditionList AuthnConditionList;
		
		protected internal SamlConditionList AuthnConditionsRef;
		
		protected internal LogoutRequestData LogoutRequest;
		
		/// <summary>
		/// Empty means a new ID is generated on every build. The same value also serves as the
		/// response ID.
		/// </summary>
		protected internal string RequestIdValue;
		
		protected internal AttributeItem AuthnQuery;
		
		protected internal string ArtifactValueText;
		
		protected internal NameIdentity AssertionIssuerIdentity;
		
		/// <summary>
		/// Content type of the last BuildOutput call: 1 to 10 select request kinds and 11 a
		/// response. It is 0 until the first build.
		/// </summary>
		protected internal int OutputTypeCode;
		
		/// <summary>
		/// 0 writes plain XML. The codes SaveWithBinding accepts are 1 for SOAP, 3 for redirect, 4
		/// for POST, and 5 for redirect plus artifact.
		/// </summary>
		protected internal int BindingTypeCode;
		
		protected internal AssertionData AssertionHolder;
		
		protected internal NameIdItem NameIdMappingHolder;
		
		protected internal SamlAuthzDecisionQuery AuthzDecisionHolder;
		
		protected internal SamlArtifact ArtifactHolder;
		
		/// <summary>
		/// Certificate whose key material the redirect binding uses when BindingSettings asks for
		/// it; null by default.
		/// </summary>
		protected internal CertificateInfo KeyMaterialHolder;
		
		protected internal ResponseInfo ResponseHolder;
		
		protected internal SamlAuthnRequest AuthnRequestHolder;
		
		/// <summary>
		/// Marks the request or response itself as signed. Assertions carry their own flag in
		/// AssertionData.
		/// </summary>
		protected internal bool SignedFlag;
		
		protected internal PostBindingInfo PostBindingHolder;
		
		protected internal SamlReferenceList AttributeStatementList;
		
		protected internal SamlReferenceList AttributeStatementListRef;
		
		protected internal CertificateInfo EncryptionCertificateHolder;
		
		protected internal NameIdentity RequestSubjectIdentity;
		
		/// <summary>
		/// Applied to the top-level message element at write time, while SamlPrefix is applied to
		/// each assertion of a Response.
		/// </summary>
		protected internal string SamlProtocolPrefix;
		
		protected internal string SamlPrefix;
		
		/// <summary>
		/// Copied onto a Response element at write time as its BodyOnly flag.
		/// </summary>
		protected internal bool BodyOnly;
		
		/// <summary>
		/// Text scanned by the signer callback for X.509 key-info element names; empty leaves the
		/// signer's own choice unchanged.
		/// </summary>
		protected internal string KeyDataElements;
		
		/// <summary>
		/// Guards the writers: BuildOutput must already have produced a request or a response.
		/// </summary>
		protected internal void EnsureDocumentCreated()
		{
			if (FNativeRequest==null && FNativeResponse==null)
			{
				throw new BlackboxException(30408711, "New document is not created");
			}
		}
		
		/// <summary>
		/// Fills header fields common to all requests. BuildOutput calls it after the type-specific
		/// export, so these values are set last. An Issuer element is always created, even from an
		/// empty issuer identity. The signature handler is attached only when SignedFlag is true.
		/// </summary>
		protected internal void InitRequest(TElSAMLRequestAbstractType Request)
		{
			Request.Consent = ConsentValue;
			Request.Destination = DestinationValue;
			Request.Version = VersionValue;
			// Example: with RequestIdValue empty, every build gets a newly generated ID. A set
			// value is reused as it stands, so two builds share it.
			if (ErrorUtils.IsEmpty(RequestIdValue))
			{
				Request.ID = SBXMLSAMLCore.__Global.GenerateID();
			}
			else
			{
				Request.ID = RequestIdValue;
			}
			if (ErrorUtils.IsEmpty(IssueInstantText))
			{
				Request.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
			}
			else
			{
				Request.IssueInstant = ErrorUtils.ParseDateTime(IssueInstantText);
			}
			Request.Issuer = new TElSAMLIssuerElement();
			IssuerIdentity.ExportNative(Request.Issuer, FEncryptionHandler);
			Request.Signed = SignedFlag;
			if (SignedFlag)
			{
				Request.Handler = FSignHandler;
			}
		}
		
		/// <summary>
		/// Same header logic as InitRequest, plus InResponseTo. The response ID also comes from
		/// RequestIdValue.
		/// </summary>
		protected internal void InitResponse(TElSAMLStatusResponseType Response)
		{
			Response.Consent = ConsentValue;
			Response.Destination = DestinationValue;
			Response.Version = VersionValue;
			Response.InResponseTo = ResponseToIdValue;
			if (ErrorUtils.IsEmpty(RequestIdValue))
			{
				Response.ID = SBXMLSAMLCore.__Global.GenerateID();
			}
			else
			{
				Response.ID = RequestIdValue;
			}
			if (ErrorUtils.IsEmpty(IssueInstantText))
			{
				Response.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
			}
			else
			{
				Response.IssueInstant = ErrorUtils.ParseDateTime(IssueInstantText);
			}
			Response.Issuer = new TElSAMLIssuerElement();
			IssuerIdentity.ExportNative(Response.Issuer, FEncryptionHandler);
			Response.Signed = SignedFlag;
			if (SignedFlag)
			{
				Response.Handler = FSignHandler;
			}
		}
		
		/// <summary>
		/// Writes a name ID into Dest only when SrcID is non-empty, then adds one subject
		/// confirmation per SrcConf item. Each item must be a ConfirmationEntry for the cast to
		/// work.
		/// </summary>
		protected internal void SaveSubjectIDAndConfirmations(NameIdentity SrcID, KeyListBase SrcConf, TElSAMLSubjectElement Dest)
		{
			if (!SrcID.IsEmpty())
			{
				Dest.ID = new TElSAMLNameIDElement();
				SrcID.ExportNative(Dest.ID, FEncryptionHandler);
			}
			int i;
			TElSAMLSubjectConfirmationElement Conf;
			int Idx;
			int Limit1;
			// Loop pattern used throughout this class: the bound is Count-1, the body runs only
			// when the bound is at least 0, and it then counts up to Count. An empty list
			// therefore runs nothing. Example: Count 3 gives i = 0, 1, 2.
			Limit1 = SrcConf.Count-1;
			i = 0;
			if (i<=Limit1)
			{
				Limit1++;
				do
				{
					Idx = Dest.AddSubjectConfirmation();
					Conf = Dest[Idx];
					(SrcConf.GetItem(i) as ConfirmationEntry).ExportNative(Conf, FEncryptionHandler);
					i++;
				}
				while (!(i==Limit1));
			}
		}
		
		/// <summary>
		/// Fills an assertion from AssertionHolder and the assertion-level lists. A missing
		/// assertion issuer throws, but only after ID, time, conditions, version and signing fields
		/// have already been written to Elem.
		/// </summary>
		protected internal void SaveAssertionBody(TElSAMLAssertionElement Elem)
		{
			SamlMessageBuilder TE;
			TE = this;
			if (ErrorUtils.IsEmpty(AssertionHolder.Id))
			{
				Elem.ID = SBXMLSAMLCore.__Global.GenerateID();
			}
			else
			{
				Elem.ID = AssertionHolder.Id;
			}
			if (ErrorUtils.IsEmpty(AssertionHolder.IssueInstantText))
			{
				Elem.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
			}
			else
			{
				Elem.IssueInstant = ErrorUtils.ParseDateTime(AssertionHolder.IssueInstantText);
			}
			// Conditions, NotBefore and NotOnOrAfter are emitted only when ConditionsList has
			// entries. Validity times set with an empty list are dropped.
			if (ConditionsList.Count > 0)
			{
				Elem.Conditions = new TElSAMLConditionsElement();
				TE.SaveConditions(ConditionsList, Elem.Conditions);
				if (!ErrorUtils.IsEmpty(AssertionHolder.NotBefore))
				{
					Elem.Conditions.NotBefore = ErrorUtils.ParseDateTime(AssertionHolder.NotBefore);
				}
				if (!ErrorUtils.IsEmpty(AssertionHolder.NotOnOrAfter))
				{
					Elem.Conditions.NotOnOrAfter = ErrorUtils.ParseDateTime(AssertionHolder.NotOnOrAfter);
				}
			}
			Elem.Version = AssertionHolder.Version;
			Elem.Signed = AssertionHolder.Signed;
			if (Elem.Signed)
			{
				Elem.Handler = FSignHandler;
			}
			if (!AssertionIssuerIdentity.IsEmpty())
			{
				Elem.Issuer = new TElSAMLIssuerElement();
				AssertionIssuerIdentity.ExportNative(Elem.Issuer, FEncryptionHandler);
			}
			else
			{
				throw new BlackboxException(30408708, "Assertion issuer is not set");
			}
			// The subject is written only for a non-empty subject ID, so assertion confirmations
			// without one are dropped here. The request subject in BuildOutput follows a different
			// rule.
			if (!SubjectIdentity.IsEmpty())
			{
				Elem.Subject = new TElSAMLSubjectElement();
				TE.SaveSubjectIDAndConfirmations(SubjectIdentity, AssertionSubjectConfirmationList, Elem.Subject);
			}
			int i;
			StatementEntry Q;
			TElSAMLStatementAbstractType Stmt;
			TElSAMLAttributeElement Attr;
			SamlAttributeData WE;
			int Limit1;
			Limit1 = StatementList.Count-1;
			i = 0;
			if (i<=Limit1)
			{
				Limit1++;
				do
				{
					// Each statement must be a StatementEntry. Its native form is added first;
					// type 1 statements are then emptied and refilled from AttributeStatementList.
					Q = StatementList.GetItem(i) as StatementEntry;
					Stmt = Q.ExportNative(FEncryptionHandler);
					Elem.AddStatement(Stmt);
					if (Q.StatementType==1)
					{
						(Stmt as TElSAMLAttributeStatementElement).Clear();
						int j;
						int Limit2;
						Limit2 = AttributeStatementList.Count-1;
						j = 0;
						if (j<=Limit2)
						{
							{
								Limit2++;
								do
								{
									WE = AttributeStatementList.GetItem(j) as SamlAttributeData;
									// An attribute joins the statement whose index matches its
									// Position. Example: statements typed [0, 1, 1] and attributes
									// with Position 1, 2, 1 put two attributes in the second
									// statement and one in the third. Positions that name no type
									// 1 statement are never written.
									if (WE.Position==i)
									{
										Attr = new TElSAMLAttributeElement();
										WE.ExportNative(Attr, FEncryptionHandler);
										(Stmt as TElSAMLAttributeStatementElement).AddAttribute(Attr);
									}
									j++;
								}
								while (!(j==Limit2));
							}
						}
					}
					i++;
				}
				while (!(i==Limit1));
			}
		}
		
		/// <summary>
		/// Replaces Dest's conditions with those of Source, in list order; each item must be
		/// ConditionData.
		/// </summary>
		protected internal void SaveConditions(SamlConditionList Source, TElSAMLConditionsElement Dest)
		{
			Dest.Clear();
			int i;
			ConditionData Con;
			int Limit1;
			Limit1 = Source.Count-1;
			i = 0;
			if (i<=Limit1)
			{
				Limit1++;
				do
				{
					Con = Source.GetItem(i) as ConditionData;
					Dest.AddCondition(Con.ExportNative());
					i++;
				}
				while (!(i==Limit1));
			}
		}
		
		/// <summary>
		/// AssertionKind picks the form: 0 is an ID reference, 1 a URI reference, 2 a full
		/// assertion, and 3 an encrypted assertion using the encryption handler. Any other value
		/// throws. Only kinds 2 and 3 read the assertion body settings.
		/// </summary>
		protected internal TElSAMLAssertionType SaveAssertion()
		{
			SamlMessageBuilder TE;
			TElSAMLAssertionType Result;
			TE = this;
			if (AssertionHolder.AssertionKind==0)
			{
				Result = new TElSAMLAssertionIDRefElement();
				(Result as TElSAMLAssertionIDRefElement).Value = AssertionHolder.IdRef;
			}
			else if (AssertionHolder.AssertionKind==1)
			{
				Result = new TElSAMLAssertionURIRefElement();
				(Result as TElSAMLAssertionURIRefElement).Value = AssertionHolder.UriRef;
			}
			else if (AssertionHolder.AssertionKind==2)
			{
				Result = new TElSAMLAssertionElement();
				TE.SaveAssertionBody(Result as TElSAMLAssertionElement);
			}
			else if (AssertionHolder.AssertionKind==3)
			{
				Result = new TElSAMLEncryptedAssertionElement();
				Result.Handler = FEncryptionHandler;
				TE.SaveAssertionBody(Result as TElSAMLEncryptedAssertionElement);
			}
			else
			{
				throw new BlackboxException(30408708, "Invalid assertion type");
			}
			return Result;
		}
		
		/// <summary>
		/// Creates or truncates the file and writes Data; null or empty Data leaves an empty file.
		/// Other readers may open the file while it is being written.
		/// </summary>
		protected internal void WriteBytesToFile(string FileName, byte[] Data)
		{
			FileStream FS;
			FS = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				if (Data!=null && Data.Length>0)
				{
					FS.Write(Data, 0, Data.Length);
				}
			}
			finally
			{
				FS.Close();
			}
		}
		
		/// <summary>
		/// Wraps Doc in the binding chosen by BindingTypeCode and returns the binding's string
		/// output as UTF-8 bytes. The binding and artifact objects are freed in the finally block,
		/// also after a return.
		/// </summary>
		protected internal byte[] SaveWithBinding(TElXMLDOMDocument Doc)
		{
			TElSAMLBinding Binding;
			TElSAMLArtifact Artifact;
			byte[] Buf;
			int P;
			Buf = null;
			Artifact = null;
			Binding = null;
			try
			{
				{
					// Codes 3 and 5 both use the redirect binding. Empty algorithm or encoding
					// strings keep the binding's defaults.
					if (BindingTypeCode==3 || BindingTypeCode==5)
					{
						Binding = new TElSAMLRedirectBinding();
						(Binding as TElSAMLRedirectBinding).URL = BindingSettingsData.Url;
						(Binding as TElSAMLRedirectBinding).RelayState = BindingSettingsData.RelayState;
						(Binding as TElSAMLRedirectBinding).ForceSign = BindingSettingsData.ForceSign;
						if ((BindingSettingsData.SignatureAlgorithm!=null?BindingSettingsData.SignatureAlgorithm.Length:0)>0)
						{
							(Binding as TElSAMLRedirectBinding).SignatureAlg = BindingSettingsData.SignatureAlgorithm;
						}
						if ((BindingSettingsData.Encoding!=null?BindingSettingsData.Encoding.Length:0)>0)
						{
							(Binding as TElSAMLRedirectBinding).Encoding = BindingSettingsData.Encoding;
						}
						// Key material is passed only when the option is on and a key-material
						// certificate was set.
						if (BindingSettingsData.UseKeyMaterial && KeyMaterialHolder!=null)
						{
							(Binding as TElSAMLRedirectBinding).KeyMaterial = KeyMaterialHolder.NativeCertificate.KeyMaterial;
						}
						// Artifact mode: the artifact is built from ArtifactHolder and serialised
						// into Buf, which SaveArtifact below receives in place of the document.
						if (BindingTypeCode==5)
						{
							Artifact = new TElSAMLArtifact();
							Artifact.Initialize(ArtifactHolder.Annotation);
							Artifact.EndPointIndex = (ushort)(ArtifactHolder.EndPointIndex);
							Artifact.SourceID = ArtifactHolder.SourceId;
							// The buffer starts empty. After the first SaveToBuffer call it is
							// resized to the length then held in P, and SaveToBuffer runs again on
							// the resized buffer.
							P = 0;
							Buf = SBUtils.__Global.EmptyArray();
							Artifact.SaveToBuffer(ref Buf, ref P);
							Buf = ErrorUtils.ResizeBuffer(Buf, P);
							Artifact.SaveToBuffer(ref Buf, ref P);
						}//if
					}
					else if (BindingTypeCode==4)
					{
						Binding = new TElSAMLPOSTBinding();
						(Binding as TElSAMLPOSTBinding).URL = PostBindingHolder.Url;
						(Binding as TElSAMLPOSTBinding).Mode = BindingConverter.POSTBindingModeToEnum(PostBindingHolder.Mode);
						(Binding as TElSAMLPOSTBinding).RelayState = PostBindingHolder.RelayState;
						(Binding as TElSAMLPOSTBinding).Body = PostBindingHolder.Body;
						if ((PostBindingHolder.FormTemplate!=null?PostBindingHolder.FormTemplate.Length:0)>0)
						{
							(Binding as TElSAMLPOSTBinding).FormTemplate = PostBindingHolder.FormTemplate;
						}
					}
					else if (BindingTypeCode==1)
					{
						Binding = new TElSAMLSOAPBinding();
					}
					else
					{
						// Only nonzero codes other than 1, 3, 4 and 5 reach here, since the
						// writers call this method only when the binding code is not 0.
						ErrorUtils.RaiseError(30408706, "Invalid SAML binding type: ");
					}
				}//if
				// Code 5 returns the artifact. Otherwise the output is the response form when the
				// last build used content type 11, and the request form in every other case.
				if (BindingTypeCode==5)
				{
					return SBStrUtils.__Global.StrToUTF8(Binding.SaveArtifact(Buf));
				}
				else if (OutputTypeCode==11)
				{
					return SBStrUtils.__Global.StrToUTF8(Binding.SaveResponse(Doc));
				}
				else
				{
					return SBStrUtils.__Global.StrToUTF8(Binding.SaveRequest(Doc));
				}
			}
			finally
			{
				if (Artifact!=null)
				{
					object Aux1 = Artifact;
					ErrorUtils.FreeAndNil(ref Aux1);
					Artifact = (TElSAMLArtifact)Aux1;
				}//if
				if (Binding!=null)
				{
					object Aux2 = Binding;
					ErrorUtils.FreeAndNil(ref Aux2);
					Binding = (TElSAMLBinding)Aux2;
				}//if
			}
		}
		
		/// <summary>
		/// Signer-prepared handler hooked up in BuildOutput. When the key info is X.509 data and
		/// KeyDataElements is non-empty, it rebuilds IncludeDataParams from the names found in that
		/// text. Example: "Certificate,CRL" gives 8 | 16 = 24, and every name not found keeps its
		/// bit clear.
		/// </summary>
		protected internal void tsbsamlxmlSignerPreparedEventCallback(object Sender, ref TElXMLSigner Signer)
		{
			if ((Signer.KeyData is TElXMLKeyInfoX509Data) && (KeyDataElements!=null?KeyDataElements.Length:0)>0)
			{
				(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = 0;
				if (ErrorUtils.IndexOfText(KeyDataElements, "IssuerSerial")>=ErrorUtils.StringStartIndex())
				{
					(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams|1);
				}
				if (ErrorUtils.IndexOfText(KeyDataElements, "SKI")>=ErrorUtils.StringStartIndex())
				{
					(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams|2);
				}
				if (ErrorUtils.IndexOfText(KeyDataElements, "SubjectName")>=ErrorUtils.StringStartIndex())
				{
					(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams|4);
				}
				if (ErrorUtils.IndexOfText(KeyDataElements, "Certificate")>=ErrorUtils.StringStartIndex())
				{
					(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams|8);
				}
				if (ErrorUtils.IndexOfText(KeyDataElements, "CRL")>=ErrorUtils.StringStartIndex())
				{
					(Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams|16);
				}
			}
		}
		
		/// <summary>
		/// Needed before each write, because every write frees the store in its finally block. The
		/// handler's CertStorage is cleared first so it stops pointing at a freed store. The store
		/// is rebuilt only when a non-empty chain is set.
		/// </summary>
		private void RestoreSigningChain()
		{
			if (FNativeSigningChain==null && FSignHandler is TElSAMLSignatureHandler)
			{
				(FSignHandler as TElSAMLSignatureHandler).CertStorage = null;
				if (SigningChainHolder!=null && SigningChainList.Count>0)
				{
					FNativeSigningChain = new TElMemoryCertStorage((TSBComponentBase)null);
					CertificateCopier.CopyCertificates(SigningChainList, FNativeSigningChain, true);
					(FSignHandler as TElSAMLSignatureHandler).CertStorage = FNativeSigningChain;
				}
			}
		}
		
		public string GetReference()
		{
			string Result;
			Result = ReferenceValue;
			return Result;
		}
		
		public void SetReference(string Value)
		{
			ReferenceValue = Value;
		}
		
		public string GetInResponseTo()
		{
			string Result;
			Result = ResponseToIdValue;
			return Result;
		}
		
		public void SetInResponseTo(string Value)
		{
			ResponseToIdValue = Value;
		}
		
		public SamlConditionList GetConditionsList()
		{
			SamlConditionList Result;
			Result = ConditionsListRef;
			return Result;
		}
		
		/// <summary>
		/// Copies Value's items into the owned list instead of keeping Value itself. Assigning the
		/// current reference does nothing, while null empties the list and makes the getter return
		/// null. The other list setters follow the same rule.
		/// </summary>
		public void SetConditionsList(SamlConditionList Value)
		{
			if (Value!=ConditionsListRef)
			{
				if (Value!=null)
				{
					ConditionsList.CopyFrom(Value);
					ConditionsListRef = ConditionsList;
				}
				else
				{
					ConditionsList.Clear();
					ConditionsListRef = null;
				}
			}
		}
		
		public BindingOptions GetBindingSettings()
		{
			BindingOptions Result;
			Result = BindingSettingsData;
			return Result;
		}
		
		public string GetDestination()
		{
			string Result;
			Result = DestinationValue;
			return Result;
		}
		
		public void SetDestination(string Value)
		{
			DestinationValue = Value;
		}
		
		/// <summary>
		/// Text form of the subject name ID. The setter parses text back into the same object
		/// through the factory's identifier parser.
		/// </summary>
		public string GetSubjectId()
		{
			string Result;
			Result = SubjectIdentity.GetText();
			return Result;
		}
		
		public void SetSubjectId(string Value)
		{
			((SamlIdentifier.SamlIdentifierAccessor)GetFactory()).Parse(Value, SubjectIdentity);
		}
		
		public StatementCollection GetStatements()
		{
			StatementCollection Result;
			Result = StatementListRef;
			return Result;
		}
		
		public void SetStatements(StatementCollection Value)
		{
			if (Value!=StatementListRef)
			{
				if (Value!=null)
				{
					StatementList.CopyFrom(Value);
					StatementListRef = StatementList;
				}
				else
				{
					StatementList.Clear();
					StatementListRef = null;
				}
			}
		}
		
		public ConfirmationList GetSubjectConfirmations()
		{
			ConfirmationList Result;
			Result = SubjectConfirmationListRef;
			return Result;
		}
		
		public void SetSubjectConfirmations(ConfirmationList Value)
		{
			if (Value!=SubjectConfirmationListRef)
			{
				if (Value!=null)
				{
					SubjectConfirmationList.CopyFrom(Value);
					SubjectConfirmationListRef = SubjectConfirmationList;
				}
				else
				{
					SubjectConfirmationList.Clear();
					SubjectConfirmationListRef = null;
				}
			}
		}
		
		public SamlStatementList GetIdpEntries()
		{
			SamlStatementList Result;
			Result = IdpEntryListRef;
			return Result;
		}
		
		public void SetIdpEntries(SamlStatementList Value)
		{
			if (Value!=IdpEntryListRef)
			{
				if (Value!=null)
				{
					IdpEntryList.CopyFrom(Value);
					IdpEntryListRef = IdpEntryList;
				}
				else
				{
					IdpEntryList.Clear();
					IdpEntryListRef = null;
				}
			}
		}
		
		public string GetIssuerId()
		{
			string Result;
			Result = IssuerIdentity.GetText();
			return Result;
		}
		
		public string GetRequestSubjectId()
		{
			string Result;
			Result = RequestSubjectIdentity.GetText();
			return Result;
		}
		
		public void SetRequestSubjectId(string Value)
		{
			((SamlIdentifier.SamlIdentifierAccessor)GetFactory()).Parse(Value, RequestSubjectIdentity);
		}
		
		public void SetIssuerId(string Value)
		{
			((SamlIdentifier.SamlIdentifierAccessor)GetFactory()).Parse(Value, IssuerIdentity);
		}
		
		public CertificateInfo GetSignCertificate()
		{
			CertificateInfo Result;
			Result = SignCertificateHolder;
			return Result;
		}
		
		/// <summary>
		/// Frees the held certificate and keeps a copy of Value, so later changes to Value are not
		/// seen; null leaves no certificate.
		/// </summary>
		public void SetSignCertificate(CertificateInfo Value)
		{
			object Aux1 = SignCertificateHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			SignCertificateHolder = (CertificateInfo)Aux1;
			if (Value!=null)
			{
				SignCertificateHolder = new CertificateInfo();
				SignCertificateHolder.CopyFrom(Value);
			}
		}
		
		public ConditionItem GetManageNameIdData()
		{
			ConditionItem Result;
			Result = ManageNameIdRequest;
			return Result;
		}
		
		public ConfirmationList GetAssertionSubjectConfirmations()
		{
			ConfirmationList Result;
			Result = AssertionSubjectConfirmationListRef;
			return Result;
		}
		
		public void SetAssertionSubjectConfirmations(ConfirmationList Value)
		{
			if (Value!=AssertionSubjectConfirmationListRef)
			{
				if (Value!=null)
				{
					AssertionSubjectConfirmationList.CopyFrom(Value);
					AssertionSubjectConfirmationListRef = AssertionSubjectConfirmationList;
				}
				else
				{
					AssertionSubjectConfirmationList.Clear();
					AssertionSubjectConfirmationListRef = null;
				}
			}
		}
		
		public string GetIssueInstant()
		{
			string Result;
			Result = IssueInstantText;
			return Result;
		}
		
		public void SetIssueInstant(string Value)
		{
			IssueInstantText = Value;
		}
		
		public SamlAssertionIdRequest GetAssertionIdRequestData()
		{
			SamlAssertionIdRequest Result;
			Result = AssertionIdRequestHolder;
			return Result;
		}
		
		public string GetConsent()
		{
			string Result;
			Result = ConsentValue;
			return Result;
		}
		
		public void SetConsent(string Value)
		{
			ConsentValue = Value;
		}
		
		public string GetVersion()
		{
			string Result;
			Result = VersionValue;
			return Result;
		}
		
		public void SetVersion(string Value)
		{
			VersionValue = Value;
		}
		
		public SamlReferenceList GetAttributeQueries()
		{
			SamlReferenceList Result;
			Result = AttributeQueryListRef;
			return Result;
		}
		
		public void SetAttributeQueries(SamlReferenceList Value)
		{
			if (Value!=AttributeQueryListRef)
			{
				if (Value!=null)
				{
					AttributeQueryList.CopyFrom(Value);
					AttributeQueryListRef = AttributeQueryList;
				}
				else
				{
					AttributeQueryList.Clear();
					AttributeQueryListRef = null;
				}
			}
		}
		
		public SamlConditionList GetAuthnConditions()
		{
			SamlConditionList Result;
			Result = AuthnConditionsRef;
			return Result;
		}
		
		public void SetAuthnConditions(SamlConditionList Value)
		{
			if (Value!=AuthnConditionsRef)
			{
				if (Value!=null)
				{
					AuthnConditionList.CopyFrom(Value);
					AuthnConditionsRef = AuthnConditionList;
				}
				else
				{
					AuthnConditionList.Clear();
					AuthnConditionsRef = null;
				}
			}
		}
		
		public LogoutRequestData GetLogoutData()
		{
			LogoutRequestData Result;
			Result = LogoutRequest;
			return Result;
		}
		
		public string GetRequestId()
		{
			string Result;
			Result = RequestIdValue;
			return Result;
		}
		
		public void SetRequestId(string Value)
		{
			RequestIdValue = Value;
		}
		
		public AttributeItem GetAuthnQueryData()
		{
			AttributeItem Result;
			Result = AuthnQuery;
			return Result;
		}
		
		public string GetArtifactValue()
		{
			string Result;
			Result = ArtifactValueText;
			return Result;
		}
		
		public void SetArtifactValue(string Value)
		{
			ArtifactValueText = Value;
		}
		
		public string GetAssertionIssuerId()
		{
			string Result;
			Result = AssertionIssuerIdentity.GetText();
			return Result;
		}
		
		public void SetAssertionIssuerId(string Value)
		{
			((SamlIdentifier.SamlIdentifierAccessor)GetFactory()).Parse(Value, AssertionIssuerIdentity);
		}
		
		public int GetOutputType()
		{
			int Result;
			Result = OutputTypeCode;
			return Result;
		}
		
		public int GetBindingType()
		{
			int Result;
			Result = BindingTypeCode;
			return Result;
		}
		
		public void SetBindingType(int Value)
		{
			BindingTypeCode = Value;
		}
		
		public AssertionData GetAssertionData()
		{
			AssertionData Result;
			Result = AssertionHolder;
			return Result;
		}
		
		public NameIdItem GetNameIdMappingData()
		{
			NameIdItem Result;
			Result = NameIdMappingHolder;
			return Result;
		}
		
		public SamlAuthzDecisionQuery GetAuthzDecisionData()
		{
			SamlAuthzDecisionQuery Result;
			Result = AuthzDecisionHolder;
			return Result;
		}
		
		public SamlArtifact GetArtifactData()
		{
			SamlArtifact Result;
			Result = ArtifactHolder;
			return Result;
		}
		
		/// <summary>
		/// Same free-then-copy rule as the certificate setters; null leaves ArtifactHolder null,
		/// which an artifact binding later reads.
		/// </summary>
		public void SetArtifactData(SamlArtifact Value)
		{
			object Aux1 = ArtifactHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			ArtifactHolder = (SamlArtifact)Aux1;
			if (Value!=null)
			{
				ArtifactHolder = new SamlArtifact();
				ArtifactHolder.CopyFrom(Value);
			}
		}
		
		public CertificateInfo GetKeyMaterialCertificate()
		{
			CertificateInfo Result;
			Result = KeyMaterialHolder;
			return Result;
		}
		
		public void SetKeyMaterialCertificate(CertificateInfo Value)
		{
			object Aux1 = KeyMaterialHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			KeyMaterialHolder = (CertificateInfo)Aux1;
			if (Value!=null)
			{
				KeyMaterialHolder = new CertificateInfo();
				KeyMaterialHolder.CopyFrom(Value);
			}
		}
		
		public ResponseInfo GetResponseData()
		{
			ResponseInfo Result;
			Result = ResponseHolder;
			return Result;
		}
		
		public SamlAuthnRequest GetAuthnRequestData()
		{
			SamlAuthnRequest Result;
			Result = AuthnRequestHolder;
			return Result;
		}
		
		public bool GetSigned()
		{
			bool Result;
			Result = SignedFlag;
			return Result;
		}
		
		public void SetSigned(bool Value)
		{
			SignedFlag = Value;
		}
		
		public PostBindingInfo GetPostBindingData()
		{
			PostBindingInfo Result;
			Result = PostBindingHolder;
			return Result;
		}
		
		public SamlReferenceList GetAttributeStatements()
		{
			SamlReferenceList Result;
			Result = AttributeStatementListRef;
			return Result;
		}
		
		public void SetAttributeStatements(SamlReferenceList Value)
		{
			if (Value!=AttributeStatementListRef)
			{
				if (Value!=null)
				{
					AttributeStatementList.CopyFrom(Value);
					AttributeStatementListRef = AttributeStatementList;
				}
				else
				{
					AttributeStatementList.Clear();
					AttributeStatementListRef = null;
				}
			}
		}
		
		/// <summary>
		/// 0 before the first build, or when the built message type holds no assertion list.
		/// </summary>
		public int GetAssertionCount()
		{
			int Result;
			Result = FAssertionsList!=null?FAssertionsList.Count:0;
			return Result;
		}
		
		public CertificateInfo GetEncryptionCertificate()
		{
			CertificateInfo Result;
			Result = EncryptionCertificateHolder;
			return Result;
		}
		
		public void SetEncryptionCertificate(CertificateInfo Value)
		{
			object Aux1 = EncryptionCertificateHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			EncryptionCertificateHolder = (CertificateInfo)Aux1;
			if (Value!=null)
			{
				EncryptionCertificateHolder = new CertificateInfo();
				EncryptionCertificateHolder.CopyFrom(Value);
			}
		}
		
		public bool GetDocumentOutput()
		{
			bool Result;
			Result = DocumentOutputFlag;
			return Result;
		}
		
		public void SetDocumentOutput(bool Value)
		{
			DocumentOutputFlag = Value;
		}
		
		public CertificateCollection GetSigningChain()
		{
			CertificateCollection Result;
			Result = SigningChainHolder;
			return Result;
		}
		
		public void SetSigningChain(CertificateCollection Value)
		{
			if (Value!=SigningChainHolder)
			{
				if (Value!=null)
				{
					SigningChainList.CopyFrom(Value);
					SigningChainHolder = SigningChainList;
				}
				else
				{
					SigningChainList.Clear();
					SigningChainHolder = null;
				}
			}
		}
		
		/// <summary>
		/// The Sig* accessors act on the signature handler, which exists only after BuildOutput.
		/// Before that, getters return empty text (or true for SigAfterIssuer) and setters do
		/// nothing. BuildOutput recreates the handler, so set these after the build.
		/// </summary>
		public string GetSigCanonicalizationMethod()
		{
			string Result;
			if (FSignHandler is TElSAMLSignatureHandler)
			{
				Result = SBXMLUtils.__Global.CanonicalizationMethodToURI((FSignHandler as TElSAMLSignatureHandler).CanonicalizationMethod);
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		public void SetSigCanonicalizationMethod(string Value)
		{
			// Empty values are ignored and the current method stays in place.
			if (FSignHandler is TElSAMLSignatureHandler && (Value!=null?Value.Length:0)>0)
			{
				(FSignHandler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Value);
			}
		}
		
		public bool GetSigAfterIssuer()
		{
			bool Result;
			if (FSignHandler is TElSAMLSignatureHandler)
			{
				Result = (FSignHandler as TElSAMLSignatureHandler).SignatureAfterIssuer;
			}
			else
			{
				Result = true;
			}
			return Result;
		}
		
		public void SetSigAfterIssuer(bool Value)
		{
			if (FSignHandler is TElSAMLSignatureHandler)
			{
				(FSignHandler as TElSAMLSignatureHandler).SignatureAfterIssuer = Value;
			}
		}
		
		public string GetSigMethod()
		{
			string Result;
			if (FSignHandler is TElSAMLSignatureHandler)
			{
				Result = SBXMLSec.__Global.SignatureMethodToURI((FSignHandler as TElSAMLSignatureHandler).SignatureMethod);
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		public void SetSigMethod(string Value)
		{
			if (FSignHandler is TElSAMLSignatureHandler && (Value!=null?Value.Length:0)>0)
			{
				(FSignHandler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(Value);
			}
		}
		
		public string GetSigDigestMethod()
		{
			string Result;
			if (FSignHandler is TElSAMLSignatureHandler)
			{
				Result = SBXMLSec.__Global.DigestMethodToURI((FSignHandler as TElSAMLSignatureHandler).DigestMethod);
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		public void SetSigDigestMethod(string Value)
		{
			if (FSignHandler is TElSAMLSignatureHandler && (Value!=null?Value.Length:0)>0)
			{
				(FSignHandler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(Value);
			}
		}
		
		/// <summary>
		/// Named settings are matched with ErrorUtils.SameText, and unknown names go to the base
		/// class. Values pass through the factory's encoders, except DateTimeFormat, which returns
		/// its pattern text as it is.
		/// </summary>
		protected internal override string GetSetting(string Name)
		{
			SamlMessageBuilder QF;
			string Result;
			QF = this;
			if (ErrorUtils.SameText(Name, "SigCanonicalizationMethod"))
			{
				Result = GetFactory().EncodeString(QF.GetSigCanonicalizationMethod());
			}
			else if (ErrorUtils.SameText(Name, "SigAfterIssuer"))
			{
				Result = GetFactory().EncodeBool(QF.GetSigAfterIssuer());
			}
			else if (ErrorUtils.SameText(Name, "SigMethod"))
			{
				Result = GetFactory().EncodeString(QF.GetSigMethod());
			}
			else if (ErrorUtils.SameText(Name, "SigDigestMethod"))
			{
				Result = GetFactory().EncodeString(QF.GetSigDigestMethod());
			}
			else if (ErrorUtils.SameText(Name, "TimeZoneOffset"))
			{
				// TimeZoneOffset and DateTimeFormat are static library globals, so changing them
				// affects every builder, not only this one.
				Result = GetFactory().EncodeInt(SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
			}
			else if (ErrorUtils.SameText(Name, "DateTimeFormat"))
			{
				switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat)
				{
					case TSBXMLDateTimeFormat.xdfYear:
					{
						Result = "yyyy";
						break;
					}
					case TSBXMLDateTimeFormat.xdfYearMonth:
					{
						Result = "yyyy-mm";
						break;
					}
					case TSBXMLDateTimeFormat.xdfFullDate:
					{
						Result = "yyyy-mm-dd";
						break;
					}
					case TSBXMLDateTimeFormat.xdfDateHoursMinutes:
					{
						Result = "yyyy-mm-ddthh:mmtzd";
						break;
					}
					case TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
					{
						Result = "yyyy-mm-ddthh:mm:ss.stzd";
						break;
					}
					case TSBXMLDateTimeFormat.xdfFullDateTime:
					{
						Result = "yyyy-mm-ddthh:mm:ss.ssstzd";
						break;
					}
					// This default pattern matches what SetSetting maps unrecognised text to, so
					// any unknown value reads back as this pattern.
					default:
					{
						Result = "yyyy-mm-ddthh:mm:sstzd";
						break;
					}
				}
			}
			else if (ErrorUtils.SameText(Name, "SAMLPrefix"))
			{
				Result = GetFactory().EncodeString(SamlPrefix);
			}
			else if (ErrorUtils.SameText(Name, "SAMLProtocolPrefix"))
			{
				Result = GetFactory().EncodeString(SamlProtocolPrefix);
			}
			else if (ErrorUtils.SameText(Name, "BodyOnly"))
			{
				Result = GetFactory().EncodeBool(BodyOnly);
			}
			else if (ErrorUtils.SameText(Name, "KeyDataElements"))
			{
				Result = GetFactory().EncodeString(KeyDataElements);
			}
			else
			{
				Result = base.GetSetting(Name);
			}
			return Result;
		}
		
		protected internal override void SetSetting(string Name, string Value)
		{
			SamlMessageBuilder QF;
			QF = this;
			if (ErrorUtils.SameText(Name, "SigCanonicalizationMethod"))
			{
				QF.SetSigCanonicalizationMethod(GetFactory().DecodeString(Value));
			}
			else if (ErrorUtils.SameText(Name, "SigAfterIssuer"))
			{
				QF.SetSigAfterIssuer(GetFactory().DecodeBool(Value));
			}
			else if (ErrorUtils.SameText(Name, "SigMethod"))
			{
				QF.SetSigMethod(GetFactory().DecodeString(Value));
			}
			else if (ErrorUtils.SameText(Name, "SigDigestMethod"))
			{
				QF.SetSigDigestMethod(GetFactory().DecodeString(Value));
			}
			else if (ErrorUtils.SameText(Name, "TimeZoneOffset"))
			{
				SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = GetFactory().DecodeInt(Value);
			}
			else if (ErrorUtils.SameText(Name, "DateTimeFormat"))
			{
				string LowercaseValue;
				// Lowercased before matching, so "YYYY-MM-DD" selects the same format as
				// "yyyy-mm-dd". Unmatched text selects the seconds format. Example:
				// "yyyy-mm-ddThh:mm:ssTZD" lowercases to the default pattern and lands in the else
				// branch.
				LowercaseValue = SBStrUtils.__Global.StringToLower(Value);
				if (ErrorUtils.SameText(LowercaseValue, "yyyy"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfYear;
				}
				else if (ErrorUtils.SameText(LowercaseValue, "yyyy-mm"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfYearMonth;
				}
				else if (ErrorUtils.SameText(LowercaseValue, "yyyy-mm-dd"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfFullDate;
				}
				else if (ErrorUtils.SameText(LowercaseValue, "yyyy-mm-ddthh:mmtzd"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateHoursMinutes;
				}
				else if (ErrorUtils.SameText(LowercaseValue, "yyyy-mm-ddthh:mm:ss.stzd"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
				}
				else if (ErrorUtils.SameText(LowercaseValue, "yyyy-mm-ddthh:mm:ss.ssstzd"))
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfFullDateTime;
				}
				else
				{
					SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
				}
			}
			else if (ErrorUtils.SameText(Name, "SAMLPrefix"))
			{
				SamlPrefix = GetFactory().DecodeString(Value);
			}
			else if (ErrorUtils.SameText(Name, "SAMLProtocolPrefix"))
			{
				SamlProtocolPrefix = GetFactory().DecodeString(Value);
			}
			else if (ErrorUtils.SameText(Name, "BodyOnly"))
			{
				BodyOnly = GetFactory().DecodeBool(Value);
			}
			else if (ErrorUtils.SameText(Name, "KeyDataElements"))
			{
				KeyDataElements = GetFactory().DecodeString(Value);
			}
			else
			{
				base.SetSetting(Name, Value);
			}
		}
		
		/// <summary>
		/// Owner and Data go to the base class. Each list's Ref starts pointing at the list itself,
		/// so getters return live lists. Certificates, handlers and native elements start null, and
		/// Version defaults to "2.0".
		/// </summary>
		public SamlMessageBuilder(object Owner, object Data):base(Owner,Data)
		{
			if (Owner is IErrorFeedback)
			{
				OwnerObject = (IErrorFeedback)(Owner);
			}
			
			ResponseToIdValue = "";
			ConditionsList = new SamlConditionList();
			ConditionsListRef = ConditionsList;
			BindingSettingsData = new BindingOptions();
			DestinationValue = "";
			SubjectIdentity = new NameIdentity();
			StatementList = new StatementCollection();
			StatementListRef = StatementList;
			SubjectConfirmationList = new ConfirmationList();
			SubjectConfirmationListRef = SubjectConfirmationList;
			IdpEntryList = new SamlStatementList();
			IdpEntryListRef = IdpEntryList;
			IssuerIdentity = new NameIdentity();
			SignCertificateHolder = null;
			ManageNameIdRequest = new ConditionItem();
			AssertionSubjectConfirmationList = new ConfirmationList();
			AssertionSubjectConfirmationListRef = AssertionSubjectConfirmationList;
			IssueInstantText = "";
			RequestSubjectIdentity = new NameIdentity();
			AssertionIdRequestHolder = new SamlAssertionIdRequest();
			ConsentValue = "";
			VersionValue = "2.0";
			AttributeQueryList = new SamlReferenceList();
			AttributeQueryListRef = AttributeQueryList;
			AuthnConditionList = new SamlConditionList();
			AuthnConditionsRef = AuthnConditionList;
			LogoutRequest = new LogoutRequestData();
			RequestIdValue = "";
			AuthnQuery = new AttributeItem();
			ArtifactValueText = "";
			AssertionIssuerIdentity = new NameIdentity();
			OutputTypeCode = 0;
			AssertionHolder = new AssertionData();
			NameIdMappingHolder = new NameIdItem();
			AuthzDecisionHolder = new SamlAuthzDecisionQuery();
			SubjectConfirmationList = new ConfirmationList();
			SubjectConfirmationListRef = SubjectConfirmationList;
			ArtifactHolder = new SamlArtifact();
			KeyMaterialHolder = null;
			ResponseHolder = new ResponseInfo();
			AuthnRequestHolder = new SamlAuthnRequest();
			SignedFlag = false;
			PostBindingHolder = new PostBindingInfo();
			AttributeStatementList = new SamlReferenceList();
			AttributeStatementListRef = AttributeStatementList;
			EncryptionCertificateHolder = null;
			DocumentOutputFlag = false;
			RawValue = "";
			FNativeSigningChain = null;
			SigningChainList = new CertificateCollection();
			SigningChainHolder = SigningChainList;
			FEncryptionHandler = null;
			FSignHandler = null;
			FNativeRequest = null;
			FNativeResponse = null;
			SamlPrefix = "";
			SamlProtocolPrefix = "";
			BodyOnly = false;
			KeyDataElements = "";
		}
		
		/// <summary>
		/// Frees owned settings objects, handlers, the chain store and the native elements, setting
		/// each field to null, then lets the base class release its parts.
		/// </summary>
		public override void ReleaseComponents()
		{
			object Aux1 = ConditionsList;
			ErrorUtils.FreeAndNil(ref Aux1);
			ConditionsList = (SamlConditionList)(Aux1);
			Aux1 = BindingSettingsData;
			ErrorUtils.FreeAndNil(ref Aux1);
			BindingSettingsData = (BindingOptions)(Aux1);
			Aux1 = SubjectIdentity;
			ErrorUtils.FreeAndNil(ref Aux1);
			SubjectIdentity = (NameIdentity)(Aux1);
			Aux1 = StatementList;
			ErrorUtils.FreeAndNil(ref Aux1);
			StatementList = (StatementCollection)(Aux1);
			Aux1 = SubjectConfirmationList;
			ErrorUtils.FreeAndNil(ref Aux1);
			SubjectConfirmationList = (ConfirmationList)(Aux1);
			Aux1 = IdpEntryList;
			ErrorUtils.FreeAndNil(ref Aux1);
			IdpEntryList = (SamlStatementList)(Aux1);
			Aux1 = IssuerIdentity;
			ErrorUtils.FreeAndNil(ref Aux1);
			IssuerIdentity = (NameIdentity)(Aux1);
			Aux1 = SignCertificateHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			SignCertificateHolder = (CertificateInfo)(Aux1);
			Aux1 = ManageNameIdRequest;
			ErrorUtils.FreeAndNil(ref Aux1);
			ManageNameIdRequest = (ConditionItem)(Aux1);
			Aux1 = AssertionSubjectConfirmationList;
			ErrorUtils.FreeAndNil(ref Aux1);
			AssertionSubjectConfirmationList = (ConfirmationList)(Aux1);
			Aux1 = RequestSubjectIdentity;
			ErrorUtils.FreeAndNil(ref Aux1);
			RequestSubjectIdentity = (NameIdentity)(Aux1);
			Aux1 = AssertionIdRequestHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			AssertionIdRequestHolder = (SamlAssertionIdRequest)(Aux1);
			Aux1 = AttributeQueryList;
			ErrorUtils.FreeAndNil(ref Aux1);
			AttributeQueryList = (SamlReferenceList)(Aux1);
			Aux1 = AuthnConditionList;
			ErrorUtils.FreeAndNil(ref Aux1);
			AuthnConditionList = (SamlConditionList)(Aux1);
			Aux1 = LogoutRequest;
			ErrorUtils.FreeAndNil(ref Aux1);
			LogoutRequest = (LogoutRequestData)(Aux1);
			Aux1 = AuthnQuery;
			ErrorUtils.FreeAndNil(ref Aux1);
			AuthnQuery = (AttributeItem)(Aux1);
			Aux1 = AssertionIssuerIdentity;
			ErrorUtils.FreeAndNil(ref Aux1);
			AssertionIssuerIdentity = (NameIdentity)(Aux1);
			Aux1 = AssertionHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			AssertionHolder = (AssertionData)(Aux1);
			Aux1 = NameIdMappingHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			NameIdMappingHolder = (NameIdItem)(Aux1);
			Aux1 = AuthzDecisionHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			AuthzDecisionHolder = (SamlAuthzDecisionQuery)(Aux1);
			Aux1 = ArtifactHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			ArtifactHolder = (SamlArtifact)(Aux1);
			Aux1 = KeyMaterialHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			KeyMaterialHolder = (CertificateInfo)(Aux1);
			Aux1 = ResponseHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			ResponseHolder = (ResponseInfo)(Aux1);
			Aux1 = AuthnRequestHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			AuthnRequestHolder = (SamlAuthnRequest)(Aux1);
			Aux1 = PostBindingHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			PostBindingHolder = (PostBindingInfo)(Aux1);
			Aux1 = AttributeStatementList;
			ErrorUtils.FreeAndNil(ref Aux1);
			AttributeStatementList = (SamlReferenceList)(Aux1);
			Aux1 = EncryptionCertificateHolder;
			ErrorUtils.FreeAndNil(ref Aux1);
			EncryptionCertificateHolder = (CertificateInfo)(Aux1);
			Aux1 = SigningChainList;
			ErrorUtils.FreeAndNil(ref Aux1);
			SigningChainList = (CertificateCollection)(Aux1);
			Aux1 = FNativeSigningChain;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeSigningChain = (TElMemoryCertStorage)(Aux1);
			Aux1 = FEncryptionHandler;
			ErrorUtils.FreeAndNil(ref Aux1);
			FEncryptionHandler = (TElSAMLSecurityHandler)(Aux1);
			Aux1 = FSignHandler;
			ErrorUtils.FreeAndNil(ref Aux1);
			FSignHandler = (TElSAMLSecurityHandler)(Aux1);
			Aux1 = FNativeRequest;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeRequest = (TElSAMLRequestAbstractType)(Aux1);
			Aux1 = FNativeResponse;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeResponse = (TElSAMLStatusResponseType)(Aux1);
			base.ReleaseComponents();
		}
		
		/// <summary>
		/// Creates a new native message of the given content type. Earlier native objects, handlers
		/// and the chain store are freed, so previously added assertions are gone and Sig* settings
		/// return to the new handler's defaults. 0 and codes outside 1 to 11 throw.
		/// </summary>
		public void BuildOutput(int ContentType)
		{
			SamlMessageBuilder NI;
			int Idx;
			int i;
			NI = this;
			if (ContentType==0)
			{
				throw new BlackboxException(30408708, "Invalid output content type");
			}
			OutputTypeCode = ContentType;
			// Dropped before the native elements it points into are freed.
			FAssertionsList = null;
			object Aux1 = FEncryptionHandler;
			ErrorUtils.FreeAndNil(ref Aux1);
			FEncryptionHandler = (TElSAMLSecurityHandler)(Aux1);
			Aux1 = FSignHandler;
			ErrorUtils.FreeAndNil(ref Aux1);
			FSignHandler = (TElSAMLSecurityHandler)(Aux1);
			Aux1 = FNativeRequest;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeRequest = (TElSAMLRequestAbstractType)(Aux1);
			Aux1 = FNativeResponse;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeResponse = (TElSAMLStatusResponseType)(Aux1);
			Aux1 = FNativeSigningChain;
			ErrorUtils.FreeAndNil(ref Aux1);
			FNativeSigningChain = (TElMemoryCertStorage)(Aux1);
			// A new encryption handler is always created; a certificate is loaded into it only
			// when one is set.
			FEncryptionHandler = new TElSAMLEncryptionHandler();
			if (EncryptionCertificateHolder!=null)
			{
				(FEncryptionHandler as TElSAMLEncryptionHandler).Certificate = EncryptionCertificateHolder.NativeCertificate;
			}
			// Reference validation is turned on, and the callback applies KeyDataElements when the
			// signer is prepared.
			FSignHandler = new TElSAMLSignatureHandler();
			(FSignHandler as TElSAMLSignatureHandler).OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(tsbsamlxmlSignerPreparedEventCallback);
			(FSignHandler as TElSAMLSignatureHandler).ValidateReferences = true;
			if (SignCertificateHolder!=null)
			{
				(FSignHandler as TElSAMLSignatureHandler).Certificate = SignCertificateHolder.NativeCertificate;
			}
			if (SigningChainHolder!=null && SigningChainList.Count>0)
			{
				FNativeSigningChain = new TElMemoryCertStorage((TSBComponentBase)null);
				CertificateCopier.CopyCertificates(SigningChainList, FNativeSigningChain, true);
				(FSignHandler as TElSAMLSignatureHandler).CertStorage = FNativeSigningChain;
			}
			if (OutputTypeCode==1)
			{
				FNativeRequest = new TElSAMLAssertionIDRequestElement();
				AssertionIdRequestHolder.ExportNative(FNativeRequest as TElSAMLAssertionIDRequestElement);
			}
			else if (OutputTypeCode==2)
			{
				FNativeRequest = new TElSAMLSubjectQueryElement();
				// A request subject is written when there is an ID or at least one confirmation.
				// It uses SubjectConfirmationList, not the assertion confirmation list.
				if (!RequestSubjectIdentity.IsEmpty() || SubjectConfirmationList.Count>0)
				{
					(FNativeRequest as TElSAMLSubjectQueryElement).Subject = new TElSAMLSubjectElement();
					NI.SaveSubjectIDAndConfirmations(RequestSubjectIdentity, SubjectConfirmationList, (FNativeRequest as TElSAMLSubjectQueryElement).Subject);
				}
			}
			else if (OutputTypeCode==3)
			{
				FNativeRequest = new TElSAMLAuthnQueryElement();
				if (!RequestSubjectIdentity.IsEmpty() || SubjectConfirmationList.Count>0)
				{
					(FNativeRequest as TElSAMLAuthnQueryElement).Subject = new TElSAMLSubjectElement();
					NI.SaveSubjectIDAndConfirmations(RequestSubjectIdentity, SubjectConfirmationList, (FNativeRequest as TElSAMLAuthnQueryElement).Subject);
				}
				// The authentication query data is exported after the subject, into the same
				// element.
				AuthnQuery.ExportNative(FNativeRequest as TElSAMLAuthnQueryElement);
			}
			else if (OutputTypeCode==4)
			{
				FNativeRequest = new TElSAMLAttributeQueryElement();
				if (!RequestSubjectIdentity.IsEmpty() || SubjectConfirmationList.Count>0)
				{
					(FNativeRequest as TElSAMLAttributeQueryElement).Subject = new TElSAMLSubjectElement();
					NI.SaveSubjectIDAndConfirmations(RequestSubjectIdentity, SubjectConfirmationList, (FNativeRequest as TElSAMLAttributeQueryElement).Subject);
				}
				int Limit1;
				Limit1 = AttributeQueryList.Count-1;
				i = 0;
				if (i<=Limit1)
				{
					Limit1++;
					do
					{
						Idx = (FNativeRequest as TElSAMLAttributeQueryElement).AddAttribute();
						(AttributeQueryList.GetItem(i) as SamlAttributeData).ExportNative(((FNativeRequest as TElSAMLAttributeQueryElement))[Idx], FEncryptionHandler);
						i++;
					}
					while (!(i==Limit1));
				}
			}
			else if (OutputTypeCode==5)
			{
				FNativeRequest = new TElSAMLAuthzDecisionQueryElement();
				if (!RequestSubjectIdentity.IsEmpty() || SubjectConfirmationList.Count>0)
				{
					(FNativeRequest as TElSAMLAuthzDecisionQueryElement).Subject = new TElSAMLSubjectElement();
					NI.SaveSubjectIDAndConfirmations(RequestSubjectIdentity, SubjectConfirmationList, (FNativeRequest as TElSAMLAuthzDecisionQueryElement).Subject);
				}
				AuthzDecisionHolder.ExportNative(FNativeRequest as TElSAMLAuthzDecisionQueryElement);
			}
			else if (OutputTypeCode==6)
			{
				FNativeRequest = new TElSAMLAuthnRequestElement();
				if (!RequestSubjectIdentity.IsEmpty() || SubjectConfirmationList.Count>0)
				{
					(FNativeRequest as TElSAMLAuthnRequestElement).Subject = new TElSAMLSubjectElement();
					NI.SaveSubjectIDAndConfirmations(RequestSubjectIdentity, SubjectConfirmationList, (FNativeRequest as TElSAMLAuthnRequestElement).Subject);
				}
				int Limit2;
				Limit2 = IdpEntryList.Count-1;
				i = 0;
				if (i<=Limit2)
				{
					{
						Limit2++;
						do
						{
							// Scoping and its IDP list are created on the first entry, so an empty
							// IdpEntryList writes no Scoping element.
							if ((FNativeRequest as TElSAMLAuthnRequestElement).Scoping==null)
							{
								(FNativeRequest as TElSAMLAuthnRequestElement).Scoping = new TElSAMLScopingElement();
								(FNativeRequest as TElSAMLAuthnRequestElement).Scoping.IDPList = new TElSAMLIDPListElement();
							}
							Idx = (FNativeRequest as TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
							(IdpEntryList.GetItem(i) as IdpEntryData).ExportNative(((FNativeRequest as TElSAMLAuthnRequestElement).Scoping.IDPList)[Idx]);
							i++;
						}
						while (!(i==Limit2));
					}
				}
				// AuthnRequestHolder exports first, with the condition list passed in. Each
				// AuthnConditionList item is then appended in order to the request's Conditions.
				AuthnRequestHolder.ExportNative(AuthnConditionList, FNativeRequest as TElSAMLAuthnRequestElement);
				int Limit3;
				Limit3 = AuthnConditionList.Count-1;
				i = 0;
				if (i<=Limit3)
				{
					{
						Limit3++;
						do
						{
							(FNativeRequest as TElSAMLAuthnRequestElement).Conditions.AddCondition((AuthnConditionList.GetItem(i) as ConditionData).ExportNative());
							i++;
						}
						while (!(i==Limit3));
					}
				}
			}
			else if (OutputTypeCode==7)
			{
				FNativeRequest = new TElSAMLManageNameIDRequestElement();
				ManageNameIdRequest.ExportNative(FNativeRequest as TElSAMLManageNameIDRequestElement, FEncryptionHandler);
			}
			else if (OutputTypeCode==8)
			{
				FNativeRequest = new TElSAMLLogoutRequestElement();
				LogoutRequest.ExportNative(FNativeRequest as TElSAMLLogoutRequestElement, FEncryptionHandler);
			}
			else if (OutputTypeCode==9)
			{
				FNativeRequest = new TElSAMLNameIDMappingRequestElement();
				NameIdMappingHolder.ExportNative(FNativeRequest as TElSAMLNameIDMappingRequestElement, FEncryptionHandler);
			}
			else if (OutputTypeCode==10)
			{
				// Only the artifact text is set for an artifact resolve request.
				FNativeRequest = new TElSAMLArtifactResolveElement();
				(FNativeRequest as TElSAMLArtifactResolveElement).Artifact = ArtifactValueText;
			}
			else if (OutputTypeCode==11)
			{
				// ResponseKind 0 builds a Response, 1 an ArtifactResponse and 2 a
				// ManageNameIDResponse. Only a Response later gets an assertion list.
				if (ResponseHolder.ResponseKind==0)
				{
					FNativeResponse = new TElSAMLResponseElement();
				}
				else if (ResponseHolder.ResponseKind==1)
				{
					FNativeResponse = new TElSAMLArtifactResponseElement();
				}
				else if (ResponseHolder.ResponseKind==2)
				{
					FNativeResponse = new TElSAMLManageNameIDResponseElement();
				}
				ResponseHolder.ExportNative(FNativeResponse, FEncryptionHandler);
			}
			else
			{
				throw new BlackboxException(30408708, "Invalid output content type");
			}
			// The common header is filled last. The assertion list is bound only for a Response,
			// or for an authorization decision query that already has Evidence. Otherwise it stays
			// null, and AddAssertion creates Evidence later for that query type.
			if (FNativeRequest!=null)
			{
				NI.InitRequest(FNativeRequest);
				if (FNativeRequest is TElSAMLAuthzDecisionQueryElement && (FNativeRequest as TElSAMLAuthzDecisionQueryElement).Evidence!=null)
				{
					FAssertionsList = (FNativeRequest as TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
				}
			}
			else if (FNativeResponse!=null)
			{
				NI.InitResponse(FNativeResponse);
				if (FNativeResponse is TElSAMLResponseElement)
				{
					FAssertionsList = (FNativeResponse as TElSAMLResponseElement).GetAssertions();
				}
			}
			else
			{
				throw new BlackboxException(30408706, "Invalid output content type");
			}
		}
		
		/// <summary>
		/// Serialises the built message into Output. Prefixes and BodyOnly are applied now rather
		/// than at build time, so they may change between writes. The document and the chain store
		/// are freed afterwards.
		/// </summary>
		public void WriteXmlTo(System.IO.Stream Output)
		{
			SamlMessageBuilder NI;
			TElXMLDOMDocument Doc;
			TElXMLDOMElement Root;
			string S;
			int i;
			byte[] B;
			B = null;
			NI = this;
			NI.EnsureDocumentCreated();
			// Rebuilds the chain store that an earlier write freed, before the signature is made
			// during serialisation.
			NI.RestoreSigningChain();
			Doc = new TElXMLDOMDocument();
			try
			{
				if (FNativeRequest!=null)
				{
					FNativeRequest.CustomPrefix = SamlProtocolPrefix;
					Root = FNativeRequest.SaveToXML(Doc);
				}
				else if (FNativeResponse!=null)
				{
					FNativeResponse.CustomPrefix = SamlProtocolPrefix;
					if (FNativeResponse is TElSAMLResponseElement)
					{
						(FNativeResponse as TElSAMLResponseElement).BodyOnly = BodyOnly;
						int Limit2;
						// Each assertion of a Response takes SamlPrefix, while the message element
						// itself takes SamlProtocolPrefix.
						Limit2 = (FNativeResponse as TElSAMLResponseElement).AssertionCount-1;
						i = 0;
						if (i<=Limit2)
						{
							{
								Limit2++;
								do
								{
									((FNativeResponse as TElSAMLResponseElement))[i].CustomPrefix = SamlPrefix;
									i++;
								}
								while (!(i==Limit2));
							}
						}
					}
					Root = FNativeResponse.SaveToXML(Doc);
				}
				else
				{
					Root = null;
				}
				Doc.AppendChild(Root);
				// Binding code 0 writes XML directly: the whole document when DocumentOutputFlag
				// is set, otherwise the root element's outer XML as UTF-8.
				if (NI.BindingTypeCode==0)
				{
					if (!DocumentOutputFlag)
					{
						S = Doc.DocumentElement.OuterXML;
						B = SBStrUtils.__Global.StrToUTF8(S);
					}
					if (DocumentOutputFlag)
					{
						Doc.SaveToStream(Output);
					}
					else
					{
						SBStreams.__Global.StreamWrite(Output, B);
					}
				}
				else
				{
					B = NI.SaveWithBinding(Doc);
					SBStreams.__Global.StreamWrite(Output, B);
				}
			}
			finally
			{
				object Aux1 = Doc;
				ErrorUtils.FreeAndNil(ref Aux1);
				Doc = (TElXMLDOMDocument)(Aux1);
				Aux1 = FNativeSigningChain;
				ErrorUtils.FreeAndNil(ref Aux1);
				FNativeSigningChain = (TElMemoryCertStorage)(Aux1);
			}
		}
		
		/// <summary>
		/// Same flow as WriteXmlTo, but written to a file. Without document output it writes the
		/// root element's canonical form from GetOuterXMLCanonical, not plain outer XML, so the
		/// bytes can differ from WriteXmlTo.
		/// </summary>
		public void SaveXmlToFile(string FileName)
		{
			SamlMessageBuilder NI;
			TElXMLDOMDocument Doc;
			TElXMLDOMElement Root;
			string S;
			int i;
			byte[] B;
			NI = this;
			NI.EnsureDocumentCreated();
			NI.RestoreSigningChain();
			Doc = new TElXMLDOMDocument();
			try
			{
				if (FNativeRequest!=null)
				{
					FNativeRequest.CustomPrefix = SamlProtocolPrefix;
					Root = FNativeRequest.SaveToXML(Doc);
				}
				else if (FNativeResponse!=null)
				{
					FNativeResponse.CustomPrefix = SamlProtocolPrefix;
					if (FNativeResponse is TElSAMLResponseElement)
					{
						(FNativeResponse as TElSAMLResponseElement).BodyOnly = BodyOnly;
						int Limit2;
						Limit2 = (FNativeResponse as TElSAMLResponseElement).AssertionCount-1;
						i = 0;
						if (i<=Limit2)
						{
							{
								Limit2++;
								do
								{
									((FNativeResponse as TElSAMLResponseElement))[i].CustomPrefix = SamlPrefix;
									i++;
								}
								while (!(i==Limit2));
							}
						}
					}
					Root = FNativeResponse.SaveToXML(Doc);
				}
				else
				{
					Root = null;
				}
				Doc.AppendChild(Root);
				if (NI.BindingTypeCode==0)
				{
					if (!DocumentOutputFlag)
					{
						S = Doc.DocumentElement.GetOuterXMLCanonical((short)1);
						B = SBStrUtils.__Global.StrToUTF8(S);
						NI.WriteBytesToFile(FileName, B);
					}
					else
					{
						Doc.SaveToFile(FileName);
					}
				}
				else
				{
					B = NI.SaveWithBinding(Doc);
					NI.WriteBytesToFile(FileName, B);
				}
			}
			finally
			{
				object Aux1 = Doc;
				ErrorUtils.FreeAndNil(ref Aux1);
				Doc = (TElXMLDOMDocument)(Aux1);
				Aux1 = FNativeSigningChain;
				ErrorUtils.FreeAndNil(ref Aux1);
				FNativeSigningChain = (TElMemoryCertStorage)(Aux1);
			}
		}
		
		/// <summary>
		/// Collects the WriteXmlTo output in memory; the stream is rewound to 0 before all bytes
		/// are read back.
		/// </summary>
		public byte[] GetXmlBytes()
		{
			SamlMessageBuilder TE;
			MemoryStream MS;
			TE = this;
			MS = new MemoryStream();
			try
			{
				TE.WriteXmlTo(MS);
				SBStreams.__Global.StreamSetPosition(MS, 0L);
				return SBStreams.__Global.StreamReadAll(MS);
			}
			finally
			{
				object Aux1 = MS;
				ErrorUtils.FreeAndNil(ref Aux1);
				MS = (MemoryStream)(Aux1);
			}
		}
		
		/// <summary>
		/// Decodes the bytes as UTF-8. With a binding set, this is the binding output, not plain
		/// XML.
		/// </summary>
		public string GetXmlString()
		{
			SamlMessageBuilder TE;
			TE = this;
			string Result;
			Result = SBStrUtils.__Global.UTF8ToStr(TE.GetXmlBytes());
			return Result;
		}
		
		/// <summary>
		/// Builds an assertion from the current assertion settings, appends it, and returns its
		/// index from ArrayList.Add. For an authorization decision query, Evidence is created on
		/// first use. Throws before BuildOutput and for types that have no assertion list.
		/// </summary>
		public int AddAssertion()
		{
			SamlMessageBuilder TE;
			TE = this;
			if (FNativeRequest != null && FNativeRequest is TElSAMLAuthzDecisionQueryElement && (FNativeRequest as TElSAMLAuthzDecisionQueryElement).Evidence==null)
			{
				(FNativeRequest as TElSAMLAuthzDecisionQueryElement).Evidence = new TElSAMLEvidenceElement();
				FAssertionsList = (FNativeRequest as TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
			}
			if (FAssertionsList==null)
			{
				throw new BlackboxException(30408711, "Document not created or assertions are not supported for selected output type");
			}
			int Result;
			Result = FAssertionsList.Add(TE.SaveAssertion());
			return Result;
		}
		
		/// <summary>
		/// Resets only the inputs used to build assertions. Assertions already added and the
		/// message-level settings are left as they are.
		/// </summary>
		public void ClearAll()
		{
			AssertionHolder.Reset();
			AssertionIssuerIdentity.Reset();
			SubjectIdentity.Reset();
			AssertionSubjectConfirmationList.Clear();
			ConditionsList.Clear();
			StatementList.Clear();
			AttributeStatementList.Clear();
		}
		
		/// <summary>
		/// Returns silently when no assertion list exists, whereas the advice methods throw in that
		/// case. Otherwise it frees the entry and removes it, which shifts later indexes down by
		/// one.
		/// </summary>
		public void RemoveAssertion(int Index)
		{
			if (FAssertionsList == null)
			{
				return;
			}
			if (Index<0 || Index>=FAssertionsList.Count)
			{
				ErrorUtils.RaiseIndexError(Index, "Assertion index is out of bounds");
			}
			TElSAMLAssertionType Assertion;
			Assertion = FAssertionsList[Index] as TElSAMLAssertionType;
			object Aux1 = Assertion;
			ErrorUtils.FreeAndNil(ref Aux1);
			Assertion = (TElSAMLAssertionType)(Aux1);
			FAssertionsList.RemoveAt(Index);
		}
		
		/// <summary>
		/// Frees every assertion object, then empties the list itself.
		/// </summary>
		public void ClearAssertions()
		{
			if (FAssertionsList == null || FAssertionsList.Count==0)
			{
				return;
			}
			int i;
			int Limit1;
			TElSAMLAssertionType Assertion;
			Limit1 = FAssertionsList.Count-1;
			i = 0;
			if (i<=Limit1)
			{
				Limit1++;
				do
				{
					Assertion = FAssertionsList[i] as TElSAMLAssertionType;
					object Aux1 = Assertion;
					ErrorUtils.FreeAndNil(ref Aux1);
					Assertion = (TElSAMLAssertionType)(Aux1);
					i++;
				}
				while (!(i==Limit1));
			}
			FAssertionsList.Clear();
		}
		
		/// <summary>
		/// Builds an advice assertion from the current settings and adds it under the entry at
		/// Index, creating Advice when needed. Returns -1 when that entry is not a full assertion
		/// element.
		/// </summary>
		public int AddAdviceAssertion(int Index)
		{
			SamlMessageBuilder TE;
			TElSAMLAssertionType Assertion;
			int Result;
			Result = -1;
			TE = this;
			if (FAssertionsList==null)
			{
				throw new BlackboxException(30408711, "Document not created or assertions are not supported for selected output type");
			}
			if (Index<0 || Index>=FAssertionsList.Count)
			{
				ErrorUtils.RaiseIndexError(Index, "Assertion index is out of bounds");
			}
			Assertion = FAssertionsList[Index] as TElSAMLAssertionType;
			// The as-cast gives null for any other item type, which then fails this test, so the
			// result stays -1.
			if (Assertion is TElSAMLAssertionElement)
			{
				if ((Assertion as TElSAMLAssertionElement).Advice==null)
				{
					(Assertion as TElSAMLAssertionElement).Advice = new TElSAMLAdviceElement();
				}
				Result = (Assertion as TElSAMLAssertionElement).Advice.AddAssertion(TE.SaveAssertion());
			}
			return Result;
		}
		
		/// <summary>
		/// Frees the whole Advice of a full assertion and clears the reference; other entry forms
		/// are left untouched.
		/// </summary>
		public void RemoveAdvice(int Index)
		{
			if (FAssertionsList==null)
			{
				throw new BlackboxException(30408711, "Document not created or assertions are not supported for selected output type");
			}
			if (Index<0 || Index>=FAssertionsList.Count)
			{
				ErrorUtils.RaiseIndexError(Index, "Assertion index is out of bounds");
			}
			TElSAMLAssertionType Assertion;
			Assertion = FAssertionsList[Index] as TElSAMLAssertionType;
			if (Assertion is TElSAMLAssertionElement)
			{
				TElSAMLAdviceElement Advice;
				Advice = (Assertion as TElSAMLAssertionElement).Advice;
				object Aux1 = Advice;
				ErrorUtils.FreeAndNil(ref Aux1);
				Advice = (TElSAMLAdviceElement)(Aux1);
				(Assertion as TElSAMLAssertionElement).Advice = null;
			}
		}
		
		/// <summary>
		/// Removes one advice assertion. When that leaves the Advice empty, it is freed and
		/// cleared, so no empty Advice element remains.
		/// </summary>
		public void RemoveAdviceAssertion(int Index, int AdviceIndex)
		{
			if (FAssertionsList==null)
			{
				throw new BlackboxException(30408711, "Document not created or assertions are not supported for selected output type");
			}
			if (Index<0 || Index>=FAssertionsList.Count)
			{
				ErrorUtils.RaiseIndexError(Index, "Assertion index is out of bounds");
			}
			TElSAMLAssertionType Assertion;
			Assertion = FAssertionsList[Index] as TElSAMLAssertionType;
			if (Assertion is TElSAMLAssertionElement)
			{
				TElSAMLAdviceElement Advice;
				if (AdviceIndex<0 || AdviceIndex>=(Assertion as TElSAMLAssertionElement).Advice.AssertionCount)
				{
					ErrorUtils.RaiseIndexError(AdviceIndex, "Advice assertion index is out of bounds");
				}
				Advice = (Assertion as TElSAMLAssertionElement).Advice;
				Advice.RemoveAssertion(AdviceIndex);
				if (Advice.AssertionCount==0)
				{
					object Aux1 = Advice;
					ErrorUtils.FreeAndNil(ref Aux1);
					Advice = (TElSAMLAdviceElement)(Aux1);
					(Assertion as TElSAMLAssertionElement).Advice = null;
				}
			}
		}
		
		/// <summary>
		/// InResponseTo
		/// </summary>
		public string InResponseTo {get { return GetInResponseTo(); } set { SetInResponseTo(value); } }
		
		/// <summary>
		/// Public face of the assertion condition list; the ConditionsList field is the owned list
		/// behind it.
		/// </summary>
		public SamlConditionList ConditionsList2 {get { return GetConditionsList(); } set { SetConditionsList(value); } }
		
		public BindingOptions BindingSettings {get { return GetBindingSettings(); } }
		
		public string Destination {get { return GetDestination(); } set { SetDestination(value); } }
		
		public string SubjectId {get { return GetSubjectId(); } set { SetSubjectId(value); } }
		
		public StatementCollection Statements {get { return GetStatements(); } set { SetStatements(value); } }
		
		public SamlStatementList IdpEntries {get { return GetIdpEntries(); } set { SetIdpEntries(value); } }
		
		public string IssuerId {get { return GetIssuerId(); } set { SetIssuerId(value); } }
		
		public CertificateInfo SignCertificate {get { return GetSignCertificate(); } set { SetSignCertificate(value); } }
		
		public CertificateCollection SigningChain {get { return GetSigningChain(); } set { SetSigningChain(value); } }
		
		public ConditionItem ManageNameIdData {get { return GetManageNameIdData(); } }
		
		public ConfirmationList AssertionSubjectConfirmations {get { return GetAssertionSubjectConfirmations(); } set { SetAssertionSubjectConfirmations(value); } }
		
		public string IssueInstant {get { return GetIssueInstant(); } set { SetIssueInstant(value); } }
		
		public string RequestSubjectId {get { return GetRequestSubjectId(); } set { SetRequestSubjectId(value); } }
		
		public SamlAssertionIdRequest AssertionIdRequestData {get { return GetAssertionIdRequestData(); } }
		
		public string Consent {get { return GetConsent(); } set { SetConsent(value); } }
		
		public string Version {get { return GetVersion(); } set { SetVersion(value); } }
		
		public SamlReferenceList AttributeQueries {get { return GetAttributeQueries(); } set { SetAttributeQueries(value); } }
		
		public SamlConditionList AuthnConditions {get { return GetAuthnConditions(); } set { SetAuthnConditions(value); } }
		
		public LogoutRequestData LogoutData {get { return GetLogoutData(); } }
		
		public string RequestId {get { return GetRequestId(); } set { SetRequestId(value); } }
		
		public AttributeItem AuthnQueryData {get { return GetAuthnQueryData(); } }
		
		public string ArtifactValue {get { return GetArtifactValue(); } set { SetArtifactValue(value); } }
		
		public string AssertionIssuerId {get { return GetAssertionIssuerId(); } set { SetAssertionIssuerId(value); } }
		
		/// <summary>
		/// Read-only here; only BuildOutput sets it.
		/// </summary>
		public int OutputType {get { return GetOutputType(); } }
		
		public int BindingType {get { return GetBindingType(); } set { SetBindingType(value); } }
		
		public AssertionData AssertionData {get { return GetAssertionData(); } }
		
		public NameIdItem NameIdMappingData {get { return GetNameIdMappingData(); } }
		
		public SamlAuthzDecisionQuery AuthzDecisionData {get { return GetAuthzDecisionData(); } }
		
		public ConfirmationList SubjectConfirmations {get { return GetSubjectConfirmations(); } set { SetSubjectConfirmations(value); } }
		
		public SamlArtifact ArtifactData {get { return GetArtifactData(); } set { SetArtifactData(value); } }
		
		public CertificateInfo KeyMaterialCertificate {get { return GetKeyMaterialCertificate(); } set { SetKeyMaterialCertificate(value); } }
		
		public ResponseInfo ResponseData {get { return GetResponseData(); } }
		
		public SamlAuthnRequest AuthnRequestData {get { return GetAuthnRequestData(); } }
		
		public bool Signed {get { return GetSigned(); } set { SetSigned(value); } }
		
		public PostBindingInfo PostBindingData {get { return GetPostBindingData(); } }
		
		public SamlReferenceList AttributeStatements {get { return GetAttributeStatements(); } set { SetAttributeStatements(value); } }
		
		public int AssertionCount {get { return GetAssertionCount(); } }
		
		public CertificateInfo EncryptionCertificate {get { return GetEncryptionCertificate(); } set { SetEncryptionCertificate(value); } }
		
		public bool DocumentOutput {get { return GetDocumentOutput(); } set { SetDocumentOutput(value); } }
		
		public string SigCanonicalizationMethod {get { return GetSigCanonicalizationMethod(); } set { SetSigCanonicalizationMethod(value); } }
		
		public string SigDigestMethod {get { return GetSigDigestMethod(); } set { SetSigDigestMethod(value); } }
		
		public string SigMethod {get { return GetSigMethod(); } set { SetSigMethod(value); } }
		
		/// <summary>
		/// Every instance shares the one Factory for encoding settings and parsing identifier text.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory()
		{
			return Factory.Instance20;
		}
		
		/// <summary>
		/// Creates builders and acts as their value converter. Its single Instance20 is made once
		/// in the static constructor.
		/// </summary>
		public class Factory: SamlIdentifier.SamlIdentifierAccessor
		{
			public static readonly SamlMessageBuilder.Factory Instance20;
			
			protected internal Factory()
			{
			}
			
			static Factory()
			{
				Instance20 = new SamlMessageBuilder.Factory();
			}
			
			public override System.Type GetManagedType()
			{
				return typeof (SamlMessageBuilder);
			}
			
			public override object CreateInstance(object Owner, object Data)
			{
				return new SamlMessageBuilder(Owner, Data);
			}
		}
	}
}
