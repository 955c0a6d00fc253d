/*
 * Delegate given index, name, location and action ID; the handler can write action.
 */
namespace talvilin
{
public delegate void INp(int index, string name, string resourceLocation, string actionID, int[] action);
}
