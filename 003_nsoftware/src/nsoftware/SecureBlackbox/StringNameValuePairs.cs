/*
 * Models one name/value pair with a category string and an integer format code, split between a
 * public wrapper, StringNameValuePair, and a plain data holder, NameValuePairCore. The wrapper
 * forwards each property to the held core object through its Get and Set methods and turns any
 * SecureBlackboxErrorBase raised there into a SecureBlackboxException. The internal constructor
 * and Unwrap let other code keep the core object and rebuild a wrapper around it later. Cloning
 * goes through the core's CloneObject, and the core's CopyFrom copies all four fields after a type
 * check.
 */
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox{
public class StringNameValuePair : ICloneable, IDisposable, IDesignerProperties{
  /// <summary>
  /// Dereferenced by every property and by Clone, and set to null by Dispose, so the wrapper must
  /// not be used after disposal.
  /// </summary>
  private NameValuePairCore obj;

        public StringNameValuePair(string name, string value) {
            obj = new NameValuePairCore(name, value);
        }

        public StringNameValuePair() {
            obj = new NameValuePairCore();
        }

        /// <summary>
        /// Adopts the given core object as is, so changes made through this wrapper are seen by any
        /// other holder of that object.
        /// </summary>
        internal StringNameValuePair(NameValuePairCore obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Returns the held core object itself, not a copy.
        /// </summary>
        internal NameValuePairCore Unwrap() {
            return obj;
        }

        [DefaultValue("")]
        public string Category {
            get {
                // Only SecureBlackboxErrorBase is translated here; any other exception passes
                // through unchanged.
                try {
                    return obj.GetCategory();
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetCategory(value);
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DefaultValue(0)]
        public int Format {
            get {
                try {
                    return obj.GetFormat();
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    // The value is stored as given; no range is checked on either side.
                    obj.SetFormat(value);
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        // The "Name" part of the name-value pair.
        [DefaultValue("")]
        public string Name {
            get {
                try {
                    return obj.GetName();
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetName(value);
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        // The value part of the name-value pair.
        [DefaultValue("")]
        public string Value {
            get {
                try {
                    return obj.GetValue();
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.SetValue(value);
                }
                catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        public void Dispose()
        {
            // A second call finds obj already null and does nothing.
            if (obj != null)
            {
                if (obj != null)
                  ((IDisposable)obj).Dispose();
            }
            obj = null;
        }

        //StringNameValuePair Clone method
        public object Clone() {
            // Wraps the new core object returned by CloneObject, cast back to NameValuePairCore.
            return new StringNameValuePair((NameValuePairCore)obj.CloneObject());
        }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public String[] GetDescriptiveProps() {
      // Falls back to an empty array when the core object does not implement IDesignerProperties,
      // which also covers obj being null after Dispose.
      if (obj is IDesignerProperties)
          return ((IDesignerProperties)obj).GetDescriptiveProps();
      return new String[0];
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
      // Returns false in the same cases in which GetDescriptiveProps returns an empty array.
      return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
  }

  }
}
namespace Core
{

/// <summary>
/// Plain data holder behind StringNameValuePair; each accessor pair reads or writes one public
/// field with no validation.
/// </summary>
[ParamInfoAttribute("StringNameValuePair", 2305, "")]
public class NameValuePairCore : CloneableItem{
  public string NameText = null;
  public string ValueText = null;
  /// <summary>
  /// Left null by both constructors, while the parameterless one sets NameText and ValueText to
  /// empty strings.
  /// </summary>
  public string CategoryText = null;
  /// <summary>
  /// Defaults to 0, matching the DefaultValue(0) on the wrapper's Format property.
  /// </summary>
  public int FormatCode;

  public string GetName()
  {
    string value = NameText;
    return value;
  }

  public void SetName(string value)
  {
  NameText = value;
  }

  public string Name {
    get { return this.GetName(); }
    set { this.SetName(value); }
  }

  public string GetValue()
  {
    string value = ValueText;
    return value;
  }

  public void SetValue(string value)
  {
  ValueText = value;
  }

  public string Value {
    get { return this.GetValue(); }
    set { this.SetValue(value); }
  }

  public string GetCategory()
  {
    string value = CategoryText;
    return value;
  }

  public void SetCategory(string value)
  {
  	CategoryText = value;
  }

  public string Category {
    get { return this.GetCategory(); }
    set { this.SetCategory(value); }
  }

  public int GetFormat()
  {
    int value = FormatCode;
    return value;
  }

  public void SetFormat(int value)
  {
  FormatCode = value;
  }

  public int Format {
    get { return this.GetFormat(); }
    set { this.SetFormat(value); }
  }

/// <summary>
/// Copies name, value, CategoryText and FormatCode from the source.
/// </summary>
public override void CopyFrom(CloneableItem source)
  {
    if (!(source is NameValuePairCore))
      ValueUtilities.ThrowInvalidObjectType();

    NameValuePairCore other = source as NameValuePairCore;
    // Strings are immutable, so copying the references is enough to give this instance its own
    // copy of all four fields.
    NameText = other.NameText;
    ValueText = other.ValueText;
    CategoryText = other.CategoryText;
    FormatCode = other.FormatCode;
  }

    /// <summary>
    /// Returns an empty pair and copies nothing from this instance; the base class fills it in when
    /// it needs a copy.
    /// </summary>
    public override CloneableItem NewInstance() //constructor that brings an empty object
    {
      CloneableItem item = new NameValuePairCore();
      return item;
  }

  public NameValuePairCore()
  {
    NameText = "";
    ValueText = "";
  }
/// <summary>
/// Stores both arguments as given, null included; CategoryText stays null and FormatCode 0.
/// </summary>
[MethodInfoAttribute("",true)]
  public NameValuePairCore(string name, string value)
  {
    NameText = name;
    ValueText = value;
  }

  /// <summary>
  /// Adds nothing to the base disposal; the pair holds only strings and an int.
  /// </summary>
  public override void DisposeManaged()
  {
    base.DisposeManaged();
  }
}
}
