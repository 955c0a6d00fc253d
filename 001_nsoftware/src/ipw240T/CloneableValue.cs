namespace ipw240T {
  internal sealed class CloneableValue : CloneableBase {

    public CloneableValue() { }

    public override object Clone() {
      // Shallow copy: value fields are duplicated, but reference-type fields still point to the
      // same objects.
      return this.MemberwiseClone();
    }
  }
}
