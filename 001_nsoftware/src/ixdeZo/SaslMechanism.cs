/*
 * Base for SASL mechanisms; with encoding left at -1, each subclass's GetResponse returns its text
 * without encoding it.
 */
namespace ixdeZo {
  internal abstract class SaslMechanism {
    protected internal int encoding = -1;

    public abstract string GetResponse(string user, string password, string authorizationId);

    public void SetEncoding(int value)
{
encoding = value;
}

  }
}
