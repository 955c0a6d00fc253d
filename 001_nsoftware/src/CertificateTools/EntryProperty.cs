/*
 * Holds the small records that carry entry data between parsing and serialization. These are a
 * name/value pair with a numeric kind for the JSON writer, an Atom link with title, href and rel,
 * and an entry property. The entry property keeps a name, value, type name, null flag, raw
 * attribute text and a path used in error messages. Clone on the link and the property copies them
 * member by member.
 */
using System;
using Asn1Support;


namespace CertificateTools {
internal class JsonPropertyValue : CloneableBase
{
  public string Name;
  public string Value;
  public int ValueType;

  public JsonPropertyValue(string name, string value, int valueType)
  {
    Name = name;
    Value = value;
    ValueType = valueType;
  }
}

internal class EntryLink : CloneableBase
{
  private string _title;
  private string _href;
  private string _rel;
  public EntryLink()
  {
  }

  public EntryLink(string title, string href, string rel)
  {
    _title = title;
    _href = href;
    _rel = rel;
  }

  public string GetHref()
  {
    return _href;
  }

  public string GetTitle()
  {
    return _title;
  }

  public string GetRel()
  {
    return _rel;
  }

  public override object Clone()
  {
    return this.MemberwiseClone();
  }
}

internal class EntryProperty : CloneableBase
{
  /// <summary>
  /// Codes returned by GetTypeCode. JsonWriter writes codes 3 and 4 without quotes and code 2 in
  /// quotes.
  /// </summary>
  private const int TypeCodeString = 2;
  private const int TypeCodeNumber = 3;
  private const int TypeCodeBoolean = 4;

  private string _rawValue;
  private string _name; //  Name
  private string _value; //  value as string
  private string _sourcePath; //  ( a path for error messages )
  private bool _isNull;
  private string _typeName;

  public EntryProperty()
  {
  }

  public EntryProperty(string name, string value)
  {
    SetName(name);
    SetValue(value);
  }

  public EntryProperty(string name, string value, string typeName)
  {
    SetName(name);
    SetValue(value);
    SetTypeName(typeName);
  }

  public string GetRawValue()
  {
    return _rawValue;
  }

  public void SetRawValue(string rawValue)
  {
    _rawValue = rawValue;
  }

  public string GetName()
  {
    return _name;
  }

  public void SetName(string name)
  {
    _name = name;
  }

  public string GetValue()
  {
    return _value;
  }

  public void SetValue(string value)
  {
    _value = value;
    // Any empty value counts as null here. Callers that must keep an empty string as a real value
    // call SetIsNull(false) afterwards.
    _isNull = ODataServiceClient.IsNullOrEmpty(value);
  }

  public string GetSourcePath()
  {
    return _sourcePath;
  }

  internal void SetSourcePath(string sourcePath)
  {
    _sourcePath = sourcePath;
  }

  public bool IsNull()
  {
    return _isNull;
  }

  public void SetIsNull(bool isNull)
  {
    _isNull = isNull;
    // Marking the property null clears the stored value, so GetValue then returns an empty string.
    if(isNull)
      _value = "";
  }

  public string GetTypeName()
  {
    return _typeName;
  }

  public void SetTypeName(string typeName)
  {
    _typeName = typeName;
  }

  public int GetTypeCode()
  {
    if(!StringUtil.IsEmpty(_typeName)) {
      // The checks are ordinal substring tests. "Edm.Int16", "Edm.Int64" and
      // "Collection(Edm.Int32)" all give the number code, while "Edm.Decimal" or lower-case names
      // fall through to the string code.
      if(_typeName.IndexOf("Edm.Double", StringComparison.Ordinal) >= 0 ||
        _typeName.IndexOf("Edm.Float", StringComparison.Ordinal) >= 0 ||
        _typeName.IndexOf("Edm.Int", StringComparison.Ordinal) >= 0) {
        return TypeCodeNumber;
      }
      if(_typeName.IndexOf("Edm.Boolean", StringComparison.Ordinal) >= 0)
        return TypeCodeBoolean;
    }
    return TypeCodeString;
  }

  public override object Clone()
  {
    return this.MemberwiseClone();
  }
}
}
