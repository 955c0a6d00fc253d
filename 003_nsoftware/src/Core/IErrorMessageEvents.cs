// Written from its callers (absent from the first commit): the event sink Core.SamlMessageWriter reports to
// (SAMLWriter implements it).
using System;

namespace Core
{
	public interface IErrorMessageEvents
	{
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}
}
