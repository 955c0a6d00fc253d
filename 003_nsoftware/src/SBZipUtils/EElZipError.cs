using System;

namespace SBZipUtils
{
    /// <summary>The zip units' error classes (absent from the first commit, written from their callers).</summary>
    public class EElZipError : SBArcBase.EElArcError
    {
        public EElZipError(string AMessage) : base(AMessage) { }
        public EElZipError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
    }

    /// <summary>An error after which the archive can not be read on.</summary>
    public class EElZipFatalError : EElZipError
    {
        public EElZipFatalError(string AMessage) : base(AMessage) { }
        public EElZipFatalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
    }

    public class EElZipOperationCancelledError : EElZipError
    {
        public EElZipOperationCancelledError(string AMessage) : base(AMessage) { }
        public EElZipOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
    }
}
