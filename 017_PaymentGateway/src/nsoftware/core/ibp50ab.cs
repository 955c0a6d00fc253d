/*
 * Holds a name and a value string, both empty by default. Equality looks only at the name. It
 * matches either a bare string or another pair's name, so pairs with different values still
 * compare equal.
 */
using System;

namespace nsoftware.core {
  internal class ibp50ab : ibp50jl {
    public ibp50ab() : this("", ""){
    }
    private String name = "";
    private String value = "";
    public ibp50ab(String itemName, String itemValue){
      b(itemName);
      a(itemValue);
    }

    public void b(String itemName){
      name = itemName;
    }

    public void a(String itemValue){
      value = itemValue;
    }

    public String c(){
      return name;
    }

    public String a(){
      return value;
    }

    /// <summary>
    /// A string argument is compared with this name directly. Any type other than a string or this
    /// class gives false.
    /// </summary>
    public override bool Equals(Object o){
      if (o is String)
	return this.c().Equals((String)o);
      else if (o is ibp50ab)
	return this.c().Equals(((ibp50ab)o).c());
      else
	return false;
    }

    public Object b(){
      return MemberwiseClone();
    }
  }
}
