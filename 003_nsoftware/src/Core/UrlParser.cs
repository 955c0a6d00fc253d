using SBConstants;
using SBStrUtils;
using SBStringList;
using System;
using System.Runtime.CompilerServices;

namespace Core
{
	/// <summary>Internal. URL class.</summary>
	public class UrlParser : DisposableBase
	{
		/// <summary>Gets value of URL Protocol part.</summary>
		protected internal string Scheme2;

		/// <summary>Gets value of URL Host part.</summary>
		protected internal string Host;

		/// <summary>Gets value of URL Path part.</summary>
		protected internal string Path;

		/// <summary>Gets value of URL user name part.</summary>
		protected internal string UserName2;

		/// <summary>Gets value of URL Port part.</summary>
		protected internal int Port2;

		/// <summary>Gets value of URL password part.</summary>
		protected internal string Password;

		/// <summary>Gets value of URL Query part.</summary>
		protected internal string Query;

		/// <summary>Gets value of URL Fragment part.</summary>
		protected internal string Fragment;

		/// <summary>Internal variable, for internal SecureBlackbox use only.</summary>
		protected internal TElStringList FParNames;

		/// <summary>Internal variable, for internal SecureBlackbox use only.</summary>
		protected internal TElStringList FParValues;

		/// <summary>Internal method, for internal use only.</summary>
		protected internal void Reset()
		{
			Scheme2 = "";
			Host = "";
			Path = "";
			UserName2 = "";
			Port2 = 0;
			Password = "";
			Query = "";
			Fragment = "";
			// The name and value lists are cleared together so that index i in one always matches
			// index i in the other.
			FParNames.Clear();
			FParValues.Clear();
		}

		/// <summary>Internal. Gets the query parameter name at the given index.</summary>
		protected internal string NameAt(int index)
		{
			string name = FParNames[index];
			return name;
		}

		/// <summary>Internal. Gets the query parameter value at the given index.</summary>
		protected internal string ValueAt(int index)
		{
			string value = FParValues[index];
			return value;
		}

		/// <summary>Internal. Gets the number of query parameters.</summary>
		protected internal int GetCount()
		{
			int count = FParNames.Count;
			return count;
		}

		/// <summary>Initializes a new instance of the <see cref="Core.UrlParser" /> class.</summary>
		public UrlParser()
		{
			UrlParser self = this;
			// Both lists must exist before Reset runs, since Reset clears them.
			FParNames = new TElStringList();
			FParValues = new TElStringList();
			self.Reset();
		}

		/// <summary>Internal method, for internal use only.</summary>
		public override void DisposeManaged()
		{
			object list = FParNames;
			// DisposeAndNull works on an object reference, so each list goes through a local and
			// the field receives the nulled result.
			ValueUtilities.DisposeAndNull(ref list);
			FParNames = (TElStringList)list;
			list = FParValues;
			ValueUtilities.DisposeAndNull(ref list);
			FParValues = (TElStringList)list;
			base.DisposeManaged();
		}

		/// <summary>Clears and parses the URL into protocol, host, path, owner, port, query string, username, password and a list of query parameter values.</summary>
		/// <param name="url">Input URL.</param>
		public void Parse(string url)
		{
			UrlParser self = this;
			ushort port;
			// Reset runs first so that a second Parse never keeps parameters from an earlier URL.
			self.Reset();
			port = 0;
			// ParseURL fills a ushort port, which is copied into the int field after the call; the
			// port stays 0 when none is set.
			SBStrUtils.__Global.ParseURL(url, true, ref self.Scheme2, ref self.Host, ref self.Path, ref self.UserName2, ref port, ref self.Password, ref self.Fragment, ref self.Query);
			self.Port2 = port;
			string query = self.Query;
			// A leading question mark is dropped so the first parameter name does not begin with
			// it.
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
			{
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			}
			string[] pairs;
			// The pairs list is checked for null before use; the loop adds nothing when it is
			// null.
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			{
				int i;
				i = 0;
				while (i < pairs.Length)
				{
					string value;
					string name;
					// A pair without an equals sign, such as "flag", is stored with the whole text
					// as its name and an empty value.
					if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '='))
					{
						name = pairs[i];
						value = "";
					}
					// Names and values are added in step, so NameAt and ValueAt share one index.
					self.FParNames.Add(name);
					self.FParValues.Add(value);
					i++;
				}
			}
		}

		/// <summary>Looks up a query parameter value by name, returns a default value if the parameter is not found</summary>
		/// <param name="name">Parameter name to look for.</param>
		/// <param name="defaultValue">Default value to return if the name is not found.</param>
		/// <returns>The value if the parameter was found, the default value otherwise.</returns>
		public string GetParamOrDefault(string name, string defaultValue)
		{
			int index;
			string result;
			// IndexOf returns the first match, so for a repeated name such as "a=1&a=2" the result
			// is "1".
			index = FParNames.IndexOf(name);
			if (index >= 0)
			{
				result = FParValues[index];
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>Gets value of URL Protocol part.</summary>
		public string Scheme
		{
			get
			{
				return Scheme2;
			}
		}

		/// <summary>Gets value of URL Host part.</summary>
		public string Host2
		{
			get
			{
				return Host;
			}
		}

		/// <summary>Gets value of URL Path part.</summary>
		public string Path2
		{
			get
			{
				return Path;
			}
		}

		/// <summary>Gets value of URL user name part.</summary>
		public string UserName
		{
			get
			{
				return UserName2;
			}
		}

		/// <summary>Gets value of URL Port part.</summary>
		public int Port
		{
			get
			{
				return Port2;
			}
		}

		/// <summary>Gets value of URL password part.</summary>
		public string Password2
		{
			get
			{
				return Password;
			}
		}

		/// <summary>Gets value of URL Query part.</summary>
		public string Query2
		{
			get
			{
				return Query;
			}
		}

		/// <summary>Gets value of URL Fragment part.</summary>
		public string Fragment2
		{
			get
			{
				return Fragment;
			}
		}

		/// <summary>Gets a query parameter name by zero-based index.</summary>
		[IndexerName("ParamName")]
		public string this[int index]
		{
			get
			{
				UrlParser self = this;
				// An index outside 0 to Count minus 1 is passed straight to the list without any
				// check here.
				return self.NameAt(index);
			}
		}

		/// <summary>Gets a query parameter value by zero-based index.</summary>
		[SpecialName]
		public string GetValueAt(int index)
		{
			UrlParser self = this;
			return self.ValueAt(index);
		}

		/// <summary>Gets the total number of query parameters in the URL.</summary>
		public int Count
		{
			get
			{
				UrlParser self = this;
				return self.GetCount();
			}
		}
	}
}
