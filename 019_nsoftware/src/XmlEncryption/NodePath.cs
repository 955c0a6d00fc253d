/*
 * Holds an integer index and three string buffers, read and written as path, name and value. A new
 * instance starts from Reset, while the four-argument constructor and Clone copy values in
 * directly.
 */
using System;

namespace XmlEncryption
{
	class NodePath:ICloneable
	{
		private int _mode = 0;
		private ByteBuffer3 _prefix = new ByteBuffer3();
		private ByteBuffer3 _ns = new ByteBuffer3();
		private ByteBuffer3 _localName = new ByteBuffer3();
		public NodePath(string _ns, string _prefix, int _mode, string _localName)
		{
			this._mode = _mode;
			this._prefix.v(_prefix);
			this._ns.v(_ns);
			this._localName.v(_localName);
		}
		
		public NodePath()
		{
			Reset();
		}
		/// <summary>
		/// Path starts as "/" rather than empty, while name and value are emptied.
		/// </summary>
		public void Reset()
		{
			_mode = 0;
			_prefix.v("/");
			_ns.xF();
			_localName.xF();
		}
		public int GetIndex()
		{
			return _mode;
		}
		public string GetPath()
		{
			return this._prefix.xw();
		}
		public void SetIndex(int value)
		{
			_mode = value;
		}
		public void SetPath(string value)
		{
			this._prefix.v(value);
		}
		public string GetName()
		{
			return _ns.xw();
		}
		public void SetName(string value)
		{
			_ns.v(value);
		}
		public string GetValue()
		{
			return this._localName.xw();
		}
		public void SetValue(string value)
		{
			this._localName.v(value);
		}
		public object Clone()
		{
			// Arguments go in the constructor's order (name, path, index, value), so the copy
			// reads back the same through every getter.
			return new NodePath(_ns.xw(), this._prefix.xw(), _mode, this._localName.xw());
		}
	}
}
