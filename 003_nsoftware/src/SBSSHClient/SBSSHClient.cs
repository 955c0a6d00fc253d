/*
 * Client states put Received (1) before Sent (2), the reverse of TSSHServerState.
 */
namespace SBSSHClient {
public enum TSBSSHCertAuthMode {
	camAuto,
	camStandard,
	camTectia,
	camRawPublicKey
}

public enum TSSHClientState {
	csBefore,
	csIdentificationLineReceived,
	csIdentificationLineSent
}
}
