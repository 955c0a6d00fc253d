/*
 * Parses what an SSH server sends during connection setup and SSH-1 sessions, and turns each
 * message into client state changes or replies. The identification line picks the protocol
 * version, records the server software name and switches on per-server workarounds. On SSH-1, the
 * public key packet sets up the session ID, cipher, auth and session key, and success and failure
 * packets are routed by FSSH1ClientLastMessage, the type of the last request the client sent.
 * Stdout, stderr and channel packets are passed to the connection objects in FChannels and the
 * tunnels in FTunnelList. Malformed or unexpected input ends in DoError plus CloseByError, except
 * for identification errors, which call only DoError.
 */
using System;
using SBConstants;
using SBSSHCommon;
using SBMath;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSSHUtils;
using SBUtils;
using SBBaseClasses;
using SBHashFunction;
using SBStrUtils;
using SBDumper;
using SBPublicKeyCrypto;
using SBBufferUtils;
using static SBBaseClasses.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBDumper.__Global;
using static SBMath.__Global;
using static SBSSHClient.__Global;
using static SBSSHConstants.__Global;
using static SBSSHUtils.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		#region Methods
		protected internal void ParseServerIdentificationString(byte[] Buffer, int Size)
		{
			// A line shorter than 8 bytes can't hold the 4-byte prefix, a version, a dash and a
			// name, so it is rejected with error 1 before anything is copied.
			if (Size < 8)
			{
				DoError(1);
				return;
			}
			byte[] Ver = null;
			byte[] Str = null;
			int i;
			try
			{
				// Str is the line without its first 4 bytes, so i below is the dash position
				// counted from byte 4 of Buffer.
				SetLength(ref Str, Size - 4);
				SBMove(Buffer, 4, Str, 0, Size - 4);
				i = MemPos(DashByteArray, ConstLength(DashByteArray), Str, Size - 4);
				if (i < 0)
				{
					DoError(1);
					return;
				}
				// Ver holds the i bytes between the prefix and the dash. For a 15-byte line with
				// the dash at i = 3, Ver is Buffer[4..6].
				SetLength(ref Ver, i);
				SBMove(Buffer, 4, Ver, 0, i);
				// The first two constants advertise both protocols, so version 2 is preferred and
				// version 1 is the fallback. The next two allow only one version, and any other
				// value fails with error 2. Bits 1 and 2 of FVersions say which versions are
				// enabled.
				if (CompareContent(Ver, SSH_CONST_BUF_VERSION_STR_199) ||
						CompareContent(Ver, SSH_CONST_BUF_VERSION_STR_299))
				{
					if ((2 & FVersions) == 2)
					{
						FVersion = 2;
					}
					else
					{
						if ((1 & FVersions) == 1)
						{
							FVersion = 1;
						}
						else
						{
							DoError(2);
							return;
						}
					}
				}
				else
					if (CompareContent(Ver, SSH_CONST_BUF_VERSION_STR_150))
				{
					if ((1 & FVersions) == 1)
					{
						FVersion = 1;
					}
					else
					{
						DoError(2);
						return;
					}
				}
				else
						if (CompareContent(Ver, SSH_CONST_BUF_VERSION_STR_200))
				{
					if ((2 & FVersions) == 2)
					{
						FVersion = 2;
					}
					else
					{
						DoError(2);
						return;
					}
				}
				else
				{
					DoError(2);
					return;
				}

				// The software name starts after the prefix, the version and the dash, at i + 5,
				// and runs to Size. In the 15-byte example it starts at 8 and is 7 bytes long.
				if (Size - i - 5 < 0)
				{
					DoError(1);
					return;
				}

				SetLength(ref FServerSoftwareName, Size - i - 5);
				SBMove(Buffer, (int)(i + 5), FServerSoftwareName, 0, Size - i - 5);

				// The stored version string is rebuilt from its parts with the prefix and dash
				// restored, not copied from Buffer.
				FHandshakeParams.ServerVersionString = SBConcatArrays(BytesOfString("SSH-"), Ver, GetByteArrayFromByte((byte)'-'), FServerSoftwareName);

				if (Dumper() != null && (!(Dumper().Level == TSBDumperDetailLevel.ddlNone)))
				{
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient",
						nameof(TElSSHClient), "ParseIdentificationString", "Server Identification Line received. Version=" +
						UTF8ToStr(Ver) + ", ServerName=" + UTF8ToStr(FServerSoftwareName));
				}
				// Each flag is a substring match on the software name, so more than one can be
				// set. The steps below apply their workarounds.
				FIsTectia = (SBPos(TECTIA_ID, FServerSoftwareName, 0) != -1) || (SBPos(TECTIA_ID2, FServerSoftwareName, 0) != -1);
				FIsNewTectia = (SBPos(TECTIA_ID2, FServerSoftwareName, 0) != -1);
				FIsFreeSSHD = (SBPos(FREESSHD_ID, FServerSoftwareName, 0) != -1);
				FIsFreSSH = (SBPos(FRESSH_ID, FServerSoftwareName, 0) != -1);
				FIsTectiaExtremeSwitch = (SBPos(TECTIA_ES_ID, FServerSoftwareName, 0) != -1);
				FIsOpenSSH = (SBPos(OPENSSH_ID, FServerSoftwareName, 0) != -1);
				FIsGlobalscapeSSH = (SBPos(GLOBALSCAPESSH_ID, FServerSoftwareName, 0) != -1);
				FIsMikrotik29 = (SBPos(MIKROTIK29_ID, FServerSoftwareName, 0) != -1);
				FIsWSFTP = (SBPos(WSFTP_ID, FServerSoftwareName, 0) != -1);
				FIsModSftp = (SBPos(MODSFTP_ID, FServerSoftwareName, 0) != -1);
				FIsPMPServer = (SBPos(PMPSERVER_ID, FServerSoftwareName, 0) != -1);
				FIsZServer = (SBPos(ZSERVER_ID, FServerSoftwareName, 0) != -1);
				FIsf7u12 = (SBPos(F7U12_ID, FServerSoftwareName, 0) != -1);
				FIsServUServer = (SBPos(FServU_ID, FServerSoftwareName, 0) != -1);
				FIsMaverick = (SBPos(MAVERICK_ID, FServerSoftwareName, 0) != -1);
				FIsApache = (SBPos(APACHE_ID, FServerSoftwareName, 0) != -1);
				FIsCisco = (SBPos(CISCO_ID, FServerSoftwareName, 0) != -1);
				FIsCrushFTPSSHD = (SBPos(CRUSHFTPSSHD_ID, FServerSoftwareName, 0) != -1);

				// Tectia and WS_FTP servers get a fixed 0x8000 packet limit. Every other server
				// gets the configured FMaxSSHPacketSize.
				if (FIsTectia || FIsWSFTP)
				{
					this.FCurMaxPacketSize = 0x8000;
				}
				else
				{
					this.FCurMaxPacketSize = this.FMaxSSHPacketSize;
				}
				if (FIsFreeSSHD)
				{
					FLastChannelIndex = 1;
				}
				// This runs after the FreeSSHD check, so -1 wins if both flags are set.
				if (FIsFreSSH || FIsGlobalscapeSSH)
				{
					FLastChannelIndex = -1;
				}
				if (FIsTectiaExtremeSwitch)
				{
					// Caps the default window at 65536 and keeps smaller configured values. The
					// next block does the reverse and raises the minimum window to at least 16384.
					FDefaultWindowSize = (int)Min(FDefaultWindowSize, 65536);
				}
				if (FIsModSftp || FIsApache)
				{
					FMinWindowSize = __Global.Max(FMinWindowSize, 16384);
				}
				if (FIsZServer)
				{
					FForwardKexinit = true;
				}
				if (FIsServUServer)
				{
					FForwardKexinit = true;
				}
				// FEarlyIdString forces FForwardKexinit like the ZServer and Serv-U cases, and
				// also calls AdjustCiphers.
				if (FEarlyIdString)
				{
					FForwardKexinit = true;
					AdjustCiphers();
				}
			}
			finally
			{
				// Only the temporary copies are released. FServerSoftwareName stays on the object.
				ReleaseArray(ref Ver);
				ReleaseArray(ref Str);
			}
		}

		protected internal void SSH1ParseServerPublicKey(byte[] Buffer, int Size)
		{
			// This packet is accepted only while FSSH1ClientLastMessage is -1, before the client
			// has sent anything, and only if it has at least 12 bytes.
			if (FSSH1ClientLastMessage != -1 || Size < 12)
			{
				this.DoError(6);
				CloseByError("Invalid packet");
				return;
			}

			byte[] Exp = null;
			byte[] Modulus = null;
			byte[] HostModulus = null;
			byte[] HostExp = null;
			byte[] RawBuffer = null;
			try
			{
				// Bytes 1 to 8 are the server cookie. The 4-byte value read at offset 9 is
				// discarded.
				SBMove(Buffer, 1, FServerCookie, 0, 8);
				ReadLength(Buffer, 9, Size);
				uint CipherMask;
				uint AuthMask;
				int Offset = 12;
				try
				{
					Exp = ReadSSH1MPInt(Buffer, 13, Size);
					// Each multi-precision integer takes a 2-byte prefix plus its data. A 3-byte
					// exponent at 13 puts the modulus at 13 + 3 + 2 = 18.
					Offset = 13 + (Exp != null ? Exp.Length : 0) + 2;
					Modulus = ReadSSH1MPInt(Buffer, Offset, Size);
					Offset = Offset + (Modulus != null ? Modulus.Length : 0) + 2;
					
					// (Key bits, ignored).
					ReadLength(Buffer, Offset, Size);
					Offset = Offset + 4;

					HostExp = ReadSSH1MPInt(Buffer, Offset, Size);
					Offset = Offset + (HostExp != null ? HostExp.Length : 0) + 2;

					HostModulus = ReadSSH1MPInt(Buffer, Offset, Size);
					Offset = Offset + (HostModulus != null ? HostModulus.Length : 0) + 2;

					// (Protocol flags, ignored). 
					ReadLength(Buffer, Offset, Size);
					Offset = Offset + 4;

					// (Supported ciphers mask).
					CipherMask = ReadLength(Buffer, Offset, Size);
					Offset = Offset + 4;

					// (Supported auth mask).
					AuthMask = ReadLength(Buffer, Offset, Size);
				}
				catch (Exception E)
				{
					// If DefaultExceptionHandler returns true, the exception propagates. Otherwise
					// any read past Size becomes a protocol error and the connection is closed.
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}

				TElSSHKey Key = new TElSSHKey();
				bool ValidationResult;
				try
				{
					// Only the host key's exponent and modulus go to DoKeyValidate.
					// ValidationResult starts as true, so the key is accepted unless the handler
					// clears it. The key object is freed before the result is checked.
					Key.Algorithm = 0;
					Key.RSAPublicExponent = HostExp;
					Key.RSAPublicModulus = HostModulus;
					ValidationResult = true;
					DoKeyValidate(Key, ref ValidationResult);
				}
				finally
				{
					object KeyObj = Key;
					FreeAndNil(ref KeyObj);
				}
				if (!(ValidationResult))
				{
					DoError(109);
					CloseByError("Host key not verifiable");
					return;
				}
				// The session ID is the MD5 of host modulus, server modulus and cookie, in that
				// order. With a 128-byte host modulus and a 96-byte server modulus, RawBuffer is
				// 232 bytes and the cookie sits at 224.
				SetLength(ref RawBuffer, ((HostModulus != null) ? HostModulus.Length : 0) +
					((Modulus != null) ? Modulus.Length : 0) + 8);
				SBMove(HostModulus, 0, RawBuffer, 0, (HostModulus != null ? HostModulus.Length : 0));
				SBMove(Modulus, 0, RawBuffer, ((HostModulus != null ? HostModulus.Length : 0)), (Modulus != null ? Modulus.Length : 0));
				SBMove(FServerCookie, 0, RawBuffer, RawBuffer.Length - 8, 8);
				byte[] SessionID = __Global.HashMD5(RawBuffer);
				SBMove(SessionID, 0, FSSH1Params.SessionID, 0, 16);
				ReleaseArray(ref SessionID);
				try
				{
					// Cipher and auth selection each fail with their own error code (7 and 8) and
					// close the connection, so the session key is only generated after both
					// choices succeed.
					FSSH1Params.Cipher = (int)SSH1ChooseCipher(CipherMask);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(7);
					CloseByError("Unsupported cipher");
					return;
				}
				try
				{
					FSSH1Params.Auth = SSH1ChooseAuth((int)AuthMask);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(8);
					CloseByError("Unsupported AUTH type");
					return;
				}
				SSH1GenerateSessionKey();
				// Both RSA parameter sets are loaded after the session key is generated and before
				// SSH1SendSessionKey is called.
				PointerToLInt(ref FSSH1ServerRSAParams.Modulus, Modulus, (Modulus != null ? Modulus.Length : 0));
				PointerToLInt(ref FSSH1ServerRSAParams.PublicExponent, Exp, (Exp != null ? Exp.Length : 0));
				PointerToLInt(ref FSSH1HostRSAParams.Modulus, HostModulus, (HostModulus != null ? HostModulus.Length : 0));
				PointerToLInt(ref FSSH1HostRSAParams.PublicExponent, HostExp, (HostExp != null ? HostExp.Length : 0));
				SSH1SendSessionKey();
			}
			finally
			{
				ReleaseArray(ref Exp);
				ReleaseArray(ref Modulus);
				ReleaseArray(ref HostExp);
				ReleaseArray(ref HostModulus);
				ReleaseArray(ref RawBuffer);
			}
		}

		protected internal void SSH1ParseServerSuccess()
		{
			// SSH-1 success carries no payload, so its meaning depends on which request the client
			// sent last. The same code maps to a different action here than in
			// SSH1ParseServerFailure.
			switch (FSSH1ClientLastMessage)
			{
				case 3:
					{
						this.SSH1SendUser();
						break;
					}
				case 4:
					{
						this.SSH1LoginCompleted();
						break;
					}
				case 5:
					{
						this.SSH1LoginCompleted();
						break;
					}
				case 8:
					{
						this.SSH1LoginCompleted();
						break;
					}
				case 9:
					{
						this.SSH1LoginCompleted();
						break;
					}
				case 10:
					{
						this.SSH1PtyAllocated();
						break;
					}
				case 12:
					{
						this.SSH1ShellAllocated();
						break;
					}
				case 37:
					{
						this.SSH1CompressionAllowed(true);
						break;
					}
				case 28:
					{
						this.SSH1PortForwardAllowed(true);
						break;
					}
				case 34:
					{
						this.SSH1X11ForwardAllowed(true);
						break;
					}
				case 30:
					{
						this.SSH1AgentForwardAllowed(true);
						break;
					}
				default:
					{
						//not acceptable message, terminating link...
						DoError(6);
						CloseByError("Invalid packet");
						break;
					}
			}
		}

		protected internal void SSH1ParseServerFailure()
		{
			switch (FSSH1ClientLastMessage)
			{
				// Failure of request 4 starts client authentication, while success of the same
				// request completes the login.
				case 4:
					{
						this.SSH1StartClientAuthentication();
						break;
					}
				case 6:
					{
						this.SSH1AuthRSAAllowed(false);
						break;
					}
				case 35:
					{
						this.SSH1AuthRhostsRSAAllowed(false);
						break;
					}
				case 9:
					{
						this.SSH1AuthPasswordAllowed(false);
						break;
					}
				case 39:
					{
						this.SSH1AuthTISAllowed(false);
						break;
					}
				case 5:
					{
						this.SSH1AuthRhostsAllowed(false);
						break;
					}
				case 8:
					{
						// Request 8 is shared by two RSA methods, so FCurrentRSAAuth decides which
						// one is marked as refused. Any other value is treated as an invalid
						// packet.
						if (FCurrentRSAAuth == 2)
						{
							this.SSH1AuthRSAAllowed(false);
						}
						else
								if (FCurrentRSAAuth == 8)
						{
							this.SSH1AuthRhostsRSAAllowed(false);
						}
						else
						{
							this.DoError(6);
							CloseByError("Invalid packet");
						}
						break;
					}
				case 10:
					{
						// A refused request 10 does not fail the session. Tunneling continues
						// through SSH1EstablishTunneling(0).
						this.SSH1EstablishTunneling(0);
						break;
					}
				case 28:
					{
						this.SSH1PortForwardAllowed(false);
						break;
					}
				case 34:
					{
						this.SSH1X11ForwardAllowed(false);
						break;
					}
				case 30:
					{
						this.SSH1AgentForwardAllowed(false);
						break;
					}
				case 37:
					{
						this.SSH1CompressionAllowed(false);
						break;
					}
				default:
					{
						//not acceptable message, terminating link...
						DoError(6);
						CloseByError("Invalid packet");
						break;
					}
			}
		}

		protected internal void SSH1ParseServerStdout(byte[] Buffer, int Size)
		{
			byte[] Data = null;
			// Output is dropped unless a shell tunnel exists. Only the first channel of shell or
			// subsystem type receives it.
			if (FSSH1ShellTunnelIndex != -1)
			{
				int ForEndA = FChannels.Count - 1;
				int I = 0;
				if (I <= ForEndA)
					do
					{
						if (((TElSSHClientTunnelConnection)FChannels[I]).GetInternalType() == TS_SHELL ||
								((TElSSHClientTunnelConnection)FChannels[I]).GetInternalType() == TS_SUBSYSTEM)
						{
							// The payload starts at byte 5. A packet of 5 bytes or less delivers
							// nothing, but the search still stops at that channel.
							if (Size > 5)
							{
								SetLength(ref Data, Size - 5);
								SBMove(Buffer, 5, Data, 0, Size - 5);

								((TElSSHClientTunnelConnection)FChannels[I]).DoData(Data);

								// Data is released right after DoData returns.
								ReleaseArray(ref Data);
							}
							break;
						}
						I++;
					} while (!(I > ForEndA));
			}
		}
		protected internal void SSH1ParseServerStderr(byte[] Buffer, int Size)
		{
			byte[] Data = null;
			if (FSSH1ShellTunnelIndex != -1)
			{
				int ForEndA = FChannels.Count - 1;
				int I = 0;
				if (I <= ForEndA)
					do
					{
						// Unlike stdout, stderr goes only to a shell-type channel, through
						// DoExtendedData.
						if (((TElSSHClientTunnelConnection)FChannels[I]).GetInternalType() == TS_SHELL)
						{
							if (Size > 5)
							{
								SetLength(ref Data, Size - 5);
								SBMove(Buffer, 5, Data, 0, Size - 5);

								((TElSSHClientTunnelConnection)FChannels[I]).DoExtendedData(Data);

								ReleaseArray(ref Data);
							}
							break;
						}
						I++;
					} while (!(I > ForEndA));
			}
		}

		protected internal void SSH1ParseServerAuthRSAChallenge(byte[] Buffer, int Size)
		{
			byte[] Buf = null;
			byte[] Res = null;
			byte[] KeyMatArr = null;
			try
			{
				// The challenge is one multi-precision integer at offset 1. If it can't be read,
				// the connection closes before any key is touched.
				Buf = ReadSSH1MPInt(Buffer, 1, Size);
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
				this.DoError(6);
				CloseByError("Invalid packet");
				return;
			}

			try
			{
				bool DecOk;
				TElRSAPublicKeyCrypto Alg;
				TElRSAKeyMaterial KeyMat;
				try
				{
					Alg = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
					try
					{
						KeyMat = new TElRSAKeyMaterial(FCryptoProviderManager, null);
						try
						{
							TElSSHKey key;
							// The private key comes from FKeyStorage[FLastKeyIndex]. A null entry
							// throws, and the catch below turns that into a failed decryption.
							key = FKeyStorage[FLastKeyIndex];
							if (key == null)
							{
								throw new ESecureBlackboxError(SB_SSH_ERROR_SERVER_KEY_NOT_FOUND);
							}
							TSBSSHKeyFormat KeyFormat = key.KeyFormat;
							int KeyMatArrLen;
							try
							{
								// The key is switched to binary format only for export and
								// restored in finally. The first SavePrivateKey call, with length
								// 0, only gets the size to allocate.
								key.KeyFormat = TSBSSHKeyFormat.kfBinary;
								KeyMatArrLen = 0;
								key.SavePrivateKey(ref KeyMatArr, ref KeyMatArrLen, "");
								SetLength(ref KeyMatArr, KeyMatArrLen);
								key.SavePrivateKey(ref KeyMatArr, ref KeyMatArrLen, "");
							}
							finally
							{
								key.KeyFormat = KeyFormat;
							}
							KeyMat.LoadSecret(KeyMatArr, 0, KeyMatArrLen);
							Alg.KeyMaterial = KeyMat;
							int DecSize = 0;
							// Decrypt uses the same two-pass pattern: the first call sets DecSize,
							// and the second fills the sized buffer.
							Alg.Decrypt(Buf, 0, (Buf != null ? Buf.Length : 0), ref Res, 0, ref DecSize);
							SetLength(ref Res, DecSize);
							Alg.Decrypt(Buf, 0, (Buf != null ? Buf.Length : 0), ref Res, 0, ref DecSize);
							SetLength(ref Res, DecSize);
							Buf = Res;
							DecOk = true;
						}
						finally
						{
							object KeyMatObj = KeyMat;
							FreeAndNil(ref KeyMatObj);
						}
					}
					finally
					{
						object AlgObj = Alg;
						FreeAndNil(ref AlgObj);
					}
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DecOk = false;
				}

				// The decrypted challenge must be exactly 32 bytes. Anything else, or a decryption
				// error, ends the session with error 9.
				if (!(DecOk) || ((Buf != null ? Buf.Length : 0) != 32))
				{
					DoError(9);
					CloseByError("Invalid RSA challenge");
					return;
				}
				TElHashFunction MD5;
				byte[] RhostsData;
				MD5 = new TElHashFunction(28930, null);
				try
				{
					// The response is the 16-byte MD5 of the 32-byte challenge followed by the
					// 16-byte session ID.
					MD5.Update(Buf);
					MD5.Update(FSSH1Params.SessionID, 0, 16);
					RhostsData = MD5.Finish();
				}
				finally
				{
					object MD5Obj = MD5;
					FreeAndNil(ref MD5Obj);
				}

				this.SSH1SendAuthRSAResponse(RhostsData, 16);
				return;
			}
			finally
			{
				ReleaseArray(ref Buf);
				ReleaseArray(ref Res);
				ReleaseArray(ref KeyMatArr);
			}
		}
		protected internal void SSH1ParseServerPortOpen(byte[] Buffer, int Size)
		{
			int SenderChannel;
			int I;
			string Host = null, OriginatedFrom = null;
			ushort Port;
			bool Found;
			TElSSHClientTunnelConnection Res = null;

			try
			{
				try
				{
					// Layout: sender channel at 1, then the host string (4-byte length plus bytes)
					// at 5, the port after the host, and the originator after the port. With a
					// 9-character host, the port is read at 18 and the originator at 22.
					SenderChannel = ReadLengthInt32(Buffer, 1, Size);
					Host = ReadString(Buffer, 5, Size);
					Port = (ushort)ReadLength(Buffer, 9 + ((Host != null) ? Host.Length : 0), Size);
					OriginatedFrom = ReadString(Buffer, 13 + ((Host != null) ? Host.Length : 0), Size);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}

				Found = false;
				if (FTunnelList != null)
				{
					int ForEndB = FTunnelList.Count - 1;
					I = 0;
					if (I <= ForEndB)
						do
						{
							// Only remote-forward tunnels whose ToPort and ToHost both match are
							// considered, and the first match is used.
							if (FTunnelList[I] is TElRemotePortForwardSSHTunnel)
							{
								if (((TElRemotePortForwardSSHTunnel)FTunnelList[I]).ToPort == Port && (CompareStr(((TElRemotePortForwardSSHTunnel)FTunnelList[I]).ToHost, Host) == 0))
								{
									// The new local channel is confirmed to the server before the
									// tunnel's DoOpen is raised.
									int CreatedChannel = SSH1CreateServerClientChannel(SenderChannel, I, ref Res);
									this.SSH1SendChannelOpenConfirmation(SenderChannel, CreatedChannel);
									FTunnelList[I].DoOpen(Res);
									Found = true;
									break;
								}
							}
							I++;
						} while (!(I > ForEndB));
				}
			}
			finally
			{
				ReleaseString(ref Host);
				ReleaseString(ref OriginatedFrom);
			}
			// If no tunnel matches, or there is no tunnel list, the server receives an open
			// failure for its sender channel.
			if (!Found)
			{
				this.SSH1SendChannelOpenFailure(SenderChannel);
			}
		}
		protected internal void SSH1ParseServerChannelData(byte[] Buffer, int Size)
		{
			int LocalChannel;
			byte[] Data = null;
			try
			{
				TElSSHClientTunnelConnection Res;
				try
				{
					LocalChannel = ReadLengthInt32(Buffer, 1, Size);
					Data = ReadBuffer(Buffer, 5, Size);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					DoError(6);
					CloseByError("Invalid packet");
					return;
				}

				// Data for an unknown local channel is a protocol error and closes the whole
				// connection, not just the channel.
				Res = SSH1GetTunnelConnectionByLocalChannel(LocalChannel);
				if (Res != null)
				{
					Res.DoData(Data);
				}
				else
				{
					DoError(6);
					CloseByError("Invalid packet");
				}
			}
			finally
			{
				ReleaseArray(ref Data);
			}
		}

		protected internal void SSH1ParseServerChannelOpenConfirmation(byte[] Buffer, int Size)
		{
			// Two 4-byte channel numbers after the type byte need at least 9 bytes.
			if (Size < 9)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			int SSHChannel = ReadLengthInt32(Buffer, 1, Size);
			int RemoteChannel = ReadLengthInt32(Buffer, 5, Size);

			TElSSHClientTunnelConnection Conn = SSH1GetTunnelConnectionByLocalChannel(SSHChannel);
			if (Conn != null)
			{
				// The remote channel must be recorded before DoOpen, so the tunnel's handlers can
				// send on the connection.
				Conn.SetRemoteChannel(RemoteChannel);
				Conn.Tunnel.DoOpen(Conn);
			}
			else
			{
				DoError(6);
				CloseByError("Invalid packet");
			}
		}
		protected internal void SSH1ParseServerChannelOpenFailure(byte[] Buffer, int Size)
		{
			if (Size < 5)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			int SSHChannel = ReadLengthInt32(Buffer, 1, Size);
			TElSSHClientTunnelConnection Conn = SSH1GetTunnelConnectionByLocalChannel(SSHChannel);
			if (Conn != null)
			{
				// The connection is removed from FChannels and from its tunnel's list, and the
				// tunnel gets error 2, before the object is freed. This leaves no list holding a
				// freed connection.
				FChannels.Remove(Conn);
				Conn.Tunnel.ConnectionsList.Remove(Conn);
				Conn.Tunnel.DoError(2, Conn.Data);
				object ConnObj = Conn;
				FreeAndNil(ref ConnObj);
				Conn = null;
			}
			else
			{
				DoError(6);
				CloseByError("Invalid packet");
			}
		}

		protected internal void SSH1ParseServerChannelClose(byte[] Buffer, int Size)
		{
			if (Size < 5)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			int SSHChannel = ReadLengthInt32(Buffer, 1, 4);
			TElSSHClientTunnelConnection Conn = SSH1GetTunnelConnectionByLocalChannel(SSHChannel);
			if (Conn == null)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			// The close is confirmed with the remote channel number. The connection is then told
			// it closed by return and the channel is closed without a confirmed flag.
			this.SSH1SendChannelCloseConfirmation(Conn.GetRemoteChannel());
			Conn.DoClose(TSSHCloseType.ctReturn);
			SSH1CloseChannel(Conn.GetRemoteChannel(), false);
			if (Conn != null)
			{
				// A close of our own is sent only if the local side had not already closed the
				// channel.
				if (!Conn.GetLocalChannelClosed())
				{
					this.SSH1SendChannelClose(Conn.GetRemoteChannel());
				}
			}
		}
		protected internal void SSH1ParseServerChannelCloseConfirmation(byte[] Buffer, int Size)
		{
			if (Size < 5)
			{
				DoError(6);
				CloseByError("Invalid packet");
				return;
			}
			int SSHChannel = ReadLengthInt32(Buffer, 1, 4);
			// Unlike SSH1ParseServerChannelClose, the channel number from the packet goes straight
			// to SSH1CloseChannel, with the confirmed flag set.
			SSH1CloseChannel(SSHChannel, true);
		}
		#endregion
	}
}
