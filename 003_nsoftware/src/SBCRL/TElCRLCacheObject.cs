/*
 * Holds one cached CRL together with a reference count and the result code, error code and message
 * recorded for it. The fields are internal, so code in the same assembly fills them in, while the
 * public properties only read them.
 */
using SBBaseClasses;
using SBX509;
using SBConstants;
using SBUtils;
using SBEncoding;
using SBASN1;
using SBCRL;
using SBRDN;
using SBStrUtils;
using SBMath;
using SysCollGen = System.Collections.Generic;

namespace SBCRL
{
    // Cached CRL data
    internal class TElCRLCacheObject
    {
        internal TElAbstractCRL CrlInstance;

        /// <summary>
        /// Starts at zero, and nothing in this class changes it.
        /// </summary>
        internal int FRefCount;

        internal int FResultCode;

        internal int FErrorCode;

        internal string FErrorMessage;
        public TElCRLCacheObject()
        {
            CrlInstance = null;
            FRefCount = 0;
            FResultCode = 0;
            FErrorCode = 0;
            FErrorMessage = "";
        }

        public TElAbstractCRL CRL
        {
            get { return CrlInstance; }
        }

        public int RefCount
        {
            get { return FRefCount; }
        }

        public int ResultCode
        {
            get { return FResultCode; }
        }

        public int ErrorCode
        {
            get { return FErrorCode; }
        }

        public string ErrorMessage
        {
            get { return FErrorMessage; }
        }
    }
}
// namespace SBCRL
