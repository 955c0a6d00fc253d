/*
 * Holds a single public boolean shared by code holding the same instance.
 */
namespace TlsHandshake
{

internal class SharedFlag {
  public bool isSet;
}

} // ns
