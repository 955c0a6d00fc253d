using VPc = AeadCipher.CloneableBase;
namespace norviNor {
using System;

/// <summary>
/// Holds three long values and six strings that are set only by the constructors and read through
/// getters, so an instance does not change once it is built.
/// </summary>
internal sealed class Record : VPc
{
    private long number1;
    private String text1;
    private String text2;
    private String text3;
    private String text4;
    private String text5;
    private long number2;
    private long number3;
    private String text6;


    /// <summary>
    /// Stores each argument as given, with no checks, so a null string passes straight through to
    /// its getter.
    /// </summary>
    public Record(long firstNumber, String firstText, String secondText, String thirdText, String fourthText, String fifthText, long secondNumber, long thirdNumber, String sixthText)
    {
        number1 = firstNumber;
        text1 = firstText;
        text2 = secondText;
        text3 = thirdText;
        text4 = fourthText;
        text5 = fifthText;
        number2 = secondNumber;
        number3 = thirdNumber;
        text6 = sixthText;
    }

    /// <summary>
    /// Builds a blank record with zeros and empty strings rather than nulls, so its getters return
    /// no null.
    /// </summary>
    public Record ()
    {
        number1 = 0;
        text1 = "";
        text2 = "";
        text3 = "";
        text4 = "";
        text5 = "";
        number2 = 0;
        number3 = 0;
        text6 = "";
    }


    public long GetNumber1()
    {
        return number1;
    }

    public String GetText1()
    {
        return text1;
    }

    public String GetText2()
    {
        return text2;
    }

    public String GetText3()
    {
        return text3;
    }

    public String GetText4()
    {
        return text4;
    }

    public String GetText5()
    {
        return text5;
    }

    public long GetNumber2()
    {
        return number2;
    }

    public long GetNumber3()
    {
        return number3;
    }

    public String GetText6()
    {
        return text6;
    }


    /// <summary>
    /// MemberwiseClone makes a shallow copy that shares the original's string objects, which cannot
    /// be modified, and copies the longs by value.
    /// </summary>
    public override System.Object Clone()
    {
        return MemberwiseClone();
    }
} // class Record
} // package norviNor
