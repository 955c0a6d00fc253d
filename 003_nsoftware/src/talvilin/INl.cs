/*
 * Delegate given server host, IP, info and data; the handler can write accept.
 */
namespace talvilin
{
public delegate void INl(string serverHost, string serverIP, string info, byte[] data, bool[] accept);
}
