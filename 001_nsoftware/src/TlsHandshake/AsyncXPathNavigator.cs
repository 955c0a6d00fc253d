/*
 * Wraps two SerializerFilter instances behind a string-keyed request handler: Source2 collects
 * name/value attributes through the SetValue helpers, while Working is reloaded from text by
 * ApplyAsync and then queried or moved. HandleRequestAsync answers keys such as XChildCount, XPath
 * and XText from Working and passes unknown keys to the base class. Reset reinitialises both
 * filters and clears a private TextBuffer, which Validate, ReadInt and ReadLong also overwrite.
 * The Copy, Paste and Exists helpers probe Working by path strings built by concatenation.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	abstract class AsyncXPathNavigator : TransferOperation
	{
		protected internal SerializerFilter Source2;
		
		protected internal SerializerFilter Working;

		protected internal bool PreserveWhitespace;
		private TextBuffer _buffer = new TextBuffer();

		public AsyncXPathNavigator(object e, object o) : base(e, o)
		{
			Source2 = new SerializerFilter(e, o);
			Working = new SerializerFilter(e, o);
			// Reset runs before PreserveWhitespace is assigned, so InitializeWorking reads the
			// field's value at that moment.
			Reset();
			PreserveWhitespace = false;
		}
		
		protected internal void Reset()
		{
			InitializeSource();
			InitializeWorking();
			_buffer.Clear();
		}
		
		public ObjectList GetNodes()
		{
			return Working.GetNextItem();
		}
		public int GetChildCount()
		{
			return Working.GetMaxCachedLength();
		}
		public string GetElement()
		{
			return Working.GetInputValue();
		}
		public string GetParent()
		{
			return Working.GetLocalName();
		}
		public string GetPath2()
		{
			return Working.GetNamespacePrefix();
		}
		public void SetText(string e)
		{
			Working.SetLocalName(e);
		}
		public string GetSubTree()
		{
			return Working.GetNamespaceUri();
		}
		public string GetText()
		{
			return Working.GetValue();
		}
		
		public override async Task InterruptAsync()
		{
			// The base interruption finishes first, then both filters and the buffer are
			// reinitialised.
			await base.InterruptAsync().ConfigureAwait(false);
			Reset();
		}
		
		protected internal async override Task<string> HandleRequestAsync(ConfigEntry e)
		{
			if (e.KeyEquals("XChildCount")) {
				if (e.IsFlag()) {
					int childLen = GetChildCount();
					return childLen.ToString() ?? "";
				}
			}
			else if (e.KeyEquals("XChildName")) {
				if (e.IsFlag())
				{
					int idx = e.GetIndex();
					// An index outside 0 to count minus one falls through to the empty-string
					// return; with three children, index 3 gives "".
					if (idx >= 0 && idx < GetChildCount()) {
						return ((PathNode)GetNodes()[idx]).GetName7();
					}
				}
			}
			else if (e.KeyEquals("XChildXText")) {
				if (e.IsFlag())
				{
					int idx = e.GetIndex();
					if (idx >= 0 && idx < GetChildCount()) {
						return ((PathNode)GetNodes()[idx]).GetRawName();
					}
				}
			}
			else if (e.KeyEquals("XElement")) {
				if (e.IsFlag()) {
					return GetElement();
				}
			}
			else if (e.KeyEquals("XParent")) {
				if (e.IsFlag()) {
					return GetParent();
				}
			}
			else if (e.KeyEquals("XPath")) {
				// XPath reads Working's namespace prefix but writes through SetLocalName;
				// CopyAsync and PasteAsync save and restore the same pair.
				if (e.IsFlag()) {
					return GetPath2();
				}
				else {
					SetText(e.GetValue());
				}
			}
			else if (e.KeyEquals("XSubTree")) {
				if (e.IsFlag()) {
					return GetSubTree();
				}
			}
			else if (e.KeyEquals("XText")) {
				if (e.IsFlag()) {
					return GetText();
				}
			}
			else if (e.KeyEquals("XMLPreserveWhitespace")) {
				if (e.IsFlag()) {
					return PreserveWhitespace ? "True" : "False";
				}
				else {
					// The new setting reaches Working only at the next InitializeWorking call,
					// from ApplyAsync or Reset.
					PreserveWhitespace = e.GetBool();
				}
			}
			else if (e.KeyEquals("ResetBuilderAndParser")) {
				// This key resets regardless of IsFlag and returns "".
				Reset();
			}
			else {
				return await base.HandleRequestAsync(e).ConfigureAwait(false);
			}
			
			// Handled keys that write a value, or fail an index check, return the empty string.
			return "";
		}
		
		protected internal bool Validate()
		{
			_buffer.Assign(GetAccept());
			// The shared buffer is overwritten with the base Accept value and compared with
			// XmlMediaType.
			return _buffer.EqualsText(XmlMediaType);			
		}

		protected internal async override Task ApplyAsync(TextBuffer e)
		{
			InitializeWorking();

			// With empty input, Working stays freshly initialised and nothing is read.
			if (e.GetLength() != 0) {
				Working.SetInputText(e.GetString());
				await Working.ReadInputAsync().ConfigureAwait(false);
			}
		}
		
		internal void InitializeSource()
		{
			Source2.Reset();
			Source2.SetInputReady(true);
		}
		
		internal async Task SetValueAsync(string e, string o)
		{
			await Source2.WriteQualifiedAttributeAsync(e, "", o).ConfigureAwait(false);
		}
		
		internal async Task SetValueIfNonEmptyAsync(string e, string o)
		{
			// Both name and value must be non-null and non-empty; otherwise nothing is written to
			// Source2.
			if (e != null && GetStringLength(e) > 0 && o != null && GetStringLength(o) > 0)
			{
				await SetValueAsync(e, o).ConfigureAwait(false);
			}	
		}
		
		internal async Task SetBoolValueAsync(string e, bool o)
		{
			// Booleans are written as lower-case "true" or "false".
			await SetValueAsync(e, o ? "true" : "false").ConfigureAwait(false);
		}
		
		internal async Task SetIntValueAsync(string e, int o)
		{
			await SetValueAsync(e, o.ToString() ?? "").ConfigureAwait(false);
		}
		
		internal async Task SetLongValueAsync(string e, long o)
		{
			await SetValueAsync(e, o.ToString() ?? "").ConfigureAwait(false);
		}
		
		internal void InitializeWorking()
		{
			Working.Reset();
			Working.SetInputReady(true);
			Working.SetStringProcessingOptions(1);
			Working.SetPreserveWhitespace(PreserveWhitespace);
			Working.SetResolveXPathOnSet(false);
		}
		
		internal bool IsTrue()
		{
			return CompareText("true", GetText()) == 0;
		}
		internal int ReadInt()
		{
			// ReadInt and ReadLong both reuse the shared buffer, so its previous contents are
			// lost.
			_buffer.Assign(GetText());
			return _buffer.ParseInt();
		}
		internal long ReadLong()
		{
			_buffer.Assign(GetText());
			return _buffer.ParseLong();	
		}
		internal bool IsNull()
		{
			return CompareText("null", GetText()) == 0;
		}
		
		internal void AppendText(string e, string o)
		{
			SetText(e + o);
		}
		internal void AppendIndexed(string e, int o)
		{
			AppendIndexedSuffix(e, o, "");
		}
		internal void AppendIndexedSuffix(string e, int o, string text)
		{
			// For example, ("/a", 2, "/b") sets the text to "/a/[2]/b".
			SetText(e + "/[" + o.ToString() + "]" + text);
		}
		
		internal async Task<bool> ExistsAsync(string e)
		{
			return await Working.HasAttributeAsync(e).ConfigureAwait(false);
		}
		
		internal async Task<bool> ExistsConcatAsync(string path, string elem)
		{
			return await ExistsAsync(path + elem).ConfigureAwait(false);
		}

		internal async Task<bool> CopyAsync(string path, string elemTag, TextBuffer xb)
		{
			string savedPath = Working.GetNamespacePrefix();
			
			// If the node check fails, false is returned before the saved value is written back.
			if (await ExistsNodeAsync(path).ConfigureAwait(false) == false) {
				return false;
			}
			
			TextBuffer target = xb;
			target.Assign(await Working.LookupValueAsync(elemTag).ConfigureAwait(false));
			Working.SetLocalName(savedPath);
			// True only when the looked-up value copied into xb is non-empty.
			return xb.GetLength() > 0;				
		}
		
		internal async Task<bool> PasteAsync(string e, TextBuffer o)
		{
			string savedPath = Working.GetNamespacePrefix();
						
			if (await ExistsNodeAsync(e).ConfigureAwait(false) == false) {
				return false;
			}
			// Unlike CopyAsync, success is reported even when the copied value is empty.
			o.Assign(Working.GetValue());
			Working.SetLocalName(savedPath);
			return true;
		}
		internal async Task<bool> ExistsNodeAsync(string e)
		{
			return await Working.IsValidNameAsync(e).ConfigureAwait(false);
		}
		
		
		internal async Task<bool> ExistsPathAsync(string e, string o)
		{
			return await ExistsNodeAsync(e + o).ConfigureAwait(false);
		}

		internal async Task<bool> ExistsIndexedAsync(string path, int idx, string elem)
		{
			// For example, ("/a", 1, "/b") checks the node "/a/[1]/b".
			return await ExistsNodeAsync(path + "/[" + idx + "]" + elem).ConfigureAwait(false);			
		}
	}
}
