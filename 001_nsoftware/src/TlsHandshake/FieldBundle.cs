/*
 * Keeps four string values, each in its own IParseLogger holder made at construction; the setters
 * and the four-argument constructor write through _9OB, and the getters read through _3fA.
 */
using System;

namespace TlsHandshake {
internal class FieldBundle :ICloneable {
    /// <summary>
    /// Initializing the holders inline means the parameterless constructor also leaves all four
    /// non-null.
    /// </summary>
    private IParseLogger first = new IParseLogger();
    private IParseLogger second = new IParseLogger();
    private IParseLogger third = new IParseLogger();
    private IParseLogger fourth = new IParseLogger();
    public FieldBundle() {}
    public FieldBundle(string firstValue, string secondValue, string thirdValue, string fourthValue) {
        first._9OB(firstValue);
        second._9OB(secondValue);
        third._9OB(thirdValue);
        fourth._9OB(fourthValue);
    }

    public string GetFirst() {
        return first._3fA();
    }

    public void SetFirst(string value) {
        first._9OB(value);
    }

    public string GetSecond() {
        return second._3fA();
    }

    public void SetSecond(string value) {
        second._9OB(value);
    }

    public string GetThird() {
        return third._3fA();
    }

    public void SetThird(string value) {
        third._9OB(value);
    }

    public string GetFourth() {
        return fourth._3fA();
    }

    public void SetFourth(string value) {
        fourth._9OB(value);
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy points at the same four IParseLogger objects as the
    /// original, and any change made inside those holders shows through both bundles.
    /// </summary>
    public object Clone() {
        return MemberwiseClone();
    }
}
}
