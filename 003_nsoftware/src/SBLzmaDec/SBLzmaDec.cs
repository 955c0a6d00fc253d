/*
 * Declares the decoder's enums for dummy results, local procedure tags, finish mode and status,
 * each starting at 0.
 */
using SBLzmaDec;

namespace SBLzmaDec
{
    public enum ELzmaDummy : int
    {
        DUMMY_ERROR,
        DUMMY_LIT,
        DUMMY_MATCH,
        DUMMY_REP,
    }

    
    public enum TSBLocalProc : int
    {
        noproc,
        proc10,
        proc11,
        proc12,
        proc13,
    }

    
    public enum TSBLzmaFinishMode : int
    {
        LZMA_FINISH_ANY,
        LZMA_FINISH_END,
    }

    
    /// <summary>
    /// There are five statuses, and LZMA_STATUS_NOT_SPECIFIED = 0 is what an unassigned field of
    /// this type holds.
    /// </summary>
    public enum TSBLzmaStatus : int
    {
        LZMA_STATUS_NOT_SPECIFIED,
        LZMA_STATUS_FINISHED_WITH_MARK,
        LZMA_STATUS_NOT_FINISHED,
        LZMA_STATUS_NEEDS_MORE_INPUT,
        LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK,
    }

}
