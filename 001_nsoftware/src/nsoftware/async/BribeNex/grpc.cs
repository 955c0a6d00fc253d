using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.@async.BribeNex;
using nsoftware.BribeNex;
using norviNor;

namespace nsoftware.@async.BribeNex {
	public partial class Grpc : System.ComponentModel.Component, norviNor.Xuc, norviNor.XVs {
		static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		/// <summary> Begin a async call to write a request message. </summary>
		public async Task  BeginWriteMessage(CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// Only one BeginWriteMessage call may reach the inner object at a time. A second
				// caller waits here asynchronously, so it holds no thread while the first write
				// starts. If the component has been disposed, the wait is skipped and the call
				// goes straight on.
				if (!disposed) { await BeginWriteMessageGuard.WaitAsync(cancellationToken); acquired = true; }
				// The token is stored on the shared inner object rather than passed to the call.
				// It must be set after the guard is entered, so that a waiting caller cannot
				// replace the token of the call that is running.
				obj.setCancellationToken(cancellationToken);
				// Any exception other than norviNor.Xal, including one raised by WaitAsync when the
				// token is cancelled, is not caught below. It reaches the caller unwrapped.
				await obj.beginWriteMessage();
			} catch (norviNor.Xal ex) {
					// This runs before wrapping so that a cancellation reported by the inner
					// object can surface as a cancellation rather than as a BribeNexGrpcException.
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				// The stored token is cleared, on success or failure, unless the wait on the guard
				// failed. Without this, a later call made with no token could still be cancelled by
				// this call's token.
				if (acquired || disposed) obj.setCancellationToken(CancellationToken.None);
				// The token is cleared before the guard is released. This keeps the next waiting
				// caller from setting its token and then having it wiped by this finally block.
				if (!disposed && acquired) BeginWriteMessageGuard.Release();
			}
		}


		/// <summary> Begin a packed write operation. </summary>
		public async Task  BeginWritePacked() {
			// The overloads without a token pass CancellationToken.None, which can never be
			// cancelled. Each one runs the same path as its token overload.
			await BeginWritePacked(CancellationToken.None);
		}
		
		/// <summary> Begin a packed write operation. </summary>
		public async Task  BeginWritePacked(CancellationToken cancellationToken) {
			// Every public operation begins with this check, before any guard is taken or token is
			// set.
			RTKCheck();
			try {
				// Packed writes take no guard. Only the message begin and end calls are
				// serialised, so concurrent callers here share the single stored token.
				obj.setCancellationToken(cancellationToken);
				await obj.beginWritePacked();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				// This reset always runs, so one cancelled call does not leave its token on the
				// inner object.
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Calculate the authorization token from the specified parameters. </summary>
		public async Task  CalcAuthorization() {
			await CalcAuthorization(CancellationToken.None);
		}
		
		/// <summary> Calculate the authorization token from the specified parameters. </summary>
		public async Task  CalcAuthorization(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.calcAuthorization();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Sets or retrieves a configuration string (name=value) pairs.
		///  A configuration string is a string of the form: parameter=value.
		///  To set multiple configuration strings, separate them by a semi-colon.
		/// </summary>
		public async Task<string> Config(string configurationString) {
			return await Config(configurationString, CancellationToken.None);
		}
		
		/// <summary> Sets or retrieves a configuration string (name=value) pairs.
		///  A configuration string is a string of the form: parameter=value.
		///  To set multiple configuration strings, separate them by a semi-colon.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// When configurationString is a name alone, the result is the current value. When it
			// is name=value pairs joined by semicolons, the pairs are applied in turn.
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The value is awaited inside the try block so that a failure of the inner call is
				// wrapped like every other operation, and the finally block runs only after the
				// result is ready.
				return await obj.config(configurationString);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Processes events from the internal message queue. </summary>
		public async Task  DoEvents() {
			await DoEvents(CancellationToken.None);
		}
		
		/// <summary> Processes events from the internal message queue. </summary>
		public async Task  DoEvents(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// Queued events are handled on the inner object. This call can be cancelled like
				// any other operation.
				await obj.doEvents();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Waits for a previously started Read Message Operation to complete. </summary>
		public async Task  EndReadMessage() {
			await EndReadMessage(CancellationToken.None);
		}
		
		/// <summary> Waits for a previously started Read Message Operation to complete. </summary>
		public async Task  EndReadMessage(CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// Ending a read has its own guard, separate from the write guards. A read end and
				// a write end can therefore run at the same time, but two read ends cannot.
				if (!disposed) { await EndReadMessageGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.setCancellationToken(cancellationToken);
				// This waits on a read message operation started earlier. The token applies only
				// to this wait.
				await obj.endReadMessage();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				if (acquired || disposed) obj.setCancellationToken(CancellationToken.None);
				// The guard is released only when it was waited on above. The same disposed test
				// is used on both sides, so each wait is paired with one release while the
				// component is alive.
				if (!disposed && acquired) EndReadMessageGuard.Release();
			}
		}


		/// <summary> Finish a packed read operation. </summary>
		public async Task  EndReadPacked() {
			await EndReadPacked(CancellationToken.None);
		}
		
		/// <summary> Finish a packed read operation. </summary>
		public async Task  EndReadPacked(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// Packed reads take no guard, as with packed writes.
				await obj.endReadPacked();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Waits for a previously started Write Message Operation to complete. </summary>
		public async Task  EndWriteMessage() {
			await EndWriteMessage(CancellationToken.None);
		}
		
		/// <summary> Waits for a previously started Write Message Operation to complete. </summary>
		public async Task  EndWriteMessage(CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// Ending a write has a guard separate from BeginWriteMessage. A begin and an end
				// can overlap, but two ends cannot.
				if (!disposed) { await EndWriteMessageGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.setCancellationToken(cancellationToken);
				await obj.endWriteMessage();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				if (acquired || disposed) obj.setCancellationToken(CancellationToken.None);
				// The guard is released after the token is cleared, for the same reason as in
				// BeginWriteMessage.
				if (!disposed && acquired) EndWriteMessageGuard.Release();
			}
		}


		/// <summary> Finish a previously-initiated packed write operation. </summary>
		public async Task  EndWritePacked() {
			await EndWritePacked(CancellationToken.None);
		}
		
		/// <summary> Finish a previously-initiated packed write operation. </summary>
		public async Task  EndWritePacked(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// This finishes a packed write begun with BeginWritePacked. The two calls are
				// expected to be paired by the caller.
				await obj.endWritePacked();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Checks the provided XPath. </summary>
		public async Task<bool>  HasXPath(string XPath) {
			return await HasXPath(XPath, CancellationToken.None);
		}
		
		/// <summary> Checks the provided XPath. </summary>
		public async Task<bool>  HasXPath(string XPath, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The result reports whether the path exists. HasXPath is distinct from TryXPath,
				// whose name and summary say it navigates to the element.
				return await obj.hasXPath(XPath);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Interrupt the current method. </summary>
		public async Task  Interrupt() {
			await Interrupt(CancellationToken.None);
		}
		
		/// <summary> Interrupt the current method. </summary>
		public async Task  Interrupt(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// Interrupt sets its own token on the shared inner object. If another operation is
				// running without a guard, that operation's stored token is replaced and then
				// cleared by this call.
				await obj.interrupt();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Post the encoded protocol message. </summary>
		public async Task  Post(string URL) {
			await Post(URL, CancellationToken.None);
		}
		
		/// <summary> Post the encoded protocol message. </summary>
		public async Task  Post(string URL, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The message built by the Write calls is posted to URL. Replies are then read
				// through the Read calls.
				await obj.post(URL);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the boolean value at the currently selected message XPath. </summary>
		public async Task<bool>  ReadBool() {
			return await ReadBool(CancellationToken.None);
		}
		
		/// <summary> Read the boolean value at the currently selected message XPath. </summary>
		public async Task<bool>  ReadBool(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// Each Read call acts on the element at the currently selected path. TryXPath or
				// ReadFieldNumber is expected to position it first.
				return await obj.readBool();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the byte value at the currently selected message XPath. </summary>
		public async Task<byte[]>  ReadBytes() {
			return await ReadBytes(CancellationToken.None);
		}
		
		/// <summary> Read the byte value at the currently selected message XPath. </summary>
		public async Task<byte[]>  ReadBytes(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readBytes();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the double value at the currently selected message XPath. </summary>
		public async Task<string> ReadDouble() {
			// Doubles are carried as strings in both directions, so the inner object controls the
			// text format and precision.
			return await ReadDouble(CancellationToken.None);
		}
		
		/// <summary> Read the double value at the currently selected message XPath. </summary>
		public async Task<string> ReadDouble(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readDouble();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the value for the next field number in the set incoming message. </summary>
		public async Task<int>  ReadFieldNumber() {
			return await ReadFieldNumber(CancellationToken.None);
		}
		
		/// <summary> Read the value for the next field number in the set incoming message. </summary>
		public async Task<int>  ReadFieldNumber(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// This advances to the next field in the incoming message. What happens at the end
				// of the message is decided by the inner object.
				return await obj.readFieldNumber();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the fixed 32-bit integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadFixed32() {
			return await ReadFixed32(CancellationToken.None);
		}
		
		/// <summary> Read the fixed 32-bit integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadFixed32(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readFixed32();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the fixed 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadFixed64() {
			return await ReadFixed64(CancellationToken.None);
		}
		
		/// <summary> Read the fixed 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadFixed64(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readFixed64();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the float value at the currently selected message XPath. </summary>
		public async Task<string> ReadFloat() {
			// Floats are passed as strings, like doubles.
			return await ReadFloat(CancellationToken.None);
		}
		
		/// <summary> Read the float value at the currently selected message XPath. </summary>
		public async Task<string> ReadFloat(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readFloat();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadInt32() {
			return await ReadInt32(CancellationToken.None);
		}
		
		/// <summary> Read the integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadInt32(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readInt32();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadInt64() {
			return await ReadInt64(CancellationToken.None);
		}
		
		/// <summary> Read the 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadInt64(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readInt64();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the signed 32-bit integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadSint32() {
			return await ReadSint32(CancellationToken.None);
		}
		
		/// <summary> Read the signed 32-bit integer value at the currently selected message XPath. </summary>
		public async Task<int>  ReadSint32(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The Sint readers and writers are separate from the Int32 and Int64 ones because
				// the protobuf sint types use zigzag encoding. For example, -1 is encoded as 1 and
				// 1 as 2, so small negative numbers stay short.
				return await obj.readSint32();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the signed 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadSint64() {
			return await ReadSint64(CancellationToken.None);
		}
		
		/// <summary> Read the signed 64-bit integer value at the currently selected message XPath. </summary>
		public async Task<long>  ReadSint64(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readSint64();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Skip the value at the current XPath. </summary>
		public async Task  ReadSkip() {
			await ReadSkip(CancellationToken.None);
		}
		
		/// <summary> Skip the value at the current XPath. </summary>
		public async Task  ReadSkip(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The value at the current path is passed over without being decoded.
				await obj.readSkip();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Read the character value at the currently selected message XPath. </summary>
		public async Task<string> ReadString() {
			return await ReadString(CancellationToken.None);
		}
		
		/// <summary> Read the character value at the currently selected message XPath. </summary>
		public async Task<string> ReadString(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				return await obj.readString();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Resets the state of the control. </summary>
		public async Task  Reset() {
			await Reset(CancellationToken.None);
		}
		
		/// <summary> Resets the state of the control. </summary>
		public async Task  Reset(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// Reset restores the inner object's state. The token set above applies to the
				// reset call itself.
				await obj.reset();
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Navigate to the element at the provided XPath. </summary>
		public async Task<bool>  TryXPath(string xpath) {
			return await TryXPath(xpath, CancellationToken.None);
		}
		
		/// <summary> Navigate to the element at the provided XPath. </summary>
		public async Task<bool>  TryXPath(string xpath, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The result reports whether navigation to xpath succeeded. A failed path gives
				// false here rather than an exception thrown from this method.
				return await obj.tryXPath(xpath);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a boolean parameter or field in an output protocol message. </summary>
		public async Task  WriteBool(bool value) {
			await WriteBool(value, CancellationToken.None);
		}
		
		/// <summary> Write a boolean parameter or field in an output protocol message. </summary>
		public async Task  WriteBool(bool value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The bool is written in the protobuf wire format as a varint of 0 or 1.
				await obj.writeBool(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Sets the byte or binary string value in a message XPath. </summary>
		public async Task  WriteBytes(byte[] value) {
			await WriteBytes(value, CancellationToken.None);
		}
		
		/// <summary> Sets the byte or binary string value in a message XPath. </summary>
		public async Task  WriteBytes(byte[] value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The byte array is passed to the inner object as given. How null or empty arrays
				// are handled is decided there.
				await obj.writeBytes(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a double parameter or field in an output protocol message XPath. </summary>
		public async Task  WriteDouble(string value) {
			await WriteDouble(value, CancellationToken.None);
		}
		
		/// <summary> Write a double parameter or field in an output protocol message XPath. </summary>
		public async Task  WriteDouble(string value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.writeDouble(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a field number to the body of the message. </summary>
		public async Task  WriteFieldNumber(int value) {
			await WriteFieldNumber(value, CancellationToken.None);
		}
		
		/// <summary> Write a field number to the body of the message. </summary>
		public async Task  WriteFieldNumber(int value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// The field number is written before the value that follows it. For example, field
				// 1 with a varint value gives the tag (1 << 3) | 0 = 8.
				await obj.writeFieldNumber(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a fixed 32 integer value in an output protocol message XPath. </summary>
		public async Task  WriteFixed32(int value) {
			await WriteFixed32(value, CancellationToken.None);
		}
		
		/// <summary> Write a fixed 32 integer value in an output protocol message XPath. </summary>
		public async Task  WriteFixed32(int value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// fixed32 always takes four bytes on the wire, whatever the value, unlike the
				// varint used by WriteInt32.
				await obj.writeFixed32(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a fixed 64-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteFixed64(long value) {
			await WriteFixed64(value, CancellationToken.None);
		}
		
		/// <summary> Write a fixed 64-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteFixed64(long value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// fixed64 always takes eight bytes on the wire.
				await obj.writeFixed64(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a float parameter or field in an output protocol message. </summary>
		public async Task  WriteFloat(string value) {
			await WriteFloat(value, CancellationToken.None);
		}
		
		/// <summary> Write a float parameter or field in an output protocol message. </summary>
		public async Task  WriteFloat(string value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.writeFloat(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Sets the integer value in a message XPath. </summary>
		public async Task  WriteInt32(int value) {
			await WriteInt32(value, CancellationToken.None);
		}
		
		/// <summary> Sets the integer value in a message XPath. </summary>
		public async Task  WriteInt32(int value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// int32 is written as a varint. A negative value is sign-extended to ten bytes on
				// the wire, which is why WriteSint32 exists.
				await obj.writeInt32(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Sets the 64-bit integer value in a message XPath. </summary>
		public async Task  WriteInt64(long value) {
			await WriteInt64(value, CancellationToken.None);
		}
		
		/// <summary> Sets the 64-bit integer value in a message XPath. </summary>
		public async Task  WriteInt64(long value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.writeInt64(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a signed 32-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteSint32(int value) {
			await WriteSint32(value, CancellationToken.None);
		}
		
		/// <summary> Write a signed 32-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteSint32(int value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				// This uses zigzag encoding. For example, -2 is written as 3, which fits in one
				// byte.
				await obj.writeSint32(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Write a signed 64-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteSint64(long value) {
			await WriteSint64(value, CancellationToken.None);
		}
		
		/// <summary> Write a signed 64-bit integer value in an output protocol message XPath. </summary>
		public async Task  WriteSint64(long value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.writeSint64(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

		/// <summary> Writes a character value in an output protocol message XPath. </summary>
		public async Task  WriteString(string value) {
			await WriteString(value, CancellationToken.None);
		}
		
		/// <summary> Writes a character value in an output protocol message XPath. </summary>
		public async Task  WriteString(string value, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				obj.setCancellationToken(cancellationToken);
				await obj.writeString(value);
			} catch (norviNor.Xal ex) {
					CheckCancelException(ex);
					throw new BribeNexGrpcException(ex);
			} finally {
				obj.setCancellationToken(CancellationToken.None);
			}
		}

	}
}
