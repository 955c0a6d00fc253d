/*
 * XAML markup extension that looks up the resource key in Text and returns its localized string
 * from the AppResources set for CultureInfo.CurrentCulture.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Microsoft.Maui.Controls.Xaml;

namespace Secure.Auth.Suite.Mobile.Converters
{
    [ContentProperty("Text")]
    public class Translator : IMarkupExtension
    {
        const string ResourceId = "Secure.Auth.Suite.Mobile.Resx.AppResources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            // A new ResourceManager is built on every call, and GetString returns null for a
            // missing key.
            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(Translator).GetTypeInfo().Assembly);

            var translation = resmgr.GetString(Text, CultureInfo.CurrentCulture);

            return translation;
        }
    }
}
