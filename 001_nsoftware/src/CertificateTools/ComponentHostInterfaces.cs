namespace CertificateTools {
	// Absent from the shipped files; written from the components that declare them (UDP, ICMP,
	// TCPClient). No engine calls a member through them, so they carry none.
	internal interface IComponentHost { }

	internal interface IRuntimeHost { }

	internal interface ITcpClientService { }
}
