using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Common.Extensions
{
    /// <summary>
    /// Absent from the first commit: the general helpers the app calls (checks that throw with the caller's message,
    /// enum descriptions, list helpers), written from their callers.
    /// </summary>
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNotNullNorEmpty(this string value) => !string.IsNullOrEmpty(value);

        public static bool IsNotNullNorEmpty<T>(this IEnumerable<T> values) => values != null && values.Any();

        public static void ThrowIfNull(this object value, string message)
        {
            if (value == null) throw new Exception(message);
        }

        public static void ThrowIfNullOrEmpty(this string value, string message)
        {
            if (string.IsNullOrEmpty(value)) throw new Exception(message);
        }

        public static void ThrowIfNullOrEmpty(this IEnumerable values, string message)
        {
            if (values == null || !values.GetEnumerator().MoveNext()) throw new Exception(message);
        }

        /// <summary>Throws when the condition is false.</summary>
        public static void ThrowIfFails(this bool condition, string message)
        {
            if (!condition) throw new Exception(message);
        }

        public static string GetEnumDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
        {
            foreach (T value in values) action(value);
        }

        /// <summary>Adds the item when the value it carries is not null.</summary>
        public static void AddIfNotNull<T>(this List<T> list, T item, object value)
        {
            if (value != null) list.Add(item);
        }

        /// <summary>The value of the first attribute of that name, or null.</summary>
        public static string GetValue(this IEnumerable<Models.Data.Attribute> attributes, string name) =>
            attributes?.FirstOrDefault(x => x.Name == name)?.Value;
    }

    /// <summary>Absent from the first commit: certificate parsing helpers, written from their callers.</summary>
    public static class CertificateExtensions
    {
        /// <summary>A certificate from its Base64 (DER) text, or null when it is not one.</summary>
        public static X509Certificate2 ParseCertificate(string base64)
        {
            try
            {
                return X509CertificateLoader.LoadCertificate(Convert.FromBase64String(base64));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
