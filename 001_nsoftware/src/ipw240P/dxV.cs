/*
 * Parses one "name=value" entry. Text without '=' is a name-only entry. The value is trimmed and
 * loses surrounding double quotes, and backslash escapes are undone on request. A bracketed part
 * of the name is moved into the index text. The value can be read raw or converted to a boolean,
 * int or long, and failed conversions throw dxQ code 202 naming the entry.
 */
using System;
namespace ipw240P {
internal sealed class dxV { public dxV(String entry) : this(entry, false) { }
 private String name = ""; private String value = ""; private bool nameOnly = false; private int index = -1; private String indexText = "";
 /// <summary>
 /// A null or empty entry leaves every field at its default: empty name and value, not name-only,
 /// index -1.
 /// </summary>
 public dxV(String entry, bool unescape) { if (entry == null || entry.Length == 0) {
  return ; }  int pos = entry.IndexOf("=", StringComparison.Ordinal);
  if (pos == -1) {
  nameOnly = true;
  name = entry.Trim(); } else {
  name = dxa.t(entry, 0, pos).Trim();
  if (pos < entry.Length - 1) {
  // Only a leading quote triggers stripping. A trailing quote is dropped if present, so "abc gives
  // abc.
  value = dxa.sa(entry, pos + 1).Trim(); }  if (value.StartsWith("\"", StringComparison.Ordinal)) {
  int end = value.Length;
  if (value[end - 1] == '"') {
  end--; }  value = dxa.t(value, 1, end);
  if (unescape) {
  dSr builder = new dSr(); for (int i = 0; i < value.Length; i++) {
   // \r, \n and \t map to control characters; any other escaped character is kept literally, so \"
   // gives ". A lone trailing backslash stays.
   if (value[i] == '\\' && i + 1 < value.Length) {
   i++;
   if (value[i] == 'r') {
   builder.CL('\r'); } else if (value[i] == 'n') { builder.CL('\n'); } else if (value[i] == 't') { builder.CL('\t'); } else { builder.CL(value[i]); } } else { builder.CL(value[i]); } }  value = builder.Y(); } } }
  pos = name.IndexOf("[", StringComparison.Ordinal);
  if (pos != -1) {
  int close = name.IndexOf("]", pos, StringComparison.Ordinal);
  // With no closing bracket, everything from '[' on is dropped. For example, Opt[3]x gives name
  // Optx and index text 3, and Opt[3 gives Opt and 3.
  if (close < 0) { close = name.Length; }  if (close != pos) { indexText = dxa.t(name, pos + 1, close).Trim(); }  name = dxa.t(name, 0, pos) + (close == name.Length ? "" : dxa.sa(name, close+1)); }  }
  public int QZ() {
  if (index < 0) {
  try {
  // The parsed index is cached. If parsing fails, for example on empty index text, index stays -1
  // and parsing is retried on the next call.
  index = int.Parse(indexText);
  } catch (Exception) { } }  return index; }
  public String DU() {
   return indexText; } public bool Dj () {
  return nameOnly; }  public bool u(String other) {
  return dxa.sF(name, other); }  public string DM() {
  return name; }  public string DN() {
  // DN and Dy both return the same unquoted, possibly unescaped value.
  return value; }  public string Dy() {
  return value; } public bool DB() { String text = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
  // Case and surrounding spaces are ignored. Any text other than these six words throws.
  if (text.Equals("1") || text.Equals("yes") || text.Equals("true")) { return true; }  if (text.Equals("0") || text.Equals("no") || text.Equals("false")) { return false; }  throw new dxQ(202, "Error parsing boolean value \"" + name + "\": [" + value + "]");
  }  public int Dp() {
  String text = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
  // The yes/no words are checked before numeric parsing, so "yes" yields 1.
  if (text.Equals("1") || text.Equals("yes") || text.Equals("true")) { return 1; }  if (text.Equals("0") || text.Equals("no") || text.Equals("false")) { return 0; }
  // A 0x prefix is removed and the rest is handed to dxa.sV, then narrowed to int. Any failure,
  // including one from that helper, is rethrown as dxQ 202.
  try { if (text.StartsWith("0x", StringComparison.Ordinal)) { return (int) dxa.sV(dxa.sa(text, 2)); }  return Int32.Parse(text);
  } catch (Exception) { throw new dxQ(202, "Error parsing integer value \"" + name + "\": [" + value + "]"); } }  public long DE() {
  // Unlike Dp, this accepts no yes/no/true/false words, only decimal text or 0x-prefixed text.
  String text = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
  try { if (text.StartsWith("0x", StringComparison.Ordinal)) { return dxa.su(dxa.sa(text, 2)); }  return Int64.Parse(text);
  } catch (Exception) { throw new dxQ(202, "Error parsing long value \"" + name + "\": [" + value + "]"); } } } }
