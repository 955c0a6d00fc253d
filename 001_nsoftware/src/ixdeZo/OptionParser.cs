/*
 * Parses option strings made of items such as key<value>, separated by commas or semicolons, and
 * keeps the resulting JlB entries grouped by direction. SetOptions replaces every entry of one
 * direction with what an OptionParser yields from the input. toString joins that direction's x()
 * texts with ", ". The parser is a state machine over a char array: state 0 skips separators,
 * state 1 reads a key or a bare item, and state 2 reads a <value>.
 */
namespace ixdezo {
using System;

sealed class OptionParser {

  public static void SetOptions(dqi options, String input, int direction) {

    // Walks backwards so that RemoveAt cannot shift entries not yet visited; entries of other
    // directions are kept.
    for (int i = options.Count - 1; i >= 0; i--) {
      if (((JlB)options[i]).g() == direction) {
        options.RemoveAt(i);
      }
    }

    OptionParser o = new OptionParser(input);
    while (o.MoveNext()) {
      options.Add(new JlB(o.Key(), o.Value(), "", direction));
    }
  }

  public static String toString(dqi options, int direction) {
    dCp output = new dCp();
    for (int i = 0; i < options.Count; i++) {
      JlB option = (JlB)options[i];
      if (option.g() == direction) {
        // The separator is written only before the second and later entries.
        if (output.c() != 0) {
          output.GN(", ");
        }
        output.GN(option.x());
      }
    }

    return output.v();
  }

  /// <summary>
  /// pos and state persist between MoveNext calls; state goes back to 0 after each returned item.
  /// </summary>
  private int state = 0;
  private int pos = 0;
  private int docLength = 0;
  private char[] doc = null;
  private String token = "";
  private String key = "";

  internal OptionParser(String input) {
    doc = input.ToCharArray();
    docLength = doc.Length;
  }

/// <summary>
  /// Move to the next item.<p>
  /// The Key and Value fields will contain the the next key and its associated value.
  /// </summary>
  /// \return true If there are more items; false The end of input has been reached.
  public bool MoveNext() {
    // read token
    if (this.pos == docLength) {
      // Reached on empty input, and on the call after an item that ended exactly at the end of
      // input.
      return false;
    }

    key = token = "";

    int start_pos = this.pos;
    int valueIndex = this.pos;
    bool strInQuot = false;

    while (this.pos < docLength) {

      char ch = doc[this.pos++];

      // Whitespace is skipped before the state checks, so it never starts an item and never
      // advances valueIndex; trailing spaces are therefore excluded.
      if (Char.IsWhiteSpace(ch)) continue;

      if (state == 0) {
        if (ch == ',' || ch == ';') {
          continue;
        }
        start_pos = this.pos - 1;
        state = 1;
      }

      switch (state) {
        case 1:
          // A '<' outside quotes, with at least one key character before it, ends the key. One
          // pair of surrounding quotes is stripped, so "a"<1> gives key a.
          if (ch == '<' && valueIndex > start_pos && !strInQuot) {

            if (doc[start_pos] == '"') start_pos++;
            if (doc[valueIndex - 1] == '"') valueIndex--;

            this.key = new String(doc, start_pos, valueIndex - start_pos);

            start_pos = this.pos - 1;
            state = 2;
          }
          else if (!Char.IsWhiteSpace(ch)) {
            if (ch == '"') strInQuot = !strInQuot;

            // An item with no '<' ends here: its whole text becomes the value and Key stays empty.
            if (!strInQuot && ch == ',' || ch == ';') {
              if (doc[start_pos] == '<') start_pos++;
              if (doc[valueIndex - 1] == '>') valueIndex--;

              token = new String(doc, start_pos, valueIndex - start_pos);
              state = 0;
              return true;
            }
            
            // Inside quotes a backslash skips the next character, so an escaped quote does not
            // toggle strInQuot.
            if (ch == '\\' & strInQuot && this.pos < docLength) this.pos++;
          }

          valueIndex = this.pos;
          break;
        case 2:
          if (!Char.IsWhiteSpace(ch)) {
            if (ch == ',' || ch == ';') {
              if (doc[start_pos] == '<') start_pos++;
              if (doc[valueIndex - 1] == '>') valueIndex--;

              token = new String(doc, start_pos, valueIndex - start_pos);
              state = 0;
              return true;
            }
          }
          valueIndex = this.pos;
          break;
      }
    }

    // Input that ends without a separator still yields its last item. For a<1>, b<2> the first
    // call returns a/1 at the comma, and the second returns b/2 through this block.
    if (start_pos != valueIndex) {
      if (doc[start_pos] == '<') start_pos++;
      if (doc[valueIndex - 1] == '>') valueIndex--;
      token = new String(doc, start_pos, valueIndex - start_pos);
    }

    return (!(start_pos == valueIndex));
  }

  public String Key() {
    return key;
  }

  public String Value() {
    return token;
  }
}
}
