/*
 * Lists workbook calculation modes from Unknown = 0 to FullCalculationOnLoad = 4.
 */
using System.Security;
using SBOffice;
using SBOfficeCommon;
using SBUtils;

namespace SBOffice
{
    public enum TSBOfficeWorkbookCalculationMode : int
    {
        Unknown,
        Manual,
        Auto,
        AutoNoTable,
        FullCalculationOnLoad,
    }

}
