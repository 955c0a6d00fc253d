/*
 * Holds five values fixed by its constructor: an id, a name, version texts, an int array and a
 * count; it has no logic.
 */
namespace nsoftware.core {
/**
* Internal use only.
*/
internal class ibq42eg {
  internal int a;
  internal nsoftware.core.j2cs.ibq42d b;
  internal nsoftware.core.j2cs.ibq42d[] c;
  internal int[] d;
  internal int e;

  internal ibq42eg(int id, nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d[] versions, int[] codes, int count) {
    a = id;
    b = name;
    c = versions;
    d = codes;
    e = count;
  }
}
}
