/*
 * Delegate whose handler can set the ref Accept flag, which the raiser then reads back.
 */
namespace App.Events
{
    public delegate void AcceptHandler(object Sender, ref bool Accept);
}
