/*
 * Writes JSON text into a buffer from flat property lists whose names are slash-separated paths.
 * SerializeProperties sorts the list so names sharing a prefix sit next to each other. For each
 * property, OpenPath closes what the previous path left open beyond the shared segments and opens
 * the rest, and then the value is written. The _needsComma flag places every comma: it is set
 * after a value or a closed container and cleared after an opening token or a member name.
 */
using System;
using System.Globalization;
using Asn1Support;

namespace CertificateTools {
internal class JsonWriter : CloneableBase
{
  private bool _needsComma = false;

  public void Reset()
  {
    _buffer.Clear();
    _needsComma = false;
  }

  public byte[] GetJsonBytes()
  {
    return StringUtil.ToBytes(_buffer.GetText());
  }

  public void WriteObjectStart()
  {
    if(_needsComma) {
      _buffer.AppendChar(',');
    }
    _buffer.AppendChar('{');
    _needsComma = false;
  }

  public void WriteObjectEnd()
  {
    _buffer.AppendChar('}');
    _needsComma = true;
  }

  public void WriteArrayStart()
  {
    if(_needsComma) {
      _buffer.AppendChar(',');
    }
    _buffer.AppendChar('[');
    _needsComma = false;
  }

  public void WriteArrayEnd()
  {
    _buffer.AppendChar(']');
    _needsComma = true;
  }

  public void WriteMemberName(string name)
  {
    if(_needsComma) {
      _buffer.AppendChar(',');
    }
    _needsComma = false;
    _buffer.AppendChar('\"');
    _buffer.AppendString(name);
    // The flag is cleared after the name so the value that follows gets no comma in front of it.
    _buffer.AppendString("\":");
  }

  public void WriteStringValue(string value)
  {
    WriteRawValue(value, true);
  }

  public void WriteRawValue(string value, bool quoted)
  {
    if(_needsComma) {
      _buffer.AppendChar(',');
    }
    if(quoted)
      _buffer.AppendChar('\"');
    _buffer.AppendString(value);
    if(quoted)
      _buffer.AppendChar('\"');
    _needsComma = true;
  }

  public byte[] SerializeProperties(ObjectList properties)
  {
    WriteObjectStart();
    if(properties.Count > 0) {
      SortByName(properties);
      ObjectList openSegments = new ObjectList();
      for(int index = 0; index < properties.Count; index++) {
        JsonPropertyValue property = (JsonPropertyValue)properties[index];
        OpenPath(property.Name, openSegments);
        // Codes 0, 1, 3, 4 and 5 are written bare, so numbers and booleans from
        // EntryProperty.GetTypeCode appear unquoted. Code 2 and any other code are quoted.
        switch(property.ValueType) {
        case 0:
        case 1:
        case 3:
        case 4:
        case 5:
          WriteRawValue(property.Value, false);
          break;
        default:
          WriteStringValue(property.Value);
          break;
        }
      }
      // Closes every container left open by the last path except the bottom segment, which only
      // named a member of the root object. The final WriteObjectEnd closes the root.
      while(openSegments.Count > 1) {
        JsonPathSegment segment = (JsonPathSegment)openSegments[openSegments.Count - 1];
        if(segment.IsArray())
          WriteArrayEnd();
        else if(segment.IsObject())
          WriteObjectEnd();
        openSegments.RemoveAt(openSegments.Count - 1);
      }
    }
    WriteObjectEnd();
    return GetJsonBytes();
  }

  private void SortByName(ObjectList properties)
  {
    // Bubble sort in place by ordinal name comparison. Equal names are never swapped, and a pass
    // with no swaps ends the sort early.
    if(properties == null || properties.Count <= 1) {
      return ;
    }
    int last = properties.Count - 1;
    bool swapped = false;
    string previousName;
    for(int outer = 0; outer < last; outer++) {
      swapped = false;
      for(int inner = last; inner > outer; inner--) {
        string currentName = ((JsonPropertyValue)properties[inner]).Name;
        previousName = ((JsonPropertyValue)properties[inner - 1]).Name;
        if(string.Compare(currentName, previousName, StringComparison.Ordinal) < 0) {
          object item = properties[inner];
          properties.RemoveAt(inner);
          properties.InsertAt(item, inner - 1);
          swapped = true;
        }
      }
      if(!swapped) {
        break;
      }
    }
  }

  private void OpenPath(string name, ObjectList openSegments)
  {
    if(ODataServiceClient.IsNullOrEmpty(name)) {
      throw new NativeException(906, "Name cannot be empty.");
    }
    // A leading "/json" segment in any letter case is removed before splitting, so "/JSON/a/b"
    // becomes "/a/b".
    if(name.ToLower(CultureInfo.InvariantCulture).StartsWith("/json", StringComparison.Ordinal) && (name.Length == 5 || name[5] == '/')) {
      name = StringUtil.SubstringFrom(name, 5);
    }
    string[] parts = StringUtil.Split(name, "/");
    int matched;
    for(matched = 0; matched < openSegments.Count && matched < parts.Length; matched++) {
      if(!ODataServiceClient.EqualsIgnoreCase(parts[matched], ((JsonPathSegment)openSegments[matched]).GetSegment()))
        break;
    }
    //  close paths until we no longer have more on openSegments
    bool continueArray = false;
    // Open segments past the match are popped from the top. Each one except the lowest writes its
    // closing token; the lowest only records whether it was an array, so the next array segment
    // can continue it.
    while(openSegments.Count > matched ) {
      JsonPathSegment segment = (JsonPathSegment)openSegments[openSegments.Count - 1];
      if(openSegments.Count - matched > 1) {
        if(segment.IsArray())
          WriteArrayEnd();
        else if(segment.IsObject())
          WriteObjectEnd();
      } else {
        continueArray = segment.IsArray();
      }
      openSegments.RemoveAt(openSegments.Count - 1);
    }

    int opened = 0;
    while(matched < parts.Length) {
      // Every segment of a multi-part path counts as having children, so only a single-part name
      // that is not an index becomes a value segment.
      JsonPathSegment segment = new JsonPathSegment(parts[matched], parts.Length > 1);
      // Example: after "tags/[1]", the name "tags/[2]" keeps "tags" open and pops "[1]" with
      // continueArray set. No new '[' is written, and the second item follows a comma inside the
      // same array.
      if(segment.IsArray()) {
        //  need an array

        if(opened > 0 || !continueArray)
          WriteArrayStart();
      } else {
        // The first segment opened in a call is a member of an object that is already open. Only
        // deeper segments write their own '{' before the member name.
        if(opened > 0) {
          WriteObjectStart();
        }
        WriteMemberName(segment.GetSegment());
      }
      ++opened;
      openSegments.Add(segment);
      matched++;
    }
  }

  private TextBuffer _buffer = new TextBuffer();

  public JsonWriter()
  {
  }
}
}
