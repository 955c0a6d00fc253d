/*
 * Holds one name and one value as strings, both empty unless set through the constructor or the N
 * and M setters.
 */
namespace calvoTro {
  internal sealed class XHw : fC {
    private string name = "";
    private string value = "";

    public XHw() {}
    public XHw(string name, string value) {
      this.name = name;
      this.value = value;
    }

    public string P() {
      return name;
    }

    public string x() {
      return value;
    }

    public void N(string name) {
      this.name = name;
    }

    public void M(string value) {
      this.value = value;
    }
  }
}
