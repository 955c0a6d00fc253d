/*
 * Declares an internal contract for socket traffic. It covers receive and send on an untyped
 * socket id with an address, value reports and synchronization.
 */
namespace nsoftware.core {
	internal interface ISocketSink {

		/// <summary>
		/// rbufSize gives the receive buffer size, and connectFlags carries connection options as
		/// an int.
		/// </summary>
		void Receive(object socketid,  nsoftware.core.j2cs.ipw50v rbuf,  nsoftware.core.j2cs.ipw50v address, int rbufSize, int connectFlags);
		/// <summary>
		/// last marks the final buffer of a send.
		/// </summary>
		void Send(object socketid,  nsoftware.core.j2cs.ipw50v buffer,  nsoftware.core.j2cs.ipw50v address, bool last);

		/// <summary>
		/// The first parameter is named op here, but the types match every other ReportValue, so
		/// one method still satisfies all of them.
		/// </summary>
		void ReportValue(int op,  nsoftware.core.j2cs.ipw50v val);
		void Synchronize( nsoftware.core.j2cs.ipw50v sync);
	}
}
