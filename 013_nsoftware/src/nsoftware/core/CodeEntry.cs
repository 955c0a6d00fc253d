/*
 * Holds a mutable code string paired with an integer location, read and written through getters
 * and setters, and copied by a Clone override of ips81hu.
 */
using System;
namespace nsoftware.core {
internal class CodeEntry : ips81hu {
  private string _code;
  private int _location;
 /// <summary>
 /// Defaults to an empty code and location 0.
 /// </summary>
 public CodeEntry() : this("", 0) {
 }
 public CodeEntry(String code) : this(code, 0) {
 }
 public CodeEntry(String code, int location) {
    _code = code;
    _location = location;
 }
 public String GetCode() {
    return _code;
 }
 public int GetLocation() {
    return _location;
 }
 public void SetCode(String code) {
    _code = code;
 }
 public void SetLocation(int location) {
    _location = location;
 }
 public override Object Clone() {
    return MemberwiseClone();
 }
}
}
