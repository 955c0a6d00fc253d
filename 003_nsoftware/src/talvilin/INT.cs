/*
 * Like INR but without the name: an index and a value.
 */
namespace talvilin
{
public delegate void INT(int index, string value);
}
