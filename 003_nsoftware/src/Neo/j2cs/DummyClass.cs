/*
 * An empty public class with only a parameterless constructor.
 */
namespace Neo.j2cs {
    public class DummyClass {
        public DummyClass() {
        }
    }
}
