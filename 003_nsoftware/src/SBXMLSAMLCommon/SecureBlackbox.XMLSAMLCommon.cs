/*
 * Holds one SAML session's state: its URL, session id, cookie flag, relay state, pending request,
 * expiry time, user data and a reference count. Generate gives the session a random id and an
 * expiry time in UTC. Save and Load pass through to the virtual InternalSave and InternalLoad,
 * which in this class return an empty string and ignore their input. The protected helpers write
 * and read child elements in three forms: strings as text, booleans as "1"/"0", and SAML objects
 * as Base64 of their serialized XML.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Cryptography;

namespace SBXMLSAMLCommon
{
	public class TElSAMLSession : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FURL;
		protected internal string FSession;
		protected internal bool FCookieSet;
		protected internal string FRelayState;
		protected internal SBXMLSAMLProtocol.TElSAMLRequestAbstractType FRequest;
		/// <summary>
		/// Destroy frees this document, but not the object held in FRequest.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument FRequestDoc;
		protected internal DateTime FExpires;
		protected internal string FUserData;
		protected internal int FRefCount;
		protected internal uint FDisposedAt;
		/// <summary>
		/// Save returns whatever this produces, so here a saved session is an empty string.
		/// </summary>
		protected internal virtual string InternalSave()
		{
			string result = "";
			return result;
		}
		
		protected internal virtual void InternalLoad(string Data)
		{
		}
		
		/// <summary>
		/// An element that is present but empty yields an empty string, not Def; only a missing
		/// element yields Def.
		/// </summary>
		protected internal string GetChild(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace, string Def)
		{
			string result;
			SBXMLCore.TElXMLDOMElement child;
			
			child = SBXMLSAMLCore.__Global.SamlFindChildElement(Parent, Tag, ANamespace);
			if (child != null)
			{
				// TextContent is read, so markup escaped by AddChild's TextContent comes back
				// in its original form.
				result = child.TextContent;
			}
			else
			{
				result = Def;
			}
			return result;
		}
		
		protected internal bool GetBooleanChild(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace, bool Def)
		{
			bool result;
			
			// Def becomes "1" or "0" so that a missing element gives back Def; any other text,
			// such as "true", reads as false.
			result = GetChild(Parent, Tag, ANamespace, Def ? "1" : "0") == "1";
			return result;
		}
		
		/// <summary>
		/// Reverses AddObject, but gives back a parsed DOM document rather than the SAML object. A
		/// missing or empty child returns null, and so does XML that fails to parse, because that
		/// exception is swallowed and the document is freed.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument GetObjectChild(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace)
		{
			SBXMLCore.TElXMLDOMDocument result;
			string s;
			byte[] buf = null;
			System.IO.MemoryStream stream;
			object tmpObject;
			
			result = null;
			{
				s = GetChild(Parent, Tag, ANamespace, "");
				if ((s == null)? true : (s.Length == 0))
				{
					return result;
				}
				buf = SBStrUtils.__Global.StrToUTF8(SBEncoding.__Global.Base64DecodeString(s));
				stream = new System.IO.MemoryStream();
				try
				{
					stream.Write(buf, 0, (buf == null)? 0 : buf.Length);
					// Rewind after writing so that LoadFromStream reads from the first byte.
					stream.Position = 0;
					result = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						result.LoadFromStream(stream);
					}
					catch
					{
						tmpObject = result;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						result = (SBXMLCore.TElXMLDOMDocument) tmpObject;
					}
				}
				finally
				{
					tmpObject = stream;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					stream = (System.IO.MemoryStream) tmpObject;
				}
			}
			return result;
		}
		
		protected internal SBXMLCore.TElXMLDOMElement AddChild(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace, string Value)
		{
			SBXMLCore.TElXMLDOMElement result;
			
			// The element is created in Parent's own document so it can be appended to Parent;
			// Parent must not be null.
			result = SBXMLSAMLCore.__Global.CreateElementNS(Parent.OwnerDocument, ANamespace, Tag, "");
			result.TextContent = Value;
			Parent.AppendChild(result);
			return result;
		}
		
		protected internal SBXMLCore.TElXMLDOMElement AddBooleanChild(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace, bool Value)
		{
			SBXMLCore.TElXMLDOMElement result;
			
			result = SBXMLSAMLCore.__Global.CreateElementNS(Parent.OwnerDocument, ANamespace, Tag, "");
			// Writes the exact forms that GetBooleanChild reads back.
			if (Value)
			{
				result.TextContent = "1";
			}
			else
			{
				result.TextContent = "0";
			}
			Parent.AppendChild(result);
			return result;
		}
		
		protected internal SBXMLCore.TElXMLDOMElement AddObject(SBXMLCore.TElXMLDOMElement Parent, string Tag, string ANamespace, SBXMLSAMLCore.TElSAMLElement Obj)
		{
			SBXMLCore.TElXMLDOMElement result;
			System.IO.MemoryStream stream;
			byte[] buf = null;
			string s;
			object tmpObject;
			
			{
				// A null Obj adds no element and returns null, so the matching GetObjectChild call
				// later finds the child missing and returns null.
				if (Obj != null)
				{
					stream = new System.IO.MemoryStream();
					try
					{
						Obj.SaveToStream(stream, false);
						SBUtils.__Global.SetLength(ref buf, (int) stream.Length);
						// SaveToStream leaves the position at the end, so rewind before copying
						// the bytes into buf.
						stream.Position = 0;
						stream.Read(buf, 0, (buf == null)? 0 : buf.Length);
						s = SBStrUtils.__Global.UTF8ToStr(SBEncoding.__Global.Base64EncodeBinary(buf, false));
					}
					finally
					{
						tmpObject = stream;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						stream = (System.IO.MemoryStream) tmpObject;
					}
					// s was filled inside the try block; the element is added only after the
					// stream has been freed.
					result = AddChild(Parent, Tag, ANamespace, s);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		
		/// <summary>
		/// FRequest and FExpires keep their default values until they are set or Generate is
		/// called.
		/// </summary>
		public TElSAMLSession()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FSession = SBStrUtils.__Global.EmptyString;
			FCookieSet = false;
			FRelayState = SBStrUtils.__Global.EmptyString;
			FRequestDoc = null;
			FUserData = SBStrUtils.__Global.EmptyString;
			FRefCount = 0;
			FDisposedAt = (uint) 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FSession);
			SBUtils.__Global.ReleaseString(ref FRelayState);
			object tmpObject;
			tmpObject = FRequestDoc;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FRequestDoc = (SBXMLCore.TElXMLDOMDocument) tmpObject;
			base.Destroy();
		}
		
		/// <summary>
		/// TTL is in milliseconds, so TTL = 60000 sets Expires to one minute after the current UTC
		/// time. Any earlier Session value is replaced.
		/// </summary>
		public virtual void Generate(int TTL)
		{
			FSession = SBXMLSAMLCore.__Global.RandomString();
			FExpires = SBDateUtils.__Global.DateTimeAddMillis(SBDateUtils.__Global.UTCNow(), TTL);
		}
		
		public string Save()
		{
			string result;
			
			result = InternalSave();
			return result;
		}
		
		public void Load(string Data)
		{
			InternalLoad(Data);
		}
		
		public string URL
		{
			get
			{
				return FURL;
			}
			
			set
			{
				FURL = value;
			}
		}
		
		public string Session
		{
			get
			{
				return FSession;
			}
			
			set
			{
				FSession = value;
			}
		}
		
		public bool CookieSet
		{
			get
			{
				return FCookieSet;
			}
			
			set
			{
				FCookieSet = value;
			}
		}
		
		public string RelayState
		{
			get
			{
				return FRelayState;
			}
			
			set
			{
				FRelayState = value;
			}
		}
		
		public SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request
		{
			get
			{
				return FRequest;
			}
			
			set
			{
				FRequest = value;
			}
		}
		
		public DateTime Expires
		{
			get
			{
				return FExpires;
			}
			
			set
			{
				FExpires = value;
			}
		}
		
		public string UserData
		{
			get
			{
				return FUserData;
			}
			
			set
			{
				FUserData = value;
			}
		}
		
		/// <summary>
		/// Read-only here; the constructor sets it to zero and no code shown here changes it.
		/// </summary>
		public int RefCount
		{
			get
			{
				return FRefCount;
			}
		}
	} // Class TElSAMLSession
} // Namespace
