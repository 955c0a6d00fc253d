/*
 * Holds two byte strings x and N plus a flag E. They are read from and written to a DER sequence
 * of two octet strings, J copies them deeply from another instance, and G() clears them.
 */
namespace sbx240M
{
  internal sealed class Thx : SBBaseClasses.TSBDisposableBase
  {
    protected internal byte[] x;

    protected internal byte[] N;

    protected internal bool E;

    public Thx()
    {
      Thx self = this;
      self.G();
    }

    public override void Destroy()
    {
      Thx self = this;
      self.G();
      base.Destroy();
    }

    /// <summary>
    /// Clears first, so after a format error (88125) the instance is empty; E is not part of the
    /// encoding and stays false.
    /// </summary>
    public void G(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      Thx self = this;
      self.G();
      if (tag.TagId != SBASN1.__Global.SB_ASN1_SEQUENCE || tag.Count != 2 || !tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING,
           false) || !tag.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
      {
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
      }
      this.x = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).Content;
      this.N = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(1)).Content;
    }

    public void k(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      tag.Clear();
      tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
      SBASN1Tree.TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
      field.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
      field.Content = this.x;
      field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
      field.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
      field.Content = this.N;
    }

    /// <summary>
    /// CloneArray gives this instance its own arrays, so later changes to source do not reach it.
    /// </summary>
    public void J(Thx source)
    {
      Thx self = this;
      self.G();
      this.x = SBBufferUtils.__Global.CloneArray(source.x);
      this.N = SBBufferUtils.__Global.CloneArray(source.N);
      this.E = source.E;
    }

    /// <summary>
    /// Runs in the constructor and in Destroy, leaving both arrays empty and E false.
    /// </summary>
    public void G()
    {
      SBUtils.__Global.SetLength(ref this.x, 0);
      SBUtils.__Global.SetLength(ref this.N, 0);
      this.E = false;
    }
  }
}
