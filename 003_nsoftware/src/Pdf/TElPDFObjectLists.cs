using System;
#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBConstants;
using SBTypes;


using SBBufferUtils;





using SBEncoding;






using Pdf;


using SBPDFUtils;


using SBPublicKeyCrypto;
using SBRandom;

using SBSocket;



using SBRSA;

using SBStrUtils;
using SBStringList;
using SBTSPClient;
using SBUtils;





using SBPDFCore;




using SBMIME;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;

using SBLists;
using SBMessages;




using SBPKCS10;
using SBPKCS12;



namespace Pdf
{
	internal class TElPDFObjectHash : SBBaseClasses.TSBDisposableBase {
		internal byte[] FHash;
		internal void SetHash(byte[] Value) {
			FHash = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElPDFObjectHash() : base() {
			SBUtils.__Global.SetLength(ref FHash, 0);
		}
		
		public override void Destroy()  {
			SBUtils.__Global.ReleaseArray(ref FHash);
			base.Destroy();
		}
	}
} // Pdf
namespace Pdf
{
	internal class TBinaryStrCompare : System.Collections.IComparer {
		public int Compare(object X, object Y) {
			if ((!(X is string)) || (!(Y is string)))
				throw new System.Exception("Operands are not strings");
			int a = SBBufferUtils.__Global.CompareArrays(SBUtils.__Global.BytesOfString((string)X), SBUtils.__Global.BytesOfString((string)Y));
			return a;
		}
	}
} // Pdf
namespace Pdf
{
	internal class TAnnotSortFunc : System.Collections.IComparer {
		public int Compare(object X, object Y) {
			SBPDFCore.TElPDFDictionary A;
			SBPDFCore.TElPDFDictionary B;
			byte[] a = null;
			byte[] b = null;
			byte[] va = null, vb = null;
			int retval;
			if (X == Y) {
				retval = 0;
				return retval;
			}
			SBUtils.__Global.SetLength(ref a, 0);
			SBUtils.__Global.SetLength(ref b, 0);
			try {
				A = X as SBPDFCore.TElPDFDictionary;
				B = Y as SBPDFCore.TElPDFDictionary;
				va = GetFieldNameBytes(A);
				vb = GetFieldNameBytes(B);
				retval = SBBufferUtils.__Global.CompareBuffers(va, vb);
				if (retval != 0)
					return retval;
				a = SBPDFCore.__Global.GetStringObjectFromDictionary(A, "NM", false);
				b = SBPDFCore.__Global.GetStringObjectFromDictionary(B, "NM", false);
				if ((a == null) || (a.Length == 0))
					retval = ((b == null) || (b.Length == 0)) ? 0 : 1;
				else if ((b == null) || (b.Length == 0))
					retval = -1;
				else
					retval = SBBufferUtils.__Global.CompareArrays(a, b);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref a);
				SBUtils.__Global.ReleaseArray(ref b);
				SBUtils.__Global.ReleaseArray(ref va);
				SBUtils.__Global.ReleaseArray(ref vb);
			}
			return retval;
		}

		internal static byte[] GetFieldNameBytes(SBPDFCore.TElPDFDictionary Dict) {
			SBPDFCore.TElPDFObject _input;
			SBPDFCore.TElPDFDictionary v = Dict;
			byte[] result = SBUtils.__Global.EmptyArray();
			while (v != null) {
				_input = v.GetItemByName(new string('T', 1));
				if ((_input as SBPDFCore.TElPDFString) != null) {
					byte[] bin = ((SBPDFCore.TElPDFString)_input).BinaryValue;
					if (bin != null && bin.Length > 0)
						result = bin;
				}

				_input = v.GetItemByName("Parent");
				_input = SBPDFCore.__Global.UnwrapPDFObject(_input);
				if ((_input as SBPDFCore.TElPDFDictionary) != null)
					v = (SBPDFCore.TElPDFDictionary)_input;
				else
					v = null;
			}

			return result;
		}
	}
} // Pdf
namespace Pdf
{
	internal class TEmbeddedFilesSortFunc : System.Collections.IComparer {
		public int Compare(object X, object Y) {
			int retval = SBStrUtils.__Global.CompareStr((X as TElPDFNameValuePair).FName.Str, (Y as TElPDFNameValuePair).FName.Str);
			return retval;
		}
	}
} // Pdf
namespace Pdf
{
	internal class TElPDFNameValuePair : SBBaseClasses.TSBDisposableBase {
		protected internal SBPDFCore.TElPDFString FName;
		protected internal SBPDFCore.TElPDFObject FValue;
		
		public TElPDFNameValuePair(SBPDFCore.TElPDFString Name, SBPDFCore.TElPDFObject Obj) : base() {
			FName = Name;
			FValue = Obj;
		}
		
		public override void Destroy()  {
			FName = null;
			FValue = null;
			base.Destroy();
		}
	}
} // Pdf
