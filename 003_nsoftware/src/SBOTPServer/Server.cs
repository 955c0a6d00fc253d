/*
 * Keeps per-user OTP data and stores it as XML: the user id, the secret, the password length and,
 * for the counter-based user, the counter. SaveToStream builds a document with a root USER
 * element, lets the virtual SaveToXML add a Type attribute and one child element per field, and
 * writes the document out. LoadFromStream clears the object, parses the stream and passes the
 * document's first child node to the virtual LoadFromXML, which matches child names without regard
 * to case. Clone depends on CreateInstance and Assign; the counter-based user overrides both,
 * while the base CreateInstance throws. Each class's MetaClass singleton supplies the name written
 * to the Type attribute, and the counter-based loader requires that attribute to match its own
 * name.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Globalization;
using global::System.IO;
using global::SBBufferUtils;
using global::SBConstants;
using global::SBMath;
using global::SBMessages;
using global::SBRandom;
using global::SBStrUtils;
using global::SBUtils;
using global::SBBaseClasses;
using global::SBSHA2;
using global::SBSHA3;
using global::SBX509;
using global::SBXMLCore;
using global::SBXMLDefs;
using global::SBXMLEnc;
using global::SBEncoding;
using global::SBASN1;
using global::SBCryptoProv;
using global::SBSymmetricCrypto;
using global::SBRDN;
using global::SBASN1Tree;
using global::SBPKCS7Utils;
using global::SBCMSUtils;
using global::SBTSPClient;
namespace SBOTPServer
{
	/// <summary>
	/// Implements common storage for user data in client-server OTP calculation scheme.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOTPUser : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Set to an empty string by the constructor and by Clear; filled from a USERID child
		/// element on load.
		/// </summary>
		protected internal string FUserID;

		/// <summary>
		/// Saved as text through StringOfBytes and read back through BytesOfString.
		/// </summary>
		protected internal byte[] FKeySecret;

		/// <summary>
		/// 0 after construction or Clear; filled from a PASSWORDLEN child element on load.
		/// </summary>
		protected internal int FPasswordLen;

		/// <summary>
		/// Does nothing unless the node is named USER, in any case. The Type attribute is not
		/// checked here. Unknown child elements are skipped, and a repeated element overwrites the
		/// value read earlier. Any exception raised while reading one child goes to
		/// DefaultExceptionHandler; it is rethrown only when the handler returns true, and
		/// otherwise the loop moves on to the next child.
		/// </summary>
		protected internal virtual void LoadFromXML(SBXMLCore.TElXMLDOMNode Node)
		{
			int i = 0;
			SBXMLCore.TElXMLDOMNode ChildNode = null;
			if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(Node.NodeName), "USER"))
			{
				return;
			}
			if (Node.HasChildNodes())
			{
				int stop0_ = Node.ChildNodes.Length - 1;
				for (i = 0; i <= stop0_; i++) {
					ChildNode = Node.ChildNodes[i];
					try {
						// These are separate ifs, not else-ifs, so each child is compared against
						// all three names.
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "USERID"))
						{
							FUserID = ((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent;
						}
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "KEYSECRET"))
						{
							FKeySecret = SBUtils.__Global.BytesOfString(((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent);
						}
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "PASSWORDLEN"))
						{
							FPasswordLen = SBStrUtils.__Global.StrToInt(((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent);
						}
					} catch (Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) {
							throw;
						}
					}
				}
			}
		}

		

		
		/// <summary>
		/// Node must be an element, because it is cast to set the Type attribute. GetMetaClass is
		/// virtual, so the name written is the one for the object's actual class.
		/// </summary>
		protected internal virtual void SaveToXML(SBXMLCore.TElXMLDOMNode Node)
		{
			SBXMLCore.TElXMLDOMNode Temp = null;
			((SBXMLCore.TElXMLDOMElement)(Node)).SetAttribute("Type", ((TElOTPUser.MetaClass)this.GetMetaClass()).GetName());
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = FUserID;
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = SBUtils.__Global.StringOfBytes(FKeySecret);
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = SBStrUtils.__Global.IntToStr(FPasswordLen);
		}

		
		/// <summary>
		/// Returns the internal array, not a copy.
		/// </summary>
		protected internal byte[] GetKeySecret()
		{
			return FKeySecret;
		}
		
		/// <summary>
		/// Clones Value, so the caller keeps ownership of its own array.
		/// </summary>
		protected internal void SetKeySecret(byte[] Value)
		{
			FKeySecret = SBBufferUtils.__Global.CloneArray(Value);
		}


		/// <summary>
		/// User id.
		/// </summary>
		public string UserID
		{
			get
			{
				return FUserID;
			}
			set
			{
				FUserID = value;
			}
		}
		/// <summary>
		/// User's secret key.
		/// </summary>
		public byte[] KeySecret
		{
			get
			{
				return GetKeySecret();
			}
			set
			{
				SetKeySecret(value);
			}
		}
		/// <summary>
		/// One-time password length.
		/// </summary>
		public int PasswordLen
		{
			get
			{
				return FPasswordLen;
			}
			set
			{
				FPasswordLen = value;
			}
		}

		
		/// <summary>
		/// Resolves through TElOTPUser.MetaClass.Instance and so always yields "OTPUser".
		/// TElHOTPUser hides this static method; code that needs the name for an object's actual
		/// class goes through the metaclass's virtual GetName.
		/// </summary>
		protected internal static string GetName()
		{
			return ResolveOtpUserName(TElOTPUser.MetaClass.Instance);
		}
		
		/// <summary>
		/// These defaults are the same values Clear restores.
		/// </summary>
		public TElOTPUser()
			: base()
		{
			FUserID = SBStrUtils.__Global.EmptyString;
			FPasswordLen = 0;
			SBUtils.__Global.SetLength(ref FKeySecret, 0);
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKeySecret);
			base.Destroy();
		}

		
		/// <summary>
		/// Copies every field and clones the key, so the two users share no buffer. Source is
		/// dereferenced without a null check.
		/// </summary>
		public virtual void Assign(TElOTPUser Source)
		{
			FUserID = Source.FUserID;
			FPasswordLen = Source.FPasswordLen;
			FKeySecret = SBBufferUtils.__Global.CloneArray(Source.FKeySecret);
		}
		
		/// <summary>
		/// LoadFromStream calls this first, so fields missing from the XML end up with defaults
		/// rather than keeping earlier values.
		/// </summary>
		public virtual void Clear()
		{
			FUserID = SBStrUtils.__Global.EmptyString;
			FKeySecret = SBUtils.__Global.EmptyArray();
			FPasswordLen = 0;
		}
		
		/// <summary>
		/// Builds an empty object of the right class through CreateInstance, then copies into it
		/// with Assign. On a plain TElOTPUser this throws, because the base CreateInstance throws.
		/// </summary>
		public virtual TElOTPUser Clone()
		{
			TElOTPUser _Clone_result = default(TElOTPUser);
			TElOTPUser Result = default(TElOTPUser);
			Result = this.CreateInstance();
			Result.Assign(this);
			_Clone_result = Result;
			return _Clone_result;
		}

		/// <summary>
		/// Creates an instance of abstract user object.
		/// </summary>
		/// <returns>An instance of abstract user object.</returns>
		public virtual TElOTPUser CreateInstance()
		{
			// A class must override this method before Clone can work for it.
			throw new SBOTPCommon.EElOTPError("Not implemented");
		}

		/// <summary>
		/// Loads user from the stream.
		/// </summary>
		/// <param name="Stream">Stream to load user from.</param>
		public void LoadFromStream(Stream Stream)
		{
			SBXMLCore.TElXMLDOMDocument Store = null;
			// Clears first, so a failed or partial load leaves defaults rather than a mix of old
			// and new data.
			Clear();
			Store = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Store.LoadFromStream(Stream);
				// Only the first child node of the document is read; if it is not a USER element,
				// the object stays cleared.
				this.LoadFromXML(Store.ChildNodes[0]);
			}
			finally
			{
				// The document is freed in finally, so it is released even when parsing or
				// LoadFromXML throws.
				object tmpStore = Store; SBUtils.__Global.FreeAndNil(ref tmpStore); Store = (SBXMLCore.TElXMLDOMDocument)tmpStore;
			}
		}
		
		public void SaveToStream(Stream Stream)
		{
			SBXMLCore.TElXMLDOMDocument Store = null;
			SBXMLCore.TElXMLDOMNode Root = null;
			Store = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				// The root is named USER to match the check at the start of LoadFromXML.
				Root = Store.AppendChild(Store.CreateElement("USER"));
				this.SaveToXML(Root);
				Store.SaveToStream(Stream);
			}
			finally
			{
				object tmpStore = Store; SBUtils.__Global.FreeAndNil(ref tmpStore); Store = (SBXMLCore.TElXMLDOMDocument)tmpStore;
			}
		}

		
		public virtual TElOTPUser.MetaClass GetMetaClass()
		{
			return TElOTPUser.MetaClass.Instance;
		}
		
		
		/// <summary>
		/// Ignores Meta and returns a fixed name.
		/// </summary>
		protected internal static string ResolveOtpUserName(TElOTPUser.MetaClass Meta)
		{
			string result = "OTPUser";
			return result;
		}
		
		
		/// <summary>
		/// One static Instance per class. It converts implicitly to the Type it stands for, and it
		/// creates empty users of that class.
		/// </summary>
		public class MetaClass
		{
			public static readonly TElOTPUser.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}

			

			
			static MetaClass()
			{
				Instance = new TElOTPUser.MetaClass();
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElOTPUser);
			}

			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			
			/// <summary>
			/// Virtual, so a subclass metaclass returns its own name; SaveToXML writes this value
			/// into the Type attribute.
			/// </summary>
			protected internal virtual string GetName()
			{
				return TElOTPUser.ResolveOtpUserName(this);
			}
			
			public virtual object Create()
			{
				return new TElOTPUser();
			}
		}
	}

	/// <summary>
	/// Implements common storage for user data in client-server OTP calculation scheme.
	/// </summary>
	public class TElHOTPUser : TElOTPUser
	{
		/// <summary>
		/// -1 after construction, after Clear, and when the Counter text cannot be parsed.
		/// </summary>
		protected internal int FCounter;

		/// <summary>
		/// Stricter than the base loader: the node's Type attribute must also equal this class's
		/// metaclass name ("HOTPUser"), or the method returns without reading anything. When a
		/// dumper is active, the node's name, type, value and child flag are logged first. Numbers
		/// are parsed with defaults, so bad text gives PasswordLen 0 and Counter -1 instead of
		/// throwing.
		/// </summary>
		protected internal override void LoadFromXML(SBXMLCore.TElXMLDOMNode Node)
		{
			int i = 0;
			SBXMLCore.TElXMLDOMNode ChildNode = null;
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML", "NodeName : " + Node.NodeName);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML", "NodeType : " + SBStrUtils.__Global.IntToStr(Node.NodeType));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML", "NodeValue : " + Node.NodeValue);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPServer", "TElHOTPUser", "LoadFromXML", "HasChildNodes : " + SBUtils.__Global.SBBoolToStr(Node.HasChildNodes()));
			}
			if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(Node.NodeName), "USER"))
			{
				return;
			}
			// The C# string operator compares exactly and is case-sensitive; a node saved with the
			// Type of another user class is therefore ignored.
			if (((SBXMLCore.TElXMLDOMElement)Node).GetAttribute("Type") != ((TElHOTPUser.MetaClass)GetMetaClass()).GetName())
			{
				return;
			}
			if (Node.HasChildNodes())
			{
				int stop0_ = Node.ChildNodes.Length - 1;
				for (i = 0; i <= stop0_; i++) {
					ChildNode = Node.ChildNodes[i];
					try {
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "USERID"))
						{
							FUserID = ((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent;
						}
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "KEYSECRET"))
						{
							FKeySecret = SBUtils.__Global.BytesOfString(((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent);
						}
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "PASSWORDLEN"))
						{
							FPasswordLen = SBStrUtils.__Global.StrToIntDef(((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent, 0);
						}
						if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToUpper(ChildNode.NodeName), "COUNTER"))
						{
							// Falls back to -1, the same value the constructor and Clear use.
							FCounter = SBStrUtils.__Global.StrToIntDef(((SBXMLCore.TElXMLDOMElement)(ChildNode)).TextContent, -1);
						}
					} catch (Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) {
							throw;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the same fields as the base class, without calling it, and adds a Counter
		/// element.
		/// </summary>
		protected internal override void SaveToXML(SBXMLCore.TElXMLDOMNode Node)
		{
			SBXMLCore.TElXMLDOMNode Temp = null;
			((SBXMLCore.TElXMLDOMElement)(Node)).SetAttribute("Type", ((TElHOTPUser.MetaClass)GetMetaClass()).GetName());
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = FUserID;
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = SBUtils.__Global.StringOfBytes(FKeySecret);
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = SBStrUtils.__Global.IntToStr(FPasswordLen);
			Temp = Node.AppendChild(Node.OwnerDocument.CreateElement("Counter"));
			((SBXMLCore.TElXMLDOMElement)(Temp)).TextContent = SBStrUtils.__Global.IntToStr(FCounter);
		}
		
		/// <summary>
		/// Hides the base static GetName and yields "HOTPUser" through this class's metaclass.
		/// </summary>
		protected internal new static string GetName()
		{
			return ResolveHotpUserName(TElHOTPUser.MetaClass.Instance);
		}
		
		public TElHOTPUser()
			: base()
		{
			// The base constructor has already set the common defaults; only the counter is added
			// here.
			FCounter = -1;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Assigns user data from Source.
		/// </summary>
		/// <param name="Source">User data to assign from.</param>
		public override void Assign(TElOTPUser Source)
		{
			// Fails before changing any field; a null Source also fails this test and throws the
			// same exception.
			if (!(Source is TElHOTPUser))
			{
				throw new SBX509Ext.EElCertificateError(SBOTPCommon.__Global.SB_OTP_INVALID_TYPE_CAST);
			}
			// The base class copies the common fields and clones the key; the counter is copied
			// afterwards.
			base.Assign(Source);
			FCounter = ((TElHOTPUser)(Source)).FCounter;
		}
		
		public override void Clear()
		{
			// Resets the common fields through the base class, then resets the counter.
			base.Clear();
			FCounter = -1;
		}

		/// <summary>
		/// Creates an instance of abstract user object.
		/// </summary>
		/// <returns>An instance of abstract user object.</returns>
		public override TElOTPUser CreateInstance()
		{
			TElOTPUser _CreateInstance_result = default(TElOTPUser);
			// Returns an empty HOTP user, which Clone then fills through Assign.
			TElOTPUser Result = new TElHOTPUser();
			_CreateInstance_result = Result;
			return _CreateInstance_result;
		}

		/// <summary>
		/// Contains counter for HOTP algorithm.
		/// </summary>
		public int Counter
		{
			get
			{
				return FCounter;
			}
			set
			{
				FCounter = value;
			}
		}

		
		public override TElOTPUser.MetaClass GetMetaClass()
		{
			return TElHOTPUser.MetaClass.Instance;
		}
		
		
		/// <summary>
		/// Ignores Meta and returns the fixed value that LoadFromXML expects in the Type attribute.
		/// </summary>
		protected internal static string ResolveHotpUserName(TElOTPUser.MetaClass Meta)
		{
			string result = "HOTPUser";
			return result;
		}
		
		
		/// <summary>
		/// Overrides ActualType, GetName and Create, so code holding only the base metaclass gets
		/// HOTP behaviour from this instance.
		/// </summary>
		public new class MetaClass : TElOTPUser.MetaClass
		{
			public static new readonly TElHOTPUser.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}

			

			
			static MetaClass()
			{
				Instance = new TElHOTPUser.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElHOTPUser);
			}

			
			protected internal override string GetName()
			{
				return TElHOTPUser.ResolveHotpUserName(this);
			}
			
			public override object Create()
			{
				return new TElHOTPUser();
			}
		}
	}

}
