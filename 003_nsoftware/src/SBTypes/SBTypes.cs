/*
 * Holds helpers shared by the other namespaces. __Global re-exports enum members as constants,
 * which the Unit classes reach by simple name because they inherit from it. ByRefParam<T> boxes a
 * value in a heap object so that caller and callee share one writable slot.
 * ArrayByRefParameterPattern tags parameters or return values with a ByRefParamPattern.
 */
using System;

namespace SBTypes
{


	/// <summary>
	/// Each constant copies one enum member, so code in a derived class can write hrClient instead
	/// of TSBHostRole.hrClient. A new enum member is only usable that way once a matching line is
	/// added here.
	/// </summary>
	public class __Global
	{
		public const TSBHostRole hrNone = TSBHostRole.hrNone;
		public const TSBHostRole hrServer = TSBHostRole.hrServer;
		public const TSBHostRole hrClient = TSBHostRole.hrClient;
		public const TSBHostRole hrBoth = TSBHostRole.hrBoth;
		public const TSBFileTransferMode ftmOverwrite = TSBFileTransferMode.ftmOverwrite;
		public const TSBFileTransferMode ftmSkip = TSBFileTransferMode.ftmSkip;
		public const TSBFileTransferMode ftmAppendToEnd = TSBFileTransferMode.ftmAppendToEnd;
		public const TSBFileTransferMode ftmResume = TSBFileTransferMode.ftmResume;
		public const TSBFileTransferMode ftmOverwriteIfDiffSize = TSBFileTransferMode.ftmOverwriteIfDiffSize;
		public const TSBFileTransferMode ftmSaveWithNewName = TSBFileTransferMode.ftmSaveWithNewName;
		public const TSBFileTransferMode ftmRenameExistingTarget = TSBFileTransferMode.ftmRenameExistingTarget;
		public const TSBFileCopyMode fcmCopy = TSBFileCopyMode.fcmCopy;
		public const TSBFileCopyMode fcmCopyAndDeleteImmediate = TSBFileCopyMode.fcmCopyAndDeleteImmediate;
		public const TSBFileCopyMode fcmCopyAndDeleteOnCompletion = TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
		public const TSBParamQuoteMode pqmNone = TSBParamQuoteMode.pqmNone;
		public const TSBParamQuoteMode pqmWithSpace = TSBParamQuoteMode.pqmWithSpace;
		public const TSBParamQuoteMode pqmAll = TSBParamQuoteMode.pqmAll;
		public const TSBEOLMarker emCRLF = TSBEOLMarker.emCRLF;
		public const TSBEOLMarker emCR = TSBEOLMarker.emCR;
		public const TSBEOLMarker emLF = TSBEOLMarker.emLF;
		public const TSBEOLMarker emNone = TSBEOLMarker.emNone;
		public const TSBCaseConversion sccNone = TSBCaseConversion.sccNone;
		public const TSBCaseConversion sccLower = TSBCaseConversion.sccLower;
		public const TSBCaseConversion sccUpper = TSBCaseConversion.sccUpper;
		public const TSBOperationErrorHandling oehTryAllItems = TSBOperationErrorHandling.oehTryAllItems;
		public const TSBOperationErrorHandling oehStopOnFailure = TSBOperationErrorHandling.oehStopOnFailure;
		public const TSBOperationErrorHandling oehIgnoreErrors = TSBOperationErrorHandling.oehIgnoreErrors;
		public const ConversionResult conversionOK = ConversionResult.conversionOK;
		public const ConversionResult sourceExhausted = ConversionResult.sourceExhausted;
		public const ConversionResult targetExhausted = ConversionResult.targetExhausted;
		public const ConversionResult sourceIllegal = ConversionResult.sourceIllegal;
		public const ByRefParamPattern Reference = ByRefParamPattern.Reference;
		public const ByRefParamPattern Copy_ = ByRefParamPattern.Copy_;
		public const ByRefParamPattern Invariable = ByRefParamPattern.Invariable;
		public const ConversionFlags strictConversion = ConversionFlags.strictConversion;
		public const ConversionFlags lenientConversion = ConversionFlags.lenientConversion;
		public const int MaxArrSize = 0x2FFFFFFF;
	}

	public class Unit : __Global
	{
	}

    #region ByRefParam

    /// <summary>
    /// Because it is a reference type, every holder of the same instance sees each write to Value,
    /// which a plain value-type argument would not give.
    /// </summary>
    public class ByRefParam<T>
    {
        /// <summary>
        /// Public field backing the Value property, so both read and write the same storage.
        /// </summary>
        public T m_Value;
        public ByRefParam(T ParValue)
        {
            m_Value = default(T);
            Value = ParValue;
        }

        /// <summary>
        /// Wraps a plain T in a new holder, and the caller's own variable is never updated. For
        /// example, passing an int 5 where a ByRefParam&lt;int&gt; is expected creates a holder
        /// with Value 5; a callee that sets Value to 7 leaves the caller's int at 5.
        /// </summary>
        public static implicit operator ByRefParam<T>(T Value)
        {
            ByRefParam<T> res = new ByRefParam<T>(Value);
            return res;
        }

        public override string ToString()
        {
            // A null value of a reference or nullable type prints "null" instead of throwing; for
            // non-nullable value types the null test is always false.
            return m_Value == null ? "null" : m_Value.ToString();
        }

        public T Value { get { return m_Value; } set { m_Value = value; } }
    }

    #endregion
    #region ArrayByRefParameterPattern

    /// <summary>
    /// Usable only on parameters and return values; the pattern is fixed when the attribute is
    /// constructed and is read through Pattern alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ArrayByRefParameterPattern : Attribute
    {
        protected internal ByRefParamPattern FPattern;
        public ArrayByRefParameterPattern(ByRefParamPattern ParameterPattern)
        {
            FPattern = ParameterPattern;
        }

        public ByRefParamPattern Pattern { get { return FPattern; } }
    }

    #endregion
}
