/*
 * An Entry subclass with no added members or behavior.
 */
using Microsoft.Maui.Controls;

namespace Secure.Auth.Suite.Mobile.Controls
{
    public class PlainEntry : Entry
    {
        public PlainEntry() { }
    }
}
