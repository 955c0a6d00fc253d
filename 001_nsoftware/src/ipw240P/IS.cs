/*
 * Runs one server-side HTTP connection: raw bytes go into E, which feeds a state machine through
 * the request line, headers and a fixed-length or chunked body. It then hands the finished request
 * to the owning server for authentication and dispatch. The reply is built up with the status,
 * header and body setters and is started with q or e, which write the status line, headers and
 * first body piece into sendBuffer. The s method drains sendBuffer to the socket and refills it
 * from the body until the body is done, then calls Reset so the connection can parse its next
 * request.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ipw240P
{
internal sealed class IS : TH
{
	/// <summary>
	/// Owning server; all events, logging and settings go through it.
	/// </summary>
	private Iz server;
	private dxo receiveBuffer;
	/// <summary>
	/// 0 request line, 1 headers, 2 body with Content-Length, 3 chunk size line, 4 chunk data, 5
	/// trailer lines.
	/// </summary>
	private int parseState;
	private bool responseStarted;
	private II request;
	private long bodyBytesReceived;
	/// <summary>
	/// -1 when no Content-Length has been read for the current request.
	/// </summary>
	private long contentLength;
	/// <summary>
	/// Bytes still expected in the current chunk while parseState is 4.
	/// </summary>
	private int chunkRemaining;
	/// <summary>
	/// Created only when an AWS4-HMAC-SHA256 Authorization header arrives; body bytes are hashed
	/// into it so the signature check can use the body hash.
	/// </summary>
	private FN bodyHash;
	private Ic response;
	private dxo sendBuffer;
	private SW encoder;
	/// <summary>
	/// Non-null while body data is still to be queued; IsResponseComplete treats null as the end of
	/// the body.
	/// </summary>
	private dSy responseBody;
	/// <summary>
	/// Built on first use by X() and kept across requests, because Reset does not clear it.
	/// </summary>
	private Ig authenticator;
	/// <summary>
	/// Set by t() and the anonymous path, cleared by Reset.
	/// </summary>
	private string authUser;
	private string authScheme;

	internal IS(Iz owner, Socket socket, object context, string remoteHost):
		base(owner, socket, context, remoteHost)
	{
		server = null;
		receiveBuffer = new dxo();
		parseState = 0;
		responseStarted = false;
		request = new II();
		bodyBytesReceived = 0L;
		contentLength = -1L;
		chunkRemaining = 0;
		bodyHash = null;
		response = new Ic();
		sendBuffer = new dxo();
		encoder = new SW();
		responseBody = null;
		authenticator = null;
		authUser = "";
		authScheme = "";
		server = owner;
		// Puts every per-request field into its idle state, the same as after a finished response.
		Reset();
	}

	public void i(int statusCode)
	{
		response.i(statusCode);
	}

	public void F(byte[] data)
	{
		response.V().R(data);
	}

	public void q(bool start)
	{
		// The headers are written only when the flag changes, so a repeat call with the same value
		// does not write them twice.
		if (start != responseStarted)
		{
			WriteResponseHeaders();
			responseStarted = start;
		}
	}

	/// <summary>
	/// Async twin of q; it uses WriteResponseHeadersAsync so the first body read is awaited.
	/// </summary>
	public async Task e(bool start)
	{
		if (start != responseStarted)
		{
			await WriteResponseHeadersAsync();
			responseStarted = start;
		}
	}

	public bool g()
	{
		// Case-sensitive substring test: "gzip, chunked" gives true, "Chunked" gives false.
		return response.o("Transfer-Encoding").Contains("chunked");
	}

	public Ig X()
	{
		// The four server settings are copied only at creation, so later changes on the server do
		// not reach an existing authenticator.
		if (authenticator == null)
		{
			authenticator = new Ig();
			authenticator.U = this;
			authenticator.goi = server.V();
			authenticator.C = server.R();
			authenticator.i = server.NN();
			authenticator.D = server.n();
		}
		return authenticator;
	}

	/// <summary>
	/// This group of accessors forwards straight to request with no checks or caching.
	/// </summary>
	public string X(string name)
	{
		return request.X(name);
	}

	public string d(int index)
	{
		return request.Y(index);
	}

	public string Y(int index)
	{
		return request.m(index);
	}

	public int Y()
	{
		return request.h();
	}

	public string R(string name)
	{
		return request.V(name);
	}

	public string t(int index)
	{
		return request.s(index);
	}

	public string n(int index)
	{
		return request.t(index);
	}

	public int m()
	{
		return request.n();
	}

	public string k(string name)
	{
		return request.o(name);
	}

	public string u(int index)
	{
		return request.A(index);
	}

	public string z(int index)
	{
		return request.z(index);
	}

	public int V()
	{
		return request.g();
	}

	public void h(string name, string value)
	{
		response.A(name, value);
	}

	/// <summary>
	/// Sends a whole reply at once: each CRLF-separated header line must split on ":" into exactly
	/// two parts to be added; other lines are skipped. The body is then set and the response
	/// started.
	/// </summary>
	public async Task b(int statusCode, string headers, byte[] body)
	{
		string[] lines = dxa.o(headers, "\r\n", true);
		i(statusCode);
		for (int index = 0; index < lines.Length; index++)
		{
			string[] parts = dxa.o(lines[index], ":", true);
			if (parts.Length == 2)
			{
				response.g(parts[0], parts[1]);
			}
		}
		F(body);
		await e(true);
	}

	/// <summary>
	/// New data is appended to receiveBuffer, and the loop moves through parseState until data runs
	/// out or a request completes. A partial line returns and waits for the next call.
	/// </summary>
	public override async Task E(byte[] data, bool last)
	{
		int lineLength = 0;
		receiveBuffer.e(data);
		do
		{
			switch (parseState)
			{
			case 0:
				lineLength = receiveBuffer.q(Md.bga);
				// A positive result is used as the line length; the line plus two more bytes are
				// then removed from the buffer.
				if (lineLength > 0)
				{
					request.h(receiveBuffer.Dj(), lineLength);
					O(1, dxa.ss(receiveBuffer.Dj(), 0, lineLength), "HTTPConnection");
					receiveBuffer.e(0, lineLength + 2);
					bodyBytesReceived = 0L;
					request.b().QZ();
					parseState = 1;
				}
				else
				{
					return;
				}
				break;
			case 1:
				lineLength = receiveBuffer.q(Md.bga);
				while (lineLength > 0)
				{
					ParseHeaderLine(receiveBuffer.Dj(), lineLength);
					receiveBuffer.e(0, lineLength + 2);
					lineLength = receiveBuffer.q(Md.bga);
				}
				// A negative result means the header block is not complete yet; zero is the empty
				// line that ends it.
				if (lineLength != 0)
				{
					return;
				}
				receiveBuffer.e(0, 2);
				string method = request.R();
				// These methods are treated as bodiless, so the request completes right after the
				// headers.
				if (method.Equals("GET") || method.Equals("HEAD") || method.Equals("DELETE") || method.Equals("OPTIONS"))
				{
					await CompleteRequestAsync();
					return;
				}
				string length = request.o("Content-Length");
				if (length.Length > 0)
				{
					// A value of 0, or an invalid one where ParseDecimal gives -1, completes the
					// request with no body.
					contentLength = ParseDecimal(length);
					if (contentLength > 0L)
					{
						parseState = 2;
					}
					else
					{
						await CompleteRequestAsync();
						return;
					}
				}
				else
				{
					// Without Content-Length, the body is parsed as chunked whatever
					// Transfer-Encoding says.
					parseState = 3;
				}
				break;
			case 2:
				// The whole buffer goes to the body, and completion needs bodyBytesReceived to
				// match contentLength exactly.
				AppendBody(receiveBuffer.Dj());
				receiveBuffer.QZ();
				if (bodyBytesReceived == contentLength)
				{
					await CompleteRequestAsync();
					return;
				}
				if (bodyBytesReceived > contentLength)
				{
					return;
				}
				break;
			case 3:
				lineLength = receiveBuffer.q(Md.bga);
				if (lineLength > 0)
				{
					chunkRemaining = ParseHex(receiveBuffer.DB(), lineLength);
					receiveBuffer.e(0, lineLength + 2);
					O(1, "ChunkSize: " + chunkRemaining, "HTTPConnection");
					// A bad size line gives -1, and the whole connection state is reset.
					if (chunkRemaining < 0)
					{
						Reset();
						return;
					}
					if (chunkRemaining == 0)
					{
						parseState = 5;
					}
					else
					{
						parseState = 4;
					}
				}
				else
				{
					return;
				}
				break;
			case 4:
				// Once a chunk is fully read, the bytes after it are consumed before the next size
				// line; until V accepts them, parsing waits for more data.
				if (chunkRemaining == 0 && receiveBuffer.V(Md.bga))
				{
					receiveBuffer.e(0, 2);
					parseState = 3;
				}
				else if (chunkRemaining == 0)
				{
					return;
				}
				else if (chunkRemaining <= receiveBuffer.DM())
				{
					X(receiveBuffer.Dj(), 0, chunkRemaining);
					receiveBuffer.e(0, chunkRemaining);
					chunkRemaining = 0;
				}
				else
				{
					// The chunk goes past the buffer, so the remaining count is lowered by what
					// arrived and the buffer is emptied.
					chunkRemaining -= receiveBuffer.DM();
					AppendBody(receiveBuffer.Dj());
					receiveBuffer.QZ();
				}
				break;
			case 5:
				lineLength = receiveBuffer.q(Md.bga);
				// Trailer lines are dropped unread until the empty line that ends the message.
				while (lineLength > 0)
				{
					receiveBuffer.e(0, lineLength + 2);
					lineLength = receiveBuffer.q(Md.bga);
				}
				if (lineLength != 0)
				{
					return;
				}
				receiveBuffer.e(0, 2);
				await CompleteRequestAsync();
				return;
			default:
				break;
			}
		}
		while (receiveBuffer.DM() > 0);
	}

	public async Task s()
	{
		// Nothing is sent before the response is started or while kT() is false.
		if (!(responseStarted && kT()))
		{
			return;
		}
		if (sendBuffer.DM() > 0)
		{
			int sent = 0;
			dxQ failure = null;
			try
			{
				await MH(false);
				await S(sendBuffer.Dj(), 0, sendBuffer.DM());
				sent = sendBuffer.DM();
			}
			catch (dxQ ex)
			{
				failure = ex;
			}
			if (failure != null)
			{
				// Error 135 is not fatal: the count from NT() is kept as the sent amount and the
				// rest stays queued.
				if (failure.b() == 135)
				{
					sent = NT();
				}
				else
				{
					// Any other send error drops the request state and reports the error to the
					// server.
					Reset();
					server.jE(base.X(), failure.b(), "Failed to send response: " + failure.J());
					await MH(true);
					return;
				}
			}
			// A partial send drops only the bytes written, so the next call continues from there.
			if (sent == sendBuffer.DM())
			{
				sendBuffer.QZ();
			}
			else
			{
				sendBuffer.e(0, sent);
			}
		}
		// When the body is done and nothing is queued, the connection is reset for the next
		// request; otherwise the next body piece is queued.
		if (IsResponseComplete())
		{
			Reset();
			await MH(true);
		}
		else
		{
			await WriteBodyChunkAsync();
		}
	}

	/// <summary>
	/// Clears the buffers, the parser and the request and response, and returns 0 every time; the
	/// callers shown ignore the result.
	/// </summary>
	private int Reset()
	{
		receiveBuffer.QZ();
		parseState = 0;
		responseStarted = false;
		request.s();
		bodyBytesReceived = 0L;
		contentLength = -1L;
		chunkRemaining = 0;
		response.g();
		sendBuffer.QZ();
		encoder.s();
		authUser = "";
		authScheme = "";
		return 0;
	}

	private void ParseHeaderLine(byte[] line, int length)
	{
		string text = "";
		string text2 = "";
		text = dxa.ss(line, 0, length);
		int num = text.IndexOf(":", StringComparison.Ordinal);
		// Lines whose first colon is missing or in first place are ignored; the name and value are
		// trimmed of spaces and passed to g.
		if (num > 0)
		{
			text2 = dxa.t(dxa.t(text, 0, num), new char[] { ' ' });
			text = dxa.t(dxa.sa(text, num + 1), new char[] { ' ' });
			g(text2, text);
		}
	}

	/// <summary>
	/// Returns -1 for an empty-digit-free character or overflow; "123" goes 1, 12, 123, and "12a"
	/// gives -1. An empty string gives 0.
	/// </summary>
	private long ParseDecimal(string value)
	{
		long num = 0L;
		for (int i = 0; i < value.Length; i++)
		{
			char c = value[i];
			if ((c < '0') || (c > '9'))
			{
				return -1L;
			}
			// Checks before multiplying, so num * 10 + 9 cannot pass long.MaxValue.
			if (num > (long.MaxValue - 9L) / 10L)
			{
				return -1L;
			}
			num = (num * 10 + (c - '0'));
		}
		return num;
	}

	/// <summary>
	/// Reads the first length characters as hex, stopping at a space or tab: "1A" gives 26, and "1a
	/// ext" also gives 26. Any other character, such as ";", gives -1.
	/// </summary>
	private int ParseHex(string value, int length)
	{
		int num = 0;
		for (int i = 0; i < length; i++)
		{
			char c = value[i];
			if ((c >= '0') && (c <= '9'))
			{
				// Above int.MaxValue >> 4, one more hex digit would overflow int.
				if (num > (int.MaxValue >> 4))
				{
					return -1;
				}
				num = (num * 16 + (c - '0'));
				continue;
			}
			if ((c >= 'a') && (c <= 'f'))
			{
				if (num > (int.MaxValue >> 4))
				{
					return -1;
				}
				num = (num * 16 + (c - 'a' + 10));
				continue;
			}
			if ((c >= 'A') && (c <= 'F'))
			{
				if (num > (int.MaxValue >> 4))
				{
					return -1;
				}
				num = (num * 16 + (c - 'A' + 10));
				continue;
			}
			if ((c == ' ') || (c == '\t'))
			{
				break;
			}
			return -1;
		}
		return num;
	}

	/// <summary>
	/// Header order matters: the body, any encoding and Content-Length are settled before
	/// WriteHeaderLines writes the list, and the first body piece follows the blank line.
	/// </summary>
	private void WriteResponseHeaders()
	{
		// The response takes a value from the request before its status line is read by Y().
		response.c(request.c());
		sendBuffer.R(response.Y() + "\r\n");
		O(1, response.Y(), "HTTPConnection");
		bool chunked = g();
		bool hasBody = HasResponseBody();
		bool secureHeaders = server.m();
		if (hasBody)
		{
			responseBody = response.V();
			if (response.o("Content-Encoding").Length > 0)
			{
				try
				{
					encoder.R(response.o("Content-Encoding"));
					// With Content-Encoding set, the encoded stream replaces the raw body, so
					// Content-Length below measures the encoded data. On failure, an error is
					// fired and the raw body is kept.
					responseBody = encoder.J(null, response.V(), chunked);
				}
				catch (Exception ex)
				{
					FireError(305, "Faield to compress the post data: " + dxQ.g(ex));
				}
			}
		}
		// Chunked replies carry no Content-Length; bodiless replies get "0".
		if (!chunked)
		{
			try
			{
				response.A("Content-Length", hasBody ? responseBody.yE().ToString() : "0");
			}
			catch (Exception ex2)
			{
				FireError(305, "Faield to get the post stream length: " + dxQ.g(ex2));
			}
		}
		if (secureHeaders)
		{
			AddSecurityHeaders();
		}
		string text = GetHttpDate();
		response.A("Date", text);
		// Server and Content-Type defaults are added only when absent, so values set by the caller
		// are kept.
		if (!response.J("Server"))
		{
			response.A("Server", "nsoftware HTTP Server");
		}
		if (!response.J("Content-Type"))
		{
			response.A("Content-Type", "text/html; charset=UTF-8");
		}
		WriteHeaderLines();
		WriteBodyChunk();
	}

	/// <summary>
	/// Mirrors WriteResponseHeaders step for step, with awaited encoding and an awaited first body
	/// read.
	/// </summary>
	private async Task WriteResponseHeadersAsync()
	{
		response.c(request.c());
		sendBuffer.R(response.Y() + "\r\n");
		O(1, response.Y(), "HTTPConnection");
		bool chunked = g();
		bool hasBody = HasResponseBody();
		bool secureHeaders = server.m();
		if (hasBody)
		{
			responseBody = response.V();
			if (response.o("Content-Encoding").Length > 0)
			{
				try
				{
					encoder.R(response.o("Content-Encoding"));
					responseBody = await encoder.w(null, response.V(), chunked);
				}
				catch (Exception ex)
				{
					FireError(305, "Faield to compress the post data: " + dxQ.g(ex));
				}
			}
		}
		if (!chunked)
		{
			try
			{
				response.A("Content-Length", hasBody ? responseBody.yE().ToString() : "0");
			}
			catch (Exception ex2)
			{
				FireError(305, "Faield to get the post stream length: " + dxQ.g(ex2));
			}
		}
		if (secureHeaders)
		{
			AddSecurityHeaders();
		}
		string text = GetHttpDate();
		response.A("Date", text);
		if (!response.J("Server"))
		{
			response.A("Server", "nsoftware HTTP Server");
		}
		if (!response.J("Content-Type"))
		{
			response.A("Content-Type", "text/html; charset=UTF-8");
		}
		WriteHeaderLines();
		await WriteBodyChunkAsync();
	}

	/// <summary>
	/// Each security header is added only if the reply does not already have it;
	/// Strict-Transport-Security also needs server.pI() to be true.
	/// </summary>
	private void AddSecurityHeaders()
	{
		if (!response.J("Content-Security-Policy"))
		{
			response.A("Content-Security-Policy", "default-src \'self\'; script-src \'self\'; style-src \'self\' \'unsafe-inline\'; object-src \'none\'; base-uri \'self\'; frame-ancestors \'none\';");
		}
		if (!response.J("X-Frame-Options"))
		{
			response.A("X-Frame-Options", "DENY");
		}
		if (!response.J("X-Content-Type-Options"))
		{
			response.A("X-Content-Type-Options", "nosniff");
		}
		if (!response.J("Referrer-Policy"))
		{
			response.A("Referrer-Policy", "no-referrer");
		}
		if (server.pI() && !response.J("Strict-Transport-Security"))
		{
			response.A("Strict-Transport-Security", "max-age=63072000; includeSubDomains; preload");
		}
	}

	private void WriteHeaderLines()
	{
		// response.m() holds names and values side by side, so ["Date", "x", "Server", "y"] gives
		// two header lines.
		for (int i = 0; i < response.m().Count; i += 2)
		{
			sendBuffer.R(response.m()[i] + ": " + response.m()[i + 1] + "\r\n");
			O(1, response.m()[i] + ": " + response.m()[i + 1], "HTTPConnection");
		}
		sendBuffer.R("\r\n");
	}

	/// <summary>
	/// HEAD, 1xx, 204 and 304 never have a body; a chunked reply always counts as having one.
	/// Otherwise yE() must be above 0, and an IOException counts as no body.
	/// </summary>
	private bool HasResponseBody()
	{
		bool result;
		if (request.R().Equals("HEAD"))
		{
			result = false;
		}
		else if ((response.X() >= 100) && (response.X() <= 199))
		{
			result = false;
		}
		else if (response.X() == 204)
		{
			result = false;
		}
		else if (response.X() == 304)
		{
			result = false;
		}
		else
		{
			try
			{
				result = !g() ? (response.V().yE() > 0L) : true;
			}
			catch (IOException)
			{
				result = false;
			}
		}
		return result;
	}

	private bool IsResponseComplete()
	{
		return (responseBody == null) && (sendBuffer.DM() == 0);
	}

	/// <summary>
	/// Queues up to 262144 bytes of body per call. If the read fails, the error is fired and
	/// nothing is queued, and the body stays open.
	/// </summary>
	private void WriteBodyChunk()
	{
		if (responseBody != null)
		{
			bool chunked = g();
			byte[] buffer = new byte[262144];
			int num = 0;
			bool finished = false;
			try
			{
				num = responseBody.a(buffer, 0, buffer.Length);
				// Finished is judged by yE() returning 0 after the read.
				finished = (responseBody.yE() == 0L);
			}
			catch (Exception ex)
			{
				FireError(305, "Failed to read data from the post stream: " + dxQ.g(ex));
			}
			AppendBodyChunk(buffer, num, chunked, finished);
		}
	}

	private async Task WriteBodyChunkAsync()
	{
		if (responseBody != null)
		{
			bool chunked = g();
			byte[] buffer = new byte[262144];
			int num = 0;
			bool finished = false;
			try
			{
				num = await responseBody.BB(buffer, 0, buffer.Length);
				finished = (responseBody.yE() == 0L);
			}
			catch (Exception ex)
			{
				FireError(305, "Failed to read data from the post stream: " + dxQ.g(ex));
			}
			AppendBodyChunk(buffer, num, chunked, finished);
		}
	}

	/// <summary>
	/// In chunked mode each piece is framed with a size line from dxa.sW and a trailing CRLF, and
	/// the zero-size terminator follows the last piece.
	/// </summary>
	private void AppendBodyChunk(byte[] buffer, int num, bool chunked, bool finished)
	{
		if (num > 0)
		{
			if (chunked)
			{
				sendBuffer.R(dxa.sW(num) + "\r\n");
			}
			sendBuffer.Y(buffer, 0, num);
			if (chunked)
			{
				sendBuffer.R("\r\n");
			}
		}
		if (chunked && finished)
		{
			sendBuffer.R("0\r\n\r\n");
		}
		// The body stream is closed and dropped once finished, even if closing throws, which lets
		// IsResponseComplete become true.
		if (finished)
		{
			try
			{
				responseBody.yD();
			}
			catch (Exception)
			{
			}
			finally
			{
				responseBody = null;
			}
		}
		if (sendBuffer.DM() > 0)
		{
			O(3, "Body: " + dxa.sp(sendBuffer.Dj()), "HTTPConnection");
		}
	}

	private async Task CompleteRequestAsync()
	{
		// The state is reset first so bytes of a following request start at the request line.
		parseState = 0;
		bool[] handled = new bool[] { false };
		// The one-element array lets the server handler mark the request as handled, which skips
		// authentication and the normal dispatch.
		server.P(base.X(), request.R(), request.l(), request.c(), handled);
		if (handled[0])
		{
			return;
		}
		if (await AuthenticateAsync())
		{
			server.X(base.X(), request.R(), request.l(), request.c());
		}
	}

	/// <summary>
	/// Single-element arrays act as out parameters. The credential scope gives user, region and
	/// service, t() asks the server for the password, and dVM.C checks the signature with the
	/// hashed body. Any exception ends in false.
	/// </summary>
	private bool VerifyAws4Signature(string authorization)
	{
		try
		{
			string[] array = new string[]
			{
				""
			};
			string[] array2 = new string[]
			{
				""
			};
			string[] array3 = new string[]
			{
				""
			};
			string[] array4 = new string[]
			{
				""
			};
			if (!ParseAws4Credential(authorization, array, array3, array4))
			{
				FireError(1, "Error on verify AWS4 signature: failed to parse Authorization header");
				return false;
			}
			t("AWS4-HMAC-SHA256", array[0], "", array2);
			if (array2[0].Length == 0)
			{
				FireError(1, "Error on verify AWS4 signature: no password is set in AuthInfo event");
				return false;
			}
			// The body hash exists only when g saw an AWS4 Authorization header, and it covers
			// every body byte passed through X.
			bodyHash.a(Md.bfx, true);
			string sr2 = dxa.sm(bodyHash.R());
			bool[] array5 = new bool[]
			{
				false
			};
			array5[0] = dVM.C(request.R(), request.l(), request.F(), request.m(), sr2, array2[0], array3[0], array4[0]);
			if (!array5[0])
			{
				FireError(1, "Error on verify AWS4 signature");
			}
			// The result is read from the array after b(), so whatever the server handler leaves
			// in it decides the outcome.
			b("AWS4-HMAC-SHA256", array[0], "", array2[0], "", array5);
			return array5[0];
		}
		catch (dxQ ex)
		{
			FireError(ex.b(), dxQ.g(ex));
			return false;
		}
		catch (Exception ex2)
		{
			FireError(1, "Error on verify AWS4 signature: " + dxQ.g(ex2));
			return false;
		}
	}

	/// <summary>
	/// Takes the text after "Credential" and an optional "=" up to "aws4_request", which must split
	/// on "/" into exactly four parts: the first is the user, the third the region, the fourth the
	/// service.
	/// </summary>
	private bool ParseAws4Credential(string authorization, string[] user, string[] region, string[] service)
	{
		int num = authorization.IndexOf("Credential", StringComparison.Ordinal);
		if (num < 0)
		{
			return false;
		}
		authorization = dxa.sa(authorization, num + "Credential".Length).Trim();
		if (authorization.StartsWith("=", StringComparison.Ordinal))
		{
			authorization = dxa.sa(authorization, 1).Trim();
		}
		int num2 = authorization.IndexOf("aws4_request", StringComparison.Ordinal);
		if (num2 < 0)
		{
			return false;
		}
		authorization = dxa.t(authorization, 0, num2).Trim();
		string[] array = dxa.P(authorization, "/", true, false);
		if (array.Length != 4)
		{
			return false;
		}
		user[0] = array[0];
		region[0] = array[2];
		service[0] = array[3];
		return true;
	}

	private async Task SendUnauthorizedAsync(string challenge)
	{
		byte[] body = dxa.se("401 - Unauthorized: Access is denied due to invalid credentials.");
		string headers = "";
		if (challenge.Length > 0)
		{
			headers = "WWW-Authenticate: " + challenge;
		}
		await b(401, headers, body);
	}

	private void AddAuthenticateHeaders()
	{
		// The server's comma list of schemes is matched by case-insensitive prefix; "Basic,
		// Digest" adds two WWW-Authenticate headers.
		string[] array = dxa.o(server.t(), ",", true);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].ToUpper(CultureInfo.InvariantCulture).StartsWith("Basic".ToUpper(CultureInfo.InvariantCulture), StringComparison.Ordinal))
			{
				response.g("WWW-Authenticate", X().R("BasicRealm"));
			}
			else if (array[i].ToUpper(CultureInfo.InvariantCulture).StartsWith("Digest".ToUpper(CultureInfo.InvariantCulture), StringComparison.Ordinal))
			{
				response.g("WWW-Authenticate", X().V("DigestRealm"));
			}
			else if (array[i].ToUpper(CultureInfo.InvariantCulture).StartsWith("NTLM", StringComparison.Ordinal))
			{
				response.g("WWW-Authenticate", X().h());
			}
			else if (array[i].ToUpper(CultureInfo.InvariantCulture).StartsWith("Negotiate".ToUpper(CultureInfo.InvariantCulture), StringComparison.Ordinal))
			{
				response.g("WWW-Authenticate", "Negotiate");
			}
		}
	}

	/// <summary>
	/// The scheme is the Authorization text up to the first space: "Basic abc" gives "Basic". A
	/// scheme is tried only if server.g allows it; a missing header falls through to the anonymous
	/// check.
	/// </summary>
	private async Task<bool> AuthenticateAsync()
	{
		string authorization = request.o("Authorization");
		string scheme = authorization.Trim();
		int space = scheme.IndexOf(" ", StringComparison.Ordinal);
		if (space > 0)
		{
			scheme = dxa.t(scheme, 0, space);
		}
		if (scheme.Equals("AWS4-HMAC-SHA256") && server.g(scheme))
		{
			if (VerifyAws4Signature(authorization))
			{
				return true;
			}
			await SendUnauthorizedAsync("");
			return false;
		}
		if (scheme.Equals("Basic") && server.g(scheme))
		{
			if (X().m(authorization))
			{
				return true;
			}
			AddAuthenticateHeaders();
			await SendUnauthorizedAsync("");
			return false;
		}
		if (scheme.Equals("Digest") && server.g(scheme))
		{
			if (X().X(request.R(), request.l(), authorization))
			{
				return true;
			}
			AddAuthenticateHeaders();
			await SendUnauthorizedAsync("");
			return false;
		}
		if ((scheme.Equals("NTLM") || scheme.Equals("Negotiate")) && server.g(scheme))
		{
			bool[] authenticated = new bool[]
			{
				false
			};
			// The token is the text after the first space; with no space, IndexOf gives -1, so the
			// whole header is passed.
			string challenge = X().b(scheme, dxa.sa(authorization, authorization.IndexOf(" ", StringComparison.Ordinal) + 1), authenticated);
			if (server.jr() > 1)
			{
				O(2, X().t(), scheme);
			}
			// If dxa.RR accepts the challenge, the outcome rests on authenticated alone; otherwise
			// the challenge is sent back and a 401 follows unless already authenticated.
			if (dxa.RR(challenge))
			{
				if (authenticated[0])
				{
					return true;
				}
				AddAuthenticateHeaders();
				await SendUnauthorizedAsync("");
			}
			else
			{
				response.g("WWW-Authenticate", challenge);
				if (!authenticated[0])
				{
					await SendUnauthorizedAsync("");
				}
			}
			return authenticated[0];
		}
		// An unmatched or missing scheme succeeds only when the server allows "Anonymous";
		// otherwise a 401 with all allowed challenges is sent.
		if (server.g("Anonymous"))
		{
			authScheme = "Anonymous";
			authUser = "";
			return true;
		}
		AddAuthenticateHeaders();
		await SendUnauthorizedAsync("");
		return false;
	}

	private string GetHttpDate()
	{
		return new TP().yf("");
	}

	/// <summary>
	/// Called for every parsed header. Special names get extra handling first, and the header is
	/// then always stored on the request, reported to the server and logged.
	/// </summary>
	protected internal void g(string name, string value)
	{
		// The override takes effect only when the method so far is POST.
		if (name.Equals("X-HTTP-Method-Override") && request.R().Equals("POST"))
		{
			request.g(value);
		}
		// The trailing space in the prefix means only a header with content after the scheme name
		// starts body hashing.
		if (name.Equals("Authorization") && value.StartsWith("AWS4-HMAC-SHA256 ", StringComparison.Ordinal))
		{
			bodyHash = new FN();
			try
			{
				bodyHash.R("SHA256");
			}
			catch (Exception ex)
			{
				FireError(1, "Failed to create SHA256: " + dxQ.g(ex));
			}
		}
		if (name.Equals("Cookie"))
		{
			request.gf(value);
		}
		request.g(name, value);
		server.R(base.X(), name, value);
		O(1, name + ": " + value, "HTTPConnection");
	}

	private void AppendBody(byte[] data)
	{
		X(data, 0, data.Length);
	}

	/// <summary>
	/// Every body byte, fixed or chunked, passes here. It is hashed first when bodyHash exists,
	/// then stored, and the count is added to bodyBytesReceived.
	/// </summary>
	protected internal void X(byte[] data, int offset, int count)
	{
		if (bodyHash != null)
		{
			try
			{
				bodyHash.b(data, offset, count, false);
			}
			catch (Exception ex)
			{
				FireError(1, "Failed to hash body: " + dxQ.g(ex));
			}
		}
		request.b().Y(data, offset, count);
		bodyBytesReceived += (long)count;
		O(3, dxa.ss(data, offset, count), "HTTPConnection");
	}

	/// <summary>
	/// The scheme and user are recorded before the server is asked, and the handler fills
	/// password[0].
	/// </summary>
	public void t(string scheme, string user, string realm, string[] password)
	{
		authScheme = scheme;
		authUser = user;
		if (server != null)
		{
			server.J(base.X(), scheme, user, realm, password);
		}
	}

	public void b(string scheme, string user, string realm, string password, string extra, bool[] accepted)
	{
		if (server != null)
		{
			server.f(base.X(), scheme, user, realm, password, extra, accepted);
		}
	}

	/// <summary>
	/// Messages are forwarded only when the server's level from jr() is at least level, so level 3
	/// body dumps need the highest setting.
	/// </summary>
	public override void O(int level, string message, string source)
	{
		if ((server != null) && (server.jr() >= level))
		{
			server.h(base.X(), level, message, source);
		}
	}
}
}
