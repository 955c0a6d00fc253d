/*
 * Two small holders built on a cloneable base: one wraps a single string, the other keeps XML
 * declaration settings (version, encoding, standalone). Each setter that takes a string turns null
 * into an empty string.
 */
using Cpd = AeadCipher.CloneableBase;
namespace zalveZo {
      internal sealed class PrincipalElements : Cpd {
          private string value = "";
          public PrincipalElements() {}
          /// <summary>
          /// Stores the argument as given, without the null-to-empty mapping that SetValue applies.
          /// </summary>
          public PrincipalElements(string value) {
            this.value = value;
          }
          public string  GetValue() {
            return this.value;
          }
          public void    SetValue(string value) {
            this.value = (value == null ? "" : value);
          }

          /// <summary>
          /// MemberwiseClone copies the field, so a later SetValue on the clone leaves the original
          /// unchanged.
          /// </summary>
          public override object Clone() { return MemberwiseClone(); }
      }

      internal sealed class XMLHeader : Cpd {
          private string version = "1.0";
          private string encoding = "utf-8";
          private bool   standalone = true;
          public XMLHeader() {}
          /// <summary>
          /// Assigns the arguments unchanged, unlike the setters, which map null to an empty
          /// string.
          /// </summary>
          public XMLHeader(string version, string encoding, bool standalone) {
            this.version = version;
            this.encoding = encoding;
            this.standalone = standalone;
          }
          /// <summary>
          /// Restores the same defaults as the field initializers.
          /// </summary>
          public void Reset() {
            this.version = "1.0";
            this.encoding = "utf-8";
            this.standalone = true;
          }
          public string  GetVersion() {
            return this.version;
          }
          public void    SetVersion(string version) {
            this.version = (version == null ? "" : version);
          }
          public string  GetEncoding() {
            return this.encoding;
          }
          public void    SetEncoding(string encoding) {
            this.encoding = (encoding == null ? "" : encoding);
          }
          public bool    GetStandalone() {
            return this.standalone;
          }
          public void    SetStandalone(bool standalone) {
            this.standalone = standalone;
          }

          /// <summary>
          /// Only version is checked, so after SetVersion(null) or SetVersion("") the header
          /// reports empty whatever encoding holds.
          /// </summary>
          public bool    IsEmpty() {
            return (this.version.Length <= 0);
          }

          public override object Clone() { return MemberwiseClone(); }
      }
}
