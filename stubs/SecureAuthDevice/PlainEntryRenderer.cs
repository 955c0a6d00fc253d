// Stands in for Platforms/Android/Renderers/PlainEntryRenderer.cs (the Android entry handler that draws PlainEntry without
// its underline): the entry handler of MAUI as it is; this host draws no platform views.
using Microsoft.Maui.Handlers;

namespace Secure.Auth.Suite.Mobile.Platforms.Android.Renderers;

public class PlainEntryRenderer : EntryHandler
{
}
