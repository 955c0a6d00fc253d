/*
 * Holds one record of an id, a name, five strings and two longs, set once through a constructor
 * and read back through getters; no member here changes them afterwards, and Clone gives a
 * field-by-field copy.
 */
using RoY = AeadCipher.CloneableBase;
using System;

using nsoftware.async;

namespace melnoLor {
internal sealed class EntryRecord : RoY {

  private long id;
  private string name;
  private string firstText;
  private string secondText;
  private string thirdText;
  private string fourthText;
  private long firstNumber;
  private long secondNumber;
  private string fifthText;

  /// <summary>
  /// Stores each argument as given with no null or range checks, so a null string passed here comes
  /// back unchanged from its getter.
  /// </summary>
  public EntryRecord(long idValue, string nameValue, string firstTextValue, string secondTextValue, string thirdTextValue, string fourthTextValue, long firstNumberValue, long secondNumberValue, string fifthTextValue) {
    this.id = idValue;
    this.name = nameValue;
    this.firstText = firstTextValue;
    this.secondText = secondTextValue;
    this.thirdText = thirdTextValue;
    this.fourthText = fourthTextValue;
    this.firstNumber = firstNumberValue;
    this.secondNumber = secondNumberValue;
    this.fifthText = fifthTextValue;
  }

  /// <summary>
  /// Fills every string with an empty string and every number with zero, so a record built this way
  /// returns no nulls from its getters.
  /// </summary>
  public EntryRecord() {
    this.id = 0L;
    this.name = "";
    this.firstText = "";
    this.secondText = "";
    this.thirdText = "";
    this.fourthText = "";
    this.firstNumber = 0L;
    this.secondNumber = 0L;
    this.fifthText = "";
  }

  public long GetId() {
    return id;
  }

  public string GetName() {
    return name;
  }

  public string GetFirstText() {
    return firstText;
  }

  public string GetSecondText() {
    return secondText;
  }

  public string GetThirdText() {
    return thirdText;
  }

  public string GetFourthText() {
    return fourthText;
  }

  public long GetFirstNumber() {
    return firstNumber;
  }

  public long GetSecondNumber() {
    return secondNumber;
  }

  public string GetFifthText() {
    return fifthText;
  }

  /// <summary>
  /// MemberwiseClone copies each field; since they are longs and immutable strings, the copy shares
  /// no changeable state with the original.
  /// </summary>
  public override Object Clone() {
    return this.MemberwiseClone();
  }

}
}
