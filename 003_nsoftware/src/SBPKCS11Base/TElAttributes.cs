/*
 * Packs an array of PKCS#11 attribute records into a flat dynamic structure by writing each one in
 * turn as a nested struct; trying to read one back raises an error.
 */
#region Imports


#endregion


namespace SBPKCS11Base
{
#region Types


public class TElAttributes : SBDynStruct.TElDynStruct
{
    public SBPKCS11Common.TPKCS11Attribute[] Attribs;

    protected internal
    override void DoSerialize()
    {
        int len1 = (this.Attribs==null)?(0):(this.Attribs.Length);
        for (int  i = 0, stop = (len1 - 1); i <= stop; i++)
            this.WriteStruct(this.Attribs[i]);
    }

	protected internal 
    override void DoDeserialize()
    {
        throw new EElPKCS11Error("Not implemented");
    }

	public TElAttributes(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode, SBPKCS11Common.TPKCS11Attribute[] Value) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
    {
        // Alignment is forced to 1 after the base constructor runs, whatever value was passed in.
        this.FAlignment = 1;
        this.Attribs = Value;
    }

    public override void Destroy()
    {
        base.Destroy();
    }
}
#endregion
}
