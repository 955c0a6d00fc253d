/*
 * Declares transport and disposal interfaces and a trace-destination enum.
 */
namespace SBBaseClasses
{
	using System;
	using SBUtils;
	using SBTypes;

	public interface IElTransport
	{
		void Open();
		void DataAvailable();
		void Close(Boolean Silent);
		Boolean GetActive();
	}

	public interface  IElDisposalTarget
	{
		void Destroy();
	}

    /// <summary>
    /// Redeclares Destroy, hiding the inherited one; a class with a single public Destroy method
    /// satisfies both interfaces.
    /// </summary>
    public interface IElDisposalTargetEx : IElDisposalTarget
    {
        void Destroy();
        void DestroyUnmanaged();
    }
    
    
    public enum TSBTraceDestination
    {
		tdDefault = 0,
		tdDebug = 1,
		tdTrace = 2,
		tdStdErr = 3,
		tdStdOut = 4,
		tdFile = 5,
		tdNone = 6
    }
}
