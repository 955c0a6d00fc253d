/*
 * Orders the logger levels from glmNone = 0 up to glmDebug = 4.
 */
using System.Security;
using SBLogger;
using SBUtils;

namespace SBLogger
{
    public enum TSBGlobalLoggerLevel : int
    {
        glmNone,
        glmError,
        glmWarning,
        glmInfo,
        glmDebug,
    }

}
