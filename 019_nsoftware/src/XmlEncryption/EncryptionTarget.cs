/*
 * Holds one element to encrypt: an XPath that may list several comma-separated paths forming one
 * target, a namespace text, an algorithm text, and an element type that EncryptedDataGenerator
 * treats as 0 for the whole element or 1 for content only. The default constructor and Reset give
 * XPath "/", type 0 and empty texts.
 */
using System;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class EncryptionTarget : ICloneable
{

  #region  Fields

  private ByteBuffer xPath = new ByteBuffer();

  private ByteBuffer namespaceUri = new ByteBuffer();

  private ByteBuffer algorithm = new ByteBuffer();


  private int elementType;

  #endregion  Fields

  /// <summary>
  /// The parameter order is namespace, path, type, algorithm, which Clone relies on.
  /// </summary>
  public EncryptionTarget(string namespaceValue,string path,int type,string algorithmValue)
  {
    elementType = type;
    xPath.SetText(path);
    namespaceUri.SetText(namespaceValue);
    algorithm.SetText(algorithmValue);
  }
  public EncryptionTarget()
  {
    Reset();
  }

  public void Reset()
  {
    elementType = 0;
    xPath.SetText(@"/");
    namespaceUri.Clear();
    algorithm.Clear();
  }

  public int GetElementType()
  {
    return elementType;
  }

  public string GetXPath()
  {
    return xPath.GetText();
  }

  public void SetElementType(int value)
  {
    elementType = value;
  }

  public void SetXPath(string value)
  {
    xPath.SetText(value);
  }

  public string GetNamespace()
  {
    return namespaceUri.GetText();
  }



  public void SetNamespace(string value)
  {
    namespaceUri.SetText(value);
  }

  public string GetAlgorithm()
  {
    return algorithm.GetText();
  }



  public void SetAlgorithm(string value)
  {
    algorithm.SetText(value);
  }

  /// <summary>
  /// Builds a new target from the four values, so the copy does not share the original's buffers.
  /// </summary>
  public Object Clone()
  {
    EncryptionTarget temp = new EncryptionTarget(namespaceUri.GetText(),xPath.GetText(),elementType,algorithm.GetText());
    return temp;
  }

}
}
