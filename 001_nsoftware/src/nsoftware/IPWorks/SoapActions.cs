/*
 * Lists the SOAP actions as members numbered 0 to 5, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum SoapActions {
		soapIdle = 0,
		soapSendRequest = 1,
		soapReset = 2,
		soapBuildPacket = 3,
		soapSendPacket = 4,
		soapEvalPacket = 5
	}

}
