/*
 * Splits text into tokens, relays socket callbacks to an owner, runs an LDAP client over that
 * connection, and encodes LDAP string filters as BER. The tokenizer walks one text with an offset
 * that only moves forward, returning atoms, quoted strings, brace-counted literals or whole
 * parenthesized groups. The LDAP client keeps request settings and a fixed table of attribute
 * entries in fields. It turns each operation into a framed message with a fresh message id, then
 * parses replies from a receive buffer back into those same fields before raising listener
 * callbacks. A search hands its filter text to the filter encoder, which parses nested filters
 * recursively and caches its output.
 */
using System;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {	
	/// <summary>
	/// Reads tokens one at a time from data; offset marks where the next token starts, so c() can
	/// tell whether any remain.
	/// </summary>
	internal class ipw50bo : ipw50q
	{
		private const char OpenParen = '(';

		private const char CloseParen = ')';

		private const char Space = ' ';

		private const char OpenBrace = '{';

		private const char CloseBrace = '}';

		private const char Quote = '"';

		private ipw50v data;

		private int dataLen;

		private int offset = 0;
		
		
		internal ipw50bo(ipw50v src) 
		{
			data = src;
			dataLen = src.d();
		}
		
		/// <summary>
		/// Tokenizes src without its first and last characters, which lets a group returned by b()
		/// with its parentheses be split from the inside; flag is not read.
		/// </summary>
		internal ipw50bo(ipw50v src, bool flag) : this(ipw50v.a(src.a(1, src.d() - 1)))
		{
		}
		
		internal ipw50v b()
		{
			try
			{
				// start keeps the token's first character so quoted and parenthesized results can
				// be cut relative to it.
				int start = offset;
				char c = data.b(offset++);
				if (c == OpenBrace)
				{
					// A literal is written as {n}, then the o.d() characters after the brace, then
					// n characters of content; for {5} the content runs for five characters from
					// pos + 1 + o.d().
					int pos = data.b(CloseBrace, offset);
					int literalLength = ipw50br.i(ipw50v.a(data.a(start + 1, pos)));
					offset = pos + 1 + o.d() + literalLength;
					int end = offset;
					// One separating space is consumed so the next call starts on the next token;
					// end is taken first so the space is not part of the result.
					if (offset < dataLen && data.b(offset) == Space)
					{
						offset++;
					}
					return ipw50v.a(data.a(pos + 1 + o.d(), end));
				}
				if (c == Quote)
				{
					// Jumps past the closing quote and one more character, the expected separator;
					// the returned text excludes both quotes.
					offset = data.b(Quote, offset) + 2;
					return ipw50v.a(data.a(start + 1, offset - 2));
				}
				if (c == OpenParen)
				{
					// Nesting is counted so that a ')' inside a quoted string or a literal is not
					// counted: quotes are skipped to their closing quote and literals by their
					// declared length, as in the brace case.
					int depth = 1;
					while (offset < dataLen)
					{
						switch (data.b(offset++))
						{
						case ')':
							depth--;
							break;
						case '(':
							depth++;
							break;
						case '"':
							offset = data.b(Quote, offset) + 1;
							break;
						case '{':
						{
							int closePos = data.b(CloseBrace, offset);
							int literalLength = ipw50br.i(ipw50v.a(data.a(offset, closePos)));
							offset = closePos + 1 + o.d() + literalLength;
							break;
						}
						}
						// Stop right after the ')' that closes the opening '('; for "(a (b) c) d"
						// this returns "(a (b) c)" and leaves offset on "d".
						if (depth == 0)
						{
							break;
						}
					}
					int end = offset;
					if (offset < dataLen && data.b(offset) == Space)
					{
						offset++;
					}
					// The group is returned with its parentheses, unlike quoted strings and
					// literals.
					return ipw50v.a(data.a(start, end));
				}
				// An atom runs up to the next space. When no space is found the search yields -1,
				// offset becomes 0, and it is reset to dataLen + 1 so the substring below ends at
				// dataLen.
				offset = data.b(Space, offset) + 1;
				if (offset == 0)
				{
					offset = dataLen + 1;
				}
				return ipw50v.a(data.a(start, offset - 1));
			}
			catch (Exception)
			{
				// Any exception ends tokenizing: offset is set to the end so c() returns false,
				// and an empty token is returned.
				offset = dataLen;
				return ipw50v.a("");
			}
		}
		
		/// <summary>
		/// Returns the text between the quote found by data.a(Quote) and the quote found by
		/// searching from just before it, or an empty value if the slice fails; offset is neither
		/// read nor changed.
		/// </summary>
		internal ipw50v a()
		{
			int closeQuote = data.a(Quote);
			int openQuote = data.a(Quote, closeQuote - 1);
			try
			{
				return ipw50v.a(data.a(openQuote + 1, closeQuote));
			}
			catch (Exception)
			{
				return ipw50v.a("");
			}
		}
		
		internal bool c()
		{
			bool temp = offset < dataLen;
			return temp;
		}
	}
}

namespace nsoftware.core
{	
	/// <summary>
	/// Passes each socket callback it overrides straight to a handler on owner, adding no logic of
	/// its own.
	/// </summary>
	internal class ipw50bt : ipw50ce
	{
		private ipw50ao owner;
		
		
		public ipw50bt(ipw50ao owner, System.Net.Sockets.Socket socket, object state) : base(socket, state)
		{
			this.owner = owner;
		}
		
		public  override void b(ipw50ax error)
		{
			owner.e(error);
		}
		
		public  override void a(ipw50ax error)
		{
			owner.f(error);
		}
		
		public  override void a(byte[] data, bool flag)
		{
			owner.e(data, flag);
		}
		
		public  override void c(ipw50ax error)
		{
			owner.d(error);
		}
		
		public  override void a()
		{
			owner.b5();
		}
		
		public  override void a(int code, byte[] data)
		{
			owner.b(code, data);
		}
	}
	
	/// <summary>
	/// Each operation reads its inputs from fields set beforehand; replies overwrite the result
	/// fields and the attribute table.
	/// </summary>
	internal class ipw50b7 : ipw50bk
	{
		/// <summary>
		/// BER application tags of LDAP operations; each response tag here is its request tag plus
		/// one, except that search replies use 100 and 101 and delete uses 107.
		/// </summary>
		private const int BindRequestTag = 96;
		
		private const int UnbindRequestTag = 66;
		
		private const int SearchRequestTag = 99;
		
		private const int ModifyRequestTag = 102;
		
		private const int AddRequestTag = 104;
		
		private const int DeleteRequestTag = 74;
		
		private const int ModifyDnRequestTag = 108;
		
		private const int CompareRequestTag = 110;
		
		private const int AbandonRequestTag = 80;
		
		private const int BindResponseTag = 97;
		
		private const int SearchEntryTag = 100;
		
		private const int SearchDoneTag = 101;
		
		private const int ModifyResponseTag = 103;
		
		private const int AddResponseTag = 105;
		
		private const int DeleteResponseTag = 107;
		
		private const int ModifyDnResponseTag = 109;
		
		private const int CompareResponseTag = 111;
		
		private const uint MaxUnsigned = 4294967295u;

		private const int ZeroByte = 0;
		
		private const int ContextTag0 = 128;
		
		private const int FullByte = 255;
		
		private const int ContextTag1 = 129;
		
		private const int ContextTag2 = 130;
		
		/// <summary>
		/// Operation codes for m(int); RunOperation and SendRequest test the literal numbers rather
		/// than these names.
		/// </summary>
		private const int OpNone = 0;
		
		private const int OpBind = 1;
		
		private const int OpUnbind = 2;
		
		private const int OpSearch = 3;
		
		private const int OpModify = 4;
		
		private const int OpModifyDn = 5;
		
		private const int OpAdd = 6;
		
		private const int OpDelete = 7;
		
		private const int OpCompare = 8;
		
		private const int OpAbandon = 9;
		
		private const int ModAdd = 0;
		
		private const int ModDelete = 1;
		
		private const int ModReplace = 2;
		
		private const int DerefNever = 0;
		
		private const int DerefInSearching = 1;
		
		private const int DerefFindingBase = 2;
		
		private const int DerefAlways = 3;
		
		private const int ScopeBase = 0;
		
		private const int ScopeOneLevel = 1;
		
		private const int ScopeSubtree = 2;
		
		internal const int DefaultPort = 389;
		
		internal const int SslPort = 636;
		
		/// <summary>
		/// Size of the attribute table: the three arrays below are parallel, indexed together, with
		/// attributeCount entries in use.
		/// </summary>
		private const int MaxAttributes = 512;

		private int ldapVersion = 2;
		
		private int currentOperation = 0;
		
		private int abandonMessageId = 0;
		
		/// <summary>
		/// Id of the next request; SendRequest uses it and then increments it, so g(int) sets the
		/// id of the next request.
		/// </summary>
		private int messageId = 1;
		
		private int attributeCount = 0;
		
		private int[] attributeOperations = new int[MaxAttributes];
		
		private ipw50v[] attributeTypes = new ipw50v[MaxAttributes];
		
		private byte[][] attributeValues = new byte[MaxAttributes][];
		
		private ipw50v dn = ipw50v.a("");
		
		private bool deleteOldRdn = true;
		
		private ipw50v newRdn = ipw50v.a("");
		
		private ipw50v password = ipw50v.a("");
		
		private int resultCode = 0;
		
		private ipw50v resultDescription = ipw50v.a("");
		
		private ipw50v resultDn = ipw50v.a("");
		
		private int derefAliases = 0;
		
		private ipw50v searchFilter = ipw50v.a("");
		
		private bool returnValues = true;
		
		private int searchScope = 2;
		
		private int sizeLimit = 0;
		
		private int timeLimit = 0;
		
		/// <summary>
		/// Collects received bytes across calls of a(byte[], bool) until whole messages can be
		/// taken out.
		/// </summary>
		private ipw50bv receiveBuffer = new ipw50bv(ipw50q.j);
		
		internal ipw50bc listener = null;
		
		public ipw50b7(object owner, object context) : base(owner, context)
		{
			
			// Callbacks go to owner only when it is an ipw50bc; otherwise events are dropped
			// unless a subclass overrides them.
			if (owner is ipw50bc)
			{
				listener = (ipw50bc) owner;
			}
			for (int i = 0; i < MaxAttributes; i++)
			{
				attributeTypes[i] = ipw50q.l;
				attributeValues[i] = ipw50q.j;
			}
			try
			{
				// The default port depends on the owner type: 636 for an ipw50cf, 389 otherwise; a
				// failure to set it is ignored.
				ag((owner is ipw50cf)?SslPort:DefaultPort);
			}
			catch (ipw50ax)
			{
			}
		}		

		/// <summary>
		/// Each operation method only names a code for m(int): f abandons, r adds, q binds, h
		/// compares, g deletes, e modifies, x renames, o searches, p unbinds.
		/// </summary>
		public void f()
		{
			m(9);
		}
		
		public void r()
		{
			m(6);
		}
		
		public void q()
		{
			m(1);
		}
		
		public void h()
		{
			m(8);
		}
		
		public void g()
		{
			m(7);
		}
		
		public void e()
		{
			m(4);
		}
		
		public void x()
		{
			m(5);
		}
		
		public void o()
		{
			m(3);
		}
		
		public void p()
		{
			m(2);
		}
		
		public int ae()
		{
			int temp = ldapVersion;
			return temp;
		}
		
		public void j(int value)
		{
			ldapVersion = value;
		}
		
		public int k()
		{
			int temp = abandonMessageId;
			return temp;
		}
		
		public void o(int value)
		{
			abandonMessageId = value;
		}
		
		public new void c(bool value)
		{
			base.c(value);
			// When bu() is true the receive handler runs with ipw50q.j as its data, so messages
			// already held in receiveBuffer are processed.
			if (bu())
			{
				a(ipw50q.j, false);
			}
		}
		
		/// <summary>
		/// Calls bt() and then passes a null thread to a(Thread) even when bt() throws.
		/// </summary>
		private void StopConnection()
		{
			try
			{
				bt();
			}
			finally
			{
				a((System.Threading.Thread)null);
			}
		}
		
		public int m()
		{
			int temp = currentOperation;
			return temp;
		}
		
		public void m(int operation)
		{
			RunOperation(operation);
		}
		
		private void RunOperation(int operation)
		{
			// Code 0 runs ay() and skips the busy check and the result reset.
			if (operation == 0)
			{
				ay();
			}
			else
			{
				bool wasConnected;
                System.Object lockObject;
                System.Threading.Monitor.Enter(lockObject = ho);
				try
				{
					// Only one operation may run at a time; a call while currentOperation is set
					// fails with error 334.
					if (currentOperation != 0)
					{
						throw new ipw50ax(334);
					}
					ai();
					// Any operation but bind or unbind first runs a bind when b4() is false. The
					// recursive call takes the same lock again, which Monitor allows on the same
					// thread, and its finally clears currentOperation before the next line sets
					// it.
					if (!b4() && operation != 1 && operation != 2)
					{
						RunOperation(1);
					}
					currentOperation = operation;
				}
				finally
				{
                    System.Threading.Monitor.Exit(lockObject);
				}
				// Results of the previous operation are cleared before sending; replies fill them
				// in through the receive handler.
				resultDn = ipw50v.a("");
				resultDescription = ipw50v.a("");
				resultCode = 0;
				try
				{
					switch (operation)
					{
					case 1:
                        System.Threading.Monitor.Enter(lockObject = ho);
						try
						{
							// A bind when b4() is false restarts the connection: the bu() setting
							// is saved, the connection is stopped, and c(bool) restores the
							// setting before the request goes out.
							if (!b4())
							{
								wasConnected = bu();
								StopConnection();
								c(wasConnected);
							}
							SendRequest(operation);
						}
						finally
						{
                            System.Threading.Monitor.Exit(lockObject);
						}
						break;
					case 2:
                        System.Threading.Monitor.Enter(lockObject = ho);
						try
						{
							// An unbind is sent only when b4() is true, followed by f(false);
							// otherwise it does nothing.
							if (b4())
							{
								SendRequest(operation);
								f(false);
							}
						}
						finally
						{
                            System.Threading.Monitor.Exit(lockObject);
						}
						break;
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
						SendRequest(operation);
						break;
					default:
						throw new ipw50ax(333);
					}
				}
				catch (ipw50ax error)
				{
					// An error already in hp takes precedence over this one.
					if (hp == null)
					{
						hp = error;
					}
				}
				finally
				{
                    System.Threading.Monitor.Enter(lockObject = ho);
					try
					{
						// currentOperation is cleared before any error is rethrown, so a failed
						// operation does not leave the client busy. Error 201 also calls a(false,
						// 0), whose own errors are ignored so hp is still thrown.
						currentOperation = 0;
						if (hp != null)
						{
							if (hp.b() == 201)
							{
								try
								{
									a(false, 0);
								}
								catch (ipw50ax)
								{
								}
							}
							throw hp;
						}
					}
					finally
					{
                        System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}
		
		/// <summary>
		/// Builds one LDAP message, a sequence of the message id and a protocol operation made from
		/// the current fields, and hands its bytes to base.f.
		/// </summary>
		private void SendRequest(int operation)
		{
			ipw50bv message = new ipw50bv();
			ipw50bv request = new ipw50bv();
			ipw50bv list = new ipw50bv();
			int id = messageId;
			messageId = id + 1;
			message.j(id);
			if (operation == 1)
			{
				request.j(ldapVersion);
				request.e(ipw50bm.a(dn));
				// Simple authentication: the password is an octet string under context tag 128,
				// then version, dn and password are wrapped under bind tag 96.
				request.b(ipw50bm.a(password), 128);
				request.o(96);
			}
			else if (operation == 2)
			{
				request.e(ipw50bm.a(dn));
			}
			else if (operation == 3)
			{
				request.e(ipw50bm.a(dn));
				request.q(searchScope);
				request.q(derefAliases);
				request.j(sizeLimit);
				request.j(timeLimit);
				// typesOnly is the opposite of returnValues, so returnValues false asks for
				// attribute names without values.
				request.a(!returnValues);
				byte[] filterBytes = ipw50bm.a(searchFilter);
				// ipw50b parses and encodes the filter text; a malformed filter raises error 335
				// there and nothing is sent.
				ipw50b filter = new ipw50b(filterBytes, 0);
				request.f(filter.d().b());
				// A search lists only the attribute types of the table; their values are not sent.
				for (int i = 0; i < attributeCount; i++)
				{
					list.e(ipw50bm.a(attributeTypes[i]));
				}
				list.q();
				request.f(list.b());
				request.o(99);
			}
			else if (operation == 4)
			{
				request.e(ipw50bm.a(dn));
				// Modify sends each attribute with the operation from attributeOperations, using
				// the values of the Mod constants: 0 add, 1 delete, 2 replace.
				request.f(BuildAttributeList(true).b());
				request.o(102);
			}
			else if (operation == 5)
			{
				request.e(ipw50bm.a(dn));
				request.e(ipw50bm.a(newRdn));
				request.a(deleteOldRdn);
				request.o(108);
			}
			else if (operation == 6)
			{
				request.e(ipw50bm.a(dn));
				request.f(BuildAttributeList(false).b());
				request.o(104);
			}
			else if (operation == 7)
			{
				// Delete carries only the dn, encoded directly under tag 74 with no nested
				// sequence.
				request.b(ipw50bm.a(dn), 74);
			}
			else if (operation == 8)
			{
				// Compare uses only entry 0 of the attribute table, as the attribute and the value
				// to test.
				list.e(ipw50bm.a(attributeTypes[0]));
				list.e(attributeValues[0]);
				list.q();
				request.e(ipw50bm.a(dn));
				request.f(list.b());
				request.o(110);
			}
			else if (operation == 9)
			{
				// Abandon sends the id set through o(int) as an integer under tag 80.
				request.c(abandonMessageId, 80);
			}
			message.f(request.b());
			message.q();
			base.f(message.b());
		}
		
		/// <summary>
		/// Groups the flat table into attributes: a non-empty type starts a new attribute, and
		/// following entries with empty types add values to it. For types [cn, "", mail] and values
		/// [a, b, c] the result is cn {a, b} and mail {c}. With withOperations each attribute is
		/// wrapped with the operation of its first entry.
		/// </summary>
		private ipw50bv BuildAttributeList(bool withOperations)
		{
			ipw50bv result = new ipw50bv();
			ipw50bv attribute = null;
			ipw50bv change;
			ipw50bv values = null;
			int modOperation = -1;
			// The loop runs one step past the last entry so the attribute still being collected is
			// written out at i == attributeCount; with no entries the result is an empty sequence.
			for (int i = 0; i <= attributeCount; i++)
			{
				if (i == attributeCount || attributeTypes[i].d() > 0)
				{
					// values is null only before the first attribute starts, so nothing is flushed
					// then.
					if (values != null)
					{
						values.n();
						attribute.f(values.b());
						attribute.q();
						// -1 marks the add form, where attributes go into the list without an
						// operation.
						if (modOperation != -1)
						{
							change = new ipw50bv();
							change.q(modOperation);
							change.f(attribute.b());
							change.q();
							result.f(change.b());
						}
						else
						{
							result.f(attribute.b());
						}
					}
					attribute = new ipw50bv();
					values = new ipw50bv();
					if (i < attributeCount)
					{
						attribute.e(ipw50bm.a(attributeTypes[i]));
						modOperation = (withOperations?attributeOperations[i]:-1);
					}
				}
				if (i < attributeCount)
				{
					values.e(attributeValues[i]);
				}
			}
			result.q();
			return result;
		}
		
		/// <summary>
		/// Reverses BuildAttributeList for a search entry: each attribute's first value is stored
		/// with its type and further values get ipw50q.l as type. Error 447 from an element access
		/// is taken as the end of a list; other errors propagate, and parsing stops when the table
		/// is full.
		/// </summary>
		private void ParseAttributes(ipw50bv attributes)
		{
			attributeCount = 0;
			int index = 0;
			while (attributeCount < MaxAttributes)
			{
				ipw50bv attribute;
				try
				{
					attributes.e(index++);
				}
				catch (ipw50ax error)
				{
					if (error.b() == 447)
					{
						break;
					}
					throw error;
				}
				attribute = attributes.al;
				attribute.b(0);
				attributeTypes[attributeCount] = ipw50bm.a(attribute.ah);
				attribute.e(1);
				ipw50bv values = attribute.al;
				values.b(0);
				attributeValues[attributeCount++] = values.ah;
				int valueIndex = 1;
				while (attributeCount < MaxAttributes)
				{
					try
					{
						values.b(valueIndex++);
						attributeTypes[attributeCount] = ipw50q.l;
						attributeValues[attributeCount++] = values.ah;
					}
					catch (ipw50ax error)
					{
						if (error.b() == 447)
						{
							break;
						}
						throw error;
					}
				}
			}
		}

		public int z()
		{
			int temp = attributeCount;
			return temp;
		}
		
		/// <summary>
		/// Sets the count in use and resets each entry from count to the end, so shrinking clears
		/// removed entries and growing yields empty ones; counts above 512 fail with error 332.
		/// </summary>
		public void h(int count)
		{
			if (count > MaxAttributes)
			{
				throw new ipw50ax(332);
			}
			attributeCount = count;
			for (int i = count; i < MaxAttributes; i++)
			{
				attributeOperations[i] = 0;
				attributeTypes[i] = ipw50q.l;
				attributeValues[i] = ipw50q.j;
			}
		}
		
		/// <summary>
		/// Getters use HasIndex and return a default past the count, while setters use CheckIndex
		/// and fail with error 7301, so h(int) must set the count before entries are written.
		/// </summary>
		private bool HasIndex(int index)
		{
			bool temp = index < attributeCount;
			return temp;
		}
		
		private void CheckIndex(int index)
		{
			if (index >= attributeCount)
			{
				throw new ipw50ax(7301);
			}
		}
		
		public int p(int index)
		{
			int temp = HasIndex(index)?attributeOperations[index]:0;
			return temp;
		}
		
		public void a(int index, int value)
		{
			CheckIndex(index);
			attributeOperations[index] = value;
		}
		
		public ipw50v i(int index)
		{
			ipw50v temp = HasIndex(index)?attributeTypes[index]:ipw50q.l;
			return temp;
		}
		
		public void b(int index, ipw50v value)
		{
			CheckIndex(index);
			attributeTypes[index] = ((value != null)?value:ipw50q.l);
		}
		
		public byte[] k(int index)
		{
			byte[] temp = HasIndex(index)?attributeValues[index]:ipw50q.j;
			return temp;
		}
		
		/// <summary>
		/// value is placed in a newly allocated array filled by ipw50s.a rather than stored by
		/// reference; null stores ipw50q.j.
		/// </summary>
		public void c(int index, byte[] value)
		{
			CheckIndex(index);
			if (value != null)
			{
				attributeValues[index] = new byte[value.Length];
				ipw50s.a(value, 0, attributeValues[index], 0, value.Length);
			}
			else
			{
				attributeValues[index] = ipw50q.j;
			}
		}
		
		/// <summary>
		/// Stores length bytes of value starting at start, in a new array.
		/// </summary>
		public void a(int index, byte[] value, int start, int length)
		{
			CheckIndex(index);
			if (value != null)
			{
				attributeValues[index] = new byte[length];
				ipw50s.a(value, start, attributeValues[index], 0, length);
			}
			else
			{
				attributeValues[index] = ipw50q.j;
			}
		}
		
		public ipw50v c()
		{
			ipw50v temp = dn;
			return temp;
		}
		
		public void c(ipw50v value)
		{
			dn = ((value != null)?value:ipw50q.l);
		}
		
		public bool t()
		{
			bool temp = deleteOldRdn;
			return temp;
		}
		
		public void b(bool value)
		{
			deleteOldRdn = value;
		}
		
		public int j()
		{
			int temp = messageId;
			return temp;
		}
		
		public void g(int value)
		{
			messageId = value;
		}
		
		public ipw50v i()
		{
			ipw50v temp = newRdn;
			return temp;
		}
		
		public void b(ipw50v value)
		{
			newRdn = ((value != null)?value:ipw50q.l);
		}
		
		public ipw50v y()
		{
			ipw50v temp = password;
			return temp;
		}
		
		public void e(ipw50v value)
		{
			password = ((value != null)?value:ipw50q.l);
		}
		
		public int d()
		{
			int temp = resultCode;
			return temp;
		}
		
		public ipw50v v()
		{
			ipw50v temp = resultDescription;
			return temp;
		}
		
		public ipw50v n()
		{
			ipw50v temp = resultDn;
			return temp;
		}
		
		public int ab()
		{
			int temp = derefAliases;
			return temp;
		}
		
		public void r(int value)
		{
			derefAliases = value;
		}
		
		public ipw50v s()
		{
			ipw50v temp = searchFilter;
			return temp;
		}
		
		/// <summary>
		/// Wraps the filter in parentheses unless it already begins with '(' and ends with ')', so
		/// "cn=x" becomes "(cn=x)".
		/// </summary>
		public void a(ipw50v value)
		{
			if (value == null)
			{
				value = ipw50q.l;
			}
			else if (!value.g("(") || !value.b(")"))
			{
                value = ipw50v.a(ipw50v.a(ipw50v.a("("), value), ipw50v.a(")"));
			}
			searchFilter = value;
		}
		
		public bool aa()
		{
			bool temp = returnValues;
			return temp;
		}
		
		public void d(bool value)
		{
			returnValues = value;
		}
		
		public int u()
		{
			int temp = searchScope;
			return temp;
		}
		
		public void f(int value)
		{
			searchScope = value;
		}
		
		public int b()
		{
			int temp = sizeLimit;
			return temp;
		}
		
		public void l(int value)
		{
			sizeLimit = value;
		}
		
		public int ac()
		{
			int temp = timeLimit;
			return temp;
		}
		
		public void q(int value)
		{
			timeLimit = value;
		}
		
		public ipw50v l()
		{
			ipw50v temp = b9();
			return temp;
		}
		
		public void d(ipw50v value)
		{
			am(value);
		}
		
		public int w()
		{
			int temp = bz();
			return temp;
		}
		
		public void n(int value)
		{
			// ag is also what the constructor calls with 389 or 636.
			ag(value);
		}
		
		/// <summary>
		/// Maps an LDAP result code to bracketed text, used when a reply's message is empty; codes
		/// not listed give an empty value.
		/// </summary>
		internal static ipw50v a(int code)
		{
			ipw50v result;
			switch (code)
			{
			case 0:
				result = ipw50v.a("[ok]");
				break;
			case 1:
				result = ipw50v.a("[operations error]");
				break;
			case 2:
				result = ipw50v.a("[protocol error]");
				break;
			case 3:
				result = ipw50v.a("[time limit exceeded]");
				break;
			case 4:
				result = ipw50v.a("[size limit exceeded]");
				break;
			case 5:
				result = ipw50v.a("[false]");
				break;
			case 6:
				result = ipw50v.a("[true]");
				break;
			case 7:
				result = ipw50v.a("[auth method not supported]");
				break;
			case 8:
				result = ipw50v.a("[strong auth required]");
				break;
			case 16:
				result = ipw50v.a("[no such attribute]");
				break;
			case 17:
				result = ipw50v.a("[undefined attribute type]");
				break;
			case 18:
				result = ipw50v.a("[inappropriate matching]");
				break;
			case 19:
				result = ipw50v.a("[constraint violation]");
				break;
			case 20:
				result = ipw50v.a("[attribute or value exists]");
				break;
			case 21:
				result = ipw50v.a("[invalid attribute syntax]");
				break;
			case 32:
				result = ipw50v.a("[no such object]");
				break;
			case 33:
				result = ipw50v.a("[alias problem]");
				break;
			case 34:
				result = ipw50v.a("[invalid dn syntax]");
				break;
			case 35:
				result = ipw50v.a("[is leaf]");
				break;
			case 36:
				result = ipw50v.a("[alias dereferencing problem]");
				break;
			case 48:
				result = ipw50v.a("[inappropriate authentication]");
				break;
			case 49:
				result = ipw50v.a("[invalid credentials]");
				break;
			case 50:
				result = ipw50v.a("[insufficient access rights]");
				break;
			case 51:
				result = ipw50v.a("[busy]");
				break;
			case 52:
				result = ipw50v.a("[unavailable]");
				break;
			case 53:
				result = ipw50v.a("[unwilling to perform]");
				break;
			case 54:
				result = ipw50v.a("[loop detect]");
				break;
			case 64:
				result = ipw50v.a("[naming violation]");
				break;
			case 65:
				result = ipw50v.a("[object class violation]");
				break;
			case 66:
				result = ipw50v.a("[not allowed on non leaf]");
				break;
			case 67:
				result = ipw50v.a("[not allowed on rdn]");
				break;
			case 68:
				result = ipw50v.a("[entry already exists]");
				break;
			case 69:
				result = ipw50v.a("[object class mods prohibited]");
				break;
			case 80:
				result = ipw50v.a("[other]");
				break;
			default:
				result = ipw50v.a("");
				break;
			}
			return result;
		}
		
		public  override void a(byte[] data, bool flag)
		{
			// Bytes are appended first, so a message split across calls is handled once its last
			// part arrives.
			receiveBuffer.a(data);
			try
			{
				// Each pass takes one complete message while g() reports one; if bu() turns false
				// the method returns without reaching receiveBuffer.i().
				while (receiveBuffer.g())
				{
					if (!bu())
					{
						return;
					}
					ipw50bv message = receiveBuffer.e();
					// Element 0 is the message id and element 1 the protocol operation, whose tag
					// selects the handling below.
					message.p(0);
					int id = message.af;
					message.e(1);
					ipw50bv response = message.al;
					int responseType = message.ac;
					// These six tags are replies carrying a result (bind, modify, add, delete,
					// modify dn, compare): code, matched dn and message, in that order.
					if (responseType == 97 || responseType == 103 || responseType == 105 || responseType == 107 || responseType == 109 || responseType == 111)
					{
						response.p(0);
						resultCode = response.af;
						response.b(1);
						resultDn = ipw50bm.a(response.ah);
						response.b(2);
						resultDescription = ipw50bm.a(response.ah);
						if (resultDescription.d() == 0)
						{
							resultDescription = a(resultCode);
						}
						b(id, resultDn, resultCode, resultDescription);
					}
					else if (responseType == 100)
					{
						response.b(0);
						resultDn = ipw50bm.a(response.ah);
						response.e(1);
						ipw50bv attributes = response.al;
						// The entry's attributes replace the attribute table, so listener code
						// reading the table during this callback sees this entry.
						ParseAttributes(attributes);
						a(id, resultDn);
					}
					else if (responseType == 101)
					{
						response.p(0);
						resultCode = response.af;
						response.b(1);
						resultDn = ipw50bm.a(response.ah);
						response.b(2);
						resultDescription = ipw50bm.a(response.ah);
						if (resultDescription.d() == 0)
						{
							resultDescription = a(resultCode);
						}
						a(id, resultDn, resultCode, resultDescription);
					}
					else
					{
						// An unknown tag is reported as error 336 and the loop goes on to the next
						// message.
						resultCode = 336;
						resultDescription = ipw50v.a("unknown response type: " + responseType + ".");
						a(new ipw50ax(336, resultDescription));
					}
				}
			}
			catch (ipw50ax error)
			{
				// A parse error stops handling of the remaining buffered messages for this call
				// and goes to a(ipw50ax).
				a(error);
			}
			receiveBuffer.i();
		}
		
		/// <summary>
		/// Result of a non-search operation; these callbacks are virtual so a subclass can take the
		/// events when no listener is set.
		/// </summary>
		public virtual void b(int id, ipw50v dn, int code, ipw50v description)
		{
			if (listener != null)
			{
				listener.a(id, dn, code, description);
			}
		}
		
		public virtual void a(int id, ipw50v dn)
		{
			if (listener != null)
			{
				listener.b(id, dn);
			}
		}
		
		public virtual void a(int id, ipw50v dn, int code, ipw50v description)
		{
			if (listener != null)
			{
				listener.b(id, dn, code, description);
			}
		}
		
		public  override void a(ipw50ax error)
		{
			if (listener != null)
			{
				// The error reaches the listener as its error.b() and error.c() values.
				listener.a(error.b(), error.c());
			}
		}
	}
	
	internal partial class ipw50b
	{
		private const char AndChar = '&';
		
		private const char OrChar = '|';
		
		private const char NotChar = '!';
		
		private const char WildcardChar = '*';
		
		private const char ApproxChar = '~';
		
		private const char EqualsChar = '=';
		
		private const char GreaterChar = '>';
		
		private const char LessChar = '<';
		
		private const char OpenParen = '(';
		
		private const char CloseParen = ')';
		
		private const char EscapeChar = '\\';
		
		/// <summary>
		/// Context tags of LDAP filter choices; 160 to 166 and 168 are constructed, while 135
		/// (present) is primitive because it holds only an attribute name.
		/// </summary>
		private const int AndTag = 160;
		
		private const int OrTag = 161;
		
		private const int NotTag = 162;
		
		private const int EqualityTag = 163;
		
		private const int SubstringsTag = 164;
		
		private const int GreaterOrEqualTag = 165;
		
		private const int LessOrEqualTag = 166;
		
		private const int PresentTag = 135;
		
		private const int ApproxTag = 168;
		
		private const int SubInitialTag = 128;
		
		private const int SubAnyTag = 129;
		
		private const int SubFinalTag = 130;
		
		/// <summary>
		/// Filter text as bytes; position is the next byte to read, and encoded caches the result
		/// of d().
		/// </summary>
		private byte[] data;
		
		private int position;
		
		private ipw50bv encoded;
		
		/// <summary>
		/// Returns a new ipw50b over the same bytes, starting at the child's '(', and leaves
		/// position just past its closing ')'. Returns null when position is not at '(', which is
		/// how Encode finds the end of a composite's children. A backslash skips the next byte so
		/// an escaped parenthesis does not change depth; running out of data gives error 335.
		/// </summary>
		private ipw50b NextChild()
		{
			int depth = 0;
			int start = position;
			if (data[position] != OpenParen)
			{
				return null;
			}
			while (position < data.Length)
			{
				switch ((char)data[position++])
				{
				case EscapeChar:
					position++;
					break;
				case OpenParen:
					depth++;
					break;
				case CloseParen:
					depth--;
					break;
				}
				// The first '(' makes depth 1, so depth returns to 0 only at the matching ')'.
				if (depth == 0)
				{
					return new ipw50b(data, start);
				}
			}
			throw new ipw50ax(335);
		}
		
		/// <summary>
		/// Encodes one simple filter such as cn=a, cn&gt;=a, cn~=a, cn=* or cn=a*b*c, starting at
		/// its attribute name. The byte before '=' picks the operator; '~', '&gt;' or '&lt;' are
		/// dropped from the name. Any exception, including reading past the data, becomes error
		/// 335.
		/// </summary>
		private ipw50bv EncodeItem()
		{
			int start = position;
			int matchType;
			ipw50bv result = new ipw50bv();
			ipw50bv substrings = null;
			try
			{
				while (data[position] != EqualsChar)
				{
					position++;
				}
				int nameLength = position - start;
				if (nameLength > 0 && (data[position - 1] == ApproxChar || data[position - 1] == GreaterChar || data[position - 1] == LessChar))
				{
					nameLength--;
				}
				byte[] name = new byte[nameLength];
				ipw50s.a(data, start, name, 0, nameLength);
				result.e(name);
				switch ((char)data[position - 1])
				{
				case ApproxChar:
					matchType = ApproxTag;
					break;
				case GreaterChar:
					matchType = GreaterOrEqualTag;
					break;
				case LessChar:
					matchType = LessOrEqualTag;
					break;
				case EqualsChar:
				default:
					// A lone '*' right after '=' is treated as the present filter.
					matchType = ((data[position + 1] == WildcardChar && data[position + 2] == CloseParen) ? PresentTag : EqualityTag);
					break;
				}
				// Skip the '=' so the value starts at position.
				position++;
				ipw50k value = new ipw50k();
				for (;;)
				{
					byte b = data[position++];
					// '*' turns an equality filter into substrings, adding the text so far as the
					// initial part; each later '*' adds the text between as an any part, even when
					// empty. A '*' in approx, >= or <= is error 335.
					if (b == WildcardChar)
					{
						if (matchType == EqualityTag)
						{
							matchType = SubstringsTag;
							substrings = new ipw50bv();
							byte[] initialPart = value.c();
							// An empty initial part, as in "cn=*a", is left out rather than
							// encoded as empty.
							if (initialPart.Length > 0)
							{
								substrings.b(initialPart, SubInitialTag);
							}
						}
						else if (matchType == SubstringsTag)
						{
							substrings.b(value.c(), SubAnyTag);
						}
						else if (matchType != PresentTag)
						{
							throw new ipw50ax(335);
						}
						value = new ipw50k();
					}
					else
					{
						// For cn=a*b*c this gives initial a, any b, final c; a trailing '*' leaves
						// the final part empty and it is left out.
						if (b == CloseParen)
						{
							if (matchType == PresentTag)
							{
								// The name was already added as an octet string, so present builds
								// a fresh result holding just the name under tag 135.
								result = new ipw50bv();
								result.b(name, matchType);
								return result;
							}
							if (matchType == SubstringsTag)
							{
								byte[] finalPart = value.c();
								if (finalPart.Length > 0)
								{
									substrings.b(finalPart, SubFinalTag);
								}
								substrings.q();
								result.f(substrings.b());
							}
							else
							{
								result.e(value.c());
							}
							result.o(matchType);
							return result;
						}
						// A backslash makes the next byte part of the value as is, so \* and \)
						// are ordinary value bytes.
						if (b == EscapeChar)
						{
							b = data[position++];
						}
						value.a(b);
					}
				}
			}
			catch (Exception)
			{
				throw new ipw50ax(335);
			}
		}
		
		/// <summary>
		/// After '(', a '&amp;', '|' or '!' starts a composite whose children are encoded in order
		/// through NextChild and d() and then wrapped under the matching tag; anything else is a
		/// simple item. For (&amp;(a=1)(b=2)) both items end up inside tag 160. Every failure is
		/// reported as error 335.
		/// </summary>
		private void Encode()
		{
			try
			{
				if (data[position++] != OpenParen)
				{
					throw new ipw50ax(335);
				}
				encoded = new ipw50bv();
				int filterType;
				switch ((char)data[position])
				{
				case AndChar:
					filterType = AndTag;
					break;
				case OrChar:
					filterType = OrTag;
					break;
				case NotChar:
					filterType = NotTag;
					break;
				default:
					encoded.f(EncodeItem().b());
					return;
				}
				position++;
				ipw50b child;
				while ((child = NextChild()) != null)
				{
					encoded.f(child.d().b());
				}
				encoded.n(filterType);
			}
			catch (Exception)
			{
				throw new ipw50ax(335);
			}
		}
		
		internal ipw50bv d()
		{
			// The filter is encoded on the first call only; later calls return the cached result.
			if (encoded == null)
			{
				Encode();
			}
			return encoded;
		}
	}
}
