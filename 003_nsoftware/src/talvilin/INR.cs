/*
 * Delegate taking an index with a name and a value, returning nothing.
 */
namespace talvilin
{

public delegate void INR(int index, string name, string value);
}
