/*
 * Holds a named string value set up with "form-data"; the TL override records VOf.fx of the
 * content in the flag that E returns and clears y, while Tz stores content skipping both steps.
 */
namespace norviNor
{
internal sealed class Xye : VVV
{
    private string partValue;
    public Xye() : this("", "")
    {
    }
    private bool contentFlag = false;
    public Xye(string name, string value)
    {
        Tq(name);
        TC(value);
        E("form-data");
    }
    protected internal override string Jz()
    {
        return "";
    }
    public string Q()
    {
        return partValue;
    }
    public void TC(string value)
    {
        partValue = value;
    }
    public override void TL(string content)
    {
        contentFlag = VOf.fx(content);
        base.TL(content);
        y.Clear();
    }
    public void Tz(string content)
    {
        base.TL(content);
    }
    public bool E()
    {
        return contentFlag;
    }
    public override object Clone()
    {
        // Shallow copy: any reference-typed fields end up shared with the source.
        return this.MemberwiseClone();
    }

}

}
