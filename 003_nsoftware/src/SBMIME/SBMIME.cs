/*
 * Defines the MIME layer's enums for body position, transfer and header encodings, lexer tokens,
 * message priority and parser states. It also defines the stages reported while assembling and
 * parsing.
 */
using SBMIME;
using SBStringList;
using SBUtils;

namespace SBMIME
{
    public enum TElBodyPos : int
    {
        bpBegin,
        bpEnd,
    }

    
    /// <summary>
    /// deBase64 = 2 and deQuotedPrintable = 3 share their ints with heBase64 and heQuotedPrintable,
    /// but the zero members differ.
    /// </summary>
    public enum TElDataEnc : int
    {
        de7Bit,
        de8Bit,
        deBase64,
        deQuotedPrintable,
    }

    
    public enum TElHeaderEncoding : int
    {
        heAutoDetect,
        he8bit,
        heBase64,
        heQuotedPrintable,
    }

    
    public enum TElLexToken : int
    {
        ltChar,
        ltCRLF,
        ltTabOrSpace,
        ltSpecials,
        ltEos,
    }

    
    /// <summary>
    /// mpNormal = 2 is the midpoint of five members, yet default(TElMIMEMessagePriority) is
    /// mpLowest, not mpNormal.
    /// </summary>
    public enum TElMIMEMessagePriority : int
    {
        mpLowest,
        mpLow,
        mpNormal,
        mpHigh,
        mpHighest,
    }

    
    public enum TElOnAssembleState : int
    {
        astBefore,
        astAfter,
        astHeaderBefore,
        astHeaderAfter,
        astAddressFieldBefore,
        astAddressFieldItem,
        astAddressFieldAfter,
        astHeaderFieldsBefore,
        astHeaderFieldItem,
        astHeaderFieldsAfter,
        astBodyBefore,
        astBodyAfter,
        astBodyAfterFirstBoundary,
        astBodyPartBefore,
        astBodyPartAfter,
    }

    
    /// <summary>
    /// This enum matches TElOnAssembleState member for member from 0 to 14. It adds pstDecode = 15,
    /// which is the only value with no assemble counterpart.
    /// </summary>
    public enum TElOnParseState : int
    {
        pstBefore,
        pstAfter,
        pstHeaderBefore,
        pstHeaderAfter,
        pstAddressFieldBefore,
        pstAddressFieldItem,
        pstAddressFieldAfter,
        pstHeaderFieldsBefore,
        pstHeaderFieldItem,
        pstHeaderFieldsAfter,
        pstBodyBefore,
        pstBodyAfter,
        pstBodyAfterFirstBoundary,
        pstBodyPartBefore,
        pstBodyPartAfter,
        pstDecode,
    }

    
    /// <summary>
    /// There are eleven states, from psMain = 0 to psEnd = 10.
    /// </summary>
    public enum TElParseState : int
    {
        psMain,
        psFieldName,
        psFieldValue,
        psComment,
        psQuotedString,
        psParamName,
        psParamValue,
        psGroup,
        psNameAddr,
        psEncodedWord,
        psEnd,
    }

}
