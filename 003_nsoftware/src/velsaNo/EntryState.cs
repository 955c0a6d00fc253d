/*
 * Holds four mutable values (a Jer source, a long position, a JdH handler and a bool flag) set and
 * read through plain accessors, with no checks or ordering between them.
 */
namespace velsaNo
{
  internal sealed class EntryState
  {
    protected internal Jer source;

    protected internal long position;

    protected internal JdH handler;

    protected internal bool flag;

    /// <summary>
    /// Source and position have setters only; code in the same assembly reads them through the
    /// fields.
    /// </summary>
    public void SetSource(Jer value)
    {
      source = value;
    }

    public void SetPosition(long value)
    {
      position = value;
    }

    public JdH GetHandler()
    {
      return handler;
    }

    public void SetHandler(JdH value)
    {
      handler = value;
    }

    public bool GetFlag()
    {
      return flag;
    }

    public void SetFlag(bool value)
    {
      flag = value;
    }
  }
}
