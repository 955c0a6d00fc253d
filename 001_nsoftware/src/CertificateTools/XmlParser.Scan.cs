namespace CertificateTools {
	// The character scanner of XmlParser (Advance calls it, absent from the first commit): the same state
	// machine 023's XmlPullParser runs (RunParser), on this parser's fields and emit methods. It scans
	// the buffered input up to end and fires the events as markup completes.
	internal partial class XmlParser {
    private void ScanInput(int end) {
      char ch;
      bool reprocess;
      while (cursor != end) {
        ch = inputBuffer[cursor++];
        do {
          reprocess = false;
          switch (state) {
            case StateAfterMarkup:
              // Whitespace right after a tag is held back. The first non-space character flushes
              // it as a whitespace event and is then handled again as text.
              if ((charTable[ch] & CharWhitespace) != 0) break;
              if (ch == '<' || !preserveWhitespace) {
                markupOffset = cursor - 1; textEnd = cursor - 1; nameStart = cursor - 1;
                FlushCollectedText(FlushModeWhitespace);
              }
              state = StateContent;
              reprocess = true;
              break;
            case StateContent:
              switch (ch) {
                case '&':
                  // With treatEntityAsText set, '&' stays literal text.
                  if (!treatEntityAsText) { textEnd = cursor - 1; entityStart = cursor; state = StateContentEntity; }
                  break;
                case '<':
                  markupOffset = cursor - 1; textEnd = cursor - 1; nameStart = cursor;
                  FlushCollectedText(2); state = StateTagOpen;
                  // A fresh list is created rather than cleared, because DOM nodes keep a
                  // reference to the previous one.
                  if (!emitAttributeEvents) attributes = new Asn1Support.ObjectList();
                  break;
                case '\n':
                  if (trackNewlines) {
                    markupOffset = cursor; textEnd = cursor;
                    FlushCollectedText(3);
                  }
                  break;
              }
              break;
            case StateContentEntity:
              // An entity name ends at the first character that is neither a name character nor
              // '#'. The text before the '&' is flushed first, so the entity text follows it in
              // order.
              if ((charTable[ch] & CharName) == 0 && ch != '#') {
                markupOffset = cursor;
                entityEnd = cursor - 1;
                FlushCollectedText(FlushModeText);
                string ge = ResolveEntity(ch);
                textEnd = cursor;
                EmitEntityText(ge);
                state = StateContent;
                // A terminator other than ';' is still content, so it is scanned again as text.
                // textStart moves back with it so it is kept in the next span.
                if (ch != ';') {
                  textStart--;
                  cursor--;
                }
              }
              break;
            case StateUnquotedEntity:
              if ((charTable[ch] & CharName) == 0 && ch != '#') {
                markupOffset = cursor;
                entityEnd = cursor - 1;
                string gf = ResolveEntity(ch);
                if (nameEnd > nameStart) valueBuffer.AppendString(GetBufferRange(nameStart, nameEnd));
                valueBuffer.AppendString(gf);
                state = StateUnquotedValue;
                // After ';' the value continues past the terminator. Any other terminator is
                // rescanned as part of the unquoted value.
                if (ch != ';') { nameStart = entityEnd; cursor--; }
                else nameStart = cursor;
              }
              break;
            case StateSingleQuotedEntity:
              if ((charTable[ch] & CharName) == 0 && ch != '#') {
                markupOffset = cursor;
                entityEnd = cursor - 1;
                string gh = ResolveEntity(ch);
                valueBuffer.AppendString(GetBufferRange(nameStart, nameEnd));
                valueBuffer.AppendString(gh);
                // The quoted part before the '&' is already in valueBuilder, so the token span
                // restarts at the entity.
                nameEnd = entityEnd; nameStart = nameEnd;
                state = StateSingleQuotedValue;
                if (ch != ';') cursor--;
                else nameStart = cursor;
              }
              break;
            case StateDoubleQuotedEntity:
              if ((charTable[ch] & CharName) == 0 && ch != '#') {
                markupOffset = cursor;
                entityEnd = cursor - 1;
                string gi = ResolveEntity(ch);
                valueBuffer.AppendString(GetBufferRange(nameStart, nameEnd)); valueBuffer.AppendString(gi);
                nameEnd = entityEnd; nameStart = nameEnd;
                state = StateDoubleQuotedValue;
                if (ch != ';') cursor--;
                else nameStart = cursor;
              }
              break;
            case StateProcessingInstruction:
              // A processing instruction ends only at "?>". Every one of them, including the xml
              // declaration, goes to EmitDeclaration.
              if (ch == '>' && inputBuffer[cursor - 2] == '?') {
                markupOffset = cursor;
                nameEnd = cursor - 2;
                EmitDeclaration();
                state = StateAfterMarkup;
              }
              break;
            case StateCommentStart:
              if (ch == '-') {
                nameStart = cursor;
                state = StateComment;
              } else state = StateDeclaration;
              break;
            case StateComment:
              if (ch == '-') state = StateCommentDash;
              break;
            case StateCommentDash:
              if (ch == '-') state = StateCommentEnd;
              else state = StateComment;
              break;
            case StateCommentEnd:
              // With htmlComments, "--" followed by whitespace also closes the comment, and more
              // dashes keep it waiting for the close. Otherwise "--" must be followed directly by
              // '>'.
              if (htmlComments) {
                if (ch == '-') { state = StateCommentEnd; break; }
                if (System.Char.IsWhiteSpace(ch)) {
                  if (inputBuffer[cursor - 3] == '-' && inputBuffer[cursor - 2] == '-') {
                    markupOffset = cursor;
                    nameEnd = cursor - 3;
                    EmitComment();
                  }
                  break;
                }
              }
              if (ch != '>') throw new NativeException(ErrorInvalidCharacter, "Invalid XML: extra characters in comment declaration.");
              markupOffset = cursor;
              // The comment text stops before the closing "--".
              nameEnd = cursor - 3;
              EmitComment();
              textStart = cursor;
              state = StateAfterMarkup;
              break;
            case StateCDataKeyword:
              if (ch == '[') {
                state = StateCData;
                textStart = cursor;
                nameEnd = cursor - 1;
              } else if (ch == '>' && inputBuffer[cursor - 2] == ']') {
                markupOffset = cursor;
                nameEnd = cursor - 2;
                EmitCData();
                state = StateContent;
              }
              break;
            case StateCData:
              // The body ends at "]]>". Those three characters are excluded from the content.
              if (ch == '>' && inputBuffer[cursor - 2] == ']' && inputBuffer[cursor - 3] == ']') {
                markupOffset = cursor;
                textEnd = cursor - 3;
                EmitCData();
                state = StateContent;
              }
              break;
            case StateMarkupDeclaration:
              if (ch == '-') state = StateCommentStart;
              else if (ch == '>') { textStart = cursor; state = StateAfterMarkup; }
              else if (ch == '[') { nameStart = cursor; state = StateCDataKeyword; }
              else state = StateDeclaration;
              break;
            // Quoted strings and bracketed internal subsets are skipped so that a '>' inside them
            // does not end the declaration.
            case StateDeclaration:
              switch (ch) {
                case '>':
                  markupOffset = cursor;
                  nameEnd = cursor - 1;
                  EmitDoctype();
                  state = StateAfterMarkup; break;
                case '[': state = StateInternalSubset; break;
                case '"': state = StateDeclDoubleQuote; break;
                case '\'': state = StateDeclSingleQuote; break;
              }
              break;
            case StateInternalSubset:
              if (ch == ']') state = StateDeclaration;
              break;
            case StateDeclSingleQuote:
              if (ch == '\'') state = StateDeclaration;
              break;
            case StateDeclDoubleQuote:
              if (ch == '"') state = StateDeclaration;
              break;
            case StateTagOpen:
              // cursor has already passed both '<' and the current character, so cursor - 2 is
              // the offset of '<'.
              elementStart = cursor - 2;
              // A '<' that cannot start markup is taken back as text. It is an error only in
              // strict mode with validateLessThanSign on.
              if ((charTable[ch] & CharNameStart) == 0 && (ch != '/' && ch != '?' && ch != '!')) {
                textStart = cursor - 2;
                state = StateContent;
                cursor--;
                if (!IsLenient() && validateLessThanSign && inputBuffer[cursor - 1] == '<')
                  throw new NativeException(ErrorInvalidCharacter, "Unescaped character < in the XML");
                break;
              }
              state = StateElementName;
              reprocess = true;
              break;
            case StateElementName:
              if ((charTable[ch] & CharName) != 0) break;
              markupOffset = cursor;
              if (ch == '!') { nameStart = cursor; FlushCollectedText(FlushModeText); state = StateMarkupDeclaration; break; }
              if (ch == '?') { nameStart = cursor; FlushCollectedText(FlushModeText); state = StateProcessingInstruction; break; }
              // "</" is the only way into end-tag parsing; a '/' elsewhere in a name does not lead
              // there.
              if (ch == '/' && inputBuffer[cursor - 2] == '<') { state = StateEndTag; nameStart = cursor; break; }
              // Inside a SCRIPT element, start tags are not parsed and the characters are kept as
              // text.
              if (inScript) { textStart--; state = StateContent; cursor--; break; }
              nameEnd = cursor - 1;
              markupFound = true;
              StartElementName();
              if (ch == '>') {
                textStart = cursor;
                // "<a/>" reaches '>' with '/' just before it, which makes it an empty element.
                if (inputBuffer[cursor - 2] == '/') EmptyElement();
                else StartElement(false);
                state = StateAfterMarkup; break;
              }
              state = StateInTag;
              break;
            case StateInTag:
              // Whitespace and '/' between attributes are skipped. textStart follows them so that
              // no text is left pending once the tag closes.
              if ((charTable[ch] & CharWhitespace) != 0 || ch == '/') { textStart = cursor; break; }
              if (ch == '>') {
                markupOffset = cursor; textStart = cursor;
                if (inputBuffer[cursor - 2] == '/') { EmptyElement(); } else {
                  StartElement(false);
                }
                state = StateAfterMarkup; break;
              }
              if (!IsLenient() && (charTable[ch] & CharNameStart) == 0) {
                throw new NativeException(ErrorInvalidCharacter, "Invalid character " + ch + " used as the Attribute Name");
              }
              nameStart = cursor - 1;
              state = StateAttributeName;
              break;
            case StateAttributeName: {
                bool spce = (charTable[ch] & CharWhitespace) != 0;
                bool endm = ch == '>';
                bool eqch = ch == '=';
                bool slsh = ch == '/';
                if (spce | endm | eqch | slsh) {
                  nameEnd = cursor - 1;
                  EndAttributeName();
                  if (spce) {
                    state = StateAfterAttributeName;
                    nameStart = cursor;
                  }
                  else if (eqch) {
                    state = StateAfterEquals;
                  } else {
                    nameEnd = cursor - 1;
                    EndAttribute();
                    if (endm) {
                      textStart = cursor;
                      if (inputBuffer[cursor - 2] == '/') EmptyElement();
                      else StartElement(false);
                      state = StateAfterMarkup;
                    } else
                      state = StateInTag;
                  }
                  break;
                }
                if (!IsLenient() && (charTable[ch] & CharName) == 0) {
                  throw new NativeException(ErrorInvalidCharacter, "Invalid character " + ch + " used as the Attribute Name");
                }
              }
              break;
            case StateAfterAttributeName:
              if ((charTable[ch] & CharWhitespace) != 0) break;
              nameStart = cursor - 1;
              if (ch == '=') { state = StateAfterEquals; break; }
              if (ch == '>') {
                markupOffset = cursor;
                nameEnd = cursor - 1;
                EndAttribute();
                if (inputBuffer[cursor - 2] == '/')
                  EmptyElement();
                else
                  StartElement(false);
                state = StateAfterMarkup; break;
              }
              nameEnd = cursor - 1;
              EndAttribute(); nameStart = cursor - 1; state = StateAttributeName;
              break;
            case StateAfterEquals:
              if ((charTable[ch] & CharWhitespace) != 0) break;
              switch (ch) {
                case '>':
                  // "name=>" with no value is rejected while tracking elements. Otherwise the
                  // attribute is stored with an empty value.
                  if (validateNesting) { throw new NativeException(ErrorInvalidCharacter, "Invalid XML markup."); }
                  markupOffset = cursor;
                  nameEnd = cursor - 1;
                  EndAttribute();
                  if (inputBuffer[cursor - 2] == '/')
                    EmptyElement();
                  else
                    StartElement(false);
                  state = StateAfterMarkup;
                  break;
                case '\'':
                  state = StateSingleQuotedValue;
                  nameStart = cursor;
                  break;
                case '"':
                  state = StateDoubleQuotedValue;
                  nameStart = cursor;
                  break;
                case '&':
                  state = StateUnquotedEntity;
                  entityStart = cursor;
                  valueHasEntities = true;
                  valueBuffer.SetLength(0);
                  break;
                default:
                  nameStart = cursor - 1;
                  state = StateUnquotedValue;
                  break;
              }
              break;
            case StateUnquotedValue: {
                bool endm = ch == '>';
                if (ch == '&') {
                  if (!valueHasEntities) {
                    valueHasEntities = true;
                    valueBuffer.SetLength(0);
                  }
                  nameEnd = cursor - 1;
                  state = StateUnquotedEntity;
                  entityStart = cursor;
                  break;
                }
                if ((charTable[ch] & CharWhitespace) != 0 || endm) {
                  nameEnd = cursor - 1;
                  // In an unquoted value, a '/' directly before '>' closes an empty element and is
                  // not part of the value, so "<a b=c/>" gives b = "c".
                  bool isEmpty = inputBuffer[cursor - 2] == '/';
                  if (endm && isEmpty) nameEnd = cursor - 2;
                  markupOffset = cursor;
                  EndAttribute();
                  if (endm) {
                    textStart = cursor;
                    if (isEmpty) EmptyElement();
                    else StartElement(false);
                    state = StateAfterMarkup;
                  } else
                    state = StateInTag;
                }
              }
              break;
            case StateSingleQuotedValue:
              switch (ch) {
                case '&':
                  if (!treatEntityAsText) {
                    if (!valueHasEntities) {
                      valueHasEntities = true;
                      valueBuffer.SetLength(0);
                    }
                    nameEnd = cursor - 1;
                    entityStart = cursor;
                    state = StateSingleQuotedEntity;
                  }
                  break;
                case '\'':
                  nameEnd = cursor - 1;
                  EndAttribute();
                  state = StateInTag;
                  break;
              }
              break;
            case StateDoubleQuotedValue:
              if (ch == '"') {
                nameEnd = cursor - 1;
                EndAttribute();
                state = StateInTag;
              } else
                if (ch == '&' && !treatEntityAsText) {
                if (!valueHasEntities) {
                  valueHasEntities = true;
                  valueBuffer.SetLength(0);
                }
                nameEnd = cursor - 1;
                entityStart = cursor;
                state = StateDoubleQuotedEntity;
              }
              break;
            case StateEndTag:
              // "</" followed by a non-name character falls back to text, with the '<' kept in the
              // span.
              if (inputBuffer[cursor - 2] == '/' && (charTable[ch] & CharNameStart) == 0) {
                textStart--;
                state = StateContent; cursor--;
                break;
              }
              if ((charTable[ch] & CharName) != 0) break;
              state = StateEndTagTrailer; nameEnd = cursor - 1;
              reprocess = true;
              break;
            case StateEndTagTrailer:
              if ((charTable[ch] & CharWhitespace) != 0) break;
              markupOffset = cursor;
              EndElement(false);
              // Any character other than '>' after the end-tag name means extra content in the end
              // tag. That is an error when tracking and is skipped to '>' otherwise.
              state = ch != '>' ? StateAfterEndTag : StateAfterMarkup;
              break;
            case StateAfterEndTag:
              if (validateNesting)
                throw new NativeException(ErrorInvalidCharacter, "Invalid XML markup.");
              if (ch == '>')
                state = StateContent;
              break;
            default:
              break;
          }
        } while (reprocess);
      }
    }
	}
}
