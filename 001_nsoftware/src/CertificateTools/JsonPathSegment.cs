/*
 * Classifies one slash-separated segment of a property path for the JSON writer as an array index,
 * an object holding deeper segments, or a plain value.
 */
using System;
using Asn1Support;

namespace CertificateTools {
internal class JsonPathSegment : CloneableBase
{
  private const int KindObject = 0;
  private const int KindArray = 1;
  private const int KindValue = 2;
  private const int KindNone = 5;

  private string _segment = "";
  private int _kind = KindNone;

  public JsonPathSegment(string segment, bool hasChildren)
  {
    _segment = segment;
    _kind = DetectKind(segment, hasChildren);
  }

  public string GetSegment()
  {
    return _segment;
  }

  public int GetKind()
  {
    return _kind;
  }

  public bool IsArray()
  {
    return _kind == KindArray;
  }

  public bool IsObject()
  {
    return _kind == KindObject;
  }

  private static int DetectKind(string segment, bool hasChildren)
  {
    // A segment such as "[2]" is an array index. Otherwise the caller's hasChildren flag picks
    // object or value; KindNone is only the field's starting value, and the constructor always
    // overwrites it.
    if(!StringUtil.IsEmpty(segment) && segment[0] == '[' && segment.IndexOf(']') > 0) {
      return KindArray;
    }
    if(!hasChildren)
      return KindValue;
    return KindObject;
  }
}
}
