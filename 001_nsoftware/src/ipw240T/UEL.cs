/*
 * Parses comma- or semicolon-separated address lists, in which each entry may have a display name
 * (optionally quoted) and an address (optionally in angle brackets), and keeps the results as UwP
 * entries tagged by type in an XXw. The static x drops every entry of one type, then refills it by
 * calling w() repeatedly and reading N() and F() after each true result. The static p joins the
 * h() text of the entries of one type with ", ".
 */
namespace ipw240T
{
using System;

using nsoftware.ipworks240T.System;

	internal sealed class UEL {

		public static void x(XXw list, string value, int type) {
			for (int index = list.Count - 1; index >= 0; index--) {
				if (((UwP) list[index]).S() == type) list.RemoveAt(index);
			}
		
			UEL parser = new UEL(value);
			while (parser.w()) {			
				list.Add(new UwP(parser.N(), parser.F(), "", type));
			}
		}

		public static string p(XXw list, int type) {
			XXq builder = new XXq();
			for (int index = 0; index < list.Count; index++) {
				UwP entry = (UwP) list[index];
				if (entry.S() == type) {
					if (builder.b() != 0) {
						builder.OI(", ");
					}
					builder.OI(entry.h());	
				}
			}
			return builder.F();		
		}

        /// <summary>
        /// state is 0 while skipping separators, 1 inside an entry and 2 after a '&lt;' that
        /// followed a display name; position is the next char to read.
        /// </summary>
        private int state=0;
        private int position=0;
        private int length=0;

       	private char[] chars=null;

        private string address="";
        private string displayName="";

		internal UEL(string value) {
			this.chars = value.ToCharArray();
		    this.length = this.chars.Length;
		}


        /// <summary>
        /// Returns true with F() and N() set for the next entry, or false at the end of input.
        /// Whitespace is skipped outright and never moves end, so surrounding spaces are trimmed;
        /// separators inside double quotes do not split, and a backslash inside quotes skips the
        /// next char. Example: "\"Ann B\" &lt;a@x&gt;, c@y" gives N() "Ann B" with F() "a@x", then
        /// F() "c@y" with an empty N(), then false.
        /// </summary>
        public bool w() {

            if (this.position == this.length) {
                // EOF
                return false;
            }
		        
            this.displayName=this.address="";
                            
            int start = this.position;
            int end = this.position;
		        
            bool inQuotes = false;
                     
            while (this.position < this.length) {
                   
                char ch = this.chars[this.position++];
                       
                if (char.IsWhiteSpace(ch))
                    continue;
                
                switch (this.state) {
                    case 0:
                        if (ch == ',' || ch == ';') 
                            continue;
                        start = this.position - 1;
                        this.state = 1;
                        break;

                    case 2:
                        if (!char.IsWhiteSpace(ch)) {
                            if (ch == ',' || ch == ';') {
                                if (this.chars[start] == '<') start++;
                                if (this.chars[end - 1] == '>') end--;

                                this.address = new string(this.chars,start,(end-start));

                                this.state = 0;

                                return true;
                            }
                        }
                        end = this.position;
                        continue;
                            
                }

                // A '<' outside quotes that follows some text turns that text into the display
                // name, with one pair of surrounding quotes stripped; the address is then taken
                // from the '<' on.
                if (ch == '<' && end > start && !inQuotes) {
                        
                    if (this.chars[start] == '"') start++;
                    if (this.chars[end - 1] == '"') end--;

                    this.displayName = new string(this.chars, start, (end - start));

                    start = this.position - 1;
                    this.state = 2;
                }
                    
                else if (!char.IsWhiteSpace(ch)) {
                       
                    if (ch == '"') inQuotes = !inQuotes;
                       
                    if (!inQuotes && (ch == ',' || ch == ';')) {
                            
                        if (this.chars[start] == '<') start++;
                        if (this.chars[end - 1] == '>') end--;

                        this.address = new string(this.chars, start, (end - start));

                        this.state = 0;

                        return true;
                    }
                       
                    if (ch == '\\' && inQuotes && this.position < this.length) this.position++;
                       
                }
					
				end = this.position;
			}
		        
			// At the end of input the remaining text becomes the address, with one leading '<' and
			// one trailing '>' removed.
			if (start != end) {
				if (this.chars[start] == '<') start++;
				if (this.chars[end - 1] == '>') end--;

				this.address = new string(this.chars, start, (end - start));
			}
		        
			return (start != end);
		    
		}

		public string F() {
			return this.address;
		}


		public string N() {
			return this.displayName;
		}
	}
}
