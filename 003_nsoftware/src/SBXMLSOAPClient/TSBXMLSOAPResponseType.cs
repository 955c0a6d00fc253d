/*
 * Four response kinds; None is 0, so it is the default value.
 */
namespace SBXMLSOAPClient {
public enum TSBXMLSOAPResponseType : int {
	None = 0,
	Stream = 1,
	XMLDocument = 2,
	SOAPMessage = 3,
}

}
