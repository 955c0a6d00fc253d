/*
 * Drives an SNPP paging exchange over the inherited connection. Every action goes through
 * ExecuteActionAsync, which runs one action at a time, tracked in _activeAction, and always
 * returns to idle afterwards. Each protocol line goes through SendLineAsync, which writes the line
 * and then reads replies until one ends the exchange. Page settings are kept in string fields set
 * through setters or ReadSettingAsync. Trace, status and error events are forwarded only when the
 * sink implements ITraceEvents2.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace TlsHandshake {
internal class SnppSession : ImapClientBase {
	/// <summary>
	/// Holds the code of the running action, or 0 when idle. IdleState and ActionNone share the
	/// value 0.
	/// </summary>
	private int _activeAction;

	public const int ProtocolErrorCode = 321;

	public const int CommunicationErrorCode = 322;

	public const int BusyErrorCode = 323;

	public const int MissingPagerIdCode = 324;

	private const int ActionNone = 0;

	private const int ActionConnect = 1;

	private const int ActionDisconnect = 2;

	private const int ActionSend = 3;

	private const int ActionReset = 4;

	private const int ActionCommand = 5;

	private const int IdleState = 0;

	private const int ActiveState = 1;

	private const int ClosingState = 2;

	private const int DefaultPort = 444;

	public SnppSession(object eventSink, object owner) : base(eventSink, owner) {
		if (eventSink is ITraceEvents2) {
			_events = (ITraceEvents2)eventSink;
		}
		_Y4d(ByteArrays._yGE);
		_MpE(true);
		try {
			// DefaultPort (444) goes through _PKe, the same call SetTimeout uses. A
			// HandshakeException from it is ignored so construction still finishes.
			_PKe(DefaultPort);
		} catch (HandshakeException) {
		}
		ResetFields();
	}

	public override void AttachEventSink(object eventSink) {
		if (eventSink is ITraceEvents2) {
			_events = (ITraceEvents2)eventSink;
		}
		base.AttachEventSink(eventSink);
	}
	protected internal override async Task<string> ReadSettingAsync(CredentialRequest request) {
		if (request._Qxb("SingleLineMessage")) {
			// When _Wth() is true the current value is read back; otherwise the request's value is
			// stored and "" is returned. For SingleLineMessage the read-back value is
			// bool.ToString(), "True" or "False".
			if (request._Wth()) {
				return _singleLineMessage.ToString();
			}
			_singleLineMessage = request._Y2G();
			return "";
		}
		if (request._Qxb("LoginId")) {
			if (request._Wth()) {
				return _loginId;
			}
			_loginId = request._RIe();
			return "";
		}
		return await base.ReadSettingAsync(request);
	}

	public override async Task NotifyConnectedAsync() {
		await RunActionAsync(1);
	}

	public override async Task NotifyDisconnectedAsync() {
		await RunActionAsync(2);
	}

	public override async Task NotifyErrorAsync() {
		await RunActionAsync(4);
	}

	/// <summary>
	/// Runs action 3, which connects and then sends the page.
	/// </summary>
	public async Task NotifyTimeoutAsync() {
		await RunActionAsync(3);
	}

	public async Task QueueCommandAsync(string command) {
		_pendingCommand = command != null ? command : "";
		await ExecuteActionAsync(5);
	}

	internal async Task SendLineAsync(string line) {
		if (line != null) {
			// A null line is not traced, but it still goes to _Xpc. ConnectAsync passes null to
			// read the server's first reply without sending a command.
			RaisePiTrail(0, line);
		}
		await _Xpc(line, "\r\n");
		bool failed = false;
		while (true) {
			RaisePiTrail(1, _rGb);
			if (_rGb.Length > 0) {
				// The reply's first digit decides the outcome. '1' and "214" replies keep reading;
				// other '2' replies and '3', '8' or '9' replies end the exchange; anything else,
				// or an empty reply, throws 321. For example, "250 OK" returns, while "550 Error"
				// throws.
				switch (_rGb[0]) {
					case '1':
						break;
					case '2':
						if (!_rGb.StartsWith("214", StringComparison.Ordinal)) {
							return;
						}
						break;
					case '3':
					case '8':
					case '9':
						return;
					default:
						failed = true;
						break;
				}
			} else {
				failed = true;
			}
			if (failed) {
				throw new HandshakeException(ProtocolErrorCode, "SNPP protocol error. " + _rGb + ".");
			}
			await _vVA();
		}
	}

	private async Task SendPageAsync() {
		if (_pagerId.Length == 0) {
			throw new HandshakeException(MissingPagerIdCode, "Please specify a pagerId.");
		}
		await SendLineAsync("PAGE " + _pagerId);
		if (_singleLineMessage) {
			await SendLineAsync("MESS " + _message);
		} else {
			await SendLineAsync("DATA");
			// SendLineAsync adds a final CRLF, so the message "hi" goes out as "hi\r\n.\r\n",
			// ending with the lone-dot terminator line.
			await SendLineAsync(_message + "\r\n.");
		}
		await SendLineAsync("SEND");
	}

	private bool _singleLineMessage;

	private ITraceEvents2 _events;

	private string _pendingCommand = "";

	private string _callTarget = "";

	private string _loginId = "";

	private string _message = "";

	private string _pagerId = "";

	private void ResetFields() {
		// _loginId and _singleLineMessage are left unchanged here.
		_pendingCommand = _callTarget = _message = _pagerId = "";
	}

	private async Task ConnectAsync() {
		// If _lcD() is true, the connect steps are skipped. SendPageAsync then reuses the existing
		// session.
		if (_lcD()) {
			return;
		}
		RaisePiTrail(2, "Connecting to SNPP server.");
		await _R9e();
		try {
			await SendLineAsync(null);
			if (_loginId.Length > 0) {
				await SendLineAsync("LOGI " + _loginId);
			}
			if (_callTarget.Length > 0) {
				await SendLineAsync("CALL " + _callTarget);
			}
		} catch (HandshakeException ex) {
			// Disconnect errors are swallowed so that the caller sees the original handshake
			// failure.
			try {
				await DisconnectAsync();
			} catch (HandshakeException) {
			}
			throw ex;
		}
	}

	private async Task DisconnectAsync() {
		if (!_lcD()) {
			return;
		}
		try {
			RaisePiTrail(2, "Forcing disconnection from SNPP server.");
			await SendLineAsync("QUIT");
		} finally {
			await _dEA(false);
		}
	}

	public bool IsIdle() {
		return _activeAction == IdleState;
	}

	public async Task RunActionAsync(int action) {
		await ExecuteActionAsync(action);
	}

	private async Task ExecuteActionAsync(int action) {
		// Action 0 bypasses the busy check and only awaits _LwB.
		if (action == ActionNone) {
			await _LwB();
			return;
		}
		// A second action started while one is running fails with 323 instead of interleaving
		// protocol lines.
		if (_activeAction != IdleState) {
			throw new HandshakeException(BusyErrorCode, "Busy performing current action.");
		}
		_Ohg();
		_activeAction = action;
		try {
			switch (action) {
				case ActionConnect:
					await ConnectAsync();
					break;
				case ActionDisconnect:
					await DisconnectAsync();
					break;
				case ActionSend:
					await ConnectAsync();
					await SendPageAsync();
					break;
				case ActionReset:
					ResetFields();
					break;
				case ActionCommand:
					if (_pendingCommand.Length > 0) {
						await SendLineAsync(_pendingCommand);
					}
					break;
			}
		} finally {
			try {
				if (_44f != null) {
					if (_44f._aWf() == 201) {
						try {
							await _nye(false, false);
						} catch (HandshakeException) {
						}
					}
					_qDC();
				}
			} finally {
				// The inner finally block puts the session back to idle even when cleanup or the
				// action throws, so later actions are not locked out.
				_activeAction = IdleState;
				_I3D();
			}
		}
	}

	public int GetActiveAction() {
		return _activeAction;
	}

	public string GetResponseText() {
		return _oND();
	}

	public void SendCommand(string command) {
		try {
			_C4b(command);
		} catch (HandshakeException ex) {
			throw ex;
		}
	}

	public int GetErrorCode() {
		return _3db();
	}

	public void SetTimeout(int value) {
		_PKe(value);
	}

	public string GetPagerId() {
		return _pagerId;
	}

	public void SetPagerId(string pagerId) {
		_pagerId = pagerId != null ? pagerId : "";
	}

	public string GetMessage() {
		return _message;
	}

	public void SetMessage(string message) {
		_message = message != null ? message : "";
	}

	public string GetCallTarget() {
		return _callTarget;
	}

	public void SetCallTarget(string callTarget) {
		_callTarget = callTarget != null ? callTarget : "";
	}

	public async Task RequestCommandAsync(string command) {
		_pendingCommand = command != null ? command : "";
		await ExecuteActionAsync(ActionCommand);
	}

	public override void RaiseConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
		if (_events != null) {
			// The detail argument is not forwarded to the sink.
			_events.FireConnectionStatus(connectionEvent, statusCode, description);
		}
	}

	public override async Task ReportConnectResultAsync(int result, string text) {
		// A result of 0 means success. Any other value reports error 322 through _OY.
		if (result == ActionNone) {
			RaisePiTrail(2, "Connected.");
		} else {
			_OY(new HandshakeException(CommunicationErrorCode, "Error communicating with server."));
		}
	}

	public override async Task ReportDisconnectResultAsync(int result, string text) {
		if (result == ActionNone) {
			RaisePiTrail(2, "Disconnected.");
		} else {
			_OY(new HandshakeException(CommunicationErrorCode, "Error communicating with server."));
		}
	}

	public override void RaisePiTrail(int direction, string text) {
		if (_events != null) {
			_events.FirePITrail(direction, text);
		}
	}

	public override void RaiseError(int code, string description) {
		if (_events != null) {
			_events.FireError(code, description);
		}
	}
}
}
