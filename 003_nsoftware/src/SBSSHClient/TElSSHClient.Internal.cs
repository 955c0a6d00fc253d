/*
 * Builds and sends outgoing SSH-2 client messages: the key-exchange secret, new keys, ignore, a
 * service request, and user-authentication requests for none, password, public key (query and
 * signed), host-based, keyboard-interactive and GSS-API key exchange. Each sender writes a
 * message-type byte at FOutBuffer[5] and lays the encoded body from index 6 onward. It then passes
 * SSH2SendOnTransportLayer the number of bytes counted from index 5. Bodies are assembled from
 * length-prefixed strings by repeated concatenation, and most intermediate arrays go to
 * ReleaseArray once copied. The public-key query stores the encoded algorithm name and key blob in
 * fields that the signed request reuses, and both signing paths take the key at FSSH2LastKeyIndex
 * - 1 in FKeyStorage.
 */
using System;
using System.Net.Sockets;
using SBUtils;
using SBSharedResource;
using SBTimer;
using SBSSHConstants;
using SBSSHUtils;
using SBBufferUtils;
using SBTypes;
using SBPublicKeyCrypto;
using SBSSHClient;
using SBSSHCommon;
using GssApi;

namespace SBSSHClient
{
	public partial class TElSSHClient 
	{
        /// <summary>
        /// Writes the secret as one length-prefixed field: the type byte at 5, a 4-byte big-endian
        /// length at 6..9, and the data from 10. The count passed on is 1 + 4 + Size, so a 256-byte
        /// secret gives 261.
        /// </summary>
        protected internal void SSH2SendKexRSASecret(byte[] Buffer, int StartIndex, int Size)
		{
			FOutBuffer[5] = (byte)(31);
			byte[] sizeBytes = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Size));
			SBBufferUtils.__Global.SBMove(sizeBytes, 0, FOutBuffer, 6, 4);
			SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 10, Size);
			SBUtils.__Global.ReleaseArray(ref sizeBytes);
			SSH2SendOnTransportLayer(Size + 5);
		}

		protected internal void SSH2SendNewKeys()
		{
			// A type byte with no body, so the payload length handed to the transport is 1.
			FOutBuffer[5] = (byte)(21);
			SSH2SendOnTransportLayer(1);

			// Clears FKexInitSent after the new-keys message has been sent, so the flag stays set
			// only during one exchange.
			FKexInitSent = false;

			// When the local strict-kex mode is anything other than skmUnaware and the peer
			// supports strict kex, the outgoing sequence counter restarts at 0. The reset comes
			// after the send, so it affects only packets sent after this one.
			if ((FStrictKexMode != TSBSSHStrictKexMode.skmUnaware) && FPeerSupportsStrictKex)
			{
				FSSH2ClientSequenceNumber = 0;
			}
		}

        protected internal void SSH2SendIgnore(byte[] Data)
		{
            FOutBuffer[5] = (byte)(2);
            // Data is encoded as a length-prefixed string. A null encoding is counted as zero
            // bytes, leaving a payload of just the type byte.
            byte[] lenData = SBSSHUtils.__Global.WriteString(Data, false);
			int len = lenData == null ? 0 : lenData.Length;
			SBBufferUtils.__Global.SBMove(lenData, 0, FOutBuffer, 6, len);
            SBUtils.__Global.ReleaseArray(ref lenData);
            SSH2SendOnTransportLayer(1 + len);
		}

		protected internal void SSH2FlushConnections()
		{
			// Sends an empty data write on every channel while holding the shared resource's read
			// lock, so the channel list is walked under that lock. Done in the finally block
			// releases the lock even if a send throws.
			FSharedResource.WaitToRead();
			try
			{
				// Each entry is cast to TElSSHClientTunnelConnection before SendData is called on
				// it.
				for (var ctr = 0; ctr <= FChannels.Count - 1; ctr++)
					(FChannels[ctr] as TElSSHClientTunnelConnection).SendData(SBUtils.__Global.EmptyArray());
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		protected internal void SSH2SendServiceRequest(byte[] ServiceName)
		{
			FOutBuffer[5] = (byte)(5);
			// Builds the string by hand: a 4-byte big-endian length, then the raw name. A null
			// name becomes length 0 with nothing after it, giving a 5-byte payload. For a 12-byte
			// name the payload is 1 + 4 + 12 = 17.
			byte[] lenData = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(ServiceName == null ? 0 : ServiceName.Length));
			SBBufferUtils.__Global.SBMove(lenData, 0, FOutBuffer, 6, 4);
			SBBufferUtils.__Global.SBMove(ServiceName, 0, FOutBuffer, 10, ServiceName == null ? 0 : ServiceName.Length);
			SBUtils.__Global.ReleaseArray(ref lenData);
			SSH2SendOnTransportLayer(5 + (ServiceName == null ? 0 : ServiceName.Length));
		}

		protected internal void SSH2SendUserauthRequestNone()
		{
			// -1 marks the last method as the none request, unlike the positive method codes that
			// the other senders store.
			FSSH2LastUserauthMethod = -1;
			FOutBuffer[5] = (byte)(50);
			byte[] userName = EncodeString(FUserName);
			byte[] userNameBytes = SBSSHUtils.__Global.WriteString(userName, false);
			byte[] connBytes = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			// The body is the encoded user name, the connection service name, and the method
			// string none.
			byte[] noneNameBytes = SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("none"), false);
			byte[] data = SBBufferUtils.__Global.SBConcatArrays(userNameBytes, connBytes, noneNameBytes);
			SBUtils.__Global.ReleaseArray(ref userNameBytes);
			SBUtils.__Global.ReleaseArray(ref connBytes);
			SBUtils.__Global.ReleaseArray(ref noneNameBytes);
			int dataLength = data == null ? 0 : data.Length;
			SBBufferUtils.__Global.SBMove(data, 0, FOutBuffer, 6, dataLength);
			SBUtils.__Global.ReleaseArray(ref data);
			SSH2SendOnTransportLayer(1 + dataLength);
		}

		protected internal void SSH2SendUserauthRequestPassword(bool ChangePass, string NewPassword)
		{
			// The attempt event fires before any encoding, with code 4, which is also stored as
			// the last method below.
			DoAuthenticationAttempt(4, null);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestPassword", "Attempting password authentication. Username: " + FUserName);
			FSSH2LastUserauthMethod = 4;
			byte[] userName = EncodeString(FUserName);
			byte[] password = EncodeString(FPassword);
			byte[] newPassword = EncodeString(NewPassword);
			FOutBuffer[5] = (byte)(50);
			byte[] res, temp, temp2, temp3, temp4;
			byte[] userNameBuffer = SBSSHUtils.__Global.WriteString(userName, false);
			byte[] connBuffer = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			byte[] svcBuffer = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PASSWORD, false);
			res = SBBufferUtils.__Global.SBConcatArrays(userNameBuffer, connBuffer, svcBuffer);
			SBUtils.__Global.ReleaseArray(ref userNameBuffer);
			SBUtils.__Global.ReleaseArray(ref connBuffer);
			SBUtils.__Global.ReleaseArray(ref svcBuffer);
			// After user, service and method, the body takes a boolean and one or two password
			// strings. The plain login sends false and the current password. With ChangePass it
			// sends true, the current password and the new password.
			if (ChangePass)
			{
				temp = SBSSHUtils.__Global.WriteBoolean(true);
				temp2 = SBSSHUtils.__Global.WriteString(password, false);
				temp3 = SBSSHUtils.__Global.WriteString(newPassword, false);
				// temp4 holds the previous res, so it can be released after concatenation replaces
				// it.
				temp4 = res;
				res = SBBufferUtils.__Global.SBConcatArrays(temp4, temp, temp2, temp3);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				SBUtils.__Global.ReleaseArray(ref temp3);
				SBUtils.__Global.ReleaseArray(ref temp4);
			}
			else
			{
				temp = SBSSHUtils.__Global.WriteBoolean(false);
				temp2 = SBSSHUtils.__Global.WriteString(password, false);
				temp4 = res;
				res = SBBufferUtils.__Global.SBConcatArrays(temp4, temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				SBUtils.__Global.ReleaseArray(ref temp4);
			}
			int resLen = res == null ? 0 : res.Length;
			SBBufferUtils.__Global.SBMove(res, 0, FOutBuffer, 6, resLen);
			// The encoded user name and both passwords are released once the body has been copied
			// into FOutBuffer, which happens before the send.
			SBUtils.__Global.ReleaseArray(ref userName);
			SBUtils.__Global.ReleaseArray(ref password);
			SBUtils.__Global.ReleaseArray(ref newPassword);
			SBUtils.__Global.ReleaseArray(ref res);
			
			// The begin and end markers bracket, in the debug log, the send of the packet that
			// carries the password.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestPassword", "------BEGIN CRITICAL DATA------");
			
			SSH2SendOnTransportLayer(1 + resLen);
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestPassword", "------END CRITICAL DATA------");
		}

        protected internal void SSH2SendUserauthRequestPublickey(byte[] AlgName, byte[] PublicKeyBlob)
		{
			int len;
			// Query form of the public-key request: the boolean written below is false and no
			// signature follows.
			FSSH2LastUserauthMethod = 2;
			FOutBuffer[5] = 50;
			// The encoded algorithm name and key blob are kept in fields and are not released
			// here, because SSH2SendUserauthRequestPublickeySignature concatenates these same
			// fields into its signed request.
			FSSH2UserauthAlgName = SBSSHUtils.__Global.WriteString(AlgName, false);
			FSSH2UserauthKeyBlob = SBSSHUtils.__Global.WriteString(PublicKeyBlob, false); // saving it for the next request attempt
			byte[] name = EncodeString(FUserName);
			byte[] temp = SBSSHUtils.__Global.WriteString(name, false);
			SBUtils.__Global.ReleaseArray(ref name);
			byte[] temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			byte[] dta = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp2);
			// Each step moves the running buffer into temp, appends one field, and then releases
			// the old buffer.
			temp = dta;
			temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
			dta = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp2);
			temp = dta;
			temp2 = SBSSHUtils.__Global.WriteBoolean(false);
			dta = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp2);
			temp = dta;
			// temp2 is the stored field itself, so only temp is released after this concatenation.
			temp2 = FSSH2UserauthAlgName;
			dta = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
			SBUtils.__Global.ReleaseArray(ref temp);
			temp = dta;
			temp2 = FSSH2UserauthKeyBlob;
			dta = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
			SBUtils.__Global.ReleaseArray(ref temp);
			len = dta == null ? 0 : dta.Length;
			SBBufferUtils.__Global.SBMove(dta, 0, FOutBuffer, 6, len);
			SBUtils.__Global.ReleaseArray(ref dta);
			SSH2SendOnTransportLayer(1 + len);
		}

		// https://tools.ietf.org/html/rfc4252#section-9
        protected internal void SSH2SendUserauthRequestHostbased(byte[] AlgName, byte[] PublicKeyBlob)
		{
			// Host-based request. The hash covers the session ID as a length-prefixed value, then
			// a single type byte, then the body: user, service, method, algorithm, key blob,
			// client host name and client user name. An unhashed copy of the body is sent with the
			// signature string appended.
			byte[] modData;
			byte[] temp;
			byte[] temp2;
			byte[] sd;
			byte[] res;

			int i;
			int j;
			int alg;
			int HashFunction;
			SBHashFunction.TElHashFunction hash;
			FSSH2LastUserauthMethod = 0x08;
			FOutBuffer[5] = 50;
			// Overwrites the stored algorithm name and key blob with this request's values, which
			// the body below reuses.
			FSSH2UserauthAlgName = SBSSHUtils.__Global.WriteString(AlgName, false);
			FSSH2UserauthKeyBlob = SBSSHUtils.__Global.WriteString(PublicKeyBlob, false); // saving it for the next request attempt
			byte[] userName = EncodeString(FUserName);
			byte[] clientHostName;
			byte[] clientUserName = EncodeString(FClientUserName);

			// The client host name is taken as raw bytes from BytesOfString, while both user names
			// go through EncodeString.
			clientHostName = SBUtils.__Global.BytesOfString(FClientHostName);
			// FSSH2LastKeyIndex is one-based, so index 1 selects FKeyStorage[0]. A missing storage
			// or an index outside 1..Count reports error 200 and closes the connection instead of
			// signing.
			if ((FKeyStorage == null || (FSSH2LastKeyIndex - 1 >= FKeyStorage.Count)) || (FSSH2LastKeyIndex - 1 < 0))
			{
				DoError(200);
				CloseByError("Internal error");
				return;
			}
			// For Algorithm 2 the key material is read as elliptic-curve material. Its curve is
			// searched in the first 14 entries of SSH2EllipticCurvesConversionTable, and the
			// matching position picks the hash. Positions 1 and 8 share one hash, and 2, 9, 10 and
			// 11 share another. Any other position, or -1 when the curve is not found, takes the
			// default. Every other algorithm uses one fixed hash.
			if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 2)
			{
				TElPublicKeyMaterial km = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				j = (km as TElECKeyMaterial).Curve;
				alg = -1;
				for (i = 0; i <= 13; i++)
					if (j == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
					{
						alg = i;
						break;
					}
				switch (alg)
				{
					case 1:
					case 8:
						HashFunction = 28933;
						break;
					case 2:
					case 9:
					case 10:
					case 11:
						HashFunction = 28934;
						break;
					default:
						HashFunction = 28932;
						break;
				}
			}
			else
				HashFunction = 28929;

			// The hash object is freed in the finally block even if an update throws. FreeAndNil
			// takes an object by reference, which is why the value round-trips through hashObj.
			hash = new SBHashFunction.TElHashFunction(HashFunction, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				temp = FSSH2Params.SessionID;
				int length = temp != null ? temp.Length : 0;
				// The session ID is hashed as a 4-byte big-endian length followed by its bytes. A
				// null ID hashes a zero length and no data.
				modData = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(length));
				hash.Update(modData);
				hash.Update(FSSH2Params.SessionID);
				SBUtils.__Global.ReleaseArray(ref modData);
				// modData is released and resized to one byte, so the type byte is hashed on its
				// own between the session ID and the body.
				SBUtils.__Global.SetLength(ref modData, 1);
				modData[0] = 50;
				hash.Update(modData);
				SBUtils.__Global.ReleaseArray(ref modData);
				temp = SBSSHUtils.__Global.WriteString(userName, false);
				temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				temp2 = FSSH2UserauthAlgName;
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				temp = modData;
				temp2 = FSSH2UserauthKeyBlob;
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteString(clientHostName, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				SBUtils.__Global.ReleaseArray(ref clientHostName);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteString(clientUserName, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				SBUtils.__Global.ReleaseArray(ref clientUserName);
				// res keeps an unhashed copy of the body, because those same bytes start the
				// outgoing request.
				res = SBBufferUtils.__Global.CloneArray(modData);
				hash.Update(modData);
				modData = hash.Finish();
			}
			finally
			{
				object hashObj = hash;
				SBUtils.__Global.FreeAndNil(ref hashObj);
				hash = (SBHashFunction.TElHashFunction)hashObj;
			}
			// The signature is computed over the digest, not the raw data, with the key at the
			// same one-based index, and wrapped as a length-prefixed string.
			sd = SBSSHUtils.__Global.WriteString(SSH2CalculateSignature(modData, FSSH2LastKeyIndex-1), false);
			FOutBuffer[5] = (byte)(50);
			modData = res;
			res = SBBufferUtils.__Global.SBConcatArrays(modData, sd);
			SBUtils.__Global.ReleaseArray(ref modData);
			SBUtils.__Global.ReleaseArray(ref sd);
			SBBufferUtils.__Global.SBMove(res, 0, FOutBuffer, 6, res != null ? res.Length : 0);
			// res is released in the finally block, so the request bytes are dropped even if the
			// send throws.
			try
			{
				SSH2SendOnTransportLayer(1 + (res != null ? res.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref res);
			}
		}

		protected internal void SSH2SendUserauthRequestPublickeySignature()
		{
			// Signed form of the public-key request. It reuses the algorithm name and key blob
			// stored in fields by the public-key query or the host-based sender, writes the
			// boolean true, and appends a signature string.
			byte[] modData;
			byte[] temp;
			byte[] temp2;
			byte[] sd;
			byte[] res;

			int i;
			int j;
			int alg;
			int HashFunction;
			SBHashFunction.TElHashFunction hash;
			byte[] digest;
			// calculating the signature
			temp = null;
			// Same one-based index check as the host-based path: an index outside 1..Count, or no
			// storage, reports error 200, closes, and returns.
			if ((FKeyStorage == null || (FSSH2LastKeyIndex - 1 >= FKeyStorage.Count)) || (FSSH2LastKeyIndex - 1 < 0))
			{
				DoError(200);
				CloseByError("Internal error");
				return;
			}
			// Hash choice: EC keys (Algorithm 2) use the same curve lookup as the host-based path,
			// reading the material from the certificate when the key format is X.509. Algorithm 1
			// uses the DSA material's own HashAlgorithm. Algorithms 3 to 6 share one hash.
			// Remaining keys are tested in order: X.509 format, FPublicKeyAlgorithm within 23..36,
			// then FPreferredRSAPublicKeyAlg equal to 40 or 39, with a fixed fallback.
			if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 2)
			{
				TElPublicKeyMaterial km;
				if (FKeyStorage[FSSH2LastKeyIndex - 1].KeyFormat != SBSSHKeyStorage.TSBSSHKeyFormat.kfX509)
					km = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				else
					km = FKeyStorage[FSSH2LastKeyIndex - 1].Certificate.KeyMaterial;
				j = (km as TElECKeyMaterial).Curve;
				alg = -1;
				for (i = 0; i <= 13; i++)
					if (j == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
					{
						alg = i;
						break;
					}
				switch (alg)
				{
					case 1:
					case 8:
						HashFunction = 28933;
						break;
					case 2:
					case 9:
					case 10:
					case 11:
						HashFunction = 28934;
						break;
					default:
						HashFunction = 28932;
						break;
				}
			}
			else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 1)
			{
				TElPublicKeyMaterial km1;
				km1 = FKeyStorage[FSSH2LastKeyIndex - 1].KeyMaterial;
				// Algorithm 1 material that is not DSA material falls back to the fixed default
				// hash.
				if (km1 is TElDSAKeyMaterial )
					HashFunction = (km1 as TElDSAKeyMaterial).HashAlgorithm;
				else
					HashFunction = 28929;
			}
			else if ((FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 3) || (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 4) ||
				(FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 5) || (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 6))
                HashFunction = 29182;
			else if (FKeyStorage[FSSH2LastKeyIndex - 1].KeyFormat == SBSSHKeyStorage.TSBSSHKeyFormat.kfX509)
				HashFunction = 28929;
			else if ((FPublicKeyAlgorithm >= 23) && (FPublicKeyAlgorithm <= 36))
				HashFunction = 28932;
			else if (FPreferredRSAPublicKeyAlg == 40)
				HashFunction = 28934;
			else if (FPreferredRSAPublicKeyAlg == 39)
                HashFunction = 28932;
            else
				HashFunction = 28929;

			// Unlike the host-based path, this hash object is created with FCryptoProviderManager,
			// and each Update below passes an explicit offset and length.
			hash = new SBHashFunction.TElHashFunction(HashFunction, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				temp = FSSH2Params.SessionID;
				int length = temp != null ? temp.Length : 0;
				modData = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(length));
				hash.Update(modData, 0, 4);
				hash.Update(FSSH2Params.SessionID, 0, temp != null ? temp.Length : 0);
				SBUtils.__Global.ReleaseArray(ref modData);
				SBUtils.__Global.SetLength(ref modData, 1);
				modData[0] = 50;
				hash.Update(modData, 0, 1);
				SBUtils.__Global.ReleaseArray(ref modData);

				// From here modData holds the body that is both hashed and sent: user, service,
				// method, true, the stored algorithm name and the stored key blob.
				temp2 = EncodeString(FUserName);
				modData = SBSSHUtils.__Global.WriteString(temp2, false);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY, false);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				temp2 = SBSSHUtils.__Global.WriteBoolean(true);
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, temp2);
				SBUtils.__Global.ReleaseArray(ref temp);
				SBUtils.__Global.ReleaseArray(ref temp2);
				temp = modData;
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, FSSH2UserauthAlgName);
				SBUtils.__Global.ReleaseArray(ref temp);
				temp = modData;
				modData = SBBufferUtils.__Global.SBConcatArrays(temp, FSSH2UserauthKeyBlob);
				SBUtils.__Global.ReleaseArray(ref temp);
				hash.Update(modData, 0, modData != null ? modData.Length : 0);
				digest = hash.Finish();
			}
			finally
			{
				object hashObj = hash;
				SBUtils.__Global.FreeAndNil(ref hashObj);
				hash = (SBHashFunction.TElHashFunction)hashObj;
			}
			// res copies the body before modData is reused. modData is then resized to the digest
			// length and filled with the digest, which is what gets signed. A 32-byte digest
			// leaves modData as exactly those 32 bytes.
			res = SBBufferUtils.__Global.CloneArray(modData);
			SBUtils.__Global.SetLength(ref modData, digest != null ? digest.Length : 0);
			SBBufferUtils.__Global.SBMove(digest, 0, modData, 0, modData != null ? modData.Length : 0);
			SBUtils.__Global.ReleaseArray(ref digest);
			sd = SSH2CalculateSignature(modData, FSSH2LastKeyIndex - 1);
			FOutBuffer[5] = (byte)(50);
			modData = res;
			// The signature follows the body as a length-prefixed string, so the payload is 1 +
			// body length + 4 + signature length.
			temp2 = SBSSHUtils.__Global.WriteString(sd, false);
			SBUtils.__Global.ReleaseArray(ref sd);
			res = SBBufferUtils.__Global.SBConcatArrays(modData, temp2);
			SBUtils.__Global.ReleaseArray(ref modData);
			SBUtils.__Global.ReleaseArray(ref temp2);
			SBBufferUtils.__Global.SBMove(res, 0, FOutBuffer, 6, res != null ? res.Length : 0);
			try
			{
				SSH2SendOnTransportLayer(1 + (res != null ? res.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref res);
			}
		}

		protected internal void SSH2SendUserauthRequestKeyboardInteractive()
		{
			// Fires the attempt event with code 16 before encoding, and the same code is stored as
			// the last method.
			DoAuthenticationAttempt(16, null);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestKeyboardInteractive", "Attempting keyboard authentication. Username: " + FUserName);
			FSSH2LastUserauthMethod = 16;
			FOutBuffer[5] = (byte)(50);

			byte[] temp;
			byte[] res;
			byte[] userName = EncodeString(FUserName);
			temp = SBSSHUtils.__Global.WriteString(userName, false);
			byte[] temp3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
			res = SBBufferUtils.__Global.SBConcatArrays(temp, temp3);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp3);
			SBUtils.__Global.ReleaseArray(ref userName);
			temp = res;
			temp3 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE, false);
			res = SBBufferUtils.__Global.SBConcatArrays(temp, temp3);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp3);
			temp = res;
			// One encoding of an empty array, a zero length prefix, is passed twice to
			// SBConcatArrays, so the body ends with two empty strings after the method name.
			temp3 = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
			res = SBBufferUtils.__Global.SBConcatArrays(temp, temp3, temp3);
			SBUtils.__Global.ReleaseArray(ref temp);
			SBUtils.__Global.ReleaseArray(ref temp3);
			SBBufferUtils.__Global.SBMove(res, 0, FOutBuffer, 6, res != null ? res.Length : 0);
			try
			{
				SSH2SendOnTransportLayer(1 + (res != null ? res.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref res);
			}
		}

		/// <summary>
		/// Builds the MIC input, gets a MIC from GSSMechanism.GetMIC on FGSSKEXContext, and sends
		/// the request only when the returned status is 0. Any other status is logged and handed to
		/// SSH2GSSKEXAuthFailure, and nothing is sent.
		/// </summary>
		protected internal void SSH2SendUserauthRequestGSSAPIKeyExchange()
		{
			byte[] input = null, mic, mechanismBuf, userName = null;
			byte[] resultToken = null;
			try
			{
				DoAuthenticationAttempt(64, null);
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestGSSAPIKeyExchange", "Attempting GSS-API Key Exchange authentication. Username: " + FUserName);
				userName = EncodeString(FUserName);
				FSSH2LastUserauthMethod = 64;

				// The MIC input begins with the session ID as a length-prefixed string and a
				// single type byte, followed by the user, service and method fields.
				mic = SBSSHUtils.__Global.WriteString(FSSH2Params.SessionID, false);
				mechanismBuf = SBBufferUtils.__Global.GetByteArrayFromByte(50);
				var userNameBuf = SBSSHUtils.__Global.WriteString(userName, false);
				var svcBuf = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
				var methodBuf = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_KEYEX, false);

				input = SBBufferUtils.__Global.SBConcatArrays(mic, mechanismBuf, userNameBuf, svcBuf, methodBuf);
				SBUtils.__Global.ReleaseArray(ref mic);
				SBUtils.__Global.ReleaseArray(ref mechanismBuf);
				SBUtils.__Global.ReleaseArray(ref userNameBuf);
				SBUtils.__Global.ReleaseArray(ref svcBuf);
				SBUtils.__Global.ReleaseArray(ref methodBuf);
				uint minorStatus = GSSMechanism.GetMIC(FGSSKEXContext, input, ref resultToken);

				if (minorStatus == 0)
				{
					FOutBuffer[5] = 50;
					// The field encodings were released after building the MIC input, so they are
					// rebuilt for the packet. That body is user, service, method and the MIC token
					// as a string.
					userNameBuf = SBSSHUtils.__Global.WriteString(userName, false);
					svcBuf = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
					methodBuf = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_KEYEX, false);
					var micBuf = SBSSHUtils.__Global.WriteString(resultToken, false);
					input = SBBufferUtils.__Global.SBConcatArrays(userNameBuf, svcBuf, methodBuf, micBuf);
					SBUtils.__Global.ReleaseArray(ref userNameBuf);
					SBUtils.__Global.ReleaseArray(ref svcBuf);
					SBUtils.__Global.ReleaseArray(ref methodBuf);
					SBUtils.__Global.ReleaseArray(ref micBuf);
					SBBufferUtils.__Global.SBMove(input, 0, FOutBuffer, 6, input != null ? input.Length : 0);
					SSH2SendOnTransportLayer(1 + (input != null ? input.Length : 0));
				}
                else
				{
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendUserauthRequestGSSAPIKeyExchange", "GSSAPI: get MIC failed.");
					SSH2GSSKEXAuthFailure();
				}
			}
			finally
			{
				// input, the encoded user name and the MIC token are released here even if GetMIC
				// or the send throws.
				SBUtils.__Global.ReleaseArray(ref input);
				SBUtils.__Global.ReleaseArray(ref userName);
				SBUtils.__Global.ReleaseArray(ref resultToken);
			}
		}
	}
}
