/*
 * Turns a comma-separated text of key=value entries, set by SetPairText, into parallel Keys and
 * Values lists when Parse is called; both lists stay null until then.
 */
using Common;
using TokenReader = Asn1Support.StringTokenizer;

namespace TlsHandshake {
	
	internal class KeyValueParser {

		// The two collections that make up the class.
		public ObjectList Keys;
		public ObjectList Values;
		
		private string _pairText = "";
		private string _description = "";
		private string _comment = "";
		private bool _enabled = true;
		
		// Constructors.
		public KeyValueParser() {
			_enabled = true;
		}
		
		// Methods.
		public void SetEnabled(bool e) {
			_enabled = e;
		}
		
		public void SetPairText(string e) {
			_pairText = e;
		}
		
		public void SetDescription(string e) {
			_description = e;
		}
		
		public void SetComment(string e) {
			_comment = e;
		}
		
		public bool IsEnabled() {
			return _enabled;
		}
		
		public string GetPairText() {
			return _pairText;
		}
		
		public string GetDescription() {
			return _description;
		}
		
		public string GetComment() {
			return _comment;
		}
		
		public void Parse() {
			// Each call replaces earlier results instead of adding to them.
			Keys = new ObjectList();
			Values = new ObjectList();
			TokenReader q = new TokenReader(_pairText, ",", false);
			while (q.HasMoreTokens()) {
				string e = q.NextToken();
				// Only the first '=' decides the split, and it is matched by ordinal comparison.
				int i = e.IndexOf("=",
					System.StringComparison.Ordinal);
				
				// A token without '=' gets an empty value: " flag " yields key "flag" and value
				// "".
				if (i == -1) {
					Keys.Add(e.Trim());
					Values.Add("");
				}
				
				else {
					Keys.Add(StringUtil._Cad(e, 0, i).Trim());
					Values.Add(StringUtil._05G(e, i + 1).Trim());
				}
			}
		}
		
		/// <summary>
		/// The copy is shallow, so the clone shares the same Keys and Values lists.
		/// </summary>
		public object Clone() {
			return this.MemberwiseClone();
		}
	}
}
