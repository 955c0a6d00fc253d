/*
 * Extends the base session with the service-provider state of a SAML exchange: the stage, a random
 * SAML session value, request IDs, a cookie flag, the NameID, the session indexes and a redirect
 * flag. InternalSave writes the base and own fields as child elements of an SPSession root, all in
 * one namespace, and returns the XML as a string. InternalLoad parses that string back, matching
 * children by name, so a missing child yields an empty string, false or null. Generate adds a
 * fresh SAML session value after the base generation. Destroy frees the owned list and NameID.
 */
using System;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using System.IO;
using SBStringList;

namespace SBSAMLServiceProvider
{
	public class TElSAMLSPSession  : TElSAMLSession {
		/// <summary>
		/// Starts at spsStart and is stored as text through the stage enum/string conversions.
		/// </summary>
		internal TSBSAMLSPStage FStage;
		internal string FSAMLSession;
		internal string FAuthnRequestID;
		internal string FLogoutRequestID;
		internal bool FSAMLCookieSet;
		/// <summary>
		/// Freed by Destroy when non-null; InternalLoad creates a new element when the saved state
		/// has a NameID child.
		/// </summary>
		internal TElSAMLID FNameID;
		/// <summary>
		/// Created once in the constructor and freed in Destroy; the read-only SessionIndexes
		/// property hands out this same list.
		/// </summary>
		internal TElStringList FSessionIndexes;
		internal bool FRedirected;

		protected internal override string InternalSave()  {
			TElSAMLSPSession t = this;
			TElXMLDOMDocument Doc;
			TElXMLDOMElement S, SI;
			MemoryStream MS;
			byte[] buf = null;
			object Obj;
			Doc = new TElXMLDOMDocument();
			try 
			{
				// Turning off the byte-order mark keeps it out of the bytes that UTF8ToStr decodes
				// into the returned string.
				Doc.WriteBOM = false;
				S = SBXMLSAMLCore.__Global.CreateElementNS(Doc, "http://saml.sessions.example/v24/spsession", "SPSession", "sps");
				Doc.AppendChild(S);
				t.AddChild(S, "Session", "http://saml.sessions.example/v24/spsession", FSession);
				t.AddChild(S, "URL", "http://saml.sessions.example/v24/spsession", FURL);
				t.AddBooleanChild(S, "CookieSet", "http://saml.sessions.example/v24/spsession", FCookieSet);
				t.AddChild(S, "RelayState", "http://saml.sessions.example/v24/spsession", FRelayState);
				// Stored as an XML date string and parsed back with XMLStringToDateTime on load.
				t.AddChild(S, "Expires", "http://saml.sessions.example/v24/spsession", SBXMLUtils.__Global.DateTimeToXMLString(FExpires));
				t.AddObject(S, "Request", "http://saml.sessions.example/v24/spsession", FRequest);
				t.AddChild(S, "Data", "http://saml.sessions.example/v24/spsession", FUserData);
				t.AddChild(S, "SamlSession", "http://saml.sessions.example/v24/spsession", FSAMLSession);
				t.AddBooleanChild(S, "SamlCookieSet", "http://saml.sessions.example/v24/spsession", FSAMLCookieSet);
				t.AddChild(S, "AuthnRequestID", "http://saml.sessions.example/v24/spsession", FAuthnRequestID);
				t.AddChild(S, "LogoutRequestID", "http://saml.sessions.example/v24/spsession", FLogoutRequestID);
				t.AddBooleanChild(S, "Redirected", "http://saml.sessions.example/v24/spsession", FRedirected);
				// The container is written even for an empty list, with one SessionIndex child per
				// entry. For example, indexes "a" and "b" give two children.
				SI = t.AddChild(S, "SessionIndices", "http://saml.sessions.example/v24/spsession", "");
				for (int i = 0; i <= FSessionIndexes.Count - 1; i++) {
					t.AddChild(SI, "SessionIndex", "http://saml.sessions.example/v24/spsession", FSessionIndexes[i]);
				}
				t.AddChild(S, "Stage", "http://saml.sessions.example/v24/spsession",  __Global.SPSessionStageEnumToStr(FStage));
				t.AddObject(S, "NameID", "http://saml.sessions.example/v24/spsession", FNameID);
				MS = new System.IO.MemoryStream();
				try 
				{
					// The document is saved, the stream is rewound, and a buffer sized to the
					// stream length is filled and decoded as UTF-8.
					Doc.SaveToStream(MS);
					MS.Position = 0;
					SBUtils.__Global.SetLength(ref buf, (int)MS.Length);
					MS.Read(buf, 0, buf == null ? 0 : buf.Length);
					return SBStrUtils.__Global.UTF8ToStr(buf);
				}
				finally
				{
					// The object round-trip is needed because a ref argument must match the
					// parameter type exactly; the cast then stores the nil result back.
					Obj = MS;
					SBUtils.__Global.FreeAndNil(ref Obj);
					MS = (MemoryStream)Obj;
				}
			}
			finally
			{
				Obj = Doc;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Doc = (TElXMLDOMDocument)Obj;
			}
		}

		/// <summary>
		/// Null or empty data returns before any field is touched, so the current state stays as it
		/// is.
		/// </summary>
		protected internal override void InternalLoad(string Data)  {
			TElSAMLSPSession t = this;
			if ((Data == null ? 0 : Data.Length) == 0)
				return;
			TElXMLDOMDocument Doc;
			TElXMLDOMDocument ReqDoc;
			MemoryStream MS;
			TElXMLDOMElement si;
			int i;
			object Obj;
			byte[] buf = SBStrUtils.__Global.StrToUTF8(Data);
			MS = new System.IO.MemoryStream();
			try 
			{
				MS.Write(buf, 0, buf == null ? 0 : buf.Length);
				MS.Position = 0;
				Doc = new TElXMLDOMDocument();
				try 
				{
					Doc.LoadFromStream(MS);
					// Only the local name of the root is checked, not its namespace.
					if (Doc.DocumentElement == null ? true : Doc.DocumentElement.LocalName != "SPSession")
						throw new EElSAMLSPError(749569, "Bad session state");
					FSession = t.GetChild(Doc.DocumentElement, "Session", "http://saml.sessions.example/v24/spsession", "");
					FURL = t.GetChild(Doc.DocumentElement, "URL", "http://saml.sessions.example/v24/spsession", "");
					FCookieSet = t.GetBooleanChild(Doc.DocumentElement, "CookieSet", "http://saml.sessions.example/v24/spsession", false);
					FRelayState = t.GetChild(Doc.DocumentElement, "RelayState", "http://saml.sessions.example/v24/spsession", "");
					FExpires = SBXMLUtils.__Global.XMLStringToDateTime(t.GetChild(Doc.DocumentElement, "Expires", "http://saml.sessions.example/v24/spsession", ""));
					FUserData = t.GetChild(Doc.DocumentElement, "Data", "http://saml.sessions.example/v24/spsession", "");
					ReqDoc = t.GetObjectChild(Doc.DocumentElement, "Request", "http://saml.sessions.example/v24/spsession");
					if (ReqDoc != null) {
						try 
						{
							// Any failure to build a request from the stored document is reported
							// as one session error.
							FRequest = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(ReqDoc);
						}
						catch (System.Exception )
						{
							throw new EElSAMLSPError(749569, "Bad request document");
						}
						// The parsed request document is kept in FRequestDoc rather than freed,
						// unlike the NameID document below.
						FRequestDoc = ReqDoc;
					}
					FSAMLSession = t.GetChild(Doc.DocumentElement, "SamlSession", "http://saml.sessions.example/v24/spsession", "");
					FSAMLCookieSet = t.GetBooleanChild(Doc.DocumentElement, "SamlCookieSet", "http://saml.sessions.example/v24/spsession", false);
					FAuthnRequestID = t.GetChild(Doc.DocumentElement, "AuthnRequestID", "http://saml.sessions.example/v24/spsession", "");
					FLogoutRequestID = t.GetChild(Doc.DocumentElement, "LogoutRequestID", "http://saml.sessions.example/v24/spsession", "");
					FRedirected = t.GetBooleanChild(Doc.DocumentElement, "Redirected", "http://saml.sessions.example/v24/spsession", false);
					// Unlike the other lookups, this result is dereferenced directly. The saved
					// state must therefore contain a SessionIndices element, which InternalSave
					// always writes.
					si = SBXMLSAMLCore.__Global.SamlFindChildElement(Doc.DocumentElement, "SessionIndices", "http://saml.sessions.example/v24/spsession");
					for (i = 0; i <= si.ChildNodes.Length - 1; i++) {
						// Text nodes such as whitespace are skipped, and each SessionIndex
						// element's InnerXML is appended to the list.
						if ((si.ChildNodes[i] is TElXMLDOMElement && ((si.ChildNodes[i] as TElXMLDOMElement)).LocalName == "SessionIndex")) {
							FSessionIndexes.Add(((si.ChildNodes[i] as TElXMLDOMElement)).InnerXML);
						}
					}
					FStage = __Global.SPSessionStageStrToEnum(t.GetChild(Doc.DocumentElement, "Stage", "http://saml.sessions.example/v24/spsession", ""));
					ReqDoc = t.GetObjectChild(Doc.DocumentElement, "NameID", "http://saml.sessions.example/v24/spsession");
					if (ReqDoc != null) {
						// The temporary document is freed in the finally block even if LoadFromXML
						// throws, while FNameID keeps the new element.
						FNameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
						try 
						{
							((TElSAMLElement)FNameID).LoadFromXML(ReqDoc.DocumentElement);
						}
						finally
						{
							Obj = ReqDoc;
							SBUtils.__Global.FreeAndNil(ref Obj);
							ReqDoc = (TElXMLDOMDocument)Obj;
						}
					}
				}
				finally
				{
					Obj = Doc;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Doc = (TElXMLDOMDocument)Obj;
				}
			}
			finally
			{
				Obj = MS;
				SBUtils.__Global.FreeAndNil(ref Obj);
				MS = (MemoryStream)Obj;
			}
		}

		public TElSAMLSPSession() : base() {
			FSAMLSession = SBStrUtils.__Global.EmptyString;
			FAuthnRequestID = SBStrUtils.__Global.EmptyString;
			FLogoutRequestID = SBStrUtils.__Global.EmptyString;
			FSessionIndexes = new SBStringList.TElStringList();
			FStage = TSBSAMLSPStage.spsStart;
			FSAMLCookieSet = false;
			FRedirected = false;
		}

		public override void Destroy()  {
			// The strings are released and the owned list freed before base.Destroy runs.
			SBUtils.__Global.ReleaseString(ref FSAMLSession);
			SBUtils.__Global.ReleaseString(ref FAuthnRequestID);
			SBUtils.__Global.ReleaseString(ref FLogoutRequestID);
			object Obj = FSessionIndexes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSessionIndexes = (TElStringList)Obj;
			if (FNameID != null) {
				Obj = FNameID;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FNameID = (TElSAMLID)Obj;
			}
			base.Destroy();
		}

		public override void Generate(int TTL)  {
			base.Generate(TTL);
			// The base generation runs first, and each call then replaces the SAML session value
			// with a new random string.
			FSAMLSession = SBXMLSAMLCore.__Global.RandomString();
		}

		public TSBSAMLSPStage Stage {
			get { return FStage; }
			set { FStage = value; }
		}

		public string SAMLSession {
			get { return FSAMLSession; }
			set { FSAMLSession = value; }
		}

		public string AuthnRequestID {
			get { return FAuthnRequestID; }
			set { FAuthnRequestID = value; }
		}

		public string LogoutRequestID {
			get { return FLogoutRequestID; }
			set { FLogoutRequestID = value; }
		}

		public bool SAMLCookieSet {
			get { return FSAMLCookieSet; }
			set { FSAMLCookieSet = value; }
		}

		public TElSAMLID NameID {
			get { return FNameID; }
			set { FNameID = value; }
		}

		public TElStringList SessionIndexes {
			get { return FSessionIndexes; }
		}

		public bool Redirected {
			get { return FRedirected; }
			set { FRedirected = value; }
		}
	}

}
