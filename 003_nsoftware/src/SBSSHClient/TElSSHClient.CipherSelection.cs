/*
 * Adds the SSH client's SSH2 message senders, public property and event accessors, and internal
 * helpers for algorithm flags and per-direction cipher nonces. RenegotiateCiphers, SendKeepAlive
 * and both SendIgnore overloads hold the shared write lock from GetSharedResource and release it
 * in a finally block. Most properties read or write a private field directly; some route through
 * Get/Set methods instead. The nonce helpers build 12-byte buffers: four fixed bytes from
 * FClientIV or FServerIV, then a 64-bit counter kept as high and low halves. Client and server
 * counters live in separate fields, so advancing one direction never moves the other.
 */
using SBSSHCommon;
using SBMath;
using SBSSHConstants;
using SBBufferUtils;
using SBBaseClasses;
using SBUtils;
using System;
using SBSSHKeyStorage;
using SBStrUtils;
using GssApi;

namespace SBSSHClient
{
	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// Does nothing unless the client is active. FRenegotiating is set before the KEXINIT is
		/// sent and FKexInitSent only after it, so if SSH2SendKexInit throws, FRenegotiating stays
		/// true while FKexInitSent keeps its old value.
		/// </summary>
		public override void RenegotiateCiphers()
		{
			TElSSHClient Self = this;
			if (!Self.Active)
			{
				return;
			}
			// The finally block releases this lock even when sending throws, so later writers are
			// not left blocked.
			Self.GetSharedResource().WaitToWrite();
			try
			{
				FRenegotiating = true;
				Self.SSH2SendKexInit();
				FKexInitSent = true;
			}
			finally
			{
				Self.GetSharedResource().Done();
			}
		}

		/// <summary>
		/// Only acts on an active SSH2 session. With no Connection given, it picks the first
		/// channel whose local and remote numbers are both assigned (not -1); with channels (-1,-1)
		/// and (3,5) the second is chosen. If no channel qualifies, nothing is sent.
		/// </summary>
		public void SendKeepAlive(SBSSHCommon.TElSSHTunnelConnection Connection = null) 
		{
			TElSSHClient Self = this;
			if (Self.Version == 2 && Self.Active)
			{
				Self.GetSharedResource().WaitToWrite();
				try
				{
					int i;
					SBSSHCommon.TElSSHTunnelConnection Conn = null;
					int RemoteChannel;
					if (Connection != null)
					{
						Conn = Connection;
					}
					else
					{
						{
							int stop67 = FChannels.Count - 1;
							i = 0;
							if (i <= stop67)
							{
								do
								{
									if ((FChannels[i] as TElSSHClientTunnelConnection).LocalChannel != -1 && (FChannels[i] as TElSSHClientTunnelConnection).RemoteChannel != -1) {
										Conn =  FChannels[i] as SBSSHCommon.TElSSHTunnelConnection;
										break;
									}
									i++;
								}
								while (i <= stop67);
							}
						}						
					}
					if (Conn != null)
					{
						// The keep-alive request is addressed by the peer's channel number, not
						// the local one.
						RemoteChannel = (Conn as TElSSHClientTunnelConnection).RemoteChannel;
						Self.SSH2SendChannelRequestKeepAlive(RemoteChannel);
					}
				}
				finally
				{
					Self.GetSharedResource().Done();
				}
			}			
		}

		/// <summary>
		/// Sends an SSH2 ignore message with an empty payload; SSH1 or inactive sessions are
		/// skipped silently.
		/// </summary>
		public void SendIgnore()
		{
			TElSSHClient Self = this;
			if (Self.Version == 2 && Self.Active) {
				Self.GetSharedResource().WaitToWrite();
				try
				{
					Self.SSH2SendIgnore(SBUtils.__Global.EmptyArray());
				}
				finally
				{
					Self.GetSharedResource().Done();
				}
			}
		}

		public void SendIgnore(byte[] Data, int StartIndex, int Count) 
		{
			TElSSHClient Self = this;
			if (Self.Version == 2 && Self.Active)
			{
				Self.GetSharedResource().WaitToWrite();
				try
				{
					// Count bytes starting at StartIndex are copied first, so the message owns its
					// own buffer and later changes to Data do not affect it.
					Self.SSH2SendIgnore(SBBufferUtils.__Global.CloneArray(Data, StartIndex, Count));
				}
				finally
				{
					Self.GetSharedResource().Done();
				}
			}
		}

		public short Version { get { 
			return FVersion; } }
		public string ServerCloseReason { get { 
			return FServerCloseReason; } }
		/// <summary>
		/// Computed by GetServerSoftwareName on every read rather than kept in a field.
		/// </summary>
		public string ServerSoftwareName { get {
			TElSSHClient Self = this;
            return Self.GetServerSoftwareName(); } }
		public string ErrorString { get { 
			return FErrorString; } }
		public string KbdIntName { get { 
			return FKbdIntName; } }
		public string KbdIntInstruction { get { 
			return FKbdIntInstruction; } }
		/// <summary>
		/// IndexerName makes this int indexer appear under the name AuthTypePriorities in metadata;
		/// reads and writes go through Get/SetAuthTypePriorities.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AuthTypePriorities")]
		public int this[int Index]
		{
			get
			{
				TElSSHClient Self = this;
				return Self.GetAuthTypePriorities(Index);
			}
			set
			{
				TElSSHClient Self = this;
				Self.SetAuthTypePriorities(Index, value);
			}
		}
		public override TElSSHKey ServerKey { get { return FServerKey; } }
		/// <summary>
		/// Reads return the field directly, but writes go through SetGSSMechanism rather than
		/// assigning FGSSMechanism.
		/// </summary>
		public GssApi.TElGSSBaseMechanism GSSMechanism { get { 
			return FGSSMechanism; } 
			set
			{
				TElSSHClient Self = this;
				Self.SetGSSMechanism(value);
			}			
		}
				
		public string GSSHostName { get {
				return FGSSHostName;
			} set { FGSSHostName = value; } }
		public bool GSSDelegateCredentials { get {
			return FGSSDelegateCredentials;
		} set { FGSSDelegateCredentials = value; } }		

		public SBSSHCommon.TSBSSHAuthOrder SSHAuthOrder { get { 
			return FAuthOrder; } set { FAuthOrder = value; } }
		public short Versions { get { 
			return FVersions; } set { FVersions = value; } }
		public string ClientUserName { get { 
			return FClientUserName; } set { FClientUserName = value; } }
		public string ClientHostName { get { 
			return FClientHostName; } set { FClientHostName = value; } }
		public int DefaultWindowSize { get { 
			return FDefaultWindowSize; } set { FDefaultWindowSize = value; } }
		public int MinWindowSize { get { 
			return FMinWindowSize; } set { FMinWindowSize = value; } }
		public int MaxSSHPacketSize { get { 
			return FMaxSSHPacketSize; } set { FMaxSSHPacketSize = value; } }
		public override string UserName { get { 
			return FUserName; } set { FUserName = value; } }
		public override string Password { get { 
			return FPassword; } set { FPassword = value; } }
		public override SBSSHCommon.TElSSHTunnelList TunnelList
		{
			get { TElSSHClient Self = this; return Self.GetTunnelList(); }
			set
			{
				TElSSHClient Self = this;
				Self.SetTunnelList(value);
			}
		}

		/// <summary>
		/// Reads return FTrustedKeys directly; writes are routed through SetTrustedKeys.
		/// </summary>
		public override TElSSHCustomKeyStorage TrustedKeys 
		{
			get { return FTrustedKeys; }
			set
			{
				TElSSHClient Self = this;
				Self.SetTrustedKeys(value);
			}
		}
				
		/// <summary>
		/// Delegate.Combine appends to the multicast list, so adding the same handler twice makes
		/// it run twice; Delegate.Remove drops only its last occurrence.
		/// </summary>
		public event SBSSHCommon.TSSHPrivateKeyNeededEvent OnPrivateKeyNeeded
		{
			add { FOnPrivateKeyNeeded = (SBSSHCommon.TSSHPrivateKeyNeededEvent)Delegate.Combine(FOnPrivateKeyNeeded, value); }
			remove { FOnPrivateKeyNeeded = (SBSSHCommon.TSSHPrivateKeyNeededEvent)Delegate.Remove(FOnPrivateKeyNeeded, value); }
		}
		public event SBSSHCommon.TSSHCommandExecutionEvent OnSendCommandRequest
		{
			add { FOnSendCommandRequest = (SBSSHCommon.TSSHCommandExecutionEvent)Delegate.Combine(FOnSendCommandRequest, value); }
			remove { FOnSendCommandRequest = (SBSSHCommon.TSSHCommandExecutionEvent)Delegate.Remove(FOnSendCommandRequest, value); }
		}
		public event SBSSHCommon.TSSHPasswordChangeRequestEvent OnPasswordChangeRequest
		{
			add { FOnPasswordChangeRequest = (SBSSHCommon.TSSHPasswordChangeRequestEvent)Delegate.Combine(FOnPasswordChangeRequest, value); }
			remove { FOnPasswordChangeRequest = (SBSSHCommon.TSSHPasswordChangeRequestEvent)Delegate.Remove(FOnPasswordChangeRequest, value); }
		}
		public event SBSSHCommon.TSSHTunnelRequestEvent OnTunnelRequest
		{
			add { FOnTunnelRequest = (SBSSHCommon.TSSHTunnelRequestEvent)Delegate.Combine(FOnTunnelRequest, value); }
			remove { FOnTunnelRequest = (SBSSHCommon.TSSHTunnelRequestEvent)Delegate.Remove(FOnTunnelRequest, value); }
		}
		public event SBSSHCommon.TSSHRemoteSignEvent OnRemoteSign
		{
			add { FOnRemoteSign = (SBSSHCommon.TSSHRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value); }
			remove { FOnRemoteSign = (SBSSHCommon.TSSHRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value); }
		}

		public bool ThreadSafe
		{
			get
			{
				TElSSHClient Self = this;
				return Self.GetThreadSafe();
			}
			set
			{
				TElSSHClient Self = this;
				Self.SetThreadSafe(value);
			}
		}

		public TSBSSHCertAuthMode CertAuthMode { get { return FCertAuthMode; } set { FCertAuthMode = value; } }
		public bool AutoAdjustCiphers { get { return FAutoAdjustCiphers; } set { FAutoAdjustCiphers = value; } }
		public bool RequestPasswordChange { get { return FRequestPasswordChange; } set { FRequestPasswordChange = value; } }
		public int AuthAttempts { get { return FAuthAttempts; } set { FAuthAttempts = value; } }
		public bool EarlyIdString { get { return FEarlyIdString; } set { FEarlyIdString = value; } }

		/// <summary>
		/// Finds SSH_IDENTIFIER within the first Size bytes and returns the bytes from its start up
		/// to, but not including, the first CR or LF after it. The search for the line end begins
		/// one byte past the match. If the identifier starts at 2 and a CR sits at 20, Len becomes
		/// 20 - 2 = 18. With no CR or LF, everything up to Size is returned.
		/// </summary>
		internal static byte[] GetServerIdentifierLine(byte[] Buffer, int Size) 
		{
			int i;
			int Pos;
			int Len;
			byte[] Result = SBUtils.__Global.EmptyArray();
			i = SBStrUtils.__Global.MemPos((byte[])SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), Buffer, Size);
			Pos = i + 1;
			Len = -1;
			while (Pos < Size)
			{
				byte c = Buffer[Pos];
				bool stop68;
				if (c == 13 || c == 10)
				{
					stop68 = true;
				}
				else
				{
					stop68 = false;
				}
				if (stop68)
				{
					Len = Pos;
					break;
				}
				Pos++;
			}
			if (Len > 0)
			{
				Len -= i;
			}
			else
			{
				Len = Size - i;
			}
			Result = SBBufferUtils.__Global.CloneArray(Buffer, i, Len);
			return Result;
		}

		/// <summary>
		/// Turns off symmetric cipher indices 0 through 36, 37 entries in all, through the
		/// short-indexed bool indexer, not the int AuthTypePriorities indexer.
		/// </summary>
		internal void ClearSymCipherSelection() 
		{
			TElSSHClient Self = this;
			{
				int stop69 = 36;
				int i = 0;
				if (i <= stop69)
				{
					do
					{
						Self[(short)i] = false;
						i++;
					}
					while (i <= stop69);
				}
			}			
		}

		/// <summary>
		/// Disables public key algorithm indices 0 through 60, 61 entries.
		/// </summary>
		internal void ClearPublicKeyAlgorithms() 
		{
			TElSSHClient Self = this;
			{
				int stop70 = 60;
				int i = 0;
				if (i <= stop70)
				{
					do
					{
						Self.set_PublicKeyAlgorithms((short)i, false);
						i++;
					}
					while (i <= stop70);
				}
			}		
		}

		/// <summary>
		/// Disables key exchange algorithm indices 0 through 31, 32 entries.
		/// </summary>
		internal void ClearKexAlgorithms() 
		{
			TElSSHClient Self = this;
			{
				int stop71 = 31;
				int i = 0;
				if (i <= stop71)
				{
					do
					{
						Self.set_KexAlgorithms((short)i, false);
						i++;
					}
					while (i <= stop71);
				}
			}			
		}

		/// <summary>
		/// Disables MAC algorithm indices 0 through 20, 21 entries.
		/// </summary>
		internal void ClearMacAlgorithms() 
		{
			TElSSHClient Self = this;
			{
				int stop72 = 20;
				int i = 0;
				if (i <= stop72)
				{
					do
					{
						Self.set_MacAlgorithms((short)i, false);
						i++;
					}
					while (i <= stop72);
				}
			}			 
		}

		/// <summary>
		/// After this call every index in the four ranges above is off, so
		/// SetDefaultCipherPreferences would then build an empty preference list.
		/// </summary>
		internal void ClearAllAlgorithms() 
		{
			ClearSymCipherSelection();
			ClearPublicKeyAlgorithms();
			ClearKexAlgorithms();
			ClearMacAlgorithms();
		}

		/// <summary>
		/// Returns the first X11 forwarding tunnel whose Target is the very object passed in, or
		/// null if FTunnelList is null or nothing matches. The object casts force a reference
		/// comparison, so no overloaded equality is used.
		/// </summary>
		internal  SBSSHCommon.TElX11ForwardSSHTunnel FindX11Tunnel(SBSSHCommon.TElCustomSSHTunnel Tunnel)
		{
			int i;
			SBSSHCommon.TElX11ForwardSSHTunnel Result = null;
			if (FTunnelList != null)
			{
				{
					int stop73 = FTunnelList.Count - 1;
					i = 0;
					if (i <= stop73)
					{
						do
						{
							if (FTunnelList[i] is SBSSHCommon.TElX11ForwardSSHTunnel && (object)((TElX11ForwardSSHTunnel)FTunnelList[i]).Target == (object)Tunnel) {
								Result = (SBSSHCommon.TElX11ForwardSSHTunnel) FTunnelList[i];
								break;
							}							
							i++;
						}
						while (i <= stop73);
					}
				}							
			}
			return Result;
		}

		/// <summary>
		/// Raises EElSSHSilentException; the message itself marks it as used and handled
		/// internally.
		/// </summary>
		internal static void ThrowSilentException() 
		{
			throw new SBSSHCommon.EElSSHSilentException("Internally used and handled exception. Please ignore.");
		}

		/// <summary>
		/// Filters the array in place, keeping only members contained in Conf and preserving their
		/// order. Pos never exceeds i, so a write never overwrites an element not yet read.
		/// Example: [3,7,9] with Conf {7,9} becomes [7,9] and is cut to length 2. A null array is
		/// looped over as empty.
		/// </summary>
		internal static void RetainSortedArrayMembers(ref int[] SortedArray, SBBaseClasses.TElSet Conf) 
		{
			int Pos = 0;
			{
				int stop74 = SortedArray != null ? SortedArray.Length : 0;
				int i = 0;
				if (i <= stop74 - 1)
				{
					do
					{
						if (TElSet.op_In((System.Int32) SortedArray[i], Conf)) {
							SortedArray[Pos] = SortedArray[i];
							Pos++;
						}
						i++;
					}
					while (i <= stop74 - 1);
				}
			}
			SBUtils.__Global.SetLength(ref SortedArray, Pos);
		}

		/// <summary>
		/// A null array counts as length 0, so the first append puts Elem at index 0.
		/// </summary>
		internal static void AppendToIntArray(ref int[] Arr, int Elem) 
		{
			int Len = Arr != null ? Arr.Length : 0;
			SBUtils.__Global.SetLength(ref Arr, Len + 1);
			Arr[Len] = Elem;
		}

		/// <summary>
		/// The first call loads the counter from IV bytes 4..11 and returns it unchanged; each
		/// later call first advances the 64-bit counter. Carry example: low 0xFFFFFFFF with high 1
		/// becomes low 0, high 2, and both at maximum wrap to 0,0. Bytes 0..3 come from FClientIV
		/// when it holds at least four bytes.
		/// </summary>
		internal byte[] NextClientCipherIV() 
		{
			int P = 0;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 12);
			if ((FClientIV != null ? FClientIV.Length : 0) >= 4)
			{
				SBBufferUtils.__Global.SBMove(FClientIV, 0, Result, 0, 4);
			}
			if (!this.FClientCounterSet)
			{
				// Only the four-byte copy above checks the IV length; these reads at offsets 4 and
				// 8 expect FClientIV to hold twelve bytes.
				this.FClientCounterHigh = SBUtils.__Global.SwapUInt32(FClientIV, 4);
				this.FClientCounterLow = SBUtils.__Global.SwapUInt32(FClientIV, 8);
				this.FClientCounterSet = true;
			}
			else
			{
				if (this.FClientCounterLow == UInt32.MaxValue)
				{
					this.FClientCounterLow = 0;
					if (this.FClientCounterHigh == UInt32.MaxValue)
					{
						this.FClientCounterHigh = 0;
					}
					else
					{
						this.FClientCounterHigh = (uint)(this.FClientCounterHigh + 1);
					}
				}
				else
				{
					this.FClientCounterLow = (uint)(this.FClientCounterLow + 1);
				}
			}
			P = 4;
			SBUtils.__Global.SwapUInt32(this.FClientCounterHigh, ref Result, ref P);
			P = 8;
			SBUtils.__Global.SwapUInt32(this.FClientCounterLow, ref Result, ref P);
			return Result;
		}

		/// <summary>
		/// Unlike NextClientCipherIV, this returns the counter as it stands and advances it
		/// afterwards. It neither checks nor sets FClientCounterSet, so the counter is never loaded
		/// from the IV here. v1 holds the low half, placed at offset 8, and v2 the high half,
		/// placed at offset 4.
		/// </summary>
		internal byte[] NextClientCipherIVFromCounter() 
		{
			byte[] v1 = null;
			byte[] v2 = null;
			SBUtils.__Global.SwapUInt32(this.FClientCounterLow, ref v1);
			SBUtils.__Global.SwapUInt32(this.FClientCounterHigh, ref v2);
			if (this.FClientCounterLow == UInt32.MaxValue)
			{
				this.FClientCounterLow = 0;
				if (this.FClientCounterHigh == UInt32.MaxValue)
				{
					this.FClientCounterHigh = 0;
				}
				else
				{
					this.FClientCounterHigh = (uint)(this.FClientCounterHigh + 1);
				}
			}
			else
			{
				this.FClientCounterLow = (uint)(this.FClientCounterLow + 1);
			}
			byte[] v3 = null;
			SBUtils.__Global.SetLength(ref v3, 12);
			if ((FClientIV != null ? FClientIV.Length : 0) >= 4)
			{
				SBBufferUtils.__Global.SBMove(FClientIV, 0, v3, 0, 4);
			}
			SBBufferUtils.__Global.SBMove(v2, 0, v3, 4, 4);
			SBBufferUtils.__Global.SBMove(v1, 0, v3, 8, 4);
			return v3;
		}

		/// <summary>
		/// Builds a 12-byte buffer: eight zero bytes, then the 32-bit client sequence number
		/// written at offset 8.
		/// </summary>
		internal byte[] GetClientSequenceBuffer() 
		{
			int P = 0;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 12);
			{
				int stop75 = 7;
				int i = 0;
				if (i <= stop75)
				{
					do
					{
						Result[i] = 0;
						i++;
					}
					while (i <= stop75);
				}
			}						
			P = 8;
			SBUtils.__Global.SwapUInt32((uint)FSSH2ClientSequenceNumber, ref Result, ref P);
			return Result;
		}

		/// <summary>
		/// Server-side twin of NextClientCipherIV, working on FServerIV and the server counter
		/// fields.
		/// </summary>
		internal byte[] NextServerCipherIV() 
		{
			int P = 0;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 12);
			if ((FServerIV != null ? FServerIV.Length : 0) >= 4)
			{
				SBBufferUtils.__Global.SBMove(FServerIV, 0, Result, 0, 4);
			}
			if (!FServerCounterSet)
			{
				this.FServerCounterHigh = SBUtils.__Global.SwapUInt32(FServerIV, 4);
				this.FServerCounterLow = SBUtils.__Global.SwapUInt32(FServerIV, 8);
				this.FServerCounterSet = true;
			}
			else
			{
				if (this.FServerCounterLow == UInt32.MaxValue)
				{
					this.FServerCounterLow = 0;
					if (this.FServerCounterHigh == UInt32.MaxValue)
					{
						this.FServerCounterHigh = 0;
					}
					else
					{
						this.FServerCounterHigh = (uint)(this.FServerCounterHigh + 1);
					}
				}
				else
				{
					this.FServerCounterLow = (uint)(this.FServerCounterLow + 1);
				}
			}
			P = 4;
			SBUtils.__Global.SwapUInt32(this.FServerCounterHigh, ref Result, ref P);
			P = 8;
			SBUtils.__Global.SwapUInt32(this.FServerCounterLow, ref Result, ref P);
			return Result;
		}

		/// <summary>
		/// Server-side twin of NextClientCipherIVFromCounter: returns the current server counter,
		/// then advances it.
		/// </summary>
		internal byte[] NextServerCipherIVFromCounter() 
		{
			byte[] v1 = null;
			byte[] v2 = null;
			SBUtils.__Global.SwapUInt32(this.FServerCounterLow, ref v1);
			SBUtils.__Global.SwapUInt32(this.FServerCounterHigh, ref v2);
			if (this.FServerCounterLow == UInt32.MaxValue)
			{
				this.FServerCounterLow = 0;
				if (this.FServerCounterHigh == UInt32.MaxValue)
				{
					this.FServerCounterHigh = 0;
				}
				else
				{
					this.FServerCounterHigh = (uint)(this.FServerCounterHigh + 1);
				}
			}
			else
			{
				this.FServerCounterLow = (uint)(this.FServerCounterLow + 1);
			}
			byte[] v3 = null;
			SBUtils.__Global.SetLength(ref v3, 12);
			if ((FServerIV != null ? FServerIV.Length : 0) >= 4)
			{
				SBBufferUtils.__Global.SBMove(FServerIV, 0, v3, 0, 4);
			}
			SBBufferUtils.__Global.SBMove(v2, 0, v3, 4, 4);
			SBBufferUtils.__Global.SBMove(v1, 0, v3, 8, 4);
			return v3;
		}

		/// <summary>
		/// Same layout as GetClientSequenceBuffer, using the server sequence number.
		/// </summary>
		internal byte[] GetServerSequenceBuffer() 
		{
			int P = 0;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 12);
			{
				int stop76 = 7;
				int i = 0;
				if (i <= stop76)
				{
					do
					{
						Result[i] = 0;
						i++;
					}
					while (i <= stop76);
				}
			}			
			P = 8;
			SBUtils.__Global.SwapUInt32((uint)FSSH2ServerSequenceNumber, ref Result, ref P);
			return Result;
		}

		/// <summary>
		/// Loads Buf into A, then, when P is given, zero-fills A's digits up to P's digit count and
		/// sets A.Length to match. Example: A.Length 3, P.Length 5 clears Digits[3] and Digits[4]
		/// and sets Length to 5. If A is already longer, the loop does not run but Length is still
		/// set to P.Length.
		/// </summary>
		internal static void LoadBigIntPadded(byte[] Buf, ref SBMath.TLInt A, SBMath.TLInt P) 
		{
			int i;
			SBMath.__Global.PointerToLInt(ref A, Buf);
			if (P != null)
			{
				for (i = A.Length + 1; i <= P.Length; i++)
				{
					A.Digits[i - 1] = 0;
				}
				A.Length = P.Length;
			}
		}

		/// <summary>
		/// Rebuilds FPreferredSymCiphers from empty; call order sets priority, first call highest.
		/// Only ciphers enabled at this moment are added, so enabling one later does not add it to
		/// the list.
		/// </summary>
		internal void SetDefaultCipherPreferences() 
		{
			SBUtils.__Global.SetLength(ref FPreferredSymCiphers, 0);
			AddPreferredCipher(7);
			AddPreferredCipher(6);
			AddPreferredCipher(5);
			AddPreferredCipher(11);
			AddPreferredCipher(13);
			AddPreferredCipher(1);
			AddPreferredCipher(4);
			AddPreferredCipher(3);
			AddPreferredCipher(2);
			AddPreferredCipher(10);
			AddPreferredCipher(9);
			AddPreferredCipher(8);
			AddPreferredCipher(12);
			AddPreferredCipher(0);
			AddPreferredCipher(15);
			AddPreferredCipher(29);
			AddPreferredCipher(30);
			AddPreferredCipher(16);
			AddPreferredCipher(17);
			AddPreferredCipher(18);
			AddPreferredCipher(28);
			AddPreferredCipher(20);
			AddPreferredCipher(21);
			AddPreferredCipher(22);
			AddPreferredCipher(23);
			AddPreferredCipher(24);
			AddPreferredCipher(25);
			AddPreferredCipher(26);
			AddPreferredCipher(27);
			AddPreferredCipher(19);
			AddPreferredCipher(31);
			AddPreferredCipher(32);
			AddPreferredCipher(33);
			AddPreferredCipher(34);
			AddPreferredCipher(35);
			AddPreferredCipher(36); 
			AddPreferredCipher(14);
		}

		/// <summary>
		/// Appends Alg only when the bool indexer reports it enabled. There is no duplicate check,
		/// so passing the same Alg twice lists it twice.
		/// </summary>
		internal void AddPreferredCipher(int Alg) 
		{
			TElSSHClient Self = this;
			if (Self[(short)Alg]) {
				int Len = FPreferredSymCiphers != null ? FPreferredSymCiphers.Length : 0;
				SBUtils.__Global.SetLength(ref FPreferredSymCiphers, Len + 1);
				FPreferredSymCiphers[Len] = Alg;
			}			 
		}
	}
}
