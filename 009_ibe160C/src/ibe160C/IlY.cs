namespace ibe160C {
  /// <summary>A name and its value (an extra field of a GISB post).</summary>
  internal sealed class IlY {
    private string name;
    private string value;

    public IlY(string name, string value) {
      this.name = name;
      this.value = value;
    }

    public string o() {
      return name;
    }

    public string j() {
      return value;
    }
  }
}
