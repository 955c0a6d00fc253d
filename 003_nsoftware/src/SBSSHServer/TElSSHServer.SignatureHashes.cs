/*
 * Builds the byte block a client signs during SSH public-key or host-based authentication and
 * hashes it with the server's crypto provider manager. ComputeSignatureHash and ComputeSessionHash
 * serialize the same layout: a big-endian length of the session ID, then the session ID, then the
 * encoded request fields. Both write that serialized block back into the caller's AuthContext.Src
 * through the ref parameter. ComputeSignatureHash can also prepend a fixed prefix to the digest.
 * ComputeSessionHash can instead return the raw block unhashed. Two small helpers load a big
 * integer padded to a modulus's length and compute a fixed-size digest.
 */
using System;
using SBSSHCommon;
using SBUtils;
using SBHashFunction;
using SBMath;
using SBASN1Tree;
using SBRSA;
using SBMD;
using SBPEM;
using SBCryptoProv;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBX509;
using SBTypes;

namespace SBSSHServer
{
	public partial class TElSSHServer : TElSSHClass
	{
		/// <summary>
		/// Carries the request fields that get serialized. Src is overwritten by the hash methods
		/// with the full serialized block, so callers can read it after the call.
		/// </summary>
		internal struct AuthContext
		{
			public byte[] Src;

			public TElSSHServer Owner;

			public byte[] Username;

			public byte[] ServiceName;

			public bool PublicKeyAuth;

			public byte[] AlgName;

			public byte[] KeyBlob;

			public byte[] ClientHostname;

			public byte[] ClientUsername;
		}

		/// <summary>
		/// Works in four steps: a length prefix, the request body, hashing with the algorithm id in
		/// HashAlg, and an optional prefix on the digest. Owner must be non-null because its
		/// session parameters and crypto provider manager are read.
		/// </summary>
		internal static byte[] ComputeSignatureHash(ref AuthContext a, int HashAlg, bool AddOAEPPrefix)
		{
			ref AuthContext m = ref a;

			int num3;
			byte[] sessionID = a.Owner.FSSH2Params.SessionID;
			if (sessionID != null)
			{
				num3 = sessionID.Length;
			}
			else
			{
				num3 = 0;
			}
			// A null session ID gives a length of 0, encoded as 00 00 00 00. A 20-byte ID gives 00
			// 00 00 14.
			m.Src = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)num3);

			byte[] buffer3;
			byte[] buffer4;
			byte[] buffer = SBSSHUtils.__Global.WriteString(a.Username, false);
			byte[] buffer2 = SBSSHUtils.__Global.WriteString(a.ServiceName, false);

			byte[] buffer6 = SBBufferUtils.__Global.SBConcatArrays(50, buffer, buffer2);

			SBUtils.__Global.ReleaseArray(ref buffer);
			SBUtils.__Global.ReleaseArray(ref buffer2);

			// The public-key body adds the method constant, a true flag, the algorithm name and
			// the key blob. The host-based body adds the method constant, algorithm name, key
			// blob, client host name and client user name, with no flag.
			if (a.PublicKeyAuth)
			{
				buffer = buffer6;

				buffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);

				buffer3 = SBSSHUtils.__Global.WriteBoolean(true);

				buffer4 = SBSSHUtils.__Global.WriteString(a.AlgName, false);

				byte[] buffer5 = SBSSHUtils.__Global.WriteString(a.KeyBlob, false);

				buffer6 = SBBufferUtils.__Global.SBConcatArrays( buffer, buffer2, buffer3, buffer4, buffer5);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref buffer2);
				SBUtils.__Global.ReleaseArray(ref buffer3);
				SBUtils.__Global.ReleaseArray(ref buffer4);
				SBUtils.__Global.ReleaseArray(ref buffer5);
			}
			else
			{
				buffer = buffer6;


				buffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);

				buffer3 = SBSSHUtils.__Global.WriteString(a.AlgName, false);

				buffer4 = SBSSHUtils.__Global.WriteString(a.KeyBlob, false);

				byte[] buffer7 = SBSSHUtils.__Global.WriteString(a.ClientHostname, false);

				byte[] buffer8 = SBSSHUtils.__Global.WriteString(a.ClientUsername, false);

				buffer6 = SBBufferUtils.__Global.SBConcatMultipleArrays( new byte[][]
				{
					buffer,
					buffer2,
					buffer3,
					buffer4,
					buffer7,
					buffer8
				});

				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref buffer2);
				SBUtils.__Global.ReleaseArray(ref buffer3);
				SBUtils.__Global.ReleaseArray(ref buffer4);
				SBUtils.__Global.ReleaseArray(ref buffer7);
				SBUtils.__Global.ReleaseArray(ref buffer8);
			}

			buffer = a.Src;

			buffer2 = a.Owner.FSSH2Params.SessionID;

			// The final order is the length prefix, then the session ID bytes, then the body. The
			// fields must stay in this order so the result matches what the client signed.
			a.Src = SBBufferUtils.__Global.SBConcatArrays( buffer, buffer2, buffer6);

			SBUtils.__Global.ReleaseArray(ref buffer2);

			SBUtils.__Global.ReleaseArray(ref buffer);

			SBUtils.__Global.ReleaseArray(ref buffer6);

			int alg = HashAlg;

			TElHashFunction elHashFunction = new TElHashFunction(alg, (TElCPParameters)null, a.Owner.FCryptoProviderManager, (TElCustomCryptoProvider)null);

			byte[] src;

			// The finally block frees the hash object even when Update or Finish throws.
			try
			{
				TElHashFunction tElHashFunction2 = elHashFunction;
				byte[] buffer9 = a.Src;
				int num4 = 0;
				byte[] buffer10 = a.Src;
				int num5;
				if (buffer10 != null)
				{
					num5 = buffer10.Length;
				}
				else
				{
					num5 = 0;
				}
				tElHashFunction2.Update(buffer9, num4, num5);

				src = elHashFunction.Finish();
			}
			finally
			{
				object tElHashFunction3 = elHashFunction;

				SBUtils.__Global.FreeAndNil(ref tElHashFunction3);
				elHashFunction = (TElHashFunction)tElHashFunction3;
			} // end try

			// Only the three ids 28929, 28932 and 28934 select a prefix constant, each a different
			// one.
			if (AddOAEPPrefix)
			{
				buffer = src;

				if (HashAlg == 28929)
				{
					src = SBBufferUtils.__Global.SBConcatArrays( SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX, buffer);
			}
				else if (HashAlg == 28932)
				{
					src = SBBufferUtils.__Global.SBConcatArrays( SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX_SHA256, buffer);
			}
				else if (HashAlg == 28934)
				{
					src = SBBufferUtils.__Global.SBConcatArrays( SBSSHConstants.__Global.SSH_CONST_BUF_OAEP_PREFIX_SHA512, buffer);
			}
				SBUtils.__Global.ReleaseArray(ref buffer);
		}

			return src;
		}

		/// <summary>
		/// Uses the fixed algorithm id 28929 for callers that do not pick one.
		/// </summary>
		internal static byte[] ComputeSignatureHash(ref AuthContext a, bool AddOAEPPrefix)
		{
			byte[] src = ComputeSignatureHash(ref a, 28929, AddOAEPPrefix);

			return src;
		}

		/// <summary>
		/// Serializes exactly as ComputeSignatureHash does, but never adds a digest prefix.
		/// </summary>
		internal static byte[] ComputeSessionHash(ref AuthContext a, int HashAlg)
		{
			ref AuthContext l = ref a;

			int num2;
			byte[] sessionID = a.Owner.FSSH2Params.SessionID;
			if (sessionID != null)
			{
				num2 = sessionID.Length;
			}
			else
			{
				num2 = 0;
			}
			l.Src = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)num2);

			byte[] buffer3;
			byte[] buffer4;
			byte[] buffer = SBSSHUtils.__Global.WriteString(a.Username, false);
			byte[] buffer2 = SBSSHUtils.__Global.WriteString(a.ServiceName, false);

			byte[] buffer6 = SBBufferUtils.__Global.SBConcatArrays(50, buffer, buffer2);
			SBUtils.__Global.ReleaseArray(ref buffer);
			SBUtils.__Global.ReleaseArray(ref buffer2);

			if (a.PublicKeyAuth)
			{
				buffer = buffer6;

				buffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);

				buffer3 = SBSSHUtils.__Global.WriteBoolean(true);

				buffer4 = SBSSHUtils.__Global.WriteString(a.AlgName, false);

				byte[] buffer5 = SBSSHUtils.__Global.WriteString(a.KeyBlob, false);

				buffer6 = SBBufferUtils.__Global.SBConcatArrays( buffer, buffer2, buffer3, buffer4, buffer5);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref buffer2);
				SBUtils.__Global.ReleaseArray(ref buffer3);
				SBUtils.__Global.ReleaseArray(ref buffer4);
				SBUtils.__Global.ReleaseArray(ref buffer5);
			}
			else
			{
				buffer = buffer6;


				buffer2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);

				buffer3 = SBSSHUtils.__Global.WriteString(a.AlgName, false);

				buffer4 = SBSSHUtils.__Global.WriteString(a.KeyBlob, false);

				byte[] buffer7 = SBSSHUtils.__Global.WriteString(a.ClientHostname, false);

				byte[] buffer8 = SBSSHUtils.__Global.WriteString(a.ClientUsername, false);

				buffer6 = SBBufferUtils.__Global.SBConcatMultipleArrays( new byte[][]
				{
					buffer,
					buffer2,
					buffer3,
					buffer4,
					buffer7,
					buffer8
				});

				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseArray(ref buffer2);
				SBUtils.__Global.ReleaseArray(ref buffer3);
				SBUtils.__Global.ReleaseArray(ref buffer4);
				SBUtils.__Global.ReleaseArray(ref buffer7);
				SBUtils.__Global.ReleaseArray(ref buffer8);
			}

			buffer = a.Src;

			buffer2 = a.Owner.FSSH2Params.SessionID;

			a.Src = SBBufferUtils.__Global.SBConcatArrays( buffer, buffer2, buffer6);

			SBUtils.__Global.ReleaseArray(ref buffer2);

			SBUtils.__Global.ReleaseArray(ref buffer);

			SBUtils.__Global.ReleaseArray(ref buffer6);


			byte[] src;
			// For HashAlg 29182 nothing is hashed. The returned array is the same array now held
			// in a.Src.
			if (HashAlg != 29182)
			{
				TElHashFunction elHashFunction = new TElHashFunction(HashAlg, (TElCPParameters)null, a.Owner.FCryptoProviderManager, (TElCustomCryptoProvider)null);

				try
				{
					TElHashFunction tElHashFunction3 = elHashFunction;
					byte[] buffer9 = a.Src;
					int num3 = 0;
					byte[] buffer10 = a.Src;
					int num4;
					if (buffer10 != null)
					{
						num4 = buffer10.Length;
					}
					else
					{
						num4 = 0;
					}
					tElHashFunction3.Update(buffer9, num3, num4);

					src = elHashFunction.Finish();
				}
				finally
				{
					object tElHashFunction2 = elHashFunction;

					SBUtils.__Global.FreeAndNil(ref tElHashFunction2);
					elHashFunction = (TElHashFunction)tElHashFunction2;
				} // end try
			} // end if
			else
			{
				src = a.Src;
			} // end else

			return src;
		}


		/// <summary>
		/// Loads Buf into A. When P is given, A is widened to P's digit count by zeroing the digits
		/// above its loaded length. A.Digits must therefore have room for at least P.Length digits.
		/// </summary>
		internal static void SetLIntFromBytes(byte[] Buf, ref TLInt A, TLInt P)
		{
			SBMath.__Global.PointerToLInt(ref A, Buf);

			if (P != null)
			{
				int digitsLength;
				int dummyLength = P.Length;
				digitsLength = A.Length + 1;

				// Example: A.Length 3 and P.Length 5 give digitsLength 4 and an end mark of 6.
				// Digits[3] and Digits[4] are zeroed. When A.Length is already at least P.Length
				// the loop is skipped.
				if (digitsLength <= dummyLength)
				{
					dummyLength++;

					do
					{
						A.Digits[digitsLength - 1] = 0U;
						digitsLength++;
					}
					while (digitsLength != dummyLength);
				}

				// This runs even with no zeroing, so a longer A is cut back to P.Length.
				A.Length = P.Length;
			}
		}


	    /// <summary>
	    /// Hashes the whole buffer with algorithm id 28930 and copies the digest bytes from offset
	    /// 0 into a TMessageDigest128 value.
	    /// </summary>
	    internal static TMessageDigest128 ComputeDigest128(byte[] Buffer)
	    {
	        TElHashFunction elHashFunction = new TElHashFunction(28930, (TElCustomCryptoProvider)null);
	        byte[] array = null;

	        TMessageDigest128 result = default(TMessageDigest128);

	        try
	        {
	            elHashFunction.Update(Buffer);
	            array = elHashFunction.Finish();
	            SBBufferUtils.__Global.ByteArrayToDigest128(array, 0, ref result);
	        }
	        finally
	        {
	            // The temporary digest array and the hash object are released here whether or not
	            // hashing succeeded.
	            SBUtils.__Global.ReleaseArray(ref array);
	            object tmpElHashFunction = elHashFunction;
	            SBUtils.__Global.FreeAndNil(ref tmpElHashFunction);
	            elHashFunction = (TElHashFunction)tmpElHashFunction;
	        }

	        return result;
	    }
	}
}
