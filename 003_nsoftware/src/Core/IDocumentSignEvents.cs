/*
 * Extends the reference-validation callbacks with the ones a signing step raises: external
 * signing, formatting of text and elements, and timestamp requests. Each array parameter, such as
 * SignedData, Text or TimestampResponse, is a slot the implementer can fill for the caller.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IDocumentSignEvents : IReferenceValidationEvents {
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireFormatText(string[] Text, int TextType, int Level, string Path);
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
