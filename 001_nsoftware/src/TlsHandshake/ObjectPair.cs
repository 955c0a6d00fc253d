namespace TlsHandshake {
	// Absent engine of the asynchronous ICMP component, written from its caller: the raw ICMP socket
	// (RawPingSocket), which relays DataIn and Error to the component's IEventSink.
	internal class ObjectPair : RawPingSocket {
		internal ObjectPair(object events, object owner) : base(events, owner) { }

		// A failure inside an event handler is thrown to the code that raised the event.
		public void ThrowEventError(MailException error) { throw error; }
	}

	// Absent marker interface of the asynchronous components that host an engine (as CertificateTools.IComponentHost).
	internal interface IComponentHost { }
}
