/*
 * Runs a hop-by-hop ICMP trace and relays the results to listeners. RunTrace sends one probe per
 * TTL, starting at 1. For each probe it waits on the lock `_lxD` until RaiseDataIn sets that hop's
 * status or the hop times out, then reports the hop. When resolveNames is set, RecordHop starts a
 * DNS lookup whose callback OnResolved fills in the host name and counts finished hops. RunTrace's
 * finally block waits for that count before clearing busy. DataConnection forwards data, error and
 * ready-to-send events to a receiver and applies QoS around stream open and close.
 * CredentialHandle owns a SecHandle, frees it once, and compares the settings stored by Configure.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Public = nsoftware.Sys.Internal.Public;

namespace CertificateTools {
internal class TraceRouter : RawIcmpSocket {
	internal const int BaseErrorCode = 17000;

	internal const int BusyErrorCode = 17312;

	internal const int TimedOutErrorCode = 17302;

	internal const int UnreachableErrorCode = 17303;

	/// <summary>
	/// Pending..TimedOut are the values kept in hopStatus: RunTrace writes 0 and 4, and RaiseDataIn
	/// writes 1, 2, 3 or 4.
	/// </summary>
	internal const int Pending = 0;

	internal const int Responded = 1;

	internal const int Unreachable = 2;

	internal const int Refused = 3;

	internal const int TimedOut = 4;

	/// <summary>
	/// Sizes hopStatus and resolveResults; RunTrace caps the hop index below 255, so every index
	/// fits.
	/// </summary>
	private const int MaxHops = 256;

	/// <summary>
	/// Probe bytes 4 to 19 are filled with 42; RaiseDataIn also adds this length to its offsets
	/// when `_T9F` is true.
	/// </summary>
	private const int FillLength = 20;

	private int currentHop = 0;

	private int maxTtl = 64;

	/// <summary>
	/// The per-hop timeout is timeoutUnits * unitMs, so the defaults give 10 * 1000 = 10000 ms.
	/// </summary>
	private int timeoutUnits = 10;

	private int unitMs = 1000;

	private int sequenceId = 0;

	private int[] hopStatus = new int[MaxHops];

	private bool resolveNames = false;

	private IAsyncResult[] resolveResults = new IAsyncResult[MaxHops];

	private AsyncCallback resolveCallback;

	private int finishedCount = 0;

	private Asn1Support.ObjectList hops = new Asn1Support.ObjectList();

	private bool busy = false;

	private ITraceRouteListener listener;

	/// <summary>
	/// Events are delivered only when e implements ITraceRouteListener; otherwise they are dropped.
	/// </summary>
	internal TraceRouter(object e, object o) : base(null, o)
	{
		if (e is ITraceRouteListener) {
			listener = (ITraceRouteListener)e;
		}
		resolveCallback = new AsyncCallback(OnResolved);
		Reset();
	}

	/// <summary>
	/// Restores every default; on Windows with a major version above 5 it switches to the ICMP DLL
	/// path, which changes how RaiseDataIn matches replies to hops.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		maxTtl = 64;
		currentHop = 0;
		timeoutUnits = 10;
		unitMs = 1000;
		sequenceId = 0;
		hopStatus = new int[MaxHops];
		resolveNames = false;
		_ = new IAsyncResult[MaxHops];
		finishedCount = 0;
		hops = new Asn1Support.ObjectList();
		busy = false;
		_A1D(60);
		_CaG(true);
		if (ByteConstants.IsWindows() && Environment.OSVersion.Version.Major > 5) {
			SetUseIcmpDll(true);
		}
	}

	/// <summary>
	/// Prefers the native tick count when `_bzf` is true and the value is positive; otherwise it
	/// uses Environment.TickCount, and RaiseDataIn masks differences to 32 bits.
	/// </summary>
	private long GetTimestamp()
	{
		if (ByteConstants._bzf()) {
			try {
				long num = NetworkNative.GetTickCountMs();
				if (num > 0) {
					return num;
				}
			} catch (Exception) {
			}
		}
		return Environment.TickCount;
	}

	protected internal override string GetOption(PropertyRequest e)
	{
		// Querying returns "True" when unitMs is 1; setting true makes timeoutUnits count
		// milliseconds, and setting false makes them count seconds.
		if (e._iZd("HopTimeoutInMilliseconds")) {
			if (e._5We()) {
				return ((unitMs == 1).ToString() ?? "");
			}
			unitMs = e._lqH() ? 1 : 1000;
			return "";
		}
		return base.GetOption(e);
	}

	private void ClearHops()
	{
		currentHop = 0;
		for (int num = 0; num < MaxHops; num++) {
			hopStatus[num] = 0;
		}
		hops.Clear();
	}

	private bool IsValidHop(int e)
	{
		if (e <= 0) {
			return e <= currentHop;
		}
		return true;
	}

	public Asn1Support.ObjectList GetHops()
	{
		return hops;
	}

	public int GetCurrentHop()
	{
		return currentHop;
	}

	public int GetMaxTtl()
	{
		return maxTtl;
	}

	internal void SetMaxTtl(int e)
	{
		// Negative values become 0, which RunTrace treats as the 255-hop cap.
		maxTtl = ((e >= 0) ? e : 0);
	}

	internal int GetTimeoutUnits()
	{
		return timeoutUnits;
	}

	internal void SetTimeoutUnits(int e)
	{
		timeoutUnits = e;
	}

	/// <summary>
	/// Calls base._WXf only when the state actually changes.
	/// </summary>
	private void SetBusy(bool e)
	{
		if (busy != e) {
			busy = e;
			base._WXf(e);
		}
	}

	private bool IsBusy()
	{
		return busy;
	}

	public bool IsStopped()
	{
		return !busy;
	}

	protected override int GetTimeoutMs()
	{
		// The computed remaining time is clamped to the per-hop timeout, so a value of 25000 with
		// 10 units of 1000 ms becomes 10000. A non-positive result defers to the base.
		int num = (int)((long)_zLE + _ugA() * (long)this._BlF - Asn1Support.ArrayUtil._Ykc());
		num = Math.Min(num, GetTimeoutUnits() * unitMs);
		if (num > 0) {
			return num;
		}
		return base.GetTimeoutMs();
	}

	protected override bool ShouldAbort()
	{
		return false;
	}

	public override void Start2(string e)
	{
		// A null or empty target only calls _WXf(false) and starts nothing; a second start while
		// busy throws 17312.
		if (e == null || e.Length == 0) {
			base._WXf(false);
		}
		else {
			if (IsBusy()) {
				throw new NativeException(BusyErrorCode, "Busy performing current action.");
			}
			base.Start2(e);
		}
	}

	internal bool GetResolveNames()
	{
		return resolveNames;
	}

	internal void SetResolveNames(bool e)
	{
		resolveNames = e;
	}

	internal void RunTrace(string e)
	{
		Start2(e);
		_q7b();
		SetBusy(true);
		ClearHops();
		base._gne(e);
		// Uses ICMPv6 echo request type 128 when `_T9F` is set or the address is IPv6, and IPv4
		// echo request type 8 otherwise.
		if (_T9F || (_sWd != null && _sWd.AddressFamily == AddressFamily.InterNetworkV6)) {
			SetIcmpType(128);
		}
		else {
			SetIcmpType(8);
		}
		SetIcmpCode(0);
		// The low 24 bits of the timestamp go little-endian into bytes 1 to 3; byte 0 later holds
		// the hop index. For example, 0x123456 gives bytes 0x56, 0x34 and 0x12, and RaiseDataIn
		// matches replies against these bytes.
		sequenceId = (int)(GetTimestamp() & 0xFFFFFFu);
		byte[] array = new byte[21];
		array[1] = (byte)sequenceId;
		array[2] = (byte)(sequenceId >> 8);
		array[3] = (byte)(sequenceId >> 16);
		for (int i = 4; i < FillLength; i++) {
			array[i] = 42;
		}
		try {
			finishedCount = 0;
			DescribedEntry entry = null;
			currentHop = 0;
			// A maxTtl of 0 means 255 probes; the default 64 sends hops 0 to 63 with TTL 1 to 64.
			// The loop also stops when `base._weH()` returns false.
			while (currentHop < ((maxTtl != 0) ? Math.Min(maxTtl, 255) : 255) && base._weH()) {
				entry = new DescribedEntry();
				hops._a2(entry);
				// Clearing the slot lets RecordHop start a fresh lookup and makes OnResolved
				// ignore older results for this index.
				resolveResults[currentHop] = null;
				array[0] = (byte)currentHop;
				SetTimeToLive(currentHop + 1);
				entry.timestamp = GetTimestamp();
				_q7b();
				while (true) {
					try {
						SendRaw(array, 0, array.Length);
						break;
					}
					catch (NativeException ex) {
						// Codes 135 and 201 wait once via _aEi under the lock. After 135 the send
						// is retried, while 201 moves on without resending; any other code
						// propagates.
						if (ex._DpE() != 135 && ex._DpE() != 201) {
							throw;
						}
						object syncRoot = _lxD;
						bool flag = false;
						try {
							Monitor.Enter(syncRoot, ref flag);
							_aEi();
						}
						finally {
							if (flag) {
								Monitor.Exit(syncRoot);
							}
						}
						if (ex._DpE() == 201) {
							break;
						}
					}
				}
				object syncRoot2 = _lxD;
				bool flag2 = false;
				try {
					Monitor.Enter(syncRoot2, ref flag2);
					// Waits until RaiseDataIn sets the status. If the per-hop time passes first,
					// the name is cleared and the hop is marked 4 (TimedOut).
					while (hopStatus[currentHop] == 0 && base._weH()) {
						if (GetTimestamp() > entry.timestamp + timeoutUnits * unitMs) {
							entry.SetName("");
							hopStatus[currentHop] = 4;
							break;
						}
						_aEi();
					}
					string text = "Hop " + currentHop;
					// Timed-out and still-pending hops start no lookup, so they are counted as
					// finished here. Status 3 raises no error.
					if (hopStatus[currentHop] == 4) {
						entry.SetCode(-1);
						text += " timed out.";
						entry.SetLevel(TimedOutErrorCode);
						entry.SetDescription(text);
						RaiseError(TimedOutErrorCode, text);
						finishedCount++;
					}
					else if (hopStatus[currentHop] == 2) {
						text += " destination unreachable.";
						entry.SetLevel(UnreachableErrorCode);
						entry.SetDescription(text);
						RaiseError(UnreachableErrorCode, text);
					}
					else if (hopStatus[currentHop] == 0) {
						finishedCount++;
					}
					// A hop left without an address starts no lookup, so it is counted here too.
					if (hopStatus[currentHop] != 4 && hopStatus[currentHop] != 0 && entry.GetName().Length == 0) {
						finishedCount++;
					}
					RecordHop(currentHop, entry.GetName(), entry.GetCode());
				}
				finally {
					if (flag2) {
						Monitor.Exit(syncRoot2);
					}
				}
				currentHop++;
			}
		}
		finally {
			// With name resolution on, waits until finishedCount reaches the number of probes sent
			// or busy is cleared; busy is always cleared afterwards.
			try {
				if (resolveNames) {
					lock (_lxD) {
						while (finishedCount < currentHop && IsBusy()) {
							_aEi();
						}
					}
				}
			}
			finally {
				SetBusy(false);
			}
		}
	}

	/// <summary>
	/// Starts at most one lookup per hop index, passing the index as state, and reports the hop
	/// 1-based.
	/// </summary>
	internal void RecordHop(int e, string o, int @as)
	{
		if (resolveNames && o.Length > 0 && resolveResults[e] == null) {
			resolveResults[e] = Dns.BeginResolve(o, resolveCallback, e);
		}
		OnHop(e + 1, o, @as);
	}

	private void OnResolved(IAsyncResult e)
	{
		// A result counts only if it is still the one stored for its index. A synchronous
		// completion is also accepted, because the callback then runs before BeginResolve returns
		// and the slot is filled. finishedCount rises in every case.
		int num = (int)e.AsyncState;
		bool current;
		lock (_lxD) {
			current = e.CompletedSynchronously || resolveResults[num] == e;
		}
		if (current) {
			DescribedEntry entry = (DescribedEntry)hops._NQj(num);
			try {
				IPHostEntry hostEntry = Dns.EndResolve(e);
				entry.SetValue(hostEntry.HostName);
			}
			catch (Exception ex) {
				// A failed lookup stores the exception message as the hop's value.
				entry.SetValue("Address could not be resolved. " + ex.Message);
			}
			OnHopResolved(num + 1, 0, entry.GetValue());
		}
		lock (_lxD) {
			finishedCount++;
		}
	}

	public override void RaiseDataIn(int e, int o, byte[] @as, bool by, string ce, long dn)
	{
		long num = GetTimestamp();
		int num2 = 0;
		switch (e) {
		// Echo replies (0 for IPv4, 129 for ICMPv6) on the raw path must carry at least 4 bytes
		// whose bytes 1 to 3 equal sequenceId; byte 0 gives the hop.
		case 0:
		case 129:
			if (!IsUsingIcmpDll() && !IsUsingIphlpDll()) {
				if (@as.Length < 4) {
					return;
				}
				if ((@as[1] | (@as[2] << 8) | (@as[3] << 16)) != sequenceId) {
					return;
				}
			}
			num2 = @as[0];
			hopStatus[num2] = 1;
			break;
		case 11:
		case 1:
		case 3: {
			if (!IsUsingIcmpDll() && !IsUsingIphlpDll()) {
				// On the raw path the quoted probe's hop byte sits at offset 28 and its sequence
				// at 29 to 31, which is why 32 bytes are required. Both offsets shift by 20 when
				// `_T9F` is true.
				if (@as.Length < 32 + (_T9F ? FillLength : 0)) {
					return;
				}
				int num3 = 29 + (_T9F ? FillLength : 0);
				if ((@as[num3] | (@as[num3 + 1] << 8) + (@as[num3 + 2] << 16)) != sequenceId) {
					return;
				}
				num2 = @as[num3 - 1];
			}
			else {
				// The DLL paths carry no probe payload check, so the reply is taken for the hop
				// currently waiting.
				num2 = currentHop;
			}
			// With `_T9F`, type 1 marks the hop 2 (Unreachable) and type 3 marks it 3. Otherwise
			// type 3 marks it 2, while types 1 and 11 mark it 3.
			if (_T9F) {
				hopStatus[num2] = ((e == 1) ? 2 : 3);
			}
			else {
				hopStatus[num2] = ((e == 3) ? 2 : 3);
			}
			break;
		}
		case 8:
			if (!IsUsingIcmpDll() && !IsUsingIphlpDll()) {
				return;
			}
			break;
		default:
			return;
		}
		DescribedEntry entry = (DescribedEntry)hops._NQj(num2);
		// Elapsed time is the reply time minus the send time, for example 1045 - 1000 = 45 ms; on
		// the DLL paths a positive dn replaces it. A value at or above the per-hop timeout marks
		// the hop 4 and records no name.
		int num4 = (int)((num - entry.timestamp) & 0xFFFFFFFFL);
		if (dn > 0) {
			if (IsUsingIcmpDll() || IsUsingIphlpDll()) {
				num4 = (int)dn;
			}
		}
		if (num4 < timeoutUnits * unitMs) {
			entry.SetName(ce);
			entry.SetCode(num4);
		}
		else {
			hopStatus[num2] = 4;
		}
		if (hopStatus[num2] == 1) {
			base._WXf(false);
		}
		// Signals the same lock object RunTrace waits on, so its loop rechecks hopStatus.
		ThreadWaiter._G0c(_lxD);
	}

	/// <summary>
	/// Unlike OnHop, errors reach the listener regardless of `_BvD`.
	/// </summary>
	public override void RaiseError(int e, string o)
	{
		if (listener != null) {
			listener.FireError(e, o);
		}
	}

	public virtual void OnHop(int e, string o, int @as)
	{
		// Fires only when a listener is set and `_BvD` is null.
		if (listener != null && _BvD == null) {
			listener.FireHop(e, o, @as);
		}
	}

	public virtual void OnHopResolved(int e, int o, string @as)
	{
		if (listener != null && _BvD == null) {
			listener.FireHopResolved(e, o, @as);
		}
	}
}
}

namespace CertificateTools {
internal class DataConnection : DataChannelBase {
	private IDatagramReceiver receiver;

	internal DataConnection(object e, object o) : base(o)
	{
		if (e is IDatagramReceiver) {
			receiver = (IDatagramReceiver)e;
		}
	}

	protected override string GetDefaultTarget()
	{
		return "";
	}

	protected override void OpenStreams()
	{
		base.OpenStreams();
		// QoS is applied only when `_vTG` or `_oyI` is nonzero, after the base opens its streams;
		// CloseStreams makes the same call with the first two arguments swapped, before the base
		// closes.
		if (_vTG != 0 || _oyI != 0) {
			QosUpdater.ApplyQos(null, this._iKh, ref this._qhA, _vTG, ref _PJF, _oyI);
		}
	}

	protected override void CloseStreams()
	{
		if (_vTG != 0 || _oyI != 0) {
			QosUpdater.ApplyQos(this._iKh, null, ref this._qhA, _vTG, ref _PJF, _oyI);
		}
		base.CloseStreams();
	}

	protected internal override string ApplySetting(PropertyRequest e)
	{
		if (e._iZd("UseConnection")) {
			if (e._5We()) {
				return (_0We().ToString() ?? "");
			}
			_kk(e._lqH());
			return "";
		}
		if (e._iZd("AcceptData")) {
			if (e._5We()) {
				return (_Ev().ToString() ?? "");
			}
			_Ooc(e._lqH());
			return "";
		}
		// DataToSend is write-only: a query falls through to the base, and a set passes the value
		// converted by StringUtil._ZTi to _tVj.
		if (e._iZd("DataToSend") && !e._5We()) {
			byte[] data = StringUtil._ZTi(e._ZKc());
			_tVj(data);
			return "";
		}
		return base.ApplySetting(e);
	}

	public override void OnDataIn(byte[] e, string o, int @as)
	{
		if (receiver != null && _BvD == null) {
			receiver.FireDataIn(e, o, @as);
		}
	}

	public override void RaiseError(int e, string o)
	{
		if (receiver != null) {
			receiver.FireError(e, o);
		}
	}

	public override void OnReadyToSend()
	{
		if (receiver != null && _BvD == null) {
			receiver.FireReadyToSend();
		}
	}
}

}

namespace CertificateTools {
internal class CredentialHandle : IDisposable {
	private Public.SecHandle handle;

	private bool disposed = false;

	private int mode = 0;

	private bool optionA = false;

	private bool optionB = false;

	private bool optionC = false;

	private int strength = 0;

	private string firstName;

	private string secondName;

	private nint context = 0;

	public CredentialHandle(Public.SecHandle e)
	{
		handle = e;
	}

	~CredentialHandle()
	{
		Dispose(disposing: false);
	}

	public Public.SecHandle GetHandle()
	{
		return handle;
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing)
	{
		// Frees the handle at most once and ignores failures from the free call. The handle is
		// nulled and disposed is set even when the handle was already null, so a finalizer run
		// after Dispose does nothing.
		if (!disposed && handle != null) {
			try {
				Public.SecurityBase.FreeCredentialsHandle(handle);
			}
			catch {
			}
			finally {
				handle = null;
			}
		}
		disposed = true;
	}

	public override bool Equals(object e)
	{
		if (e == null || !(e is CredentialHandle)) {
			return false;
		}
		CredentialHandle obj = e as CredentialHandle;
		// A freed or missing handle on either side makes the two objects unequal, even to
		// themselves.
		if (handle == null || obj.GetHandle() == null) {
			return false;
		}
		return handle.dwLower.Equals(obj.GetHandle().dwLower) && handle.dwUpper.Equals(obj.GetHandle().dwUpper);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public void Configure(int e, bool o, bool @as, bool by, int ce, string dn, string @do, nint id)
	{
		mode = e;
		optionA = o;
		optionB = @as;
		optionC = by;
		strength = ce;
		firstName = dn;
		secondName = @do;
		context = id;
	}

	public bool MatchesConfig(int e, bool o, bool @as, bool by, int ce, string dn, string @do, nint id)
	{
		if (mode == e && optionA == o && optionB == @as && optionC == by && strength == ce) {
			// Two null strings match, but a null stored value never matches a non-null argument.
			// Comparison is by String.Equals, and context must be equal as well.
			if (firstName == null && dn == null || (firstName != null && firstName.Equals(dn))) {
				if (secondName == null && @do == null || (secondName != null && secondName.Equals(@do))) {
					return context == id;
				}
				return false;
			}
			return false;
		}
		return false;
	}
}
}
