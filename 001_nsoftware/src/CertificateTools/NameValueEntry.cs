/*
 * Stores a name and value pair with an enabled flag, all read and written through plain getters
 * and setters. The parameterless constructor gives empty strings and enabled = true.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
  internal class NameValueEntry : CloneableBase
  {
      private String name;

      private String value;

      private bool  enabled;

      public NameValueEntry() : this("", "", true)
      {
      }

      /// <summary>
      /// Entries built from a name and value alone start out enabled.
      /// </summary>
      public NameValueEntry(String name, String value) : this(name, value, true)
      {
      }
      
      public NameValueEntry(String name, String value, bool enabled)
      {
          this.name = name;
          this.value = value;
          this.enabled = enabled;
      }

      public String GetName()
      {
          return name;
      }

      public String GetValue()
      {
          return value;
      }

      public bool IsEnabled()
      {
          return enabled;
      }

      public void SetName(String newName)
      {
          name = newName;
      }

      public void SetValue(String newValue)
      {
          value = newValue;
      }

      public void SetEnabled(bool newEnabled)
      {
          enabled = newEnabled;
      }

      /// <summary>
      /// MemberwiseClone copies the two string references and the flag. Strings are immutable and
      /// the flag is a value, so the clone can be changed without affecting the source.
      /// </summary>
      public override Object Clone()
      {
          return this.MemberwiseClone();
      }

  }
}
