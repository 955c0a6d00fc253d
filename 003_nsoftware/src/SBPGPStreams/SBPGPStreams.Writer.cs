using System.IO;

namespace SBPGPStreams
{
	/// <summary>Asks for the passphrase of a secret key; Cancel stops the operation.</summary>
	public delegate void TSBPGPKeyPassphraseEvent(object Sender, SBPGPKeys.TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel);

	/// <summary>Progress of an operation; Cancel stops it.</summary>
	public delegate void TSBPGPProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);

	/// <summary>Result of a signature check.</summary>
	public enum TSBPGPSignatureValidity
	{
		svValid,
		svCorrupted,
		svUnknownAlgorithm,
		svNoKey,
		svUnknown
	}

	/// <summary>Asks the owner for a temporary stream; Handled tells that Stream was set.</summary>
	public delegate void TSBPGPTemporaryStreamEvent(object Sender, ref Stream Stream, ref bool Handled);
}
