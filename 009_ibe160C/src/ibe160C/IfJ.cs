/*
 * Splits record definition text into tokens: single-quoted strings, runs of word characters and
 * dots, and single delimiter characters, skipping whitespace between them. Characters are read one
 * at a time with a one-character lookahead, and line and column are tracked for error messages. An
 * end-of-file flag is set on the first failed read, and callers check it through K(). The check
 * helpers throw the exception returned by Iul.wj, with a message naming what was expected and the
 * current line and column.
 */
using ibe160C;
using System.CodeDom.Compiler;
using System.IO;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace ibe160C
{
	/**
	 * Tokenizer for record definition files.
	 */
	sealed class IfJ : uK
	{

		// ***************************************************************************
		// Class vars
		private TextReader reader = null;

		/// <summary>
		/// Starts at -1 so the first character read is column 0, and is reset to -1 on each
		/// newline.
		/// </summary>
		private int column = 0;

		private int line = 0;

		private bool endOfFile = false;

		/// <summary>
		/// '\0' stands for "no pending character".
		/// </summary>
		private char peeked = '\0';
		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public IfJ()
		{
			column = -1;
			line = 1;
			endOfFile = false;
			peeked = '\0';
		}

		public IfJ(EngineStream input) : base()
		{
			reader = new StreamReader((Stream) input);
			column = -1;
			line = 1;
			endOfFile = false;
			peeked = '\0';
		}
		// ***************************************************************************

		public void b()
		{
			// Closes at most once: the field is cleared, so later calls do nothing, and an
			// IOException from Close is ignored.
			if(reader != null) {
				try {
					reader.Close();
				} catch(IOException) {}
				reader = null;
			}
		}

		public string A(string description)
		{
			string token = U();
			w(token, description);
			return token;
		}

		public string U()
		{
			try {
				// End of file is checked before and after skipping whitespace, so input that ends
				// in whitespace gives null rather than an empty token.
				if(K()) {
					return null;
				}
				F();
				if(K()) {
					return null;
				}
				char first = next();
				// A leading single quote starts a quoted string, and the quotes are left out of
				// the token. Any other character starts a word.
				if(first == '\'') {
					return readQuoted();
				}
				return readWord(first);
			} catch(IOException ex) {
				throw new EdiEngineException(ex);
			}
		}

		/**
		 * Skips over white space.
		 */
		public void F()
		{
			while(!this.K()) {
				char current = peek();
				if(this.K()) return;
				if(!Iul.K(current)) {
					return;
				}
				this.next();
			}
		}

		/**
		 * @return true if char is a delimiter (neither a word char nor '.')
		 */
		public bool w(char c)
		{
			if(!Iul.wP(c) && !Iul.wb(c) && c != '.') {
				return true;
			}
			return false;
		}

		/**
		 * Return true if token is not empty and equals identifier.
		 */
		public bool A(string token, string identifier)
		{
			if(Iul.w(token)) {
				return false;
			}
			return Pb.fq(token, identifier);
		}

		/**
		 * Returns end of file flag
		 */
		public bool K() {return endOfFile;}

		/**
		 * Throws exception if token is empty.
		 */
		public void w(string token, string description)
		{
			if(Iul.w(token)) {
				prematureEnd(description);
			}
		}

		/**
		 * Throws exception if token is empty or
		 * doesn't match identifier.
		 */
		public void m(string token, string identifier)
		{
			if(Iul.w(token)) {
				prematureEnd(identifier);
			}
			if(!Pb.fq(token, identifier)) {
				expected(identifier, token);
			}
		}

		/**
		 * Consumes chars until closing quote is encountered.
		 */
		private string readQuoted()
		{
			string text = "";
			while(true) {
				char current = this.next();
				if(this.K()) {
					prematureEnd("quoted string");
				}
				// There is no escape: the first quote after the opening one ends the string, and
				// end of file first is an error.
				if(current == '\'') {
					break;
				}
				text = text + current;
			}
			return text;
		}

		/**
		 * Consumes chars until a blank or punctuation is encountered.
		 */
		private string readWord(char first)
		{
			string word = "" + first;
			char current;
			// A delimiter such as ',' or '[' is a whole token by itself. Other characters are
			// taken until whitespace, a delimiter or end of file, using peek so the stopping
			// character stays for the next token.
			if(w(first)) return word;
			while(true) {
				current = peek();
				if(this.K()) {
					break;
				}
				if(Iul.K(current) || w(current)) {
					break;
				}
				word = word + current;
				this.next();
			}
			return word;
		}

		private char peek()
		{
			// A newline is counted here when first peeked. next then only moves the column, so the
			// line is never counted twice.
			if(peeked != '\0') return peeked;
			int read = reader.Read();
			if(read < 0) {
				endOfFile = true;
				return '\0';
			}
			if(read == '\n') {
				line++;
				column = -1;
			}
			peeked = (char) read;
			return peeked;
		}

		private char next()
		{
			char pending = peeked;
			peeked = '\0';
			if(pending != '\0') {
				column++;
				return pending;
			}
			// Once end of file is set, reads return '\0' without touching the reader again.
			if(endOfFile) return '\0';
			int read = reader.Read();
			if(read < 0) {
				endOfFile = true;
				return '\0';
			}
			if(read == '\n') {
				line++;
				column = -1;
			}
			column++;
			return (char) read;
		}

		private void expected(string identifier, string found)
		{
			fail("Expected '" + identifier + "' but found '" + found + "'.");
		}

		private void prematureEnd(string description)
		{
			fail("Premature end of file while parsing " + description + ".");
		}

		private void fail(string message)
		{
			message = message + " Line " + line + ", Column " + column + ".";
			throw Iul.wj(message);
		}
	}
}
