/*
 * Splits a person's name into prefix, first, middle and last parts. Parse trims the text,
 * separates a comma-led surname part from the given names, reads an optional courtesy prefix and
 * splits words on spaces. It then assigns parts by position and by which words look like initials.
 * Any character other than letters, hyphen, dot and comma aborts the split, and the whole text is
 * kept as the first name.
 */
using System;

namespace App.Transactions {
	internal sealed class ValueParser {
		private String firstName, middleName, lastName, prefix, fullName;

		public ValueParser() {
			this.firstName = "";
			this.middleName = "";
			this.lastName = "";
			this.prefix = "";
			this.fullName = "";
		}

		public String GetFirstName() {
			return this.firstName;
		}

		public String GetMiddleName() {
			return this.middleName;
		}

		public String GetLastName() {
			return this.lastName;
		}

		public String GetPrefix() {
			return this.prefix;
		}

		public String GetFullName() {
			return this.fullName;
		}

		private int GetPrefixLength(String text, int start) {
			int length = 0;
			// Five spaces of padding keep the lookahead, up to four letters plus one following
			// character, inside the string.
			String padded = text.ToLower() + "     ";
			// "mrs" is tried before "mr" because "mr" would match its start.
			if (TextUtility.Substring(padded, start, start + 3).Equals("mrs")) {
				length = 3;
			} else {
				if (TextUtility.Substring(padded, start, start + 2).Equals("mr")) {
					length = 2;
				} else {
					if (TextUtility.Substring(padded, start, start + 2).Equals("ms")) {
						length = 2;
					} else {
						if (TextUtility.Substring(padded, start, start + 2).Equals("dr")) {
							length = 2;
						} else {
							if (TextUtility.Substring(padded, start, start + 4).Equals("miss")) {
								length = 4;
							}
						}
					}
				}
			}
			if (length > 0) {
				// A prefix counts only when a dot or space follows it, and that character is
				// included: "Dr. John" gives length 3, while "Drew" gives 0.
				if (padded[start + length] == '.' || padded[start + length] == ' ') {
					length++;
				} else {
					length = 0;
				}
			}
			// At the end of the string the padding space was counted, so the length is cut back;
			// "Mr" alone gives 2.
			if (length > 0 && start + length > text.Length) {
				length = text.Length - start;
			}
			return length;
		}

		private bool IsNameChar(char ch) {
			if (ch == '-' || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || ch == '.' || ch == ',') {
				return true;
			} else {
				return false;
			}
		}

		private int GetWordLength(String text, int position) {
			int length = 0;
			while (position < text.Length) {
				if (text[position] == ' ') {
					break;
				}
				if (IsNameChar(text[position])) {
					length++;
					position++;
				} else {
					// Digits, apostrophes and other characters raise NameFormatException, so
					// "O'Brien" makes Parse fall back to keeping the whole text.
					throw new NameFormatException();
				}
			}
			return length;
		}

		private int CountSpaces(String text, int position) {
			int count = 0;
			while (position < text.Length) {
				if (text[position] != ' ') {
					break;
				}
				count++;
				position++;
			}
			return count;
		}

		private void ReadWords(String text, int position, WordList words) {
			int length = GetWordLength(text, position);
			// The first word must be non-empty, so text starting with a comma, such as ", John",
			// fails.
			if (length == 0) {
				throw new NameFormatException();
			}
			words.Add(TextUtility.Substring(text, position, position + length));
			position += length;
			// Runs of spaces between words are skipped. The loop ends at the end of the text,
			// where the next word length is 0.
			do {
				position += this.CountSpaces(text, position);
				length = GetWordLength(text, position);
				if (length > 0) {
					words.Add(TextUtility.Substring(text, position, position + length));
					position += length;
				}
			} while (length > 0);
		}

		private void ReadGivenNames(String text, int position, WordList words) {
			int length = GetPrefixLength(text, position);
			if (length > 0) {
				this.prefix = TextUtility.Substring(text, position, position + length);
				position += length;
				position += this.CountSpaces(text, position);
			}
			ReadWords(text, position, words);
		}

		private void Split(String name, WordList givenNames, WordList surnames) {
			name = name.Trim();
			int comma = name.IndexOf(',');
			if (comma == -1) {
				ReadGivenNames(name, 0, givenNames);
			} else {
				ReadWords(TextUtility.Substring(name, 0, comma), 0, surnames);
				// The number of spaces after the comma in the full name equals the leading spaces
				// of the substring, so it serves as the start position within that substring.
				ReadGivenNames(TextUtility.SubstringFrom(name, comma + 1), this.CountSpaces(name, comma + 1), givenNames);
			}
		}

		/// <summary>
		/// An initial is one name character, optionally followed by a dot, such as "Q" or "Q.".
		/// </summary>
		private bool IsInitial(String word) {
			if (word.Length > 2) {
				return false;
			} else {
				if (word.Length == 0) {
					return false;
				} else {
					if (word.Length == 1) {
						return IsNameChar(word[0]);
					} else {
						return IsNameChar(word[0]) && word[1] == '.';
					}
				}
			}
		}

		private void AssignParts(WordList givenNames, WordList surnames) {
			this.firstName = "";
			this.middleName = "";
			this.lastName = "";
			int index;
			bool found;
			// Comma form: "Smith, John Q." gives last "Smith", middle "Q." and first "John". A
			// trailing initial is taken as the middle name only when there is more than one given
			// name.
			if (surnames.Count > 0) {
				this.lastName = surnames.Join(0, surnames.Count - 1);
				if (givenNames.Count > 1 && IsInitial(givenNames.Items[givenNames.Count - 1])) {
					this.middleName = givenNames.Items[givenNames.Count - 1];
					this.firstName = givenNames.Join(0, givenNames.Count - 2);
				} else {
					this.firstName = givenNames.Join(0, givenNames.Count - 1);
				}
			} else {
				// Without a comma, initials are searched from the second-to-last word back to the
				// second word, never the first. "John Q. Public" gives first "John", middle "Q."
				// and last "Public". "Mary Ann Lee" gives last "Lee" and a first name joined from
				// "Mary" and "Ann".
				if (givenNames.Count > 2) {
					index = givenNames.Count - 2;
					found = false;
					while (!found && index > 0) {
						if (IsInitial(givenNames.Items[index])) {
							found = true;
						} else {
							index--;
						}
					}
					if (found) {
						this.middleName = givenNames.Items[index];
						this.firstName = givenNames.Join(0, index - 1);
						this.lastName = givenNames.Join(index + 1, givenNames.Count - 1);
					} else {
						this.lastName = givenNames.Items[givenNames.Count - 1];
						this.firstName = givenNames.Join(0, givenNames.Count - 2);
					}
				} else {
					if (givenNames.Count == 2) {
						this.lastName = givenNames.Items[1];
						this.firstName = givenNames.Items[0];
					} else {
						// A single word is a first name, unless a prefix was read, as in "Mr.
						// Smith", where it becomes the last name.
						if (givenNames.Count == 1) {
							if (this.prefix.Equals("")) {
								this.firstName = givenNames.Items[0];
							} else {
								this.lastName = givenNames.Items[0];
							}
						}
					}
				}
			}
		}

		public bool Parse(String name) {
			try {
				this.fullName = name;
				// Prefix is reset here because ReadGivenNames sets it only when one is found.
				this.prefix = "";
				WordList givenNames = new WordList();
				WordList surnames = new WordList();
				Split(name, givenNames, surnames);
				AssignParts(givenNames, surnames);
			} catch (NameFormatException) {
				// On a malformed name, the whole text becomes the first name and Parse returns
				// false.
				this.firstName = name;
				this.middleName = "";
				this.lastName = "";
				this.prefix = "";
				return false;
			}
			return true;
		}

	}
}
