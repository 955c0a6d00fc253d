/*
 * Declares an internal contract for a line-based protocol session. It sets a tuple of bytes,
 * queues buffers, sends commands and reads responses, reports values, and runs session steps. The
 * session steps are connect, disconnect, reset, authenticate, receive and get response.
 */
namespace nsoftware.core {
	internal interface IProtocolSink {

		void SetTuple(byte[] ptrTuple);
		void Queue( nsoftware.core.j2cs.ipw50v qBuf);
		/// <summary>
		/// resBuf and resCode are separate outputs for the response text and its code, and
		/// resIsMult tells whether the response spans several lines.
		/// </summary>
		void SendCommand( nsoftware.core.j2cs.ipw50v cmdBuf,  nsoftware.core.j2cs.ipw50v resBuf,  nsoftware.core.j2cs.ipw50v resCode, bool resIsMult);
		void ReadResponse( nsoftware.core.j2cs.ipw50v resBuf);
		void ReportValue(int prop,  nsoftware.core.j2cs.ipw50v val);

		/// <summary>
		/// From here on, every session method takes a sync value first, so any implementation
		/// handles them with the same leading argument.
		/// </summary>
		void ReadElements( nsoftware.core.j2cs.ipw50v sync,  nsoftware.core.j2cs.ipw50v[] element);
		void Connect( nsoftware.core.j2cs.ipw50v sync);
		void Disconnect( nsoftware.core.j2cs.ipw50v sync);
		void Reset( nsoftware.core.j2cs.ipw50v sync);
		void Authenticate( nsoftware.core.j2cs.ipw50v sync,  nsoftware.core.j2cs.ipw50v password);
		/// <summary>
		/// readLine chooses line-oriented reading. Received data and the response go to separate
		/// buffers.
		/// </summary>
		void Receive( nsoftware.core.j2cs.ipw50v sync,  nsoftware.core.j2cs.ipw50v rxBuf,  nsoftware.core.j2cs.ipw50v resBuf, bool readLine);
		void GetResponse( nsoftware.core.j2cs.ipw50v sync,  nsoftware.core.j2cs.ipw50v resBuf);
	}
}
