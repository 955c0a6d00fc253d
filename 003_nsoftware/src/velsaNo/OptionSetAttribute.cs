// Absent from the first commit (issue 34): the marker attribute velsaNo.4.cs puts on its option-set classes, written from
// that caller: it names the option set and holds nothing else.
namespace velsaNo {
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public sealed class OptionSetAttribute : System.Attribute {
    public OptionSetAttribute(string name) {
      Name = name;
    }
    public string Name { get; }
  }
}
