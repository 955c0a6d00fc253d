/*
 * Forwards terminal size, type, environment, echo and opcode settings to an ITerminalSettings
 * object that may or may not be attached. When none is attached, each getter returns a fixed
 * default (0, an empty string, false, or the array from aT.P()), and each setter does nothing, so
 * values set before Attach are lost. Attach always detaches first, and xC also drops the reference
 * before base cleanup. SSHTermList creates SSHTerm items and copies only from another SSHTermList.
 */
#region Using directives

using System.Collections;

#endregion

namespace velsaNo
{
  /// <summary>
  /// Mirrors settings held by an attached ITerminalSettings terminal; it stores no values of its own.
  /// </summary>
  [aJ("SSHTerm", 2384, "")]
  public class SSHTerm : aw
  {
    /// <summary>
    /// Null means detached, and every accessor below checks this before forwarding.
    /// </summary>
    public ITerminalSettings FTerminal;
    public int GetCols() => FTerminal == null ? 0 : FTerminal.kT();
    public void SetCols(int value)
    {
      if(FTerminal != null) FTerminal.xm(value);
    }
    public int GetRows() => FTerminal == null ? 0 : FTerminal.kH();
    public void SetRows(int value)
    {
      if(FTerminal != null) FTerminal.xN(value);
    }
    public int GetWidth() => FTerminal == null ? 0 : FTerminal.kd();
    public void SetWidth(int value)
    {
      if(FTerminal != null) FTerminal.xT(value);
    }
    public int GetHeight() => FTerminal == null ? 0 : FTerminal.kS();
    public void SetHeight(int value)
    {
      if(FTerminal != null) FTerminal.xH(value);
    }
    public string GetProtocol() => FTerminal == null ? "" : FTerminal.kp();
    public void SetProtocol(string value)
    {
      if(FTerminal != null) FTerminal.xd(value);
    }
    public string GetTerminalName() => FTerminal == null ? "" : FTerminal.kW();
    public void SetTerminalName(string value)
    {
      if(FTerminal != null) FTerminal.xS(value);
    }
    public string GetEnvironment() => FTerminal == null ? "" : FTerminal.kQ();
    public void SetEnvironment(string value)
    {
      if(FTerminal != null) FTerminal.xp(value);
    }
    public bool GetEcho() => FTerminal == null ? false : FTerminal.kl();
    public void SetEcho(bool value)
    {
      if(FTerminal != null) FTerminal.xW(value);
    }
    public byte[] GetOpcodes() => FTerminal == null ? aT.P() : FTerminal.kF();
    public void SetOpcodes(byte[] value)
    {
      // The array reference passes straight through, and no copy is made here.
      if(FTerminal != null) FTerminal.xQ(value);
    }
    public SSHTerm() : base()
    {
      FTerminal = null;
    }
    public override void xC()
    {
      // The reference is cleared before base cleanup, so the terminal is not reached through this
      // object afterwards.
      FTerminal = null;
      base.xC();
    }
    public void Attach(object terminal)
    {
      SSHTerm self = this;
      // The previous terminal is always dropped first; an object that is not a ITerminalSettings therefore
      // leaves the term with no terminal attached.
      self.Detach();
      if(terminal is ITerminalSettings) FTerminal = (ITerminalSettings)terminal;
    }
    public void Detach()
    {
      // This only drops the reference; the terminal keeps whatever settings were already sent to
      // it.
      if(FTerminal != null) FTerminal = null;
    }
  }
  [ad("SSHTermList", "SSHTerm")]
  public class SSHTermList : ac, System.Collections.IList
  {
    public override ac xy() => new SSHTermList();
    public override aw xg() => new SSHTerm();
    public SSHTermList() : base()
    {
    }
    public override void xC() => base.xC();
    public override void Ep(ac source)
    {
      // Any other list type goes to aT.c() before the base copy runs.
      if(!(source is SSHTermList)) aT.c();
      base.Ep(source);
    }
  }
}
