/*
 * Delegate taking only server host and IP, with nothing writable and no return value.
 */
namespace talvilin
{

public delegate void INm(string serverHost, string serverIP);
}
