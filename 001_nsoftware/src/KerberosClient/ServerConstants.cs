/*
 * Groups two named integer constants holding 0 and 1.
 */
namespace KerberosClient
{
  class ServerConstants
  {
    internal const int ValueZero = 0;

    internal const int ValueOne = 1;
  }
}
