using IRP.Common.Enumerator;

// Absent from the first commit: the failures the IRP client raises, written from their callers in 002.
namespace IRP.Common.CustomException
{
	/// <summary>A request the server answered with a failure status.</summary>
	public class IrpException : Exception
	{
		public ResponseStatus Status { get; }

		/// <summary>The server's own text of the failure.</summary>
		public string OriginalMessage { get; }

		public IrpException(ResponseStatus status, string originalMessage)
			: base($"IRP request failed: {status}. {originalMessage}")
		{
			Status = status;
			OriginalMessage = originalMessage;
		}
	}

	/// <summary>The object asked for does not exist on the server.</summary>
	public class ObjectNotFoundException : IrpException
	{
		public ObjectNotFoundException(string originalMessage) : base(ResponseStatus.REQUEST_FAILURE, originalMessage) { }
	}
}
