/*
 * Declares the shared Office types: a document-format enum, document-type enums for binary,
 * OpenXML and OpenDocument files, a major/minor version pair, and stream and progress callbacks. A
 * static __Global class then re-exports many enum members as unqualified constants. Several member
 * names recur across the enums with different int values, so the enum a constant is bound to
 * decides its value.
 */
using System.IO;
using SBOfficeCommon;
using SBSHA;
using SBSHA3;
using SBUtils;

namespace SBOfficeCommon
{
    /// <summary>
    /// Spreadsheet is 2 here, but 3 in TSBOfficeOpenXMLDocumentType and 5 in
    /// TSBOpenOfficeDocumentType, so casting between these enums through int mixes up kinds.
    /// </summary>
    public enum TSBOfficeBinaryDocumentType : int
    {
        Unknown,
        Document,
        Spreadsheet,
        Presentation,
    }

    
    public delegate void TSBOfficeCloseTemporaryStreamEvent(object Sender, Stream Stream);

    /// <summary>
    /// The values run from Unknown = 0 to OpenDocument = 4, and default(TSBOfficeDocumentFormat) is
    /// Unknown.
    /// </summary>
    public enum TSBOfficeDocumentFormat : int
    {
        Unknown,
        Binary,
        OpenXML,
        OpenXPS,
        OpenDocument,
    }

    
    /// <summary>
    /// There are eleven kinds, from Unknown = 0 to PresentationAddIn = 10. Document = 1 equals the
    /// binary Document value, but Spreadsheet and Presentation do not.
    /// </summary>
    public enum TSBOfficeOpenXMLDocumentType : int
    {
        Unknown,
        Document,
        DocumentTemplate,
        Spreadsheet,
        SpreadsheetTemplate,
        SpreadsheetBinary,
        SpreadsheetAddIn,
        Presentation,
        PresentationTemplate,
        PresentationSlideshow,
        PresentationAddIn,
    }

    
    /// <summary>
    /// Percent is an int passed by value, and Cancel is ref so the handler can set it.
    /// </summary>
    public delegate void TSBOfficeProgressEvent(object Sender, int Percent, ref bool Cancel);

    /// <summary>
    /// Holds two ushort fields, each limited to the range 0 through 65535.
    /// </summary>
    public struct TSBOfficeVersion
    {
        public ushort Major;
        public ushort Minor;
    }

    /// <summary>
    /// There are eighteen members, from Unknown = 0 to Database = 17.
    /// </summary>
    public enum TSBOpenOfficeDocumentType : int
    {
        Unknown,
        Text,
        TextTemplate,
        TextMaster,
        TextWeb,
        Spreadsheet,
        SpreadsheetTemplate,
        Drawing,
        DrawingTemplate,
        Presentation,
        PresentationTemplate,
        Chart,
        ChartTemplate,
        Image,
        ImageTemplate,
        Formula,
        FormulaTemplate,
        Database,
    }

    /// <summary>
    /// Each constant is typed as its source enum, so it compares without a cast only against that
    /// enum.
    /// </summary>
    public static class __Global
    {
        /// <summary>
        /// Unknown is bound to the format enum, so the Unknown members of the three document-type
        /// enums have no alias here.
        /// </summary>
        public const SBOfficeCommon.TSBOfficeDocumentFormat Unknown = TSBOfficeDocumentFormat.Unknown;
        public const SBOfficeCommon.TSBOfficeDocumentFormat Binary = TSBOfficeDocumentFormat.Binary;
        public const SBOfficeCommon.TSBOfficeDocumentFormat OpenXML = TSBOfficeDocumentFormat.OpenXML;
        public const SBOfficeCommon.TSBOfficeDocumentFormat OpenXPS = TSBOfficeDocumentFormat.OpenXPS;
        public const SBOfficeCommon.TSBOfficeDocumentFormat OpenDocument = TSBOfficeDocumentFormat.OpenDocument;
        /// <summary>
        /// Document, Spreadsheet and Presentation resolve to the binary type enum, so
        /// __Global.Spreadsheet is 2, not the OpenXML value 3 or the OpenDocument value 5.
        /// </summary>
        public const SBOfficeCommon.TSBOfficeBinaryDocumentType Document = TSBOfficeBinaryDocumentType.Document;
        public const SBOfficeCommon.TSBOfficeBinaryDocumentType Spreadsheet = TSBOfficeBinaryDocumentType.Spreadsheet;
        public const SBOfficeCommon.TSBOfficeBinaryDocumentType Presentation = TSBOfficeBinaryDocumentType.Presentation;
        /// <summary>
        /// Only OpenXML members whose names are not already taken get aliases. Its Document,
        /// Spreadsheet and Presentation are reachable only through the enum.
        /// </summary>
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType DocumentTemplate = TSBOfficeOpenXMLDocumentType.DocumentTemplate;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType SpreadsheetTemplate = TSBOfficeOpenXMLDocumentType.SpreadsheetTemplate;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType SpreadsheetBinary = TSBOfficeOpenXMLDocumentType.SpreadsheetBinary;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType SpreadsheetAddIn = TSBOfficeOpenXMLDocumentType.SpreadsheetAddIn;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType PresentationTemplate = TSBOfficeOpenXMLDocumentType.PresentationTemplate;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType PresentationSlideshow = TSBOfficeOpenXMLDocumentType.PresentationSlideshow;
        public const SBOfficeCommon.TSBOfficeOpenXMLDocumentType PresentationAddIn = TSBOfficeOpenXMLDocumentType.PresentationAddIn;
        /// <summary>
        /// Only OpenDocument names not already used above are aliased. Spreadsheet,
        /// SpreadsheetTemplate, Presentation and PresentationTemplate are absent because earlier
        /// constants already use those names.
        /// </summary>
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Text = TSBOpenOfficeDocumentType.Text;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType TextTemplate = TSBOpenOfficeDocumentType.TextTemplate;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType TextMaster = TSBOpenOfficeDocumentType.TextMaster;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType TextWeb = TSBOpenOfficeDocumentType.TextWeb;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Drawing = TSBOpenOfficeDocumentType.Drawing;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType DrawingTemplate = TSBOpenOfficeDocumentType.DrawingTemplate;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Chart = TSBOpenOfficeDocumentType.Chart;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType ChartTemplate = TSBOpenOfficeDocumentType.ChartTemplate;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Image = TSBOpenOfficeDocumentType.Image;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType ImageTemplate = TSBOpenOfficeDocumentType.ImageTemplate;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Formula = TSBOpenOfficeDocumentType.Formula;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType FormulaTemplate = TSBOpenOfficeDocumentType.FormulaTemplate;
        public const SBOfficeCommon.TSBOpenOfficeDocumentType Database = TSBOpenOfficeDocumentType.Database;

    }
    
}
