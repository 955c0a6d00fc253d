/*
 * Wraps the inherited charset conversion so that failures become a false result, and adds an
 * overload that turns a byte array into a string. The byte overload returns early for empty input
 * or matching charset names. Otherwise it wraps Source in an input MIME stream and runs the stream
 * overload into a wide-string stream. It reads Dest from that stream before both streams are
 * freed.
 */
using System;
using System.Text;
using SBUtils;
using SBMIMEStream;

using SBChSConv;
using SBChSConvBase;
using SBStrUtils;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBMIME
{


////////////////////////////////////////////////////////////////////
// TElConverter
//
public class TElConverter : TPlConverter 
{
    public bool Convert(System.IO.Stream Source, System.IO.Stream Dest, short Options = 0, int MaxChars = 0)
    {
        bool Result;
        try
        {
            base.Convert(Source, Dest, Options, MaxChars);
            Result = true;
        }
        catch (Exception E)
        {
            // DefaultExceptionHandler decides the outcome: when it returns true the original
            // exception is rethrown unchanged, otherwise the failure is reported as false.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
            {
                throw;
            }

            Result = false;
        }

        return Result;
    }

    public bool Convert(byte[] Source, ref string Dest, short Options = 0)
    {
        bool Result;
        TAnsiStringMIMEStream AnsiStream;
        TWideStringMIMEStream WideStream;

        if ((Source != null ? Source.Length : 0) == 0)
        {
            Dest = "";
            Result = true;
            return Result;
        }

        // When the source and destination charset names compare equal, no stream conversion runs
        // and Dest is built from Source by AnsiStringToByteWideString.
        if (SBStrUtils.__Global.CompareText(this.SrcCharsetName, this.DstCharsetName) == 0)
        {
            Dest = SBStrUtils.__Global.AnsiStringToByteWideString(Source);
            Result = true;
            return Result;
        }

        WideStream = null;

        AnsiStream = new TAnsiStringMIMEStream(Source);
        try
        {
            // The capacity is twice the input byte count, so 10 input bytes give 20.
            WideStream = new TWideStringMIMEStream((long)((Source != null ? Source.Length : 0) * 2));
            Result = this.Convert(AnsiStream, WideStream);
            Dest = WideStream.WideData;
        }
        finally
        {
            object Temp = WideStream;
            FreeAndNil(ref Temp);
            WideStream = (TWideStringMIMEStream)Temp;
            Temp = AnsiStream;
            FreeAndNil(ref Temp);
            AnsiStream = (TAnsiStringMIMEStream)Temp;
        }

        return Result;
    }

    public TElConverter() : base()
    {
    }

    public TElConverter(string SrcCharset, string DstCharset) : base(SrcCharset, DstCharset)
    {
    }

    public TElConverter(IPlCharset SrcCharset, IPlCharset DstCharset) : base(SrcCharset, DstCharset)
    {
    }
} // TElConverter

} // namespace SBMIME
