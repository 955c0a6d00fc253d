using System.Security;
using SBBinaryWriter;
using SBOffice;
using SBOfficeBinary;
using SBOfficeCommon;
using SBOfficeDecompressor;
using SBOfficeDrawingBinary;
using SBOfficeFile;
using SBOfficeOpenDocument;
using SBOfficeOpenXML;
using SBOfficeOpenXPS;
using SBOfficeStorage;
using SBUtils;
using SBUtils_10;

namespace SBOffice
{
    /// <summary>
    /// Unknown is 0, so an unset value does not claim any calculation mode.
    /// </summary>
    public enum TSBOfficeWorkbookCalculationMode : int
    {
        Unknown,
        Manual,
        Auto,
        AutoNoTable,
        FullCalculationOnLoad,
    }

}
