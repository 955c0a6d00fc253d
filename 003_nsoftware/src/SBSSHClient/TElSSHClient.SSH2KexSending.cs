/*
 * Builds and sends the client's outgoing SSH2 packets for key exchange and disconnect, picks the
 * next user-authentication method after a failure, and handles a failed remote-forwarding request.
 * Every sender writes its message type at FOutBuffer[5] and the payload after it, then calls
 * SSH2SendOnTransportLayer with the payload size including that type byte. That method compresses
 * the payload, pads it, writes the length header into bytes 0–4, encrypts it, appends the MAC and
 * hands the result to DoSend. The shared FOutBuffer means a packet must be fully built and sent
 * before the next one is started.
 */
using System;

namespace SBSSHClient
{
	/// <summary>
	/// Represents a client-side SSH protocol implementation.
	/// </summary>
	/// <remarks>
	/// The TElSSHClient class provides client-side SSH protocol capabilities, including authentication
	/// and session options, as well as port forwarding.
	/// </remarks>
    public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		protected internal  void SSH2ParseServerRequestFailure(byte[] Buffer, int Size)
		{
			// Pending remote forwardings are answered in request order, so a failure reply always
			// belongs to the oldest outstanding request, which is removed and told that setup
			// failed. With no pending requests the reply is ignored.
			if (FRequestedRemoteForwardings.Count > 0)
			{
				SBSSHCommon.TElRemotePortForwardSSHTunnel Tunnel = FRequestedRemoteForwardings[0] as SBSSHCommon.TElRemotePortForwardSSHTunnel;
				FRequestedRemoteForwardings.RemoveAt(0);
				Tunnel.DoSetupFailed();
			}
		}

		protected internal  void SSH2ContinueAuthentication(string AuthTypes)
		{
			TElSSHClient Client = this;
			string Pwd = default(string);
			string NewPwd = default(string);
			int Priority = 0;
			int Index = 0;
			int I = 0;
			byte[] AuthMethods = SBUtils.__Global.BytesOfString(AuthTypes);
			// A password change is offered only once. The flag is set even when the user declines,
			// and then the normal method choice follows.
			if ((FRequestPasswordChange && (!FPasswordChangeRequested)))
			{
				Pwd = "New password needed";
				if (Client.DoPasswordChangeRequest(Pwd, ref NewPwd))
				{
					Client.SSH2SendUserauthRequestPassword(true, NewPwd);
					FPasswordChangeRequested = true;
					return;
				}
				FPasswordChangeRequested = true;
			} // if; 
			// For the built-in orders each method needs its bit in both FSSH2EnabledAuthTypes and
			// FAuthenticationTypes, and its name must appear in the server's list. The branches
			// are tried in a fixed order: GSSAPI key exchange, GSSAPI with MIC,
			// keyboard-interactive (aoDefault only), public key, password, hostbased, and
			// keyboard-interactive again (aoKbdIntLast only). Under any other non-custom order,
			// keyboard-interactive is never chosen.
			if (FAuthOrder != SBSSHCommon.TSBSSHAuthOrder.aoCustom)
			{
				// GSSAPI key-exchange authentication also needs a mechanism and the context left
				// from a GSSAPI key exchange; without them this falls through to the next method.
				if (((((((FSSH2EnabledAuthTypes & 64) > 0) && ((FAuthenticationTypes & 64) > 0)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_KEYEX)) >= 0)) && (FGSSMechanism != default(GssApi.TElGSSBaseMechanism))) && (FGSSKEXContext != default(GssApi.TElGSSCustomContext))))
				{
					Client.SSH2EstablishAuthGSSAPIKeyExchange();
				}
				else if ((((((FSSH2EnabledAuthTypes & 32) > 0) && ((FAuthenticationTypes & 32) > 0)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_WITH_MIC)) >= 0)) && (FGSSMechanism != default(GssApi.TElGSSBaseMechanism))))
				{
					Client.SSH2EstablishAuthGSSAPIWithMic();
				}
				else if ((((((FSSH2EnabledAuthTypes & 16) > 0) && ((FAuthenticationTypes & 16) > 0)) && (FAuthOrder == SBSSHCommon.TSBSSHAuthOrder.aoDefault)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE)) >= 0)))
				{
					Client.SSH2EstablishAuthKeyboardInteractive();
				}
				else if ((((FSSH2EnabledAuthTypes & 2) > 0) && ((FAuthenticationTypes & 2) > 0)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY)) >= 0))
				{
					// Repeating public key keeps FSSH2LastKeyIndex so the next key is tried.
					// Arriving from another method restarts at the first key.
					if (FSSH2LastUserauthMethod != 2)
					{
						FSSH2LastKeyIndex = 0;
						FWrkArdFSecure1 = false;
					} // if; 
					Client.SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
				}
				else if ((((FSSH2EnabledAuthTypes & 4) > 0) && ((FAuthenticationTypes & 4) > 0)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_PASSWORD)) >= 0))
				{
					Client.SSH2SendUserauthRequestPassword(false, "");
				}
				else if ((((FSSH2EnabledAuthTypes & 8) > 0) && ((FAuthenticationTypes & 8) > 0)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED)) >= 0))
				{
					if (FSSH2LastUserauthMethod != 8)					{
						FSSH2LastKeyIndex = 0;
					} // if; 
					Client.SSH2EstablishAuthHostbased(FSSH2LastKeyIndex);
				}
				else if ((((((FSSH2EnabledAuthTypes & 16) > 0) && ((FAuthenticationTypes & 16) > 0)) && (FAuthOrder == SBSSHCommon.TSBSSHAuthOrder.aoKbdIntLast)) && (AuthTypes.IndexOf(SBUtils.__Global.StringOfBytes(SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE)) >= 0)))
				{
					Client.SSH2EstablishAuthKeyboardInteractive();
				}
				else
				{
					// Reached when none of the allowed methods is offered by the server. The
					// connection is closed with error 114.
					Client.DoError(114);
					Client.CloseByError("No more authentication methods available");
					return;
				} // if; 
			}
			else
			{
				// In custom order the method with the highest indexer value wins. Priority starts
				// at 0, so a method with priority 0 can still be picked, but a negative one never
				// is.
				Priority = 0;
				Index = -1;
				{
					// The loop runs I = 6 down to 0, seven entries, because stop becomes -1. With
					// >= and a descending scan, a tie goes to the lower index. Example: entries 5
					// and 2 both at priority 3 give Index 5 first, then Index 2.
					I = 6;
					int stop = 0;
					if (I >= stop)
					{
						stop--;
						do
						{
							if ((((((Client[__Global.AuthTypeConsts[I]] >= Priority) && ((FAuthenticationTypes & __Global.AuthTypeConsts[I]) > 0)) && ((FSSH2EnabledAuthTypes & __Global.AuthTypeConsts[I]) > 0)) && (SBStrUtils.__Global.StringIndexOf(AuthTypes, __Global.AuthTypeNames[I]) >= 0))))
							{
								Priority = Client[__Global.AuthTypeConsts[I]];
								Index = I;
							}
							I--;
						} while (I != stop);
					}
				}
				if (Index >= 0)
				{
					switch (__Global.AuthTypeConsts[Index])
					{
						case 16:
							Client.SSH2EstablishAuthKeyboardInteractive();
							break;
						case 2:
							// Same key-index reset rule as in the fixed-order branch.
							if (FSSH2LastUserauthMethod != 2)
							{
								FSSH2LastKeyIndex = 0;
								FWrkArdFSecure1 = false;
							} // if; 
							Client.SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
							break;
						case 4:
							Client.SSH2SendUserauthRequestPassword(false, "");
							break;
						case 8:
							if (FSSH2LastUserauthMethod != 8)							{
								FSSH2LastKeyIndex = 0;
							} // if; 
							Client.SSH2EstablishAuthHostbased(FSSH2LastKeyIndex);
							break;
						case 64:
							Client.SSH2EstablishAuthGSSAPIKeyExchange();
							break;
						case 32:
							Client.SSH2EstablishAuthGSSAPIWithMic();
							break;
					}
				}
				else
				{
					Client.DoError(114);
					Client.CloseByError("No more authentication methods available");
					return;
				} // if; 
			} // if; 
		}

		protected internal  void SSH2SendOnTransportLayer(int Size)
		{
			TElSSHClient Client = this;
			byte Pad = 0;
			int OutLen = 0;
			byte[] MAC = null;
			byte[] Packet = null;
			const int FPADDING_PACKET_SIZE = 8;
			try
			{
				// The message type byte is recorded before compression and encryption change the
				// buffer.
				FSSH2ClientLastMessage = FOutBuffer[5];
				// The dump prints the payload after the type byte (Size - 1 bytes). Message types
				// 50 and 61 carry user-authentication data, so their bodies are never dumped.
				if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendOnTransportLayer", "outgoing #" + SBStrUtils.__Global.IntToStr(FSSH2ClientSequenceNumber) + ", type: " + SBStrUtils.__Global.IntToStr(FSSH2ClientLastMessage) + " / 0x" + SBUtils.__Global.IntToHex((Int64)(FSSH2ClientLastMessage), 2) + " (" + SBSSHConstants.__Global.GetSSHPacketNameByCode(FSSH2ClientLastMessage) + "), size = " + SBStrUtils.__Global.IntToStr(Size - 1) + "\r\n\t" + (((FSSH2ClientLastMessage == 50) || (FSSH2ClientLastMessage == 61)) ? "<authentication data omitted>" : SBStrUtils.__Global.StringTrimEnd(SBStrUtils.__Global.StringReplace(SBBufferUtils.__Global.HexDump(FOutBuffer, 6, (uint)(Size - 1), true, true, true), "\r\n", "\r\n\t"))));
				} // if; 
				// Compression applies only after encryption has started and zlib is set up. The
				// payload, including the type byte, is compressed into a separate buffer and
				// copied back to offset 5. From then on Size is the compressed length.
				if (((((FSSH2Params.CompAlgorithmCS == 1) || (FSSH2Params.CompAlgorithmCS == 2)) && (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)) && FSSH2ZlibInitialized))
				{
					try
					{
						SBUtils.__Global.SetLength(ref Packet, Size);
						SBBufferUtils.__Global.SBMove(FOutBuffer, 5, Packet, 0, Size);
						Client.SSH2CompressPacket(Packet, ref Packet, ref OutLen);
						SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 5, OutLen);
					}
					catch (System.Exception E)
					{
						// Unless the shared handler asks for a rethrow, a compression failure
						// reports error 106 and closes the connection without sending anything.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Client.InternalObjectID))							throw;
						Client.DoError(106);
						Client.CloseByError(E.Message);
						return;
					}
					Size = OutLen;
				} // if; 
				// Padding aligns to the cipher block size, but never to less than 8.
				int BlockSize = Math.Max(FPADDING_PACKET_SIZE, FSSH2Params.EncCSBlockSize);
				// For these encryption and MAC codes the 4-byte length field is left out of the
				// aligned part, so only the padding-length byte and the payload are counted.
				// Example with Size 21 and block 16: here (21+1)%16 = 6 gives Pad 10. Otherwise
				// (21+5)%16 = 10 gives Pad 6; both sums then reach 32.
				if (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted && ((FEncryptionAlgorithmCS == 31) || (FEncryptionAlgorithmCS == 32) || (FEncryptionAlgorithmCS == 33) || (FEncryptionAlgorithmCS == 34) || (FEncryptionAlgorithmCS == 35) || (FEncryptionAlgorithmCS == 36) || (FMacAlgorithmCS == 19) || (FMacAlgorithmCS == 20)))
				{
					Pad = (byte)(BlockSize - ((Size + 1) % BlockSize));
				}
				else
				{
					Pad = (byte)(BlockSize - ((Size + 5) % BlockSize));
				} // if; 
				// SSH requires at least 4 padding bytes. Example: Size 26 with block 16 gives
				// (26+5)%16 = 15, so Pad 1, which becomes 17 and keeps the 48-byte total aligned.
				if (Pad < 4)					Pad += (byte)BlockSize;
				// The big-endian packet length counts the padding-length byte, the payload and the
				// padding, but not the length field itself.
				FOutBuffer[0] = (byte)((Size + Pad + 1) >> 24);
				FOutBuffer[1] = (byte)((Size + Pad + 1) >> 16 & 255);
				FOutBuffer[2] = (byte)((Size + Pad + 1) >> 8 & 255);
				FOutBuffer[3] = (byte)((Size + Pad + 1) & 255);
				FOutBuffer[4] = Pad;
				// Padding is zero before encryption starts and random bytes afterwards.
				SBBufferUtils.__Global.FillChar(FOutBuffer, Pad, 0, 5 + Size);
				if (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
				{
					for (int I = 0; I < Pad; I++)
					{
						FOutBuffer[5 + Size + I] = (byte)(SBRandom.__Global.SBRndGenerate(255));
					} // for
					// Encryption may replace FOutBuffer through the ref argument and returns the
					// MAC to be placed after the encrypted data.
					MAC = Client.SSH2EncryptPacket(FOutBuffer, ref FOutBuffer, 5 + Size + Pad);
				} // if; 
				// The sequence number goes up for every packet, encrypted or not, after the MAC
				// for this packet has been computed.
				FSSH2ClientSequenceNumber++;
				if (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
				{
					SBBufferUtils.__Global.SBMove(MAC, 0, FOutBuffer, 5 + Size + Pad, (MAC != default(byte[])) ? MAC.Length : 0);
					TElSSHClient Sender = this;
					Sender.DoSend(FOutBuffer, 5 + Size + Pad + ((MAC != default(byte[])) ? MAC.Length : 0));
				}
				else
				{
					if (FObfuscatePackets)						Client.ObfuscateOutput(FOutBuffer, 0, 5 + Size + Pad);
					Client.DoSend(FOutBuffer, 5 + Size + Pad);
				} // if; 
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref MAC);
				SBUtils.__Global.ReleaseArray(ref Packet);
			}
		}

		protected internal  void SSH2SendDisconnect(int ReasonCode, byte[] Desc)
		{
			TElSSHClient Client = this;
			int Size = 0;
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendDisconnect", SBStrUtils.__Global.IntToStr(ReasonCode) + ", " + SBStrUtils.__Global.UTF8ToStr(Desc));
			} // if; 
			// Disconnect payload: type 1, uint32 reason code, the description as a string, and an
			// empty language tag.
			FOutBuffer[5] = 1;
			byte[] ReasonBuf = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(ReasonCode));
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(Desc, false);
			byte[] tempBuf1 = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
			byte[] Packet = SBBufferUtils.__Global.SBConcatArrays(ReasonBuf, tempBuf0, tempBuf1);
			SBUtils.__Global.ReleaseArray(ref ReasonBuf);
			SBUtils.__Global.ReleaseArray(ref tempBuf0);
			SBUtils.__Global.ReleaseArray(ref tempBuf1);
			Size = (Packet != default(byte[])) ? Packet.Length : 0;
			SBBufferUtils.__Global.SBMove(Packet, 0, FOutBuffer, 6, Size);
			SBUtils.__Global.ReleaseArray(ref Packet);
			// Size counts the type byte as well as the fields copied to offset 6.
			Client.SSH2SendOnTransportLayer(1 + Size);
		}

		protected internal  void SSH2SendKexInit()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			int I = 0;
			byte[] Tmp = null;
			Offset = 5;
			// KEXINIT payload: type 20, a 16-byte random cookie, ten algorithm name-lists in the
			// fixed order below, a first-packet-follows byte, and a 4-byte reserved zero.
			FOutBuffer[Offset] = 20;
			{
				I = 0;
				int stop = 15;
				if (I <= stop)
				{
					stop++;
					do
					{
						// The cookie is also kept in FClientCookie for use after this packet is
						// sent.
						FClientCookie[I] = (byte)(SBRandom.__Global.SBRndGenerate(255));
						FOutBuffer[Offset + I + 1] = FClientCookie[I];
						I++;
					} while (I != stop);
				}
			}
			Tmp = Client.WriteKexAlgorithms(true);
			// The lists start after the type byte and the 16-byte cookie.
			I = 17 + Offset;
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteServerHostKeyAlgorithms(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteEncAlgorithmsCS(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteEncAlgorithmsSC(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteMACAlgorithmsCS(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteMACAlgorithmsSC(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteCompAlgorithmsCS(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteCompAlgorithmsSC(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteLanguagesCS(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			Tmp = Client.WriteLanguagesSC(true);
			SBBufferUtils.__Global.SBMove(Tmp, 0, FOutBuffer, I, (Tmp != default(byte[])) ? Tmp.Length : 0);
			I = I + ((Tmp != default(byte[])) ? Tmp.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			// These five zero bytes are the first-packet-follows flag (false) and the reserved
			// uint32.
			FOutBuffer[I] = 0;
			FOutBuffer[I + 1] = 0;
			FOutBuffer[I + 2] = 0;
			FOutBuffer[I + 3] = 0;
			FOutBuffer[I + 4] = 0;
			I = I - 5;
			// The exact KEXINIT payload is saved for the exchange hash before FOutBuffer is
			// encrypted in place.
			SBUtils.__Global.SetLength(ref FHandshakeParams.ClientKexInit, I + 5);
			SBBufferUtils.__Global.SBMove(FOutBuffer, 5, FHandshakeParams.ClientKexInit, 0, I + 5);
			// Key exchange is marked active before the packet goes out.
			FKexActive = true;
			Client.SSH2SendOnTransportLayer(I + 5);
		}

		protected internal  void SSH2SendKexECDHInit()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			byte[] PKBuf = null;
			int PKBufSize = 0;
			Offset = 5;
			// ECDH init: type 30 followed by the client public point Q as a length-prefixed string
			// starting at offset 6.
			FOutBuffer[Offset] = 30;
			SBBufferUtils.__Global.SBMove(FECDHParams.Q, 0, FOutBuffer, Offset + 5, (FECDHParams.Q != default(byte[])) ? FECDHParams.Q.Length : 0);
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(FECDHParams.Q, false);
			PKBuf = tempBuf0;
			PKBufSize = (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0;
			// This length-prefixed copy starts at 6 and covers the bytes from offset 10 onwards
			// that the raw copy above wrote.
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, Offset + 1, PKBufSize);
			SBUtils.__Global.ReleaseArray(ref PKBuf);
			Client.SSH2SendOnTransportLayer(PKBufSize + 1);
		}

		protected internal  void SSH2SendKexC25519Init()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			byte[] PKBuf = null;
			int PKBufSize = 0;
			Offset = 5;
			// Same layout as the ECDH init, carrying the Curve25519 public key.
			FOutBuffer[Offset] = 30;
			SBBufferUtils.__Global.SBMove(FC25519Params.PublicKey, 0, FOutBuffer, Offset + 5, (FC25519Params.PublicKey != default(byte[])) ? FC25519Params.PublicKey.Length : 0);
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(FC25519Params.PublicKey, false);
			PKBuf = tempBuf0;
			PKBufSize = (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, Offset + 1, PKBufSize);
			SBUtils.__Global.ReleaseArray(ref PKBuf);
			Client.SSH2SendOnTransportLayer(PKBufSize + 1);
		}

		protected internal  void SSH2SendKexC448Init()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			byte[] PKBuf = null;
			int PKBufSize = 0;
			Offset = 5;
			// Same layout as the ECDH init, carrying the Curve448 public key.
			FOutBuffer[Offset] = 30;
			SBBufferUtils.__Global.SBMove(FC448Params.PublicKey, 0, FOutBuffer, Offset + 5, (FC448Params.PublicKey != default(byte[])) ? FC448Params.PublicKey.Length : 0);
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(FC448Params.PublicKey, false);
			PKBuf = tempBuf0;
			PKBufSize = (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, Offset + 1, PKBufSize);
			SBUtils.__Global.ReleaseArray(ref PKBuf);
			Client.SSH2SendOnTransportLayer(PKBufSize + 1);
		}

		protected internal  void SSH2SendKexDHGexInit()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			byte[] PKBuf = null;
			int PKBufSize = 0;
			byte[] TempBuf = null;
			Offset = 5;
			// Group-exchange init: type 32 carrying the client value e = G^X mod P as an mpint.
			FOutBuffer[Offset] = 32;
			SBMath.__Global.LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexDHGexInit", "");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexDHGexInit", "DHG=" + SBMath.__Global.LToStr(FDHParams.G));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexDHGexInit", "DHP=" + SBMath.__Global.LToStr(FDHParams.P));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexDHGexInit", "DHE=" + SBMath.__Global.LToStr(FDHParams.E));
			} // if; 
			// 10000 bytes is the scratch size for e. LIntToPointer replaces PKBufSize with the
			// number of bytes it actually wrote.
			PKBufSize = 10000;
			SBUtils.__Global.SetLength(ref TempBuf, PKBufSize);
			SBMath.__Global.LIntToPointer(FDHParams.E, ref TempBuf, ref PKBufSize);
			byte[] tempBuf1 = SBSSHUtils.__Global.WriteSSH2MPInt(TempBuf, PKBufSize);
			PKBuf = tempBuf1;
			PKBufSize = (tempBuf1 != default(byte[])) ? tempBuf1.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf1, 0, FOutBuffer, Offset + 1, PKBufSize);
			// A copy of the encoded mpint is kept for the exchange hash because PKBuf is released
			// next.
			FHandshakeParams.E = (byte[])PKBuf.Clone();
			SBUtils.__Global.ReleaseArray(ref PKBuf);
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			Client.SSH2SendOnTransportLayer(1 + PKBufSize);
		}

		protected internal  void SSH2SendKexHybridInit()
		{
			TElSSHClient Client = this;
			int Offset = 0;
			byte[] PKBuf = null;
			int PKBufSize = 0;
			Offset = 5;
			// Hybrid init: type 30 with one string holding the post-quantum public key followed by
			// the classical public key.
			FOutBuffer[Offset] = 30;
			byte[] P = null;
			// This curve code selects the Curve25519 key. Any other value uses the ECDH point Q.
			if (FHybridParams.Curve == 25167)			{
				P = FC25519Params.PublicKey;
			}
			else
			{
				P = FECDHParams.Q;
			} // if; 
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(SBBufferUtils.__Global.SBConcatArrays(FHybridParams.PublicKeyPQ, P), false);
			PKBuf = tempBuf0;
			PKBufSize = (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, Offset + 1, PKBufSize);
			SBUtils.__Global.ReleaseArray(ref PKBuf);
			Client.SSH2SendOnTransportLayer(PKBufSize + 1);
		}

		protected internal  void SSH2SendKexGSSInit()
		{
			TElSSHClient Client = this;
			byte[] Token = null;
			byte[] TempBuf = null;
			uint RetVal = 0;
			int Offset = 0;
			byte[] HexKey = null;
			// A context and target name from an earlier exchange are released so each key exchange
			// starts fresh.
			if (FGSSKEXContext != default(GssApi.TElGSSCustomContext))				FGSSMechanism.ReleaseContext(ref FGSSKEXContext);
			if (FGSSKEXTargetName != default(GssApi.TElGSSCustomName))				FGSSMechanism.ReleaseName(ref FGSSKEXTargetName);
			// The mechanism is chosen by the negotiated key-exchange index. An index outside
			// FGSSKEXMechs gives an empty mechanism.
			if (((FGSSKEXMechs != default(byte[][])) ? FGSSKEXMechs.Length : 0) > FSSH2Params.KexAlgorithm)				TempBuf = FGSSKEXMechs[FSSH2Params.KexAlgorithm];
			else
				TempBuf = SBUtils.__Global.EmptyArray();
			if (Client.GSSMechanism.ImportName(TempBuf, FGSSHostName, ref FGSSKEXTargetName) != 0u)
			{
				Client.DoError(103);
				Client.CloseByError("GSSKEX: import name failed");
				return;
			} // if; 
			if (Client.GSSMechanism.AcquireCred(TempBuf, ref FGSSKEXContext) != 0u)
			{
				Client.DoError(103);
				Client.CloseByError("GSSKEX: acquire credentials failed");
				return;
			} // if; 
			// Only return values 0 and 1 let the exchange go on. Any other value closes the
			// connection with error 103, as the two earlier steps do.
			RetVal = Client.GSSMechanism.InitSecContext(FGSSKEXContext, FGSSKEXTargetName, FGSSDelegateCredentials, SBUtils.__Global.EmptyArray(), ref Token);
			if ((RetVal != 0u) && (RetVal != 1u))
			{
				Client.DoError(103);
				Client.CloseByError("GSSKEX: initialisation failed");
				return;
			} // if; 
			// The host key is cleared here, before the message fields are written.
			FHandshakeParams.PubHostKey = SBUtils.__Global.EmptyArray();
			// GSS init payload: type 30, the first GSSAPI token as a string, then e = G^X mod P as
			// an mpint.
			FOutBuffer[5] = 30;
			Offset = 6;
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(Token, false);
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, Offset, (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0);
			Offset = Offset + ((tempBuf0 != default(byte[])) ? tempBuf0.Length : 0);
			SBMath.__Global.LMModPower(FDHParams.G, FDHParams.X, FDHParams.P, ref FDHParams.E, null, null, false);
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexGSSInit", "Running SSH2SendKexGSSInit()");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexGSSInit", "DHG=" + SBMath.__Global.LToStr(FDHParams.G));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexGSSInit", "DHP=" + SBMath.__Global.LToStr(FDHParams.P));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2SendKexGSSInit", "DHE=" + SBMath.__Global.LToStr(FDHParams.E));
			} // if; 
			int KeyLen = 10000;
			SBUtils.__Global.SetLength(ref HexKey, KeyLen);
			SBMath.__Global.LIntToPointer(FDHParams.E, ref HexKey, ref KeyLen);
			byte[] tempBuf1 = SBSSHUtils.__Global.WriteSSH2MPInt(HexKey, KeyLen);
			int TempLen = (tempBuf1 != default(byte[])) ? tempBuf1.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf1, 0, FOutBuffer, Offset, TempLen);
			// Unlike the group-exchange sender, the encoded mpint buffer itself is kept for the
			// exchange hash rather than a copy.
			FHandshakeParams.E = tempBuf1;
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			SBUtils.__Global.ReleaseArray(ref Token);
			SBUtils.__Global.ReleaseArray(ref HexKey);
			// Offset is absolute in FOutBuffer, so subtracting the 5 header bytes gives the
			// payload size including the type byte.
			Client.SSH2SendOnTransportLayer(Offset + TempLen - 5);
		}

		protected internal  void SSH2SendKexGSSContinue(byte[] Token)
		{
			TElSSHClient Client = this;
			byte[] TempBuf = null;
			// GSS continue payload: type 31 carrying the next token from the mechanism as a
			// string.
			FOutBuffer[5] = 31;
			byte[] tempBuf0 = SBSSHUtils.__Global.WriteString(Token, false);
			TempBuf = tempBuf0;
			int TempLen = (tempBuf0 != default(byte[])) ? tempBuf0.Length : 0;
			SBBufferUtils.__Global.SBMove(tempBuf0, 0, FOutBuffer, 6, TempLen);
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			Client.SSH2SendOnTransportLayer(1 + TempLen);
		}
	}
}
