// Written from their callers (absent from the first commit): the event sinks the SOAP signer/verifier
// engines cast their listener to (only the members called), and the host marker the verifier engine checks its
// input for.
using System;

namespace Core
{
	public interface IMessageEvents2
	{
		void FireMessageLoaded(bool[] Cancel);
		void FireResolveReference(int Index, string Uri);
		void FireReferenceValidated(int Index, string Id, string Uri, string RefType, bool Valid);
	}

	public interface IFormatEvents
	{
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireFormatText(string[] Text, int TextType, int Level, string Path);
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}

	// Carried by a component that hosts an engine and receives its events.
	public interface HostHandle
	{
	}
}
