/*
 * An entry handler that gives the native Android text field a transparent drawable background and
 * a transparent background tint. This removes the platform's default background styling from MAUI
 * entries.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;

namespace Secure.Auth.Suite.Mobile.Platforms.Android.Renderers;

public class PlainEntryRenderer : EntryHandler
{
    protected override AppCompatEditText CreatePlatformView()
    {
        var entry = base.CreatePlatformView();

        using (var gd = new GradientDrawable())
        {
            gd.SetColor(global::Android.Graphics.Color.Transparent);
            entry.SetBackground(gd);
            // Making the tint transparent as well stops a theme tint from colouring the new
            // background.
            entry.BackgroundTintList = ColorStateList.ValueOf(Microsoft.Maui.Controls.Compatibility.Platform.Android.ColorExtensions.ToAndroid(Microsoft.Maui.Graphics.Colors.Transparent));
        }

        return entry;
    }
}
