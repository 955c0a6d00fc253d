/*
 * Holds a name and a value in two TextBuffer fields. SetName runs a prefix check after storing the
 * name, and Clone gives the copy buffers of its own.
 */
using System;

namespace TlsHandshake
{
	internal class MetadataHeader
		: ICloneable
	{
		private TextBuffer _name = new TextBuffer();
		private TextBuffer _value = new TextBuffer();

		//*
		//* Default constructor for the Object object
		//*
		public MetadataHeader()
		{
		}

		public MetadataHeader(String key, String value)
		{
			// Goes through SetName, so names passed here get the same prefix checks.
			this.SetName(key);
			this.SetValue(value);
		}

		public String GetName()
		{
			return this._name._3aF();
		}

		public void SetName(String value)
		{
			this._name._kFd(value);
			// 11 is the length of "x-amz-meta-" and 12 the length of "x-goog-meta-"; the second
			// check runs only when the first fails.
			if (this._name._iag("x-amz-meta-"))
			{
				this._name._02g(11);
			}
			else
			{
				if (this._name._iag("x-goog-meta-"))
				{
					this._name._02g(12);
				}
			}
		}

		public String GetValue()
		{
			return this._value._3aF();
		}

		public void SetValue(String value)
		{
			this._value._kFd(value);
		}

		public virtual Object Clone()
		{
			MetadataHeader copy = (MetadataHeader)this.MemberwiseClone();
			copy._name = new TextBuffer();
			copy._name._kFd(this._name._3aF());
			copy._value = new TextBuffer();
			copy._value._kFd(this._value._3aF());
			return copy;
		}
	}
}
