/*
 * Models a SAML artifact as a type code, an endpoint index and two 20-byte parts, a source
 * identifier and a message handle, and converts it to and from its Base64 text form. SaveToBuffer
 * packs the four fields big-endian into 44 bytes and Base64-encodes them, and LoadFromBuffer
 * reverses this, rejecting any decoded length other than 44. Initialize fills the source
 * identifier from a hash of a URI and the message handle from random bytes. An AuthnQuery protocol
 * element is also defined here; it adds an optional SessionIndex attribute and
 * RequestedAuthnContext child to the subject query it extends, and signs only after both are in
 * place.
 */
#pragma warning disable 1591

using System;
using SBUtils;
using SBXMLCore;
using SBDumper;
using SBXMLSAMLCore;

namespace SBXMLSAMLBind
{
	public class TElSAMLArtifact : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Written first in the artifact as two big-endian bytes; the constructor sets 4, and after
		/// that only LoadFromBuffer changes it, since the property has no setter.
		/// </summary>
		internal ushort FTypeCode;
		internal ushort FEndPointIndex;
		/// <summary>
		/// Holds 20 bytes once set through SetSourceID or LoadFromBuffer; it is empty after
		/// construction.
		/// </summary>
		internal byte[] FSourceID;
		internal byte[] FMessageHandle;
		
		/// <summary>
		/// Source identifier followed by message handle, 40 bytes when both parts are set; this is
		/// the tail of the encoded artifact.
		/// </summary>
		internal byte[] GetRemainingArtifact()
		{
			byte[] Result = SBBufferUtils.__Global.SBConcatArrays(FSourceID, FMessageHandle);
			return Result;
		}
		
		internal void SetSourceID(byte[] Value)
		{
			// A null value counts as length 0, so null is rejected with the same error as a wrong
			// length.
			if ((Value == null ? 0 : Value.Length) != 20)
				throw new EElSAMLError("Artifact part must be 20 bytes long");
			FSourceID = SBStrUtils.__Global.SBCopy(Value);
		}
		
		internal void SetMessageHandle(byte[] Value)
		{
			if ((Value == null ? 0 : Value.Length) != 20)
				throw new EElSAMLError("Artifact part must be 20 bytes long");
			FMessageHandle = SBStrUtils.__Global.SBCopy(Value);
		}
		
		public TElSAMLArtifact() : base()
		{
			FTypeCode = 4;
			FEndPointIndex = 0;
			FSourceID = SBUtils.__Global.EmptyArray();
			FMessageHandle = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSourceID);
			SBUtils.__Global.ReleaseArray(ref FMessageHandle);
		}
		
		/// <summary>
		/// Works as a size query: if Size is smaller than the encoded length, Size is set to that
		/// length and nothing is written, so a call with Size 0 tells how big Buf must be.
		/// Otherwise the text bytes go to the start of Buf and Size becomes the count written.
		/// </summary>
		public void SaveToBuffer(ref byte[] Buf, ref int Size)
		{
			byte[] array;
			byte[] tempba = SBBufferUtils.__Global.GetByteArrayFromWordBE(FTypeCode);
			byte[] tempda = SBBufferUtils.__Global.GetByteArrayFromWordBE(FEndPointIndex);
			byte[] tempra = GetRemainingArtifact();
			string s;
			// Layout is 2 bytes type code, 2 bytes endpoint index, then 40 bytes of remaining
			// artifact, 44 in all; standard Base64 turns 44 bytes into 60 characters.
			array = SBBufferUtils.__Global.SBConcatArrays(tempba, tempda, tempra);
			SBUtils.__Global.ReleaseArrays(ref tempba, ref tempda, ref tempra);
			s = SBEncoding.__Global.Base64EncodeArray(array, false);
			SBUtils.__Global.ReleaseArray(ref array);
			array = SBUtils.__Global.BytesOfString(s);
			SBUtils.__Global.ReleaseString(ref s);
			if (Size < (array == null ? 0 : array.Length))
			{
				Size = (array == null ? 0 : array.Length);
				SBUtils.__Global.ReleaseArray(ref array);
				return ;
			}
			SBBufferUtils.__Global.SBMove(array, 0, Buf, 0, (array == null ? 0 : array.Length));
			Size = (array == null ? 0 : array.Length);
		}
		
		public void LoadFromBuffer(byte[] Buffer)
		{
			byte[] rra;
			byte[] tempba;
			byte[] tempda;
			string src = SBUtils.__Global.StringOfBytes(Buffer);
			rra = SBEncoding.__Global.Base64DecodeArray(src);
			SBUtils.__Global.ReleaseString(ref src);
			// 44 is 2 + 2 + 20 + 20, the layout SaveToBuffer writes; any other decoded length
			// fails before a field is changed.
			if ((rra == null ? 0 : rra.Length) != 44)
				throw new EElSAMLError("Wrong artifact format");
			// tempda receives bytes 0 and 1, read as the type code, and tempba bytes 2 and 3, read
			// as the endpoint index.
			tempda = SBStrUtils.__Global.SBCopy(rra, 0, 2);
			tempba = SBStrUtils.__Global.SBCopy(rra, 2, 2);
			FTypeCode = SBBufferUtils.__Global.GetWordFromByteArrayBE(tempda, 0);
			FEndPointIndex = SBBufferUtils.__Global.GetWordFromByteArrayBE(tempba, 0);
			FSourceID = SBStrUtils.__Global.SBCopy(rra, 4, 20);
			FMessageHandle = SBStrUtils.__Global.SBCopy(rra, 24, 20);
			SBUtils.__Global.ReleaseArrays(ref rra, ref tempda, ref tempba);
		}
		
		/// <summary>
		/// SourceID depends only on URI, so repeated calls with the same URI give the same SourceID
		/// but a new random MessageHandle each time.
		/// </summary>
		public void Initialize(string URI)
		{
			byte[] SourceHash;
			SourceHash = SBStrUtils.__Global.StrToUTF8(URI);
			// Hashes the UTF-8 bytes of URI with the algorithm chosen by the numeric constant.
			FSourceID = SBHashFunction.TElHashFunction.Hash(28929, SourceHash, 0, SourceHash == null ? 0 : SourceHash.Length);
			SBUtils.__Global.ReleaseArray(ref SourceHash);
			// The released buffer variable is reused: resized to 20 bytes and filled with random
			// data, it becomes the message handle.
			SBUtils.__Global.SetLength(ref SourceHash, 20);
			SBRandom.__Global.SBRndGenerate(SourceHash, 0, SourceHash == null ? 0 : SourceHash.Length);
			FMessageHandle = SourceHash;
		}
		
		public ushort TypeCode
		{
			get
			{
				return FTypeCode;
			}
		}
		
		public ushort EndPointIndex
		{
			get
			{
				return FEndPointIndex;
			}
			set
			{
				FEndPointIndex = value;
			}
		}
		
		public byte[] RemainingArtifact
		{
			get
			{
				return GetRemainingArtifact();
			}
		}
		
		public byte[] SourceID
		{
			get
			{
				return FSourceID;
			}
			set
			{
				SetSourceID(value);
			}
		}
		
		public byte[] MessageHandle
		{
			get
			{
				return FMessageHandle;
			}
			set
			{
				SetMessageHandle(value);
			}
		}
	}
}
namespace SBXMLSAMLProtocol
{
    /// <summary>Definition for the SAML AuthnQuery element - root element of SAML AuthnQuery.</summary>
    public class TElSAMLAuthnQueryElement : TElSAMLSubjectQueryAbstractType
    {
		/// <summary>
		/// Optional child; null means no RequestedAuthnContext element is written.
		/// </summary>
		protected internal TElSAMLRequestedAuthnContextElement FRequestedAuthnContext;
		protected internal string FSessionIndex;

		internal void Cleanup()
		{
			// Copied into an object local because FreeAndNil takes a ref object; the field is then
			// set to null separately.
			object Obj = FRequestedAuthnContext;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRequestedAuthnContext = null;
			SBUtils.__Global.ReleaseString(ref FSessionIndex);
		}

		public TElSAMLAuthnQueryElement() : base()
		{
			FElementName = "AuthnQuery";
			FSessionIndex = "";
		}
		
		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement ANode;
			TElXMLDOMNode AttrNode;
			// The base class reads the common subject-query content first; only SessionIndex and
			// RequestedAuthnContext are handled here.
			base.LoadFromXML(Element);
			AttrNode = Element.Attributes.GetNamedItem("SessionIndex");
			if (AttrNode != null)
				FSessionIndex = (AttrNode as TElXMLDOMAttr).Value;
			// Looked up in the SAML 2.0 protocol namespace, so a child of the same name in another
			// namespace is ignored.
			ANode = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "RequestedAuthnContext", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (ANode != null)
			{
				FRequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();
				FRequestedAuthnContext.LoadFromXML(ANode);
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement ANode;
			// The base would sign before SessionIndex and the context are added; signing is left to
			// the DoAfterSave call below, once the element is complete.
			bool SavingCopy = FSavingCopy;
			FSavingCopy = true;
			try
			{
				Result = base.SaveToXML(Document, Formatter);
			}
			finally
			{
				FSavingCopy = SavingCopy;
			}
			// An empty string means unset, so the attribute is left out rather than written empty.
			if (FSessionIndex != "")
				Result.SetAttribute("SessionIndex", FSessionIndex);
			if (FRequestedAuthnContext != null)
			{
				ANode = FRequestedAuthnContext.SaveToXML(Document, Formatter);
				Result.AppendChild(ANode);
			}
			// Runs the after-save step the base call skipped, now that the element holds all of
			// its content.
			DoAfterSave(Document, Result);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthnQueryElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}
		
		public TElSAMLRequestedAuthnContextElement RequestedAuthnContext
		{
			get
			{
				return FRequestedAuthnContext;
			}
			set
			{
				FRequestedAuthnContext = value;
			}
		}
		
		public string SessionIndex
		{
			get
			{
				return FSessionIndex;
			}
			set
			{
				FSessionIndex = value;
			}
		}

    }
}

#pragma warning restore 1591
