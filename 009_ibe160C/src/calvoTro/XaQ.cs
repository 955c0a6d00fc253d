/*
 * Parses a condition's type code and position list, which XfE reads through Q(), k() and c() to
 * build conditions.
 */
namespace calvoTro {
	using System;
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;
	
internal sealed class XaQ : fC {
  private int type;
  private fO positions = new fO();
  public XaQ() {
    type = 0;
  }
  
  public int Q() {
    return type;
  }
  
  public void b(int h) {
    type = h;
  }

  public string c(int h) {
    return positions.x(h);
  }

  public int k() {
    return positions.w();
  }

  /// <summary>
  /// A leading 'D' means the real code is typeCode[1], and values, read from index 1, is split on
  /// commas and trimmed. Otherwise values is cut into two-character slices starting at indices 0,
  /// 2, 4 and so on.
  /// </summary>
  public void Q(string typeCode, string values) { //varType, values
    bool delimited = false;
    char code = typeCode[0];
    if(code == 'D'){
      code = typeCode[1];
      delimited = true;
    }
    b(ParseType(code));
    positions.V();
    if(!delimited){
      for(int idx = 0; idx < values.Length; idx+=2){
	positions.b(Vm.a(values, idx, idx+2));
      }
    }else{
      values = Vm.a(values, 1, values.Length);
      string[] parts = Vm.XP(values, ",");
      for(int idx = 0; idx < parts.Length; idx++){
	positions.b(parts[idx].Trim());
      }
    }
  }

  /// <summary>
  /// Letters in either case and the digits 1 to 7 give codes 1 to 7; 4 and 7 have only digit forms.
  /// Anything else gives 0.
  /// </summary>
  private int ParseType(char code) {
   switch(code){
     case 'E':
     case 'e':
     case '1':	return 1;
     case 'P':	
     case 'p':
     case '2':	return 2;
     case 'R':
     case 'r':
     case '3':	return 3;
     case '4':	return 4;
     case 'C':
     case 'c':
     case '5':	return 5;
     case 'L':
     case 'l':
     case '6':	return 6;
     case '7':	return 7;
     default:return 0;
   }
  }
}
}
