/*
 * Defines metadata attributes for classes, properties, methods, constructors, events, parameters
 * and return values, plus a class of constant error-message strings. Each attribute copies its
 * constructor arguments into internal fields and exposes them only through getters, so a value is
 * fixed once the attribute is built. The constructor overload chosen decides which fields are
 * filled. Fields that no overload argument sets keep their C# defaults: null for strings, 0 for
 * ints, false for bools. Code that reads these attributes by reflection must therefore allow for
 * null strings from some overloads.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Core
{
  /// <summary>
  /// Allowed only on classes, and only once per class, since AllowMultiple is left at its false
  /// default.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class TypeInfoAttribute : System.Attribute
  {

    internal string name;
    internal bool enabled;
    internal string tag;
    internal int level;

    /// <summary>
    /// Only the flag is supplied here, so Name becomes "Unknown" while Tag stays null and Level
    /// stays 0.
    /// </summary>
    public TypeInfoAttribute(bool isEnabled)
    {
      enabled = isEnabled;
      name = "Unknown";

    }

    /// <summary>
    /// Naming the type implies it is enabled. Tag is left null and Level 0, so [TypeInfo("X")]
    /// reads back as ("X", true, null, 0).
    /// </summary>
    public TypeInfoAttribute(string typeName)
    {
      name = typeName;
      enabled = true;
    }

    /// <summary>
    /// The only overload that sets every field; Enabled is still forced to true.
    /// </summary>
    public TypeInfoAttribute(string typeName, int typeLevel, string typeTag)
    {
      name = typeName;
      level = typeLevel;
      tag = typeTag;
      enabled = true;
    }

    public string Name
    {
      get
      {
        return name;
      }
    }

    public bool Enabled
    {
      get
      {
        return enabled;
      }
    }

    public string Tag
    {
      get
      {
        return tag;
      }
    }

    public int Level
    {
      get
      {
        return level;
      }
    }
  }

  /// <summary>
  /// Same field layout and overload rules as TypeInfoAttribute, but the label is read back through
  /// Title and the level through Rank.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class ParamInfoAttribute : System.Attribute
  {
    internal string label;
    internal bool active;
    internal int rank;
    internal string extra;

    /// <summary>
    /// Label becomes "Unknown" and Extra stays null, so a reader cannot tell this apart from an
    /// explicit "Unknown" label.
    /// </summary>
    public ParamInfoAttribute(bool isActive)
    {
      active = isActive;
      label = "Unknown";

    }

    public ParamInfoAttribute(string paramLabel)
    {
      label = paramLabel;
      active = true;
    }

    /// <summary>
    /// Only this overload sets Rank and Extra; the shorter ones leave them at 0 and null.
    /// </summary>
    public ParamInfoAttribute(string paramLabel, int paramRank, string paramExtra)
    {
      label = paramLabel;
      rank = paramRank;
      extra = paramExtra;
      active = true;
    }

    public string Title
    {
      get
      {
        return label;
      }
    }

    public bool IsActive
    {
      get
      {
        return active;
      }
    }

    public int Rank
    {
      get
      {
        return rank;
      }
    }

    public string Extra
    {
      get
      {
        return extra;
      }
    }
  }

  /// <summary>
  /// Targets properties. Prefix is set on every path, empty unless the five-argument overload
  /// supplies one, while Group, Section, Format and Hint may stay null.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Property)]
  public class PropertyInfoAttribute : System.Attribute
  {
    internal bool visible;
    internal string prefix;
    internal string group;
    internal string section;
    internal string format;
    internal string hint;

    /// <summary>
    /// Only visibility and an empty prefix are set. Group, Section, Format and Hint all stay null.
    /// </summary>
    public PropertyInfoAttribute(bool isVisible)
    {
      visible = isVisible;
      prefix = "";

    }

    /// <summary>
    /// Visible is forced to true and Format is left null; only the five-argument overload sets
    /// Format.
    /// </summary>
    public PropertyInfoAttribute(string propGroup, string propSection, string propHint)
    {
      visible = true;
      prefix = "";
      group = propGroup;
      section = propSection;
      hint = propHint;
    }

    /// <summary>
    /// Fills every field from its arguments, with Visible always true.
    /// </summary>
    public PropertyInfoAttribute(string propPrefix, string propGroup, string propSection, string propFormat, string propHint)
    {
      visible = true;
      prefix = propPrefix;
      group = propGroup;
      section = propSection;
      format = propFormat;
      hint = propHint;
    }

    public string Prefix
    {
      get
      {
        return prefix;
      }
    }
    public bool Visible
    {
      get
      {
        return visible;
      }
    }

    public string Group
    {
      get
      {
        return group;
      }
    }

    public string Section
    {
      get
      {
        return section;
      }
    }

    public string Format
    {
      get
      {
        return format;
      }
    }

    public string Hint
    {
      get
      {
        return hint;
      }
    }


  }

  /// <summary>
  /// Title and Summary hold whatever the overload supplied. The bool overload sets both to empty
  /// strings rather than null.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class ClassInfoAttribute : System.Attribute
  {
    internal string title;
    internal string summary;
    internal bool hidden;

    /// <summary>
    /// The argument is stored in the hidden field, and that same field is what the Shown getter
    /// returns.
    /// </summary>
    public ClassInfoAttribute(bool isShown)
    {
      hidden = isShown;
      title = "";
      summary = "";


    }

    /// <summary>
    /// Supplying a title and summary stores true in the hidden field, so Shown returns true for
    /// this overload.
    /// </summary>
    public ClassInfoAttribute(string classTitle, string classSummary)
    {
      hidden = true;
      title = classTitle;
      summary = classSummary;
    }

    public string Title
    {
      get
      {
        return title;
      }
    }

    public string Summary
    {
      get
      {
        return summary;
      }
    }

    /// <summary>
    /// Returns the hidden field unchanged, so Shown mirrors whatever value the constructor put
    /// there.
    /// </summary>
    public bool Shown
    {
      get
      {
        return hidden;
      }
    }
  }

  /// <summary>
  /// Indicates whether the method can be invoked.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
  public class MethodInfoAttribute : System.Attribute
  {
    internal bool usable;
    internal string alias;
    internal bool strict;
    internal string message;

    /// <summary>
    /// Every overload sets all four fields. Alias and Message are empty strings unless passed in,
    /// and Strict is false unless passed in.
    /// </summary>
    public MethodInfoAttribute(bool isUsable)
    {
      alias = "";
      strict = false;
      usable = isUsable;
      message = "";
    }

    /// <summary>
    /// Giving an alias implies the method is usable. Strict is false and Message is empty.
    /// </summary>
    public MethodInfoAttribute(string methodAlias)
    {
      alias = methodAlias;
      strict = false;
      usable = true;
      message = "";
    }

    public MethodInfoAttribute(string methodAlias, bool isStrict)
    {
      alias = methodAlias;
      strict = isStrict;
      usable = true;
      message = "";
    }

    /// <summary>
    /// Message is the only field not defaulted to an empty string here, so it can be null if null
    /// is passed.
    /// </summary>
    public MethodInfoAttribute(string methodAlias, bool isStrict, string methodMessage)
    {
      alias = methodAlias;
      strict = isStrict;
      usable = true;
      message = methodMessage;
    }

    public bool Usable
    {
      get
      {
        return usable;
      }
    }

    public string Alias
    {
      get
      {
        return alias;
      }
    }

    public bool Strict
    {
      get
      {
        return strict;
      }
    }

    public string Message
    {
      get
      {
        return message;
      }
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Property)]
  public class PropertyFlagAttribute : System.Attribute
  {
    internal bool flagged;
    internal string text;

    /// <summary>
    /// Text is empty for this overload. The string overload instead forces Flagged to true.
    /// </summary>
    public PropertyFlagAttribute(bool isFlagged)
    {
      flagged = isFlagged;
      text = "";
    }

    public PropertyFlagAttribute(string flagText)
    {
      flagged = true;
      text = flagText;
    }

    public bool Flagged
    {
      get
      {
        return flagged;
      }
    }

    public string Text
    {
      get
      {
        return text;
      }
    }

  }

  [System.AttributeUsage(System.AttributeTargets.Property)]
  public class PropertyNameAttribute : System.Attribute
  {

    internal string key;

    /// <summary>
    /// The parameterless form yields an empty Key, not null.
    /// </summary>
    public PropertyNameAttribute()
    {
      key = "";
    }

    /// <summary>
    /// The key is stored as given, so passing null gives a null Key.
    /// </summary>
    public PropertyNameAttribute(string propKey)
    {
      key = propKey;
    }

    public string Key
    {
      get
      {
        return key;
      }
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Event)]
  public class EventInfoAttribute : System.Attribute
  {

    internal bool isSet;
    internal string description;

    /// <summary>
    /// Description is empty here. Supplying a description instead forces IsSet to true.
    /// </summary>
    public EventInfoAttribute(bool eventIsSet)
    {
      isSet = eventIsSet;
      description = "";
    }

    public EventInfoAttribute(string eventDescription)
    {
      isSet = true;
      description = eventDescription;
    }


    public bool IsSet
    {
      get
      {
        return isSet;
      }
    }

    public string Description
    {
      get
      {
        return description;
      }
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class ClassNameAttribute : System.Attribute
  {

    internal string kind;

    /// <summary>
    /// The single constructor stores the kind as given, with no default.
    /// </summary>
    public ClassNameAttribute(string classKind)
    {
      kind = classKind;
    }

    public string Kind
    {
      get
      {
        return kind;
      }
    }

  }

  /// <summary>
  /// Can be applied to parameters, properties and return values. The caption is stored verbatim.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Parameter
     | System.AttributeTargets.Property
     | System.AttributeTargets.ReturnValue)]
  public class LabelAttribute : System.Attribute
  {

    internal string caption;

    public LabelAttribute(string labelCaption)
    {
      caption = labelCaption;
    }

    public string Caption
    {
      get
      {
        return caption;
      }
    }

  }

  /// <summary>
  /// Human-readable default option value.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Property)]
  public class DefaultNameAttribute : System.Attribute
  {
    internal string defaultValue;

    /// <summary>
    /// The parameterless form gives an empty DefaultValue. The string form stores its argument
    /// unchanged.
    /// </summary>
    public DefaultNameAttribute()
    {
      defaultValue = "";
    }

    public DefaultNameAttribute(string value)
    {
      defaultValue = value;
    }

    public string DefaultValue
    {
      get
      {
        return defaultValue;
      }
    }


  }

  /// <summary>
  /// Holds message text as compile-time constants, which the compiler copies into each place that
  /// uses them.
  /// </summary>
  public class ErrorMessages
  {

    public const string AbstractError = "Abstract error";
    public const string ByRefBooleanUnpackError = "Cannot unpack by-reference boolean variable";
    public const string ByRefDateTimeUnpackError = "Cannot unpack by-reference date-time variable";
    public const string ByRefIntegerUnpackError = "Cannot unpack by-reference integer variable";
    public const string ByRefInt64UnpackError = "Cannot unpack by-reference 64-bit integer variable";
    public const string ByRefStringUnpackError = "Cannot unpack by-reference string variable";
    public const string ContainerExpected = "Container object expected";
    public const string IndexOutOfBounds = "Index out of bounds";
    /// <summary>
    /// Entries ending in a colon and a space leave room for a value to be appended after them.
    /// </summary>
    public const string InvalidIntegerRange = "Invalid integer range: ";
    public const string InvalidIntegerValue = "Invalid integer value: ";
    public const string InvalidObjectType = "Invalid object type";
    public const string NotYetImplemented = "The method is not yet implemented";
    public const string NotSupportedOnPlatform = "The method is not supported on current platform";
    public const string NonHexCharacters = "String contains non-hexadecimal characters: ";
    public const string PropertyMissingOnPlatform = "Property missing on current platform";
    public const string UnevenLength = "String is of uneven length";
    public const string UnknownConfigProperty = "Unknown config property name: ";
    public const string NotSupportedForCollection = "The method is not supported for this collection configuration";
    /// <summary>
    /// Entries containing {0} are composite format strings, so string.Format(InvalidInt32Value,
    /// "abc") yields "Invalid Int32 value (abc)".
    /// </summary>
    public const string InvalidInt32Value = "Invalid Int32 value ({0})";
    public const string InvalidInt64Value = "Invalid Int64 value ({0})";
    public const string InvalidBooleanValue = "Invalid Boolean value ({0})";
    public const string InvalidDoubleValue = "Invalid Double value ({0})";
    /// <summary>
    /// The brackets around {0} are literal text, so string.Format(InvalidIntegerArrayValue, "1,x")
    /// yields "Invalid Integer Array value [1,x]".
    /// </summary>
    public const string InvalidIntegerArrayValue = "Invalid Integer Array value [{0}]";
    public const string InvalidByteArrayValue = "Invalid Byte Array value [{0}]";

  }

}
