/*
 * Carries a sequence number and a size as plain values and five text fields as TextBuffer
 * instances. They are set all at once by the seven-argument constructor or one at a time by the
 * setters. Getters return the text read from each buffer, and Clone uses those getters to fill the
 * copy's fresh buffers.
 */
using System;

namespace TlsHandshake
{
	internal class ObjectSummary
		: ICloneable
	{
		private int _sequence;
		private long _size;
		private TextBuffer _title = new TextBuffer();
		private TextBuffer _key = new TextBuffer();
		private TextBuffer _prefix = new TextBuffer();
		private TextBuffer _owner = new TextBuffer();
		private TextBuffer _region = new TextBuffer();

		//*
		//* Default constructor for the Object object
		//*
		public ObjectSummary()
		{
		}

		/// <summary>
		/// Arguments come in the order key, prefix, size, title, region, owner, which differs from
		/// the field order, so callers must match positions. Each value is written to its field
		/// without going through the setters.
		/// </summary>
		public ObjectSummary(int iSequence, String sKey, String sPrefix, long iSize, String sTitle, String sRegion, String sOwner)
		{
			_sequence = iSequence;
			_key._kFd(sKey);
			_prefix._kFd(sPrefix);
			_size = iSize;
			_title._kFd(sTitle);
			_region._kFd(sRegion);
			_owner._kFd(sOwner);
		}

		public String GetTitle()
		{
			return _title._3aF();
		}
		public String GetKey()
		{
			return _key._3aF();
		}
		public String GetPrefix()
		{
			return _prefix._3aF();
		}
		public String GetOwner()
		{
			return _owner._3aF();
		}
		public String GetRegion()
		{
			return _region._3aF();
		}
		public int GetSequence()
		{
			return _sequence;
		}
		public long GetSize()
		{
			return _size;
		}

		public void SetTitle(String value)
		{
			_title._kFd(value);
		}

		public void SetKey(String value)
		{
			_key._kFd(value);
		}

		public void SetPrefix(String value)
		{
			_prefix._kFd(value);
		}

		public void SetOwner(String value)
		{
			_owner._kFd(value);
		}

		public void SetRegion(String value)
		{
			_region._kFd(value);
		}

		public void SetSequence(int value)
		{
			_sequence = value;
		}

		public void SetSize(long value)
		{
			_size = value;
		}

		/// <summary>
		/// The clone gets its own TextBuffer fields holding the same text, while sequence and size
		/// are copied by value.
		/// </summary>
		public object Clone()
		{
			ObjectSummary copy = (ObjectSummary)this.MemberwiseClone();
			copy._title = new TextBuffer();
			// Each pair creates the new buffer before filling it; filling first would call _kFd on
			// the buffer the original still uses, since MemberwiseClone copied that reference.
			copy._title._kFd(GetTitle());
			copy._key = new TextBuffer();
			copy._key._kFd(GetKey());
			copy._prefix = new TextBuffer();
			copy._prefix._kFd(GetPrefix());
			copy._owner = new TextBuffer();
			copy._owner._kFd(GetOwner());
			copy._region = new TextBuffer();
			copy._region._kFd(GetRegion());
			return copy;
		}
	}
}
