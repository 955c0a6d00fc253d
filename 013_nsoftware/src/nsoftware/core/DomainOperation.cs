/*
 * Holds three mutable strings (a domain, an opcode and an option), read and written through paired
 * getters and setters, and copied by Clone.
 */
using System;
namespace nsoftware.core {
internal class DomainOperation : ips81hu {
  private string _domain;
  private string _opcode;
  private string _option;
 /// <summary>
 /// Omitted arguments become empty strings, so a default instance returns empty strings rather than
 /// null.
 /// </summary>
 public DomainOperation() : this("", "", "") {
 }
 public DomainOperation(String domain, String opcode) : this(domain, opcode, "") {
 }
 public DomainOperation(String domain, String opcode, String option) {
    _domain = domain;
    _opcode = opcode;
    _option = option;
 }
 public String GetDomain() {
    return _domain;
 }
 public String GetOpcode() {
    return _opcode;
 }
 public String GetOption() {
    return _option;
 }
 public void SetDomain(String domain) {
    _domain = domain;
 }
 public void SetOpcode(String opcode) {
    _opcode = opcode;
 }
 public void SetOption(String option) {
    _option = option;
 }
 /// <summary>
 /// MemberwiseClone shares the immutable string references, so the copy is still independent.
 /// </summary>
 public override Object Clone() {
    return MemberwiseClone();
 }
}
}
