/*
 * Holds one property as a namespace URI, local name, integer kind, value, culture and text, with
 * plain getters and setters and no checks. The shorter constructors chain to the full one with
 * kind 0 and empty strings, using "DAV:" as the namespace unless one is given. Clone makes a
 * memberwise copy, and since every field is a string or int, setting a field on the copy leaves
 * the original unchanged.
 */
namespace CertificateTools
{
   internal class DavProperty : CloneableBase
   {
      /// <summary>
      /// Namespace given by the parameterless and one-argument constructors.
      /// </summary>
      private const string DavNamespace = "DAV:";
      private string _localName;
      private int _kind;
      private string _value;
      private string _culture;
      private string _namespaceUri;
      private string _text;

      public DavProperty()
         : this(DavProperty.DavNamespace, "", 0, "", "", "")
      {
      }

      public DavProperty(string sLocalName)
         : this(DavProperty.DavNamespace, sLocalName, 0, "", "", "")
      {
      }

      public DavProperty(string sNamespaceUri, string sLocalName)
         : this(sNamespaceUri, sLocalName, 0, "", "", "")
      {
      }

      /// <summary>
      /// Each argument is stored as given; null is not replaced by an empty string.
      /// </summary>
      public DavProperty(string sNamespaceUri, string sLocalName, int iKind, string sValue, string sCulture, string sText)
      {
         this._namespaceUri = sNamespaceUri;
         this._localName = sLocalName;
         this._kind = iKind;
         this._value = sValue;
         this._culture = sCulture;
         this._text = sText;
      }

      public string GetText()
      {
         return _text;
      }

      public string GetLocalName()
      {
         return _localName;
      }

      public string GetNamespaceUri()
      {
         return _namespaceUri;
      }

      public int GetKind()
      {
         return _kind;
      }

      public string GetValue()
      {
         return _value;
      }

      public string GetCulture()
      {
         return _culture;
      }

      public void SetText(string sText)
      {
         _text = sText;
      }

      public void SetLocalName(string sLocalName)
      {
         _localName = sLocalName;
      }

      public void SetNamespaceUri(string sNamespaceUri)
      {
         _namespaceUri = sNamespaceUri;
      }

      public void SetKind(int iKind)
      {
         _kind = iKind;
      }

      public void SetValue(string sValue)
      {
         _value = sValue;
      }

      public void SetCulture(string sCulture)
      {
         _culture = sCulture;
      }

      public override object Clone()
      {
         return MemberwiseClone();
      }
   }
}
