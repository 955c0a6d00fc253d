/*
 * Holds state in public text, number, counter, flag, byte-array and list fields, starting from
 * empty or zero defaults, and can be duplicated through Clone.
 */
using System;
 
namespace zalveZo{
internal sealed class HttpClientState : KKp{
  /// <summary>
  /// Shallow copy: the clone shares the same list and array objects, so changing their contents
  /// through one copy also changes the other.
  /// </summary>
  public override object Clone(){
    return this.MemberwiseClone();
  }
  public string FirstText = "";
  public string SecondText = "";
  public Int32 FirstNumber = 0;
  public byte[] FirstData = KQC.o;
  public Int64 FirstCount = 0L;
  public Int64 SecondCount = 0L;
  public Int64 ThirdCount = 0L;
  public Int64 FourthCount = 0L;
  public KQl FirstList = new KQl();
  public KQl SecondList = new KQl();
  public bool Flag = false;
  public Int32 SecondNumber = 0;
  public byte[] SecondData = KQC.o;
  public byte[] ThirdData = KQC.o;
  public HttpClientState(){
  }
}

}
