/*
 * Describes a stored object with deleted and active flags, a size, and eight TextBuffer text
 * fields. Both constructors call Reset first, and the eight-argument one then applies its values
 * through the setters. The checksum has no constructor argument; it starts from Reset and changes
 * through SetChecksum. Clone copies the flags and size by value and gives the copy separate
 * buffers.
 */
using System;

namespace TlsHandshake
{
	internal class StorageObject
		: ICloneable
	{
		private bool _deleted;
		private bool _active;
		private long _size;
		private TextBuffer _contentType = new TextBuffer();
		private TextBuffer _key = new TextBuffer();
		private TextBuffer _bucketName = new TextBuffer();
		private TextBuffer _eTag = new TextBuffer();
		private TextBuffer _storageClass = new TextBuffer();
		private TextBuffer _ownerId = new TextBuffer();
		private TextBuffer _versionId = new TextBuffer();
		private TextBuffer _checksum = new TextBuffer();

		//*
		//* Default constructor for the Object object
		//*
		public StorageObject()
		{
			// Without this call _active would keep the C# default of false, so a new object would
			// read as inactive.
			Reset();
		}

		public StorageObject(String sbucketName, String skey, long size, String ownerId, String scontentType, String sstorageClass, String seTag, String sversionId)
		{
			// Reset must come before the setters; called afterwards it would put size back to 0
			// and run _KXf on every buffer, undoing the values given here.
			Reset();
			SetBucketName(sbucketName);
			SetKey(skey);
			SetSize(size);
			SetOwnerId(ownerId);
			SetContentType(scontentType);
			SetStorageClass(sstorageClass);
			SetETag(seTag);
			SetVersionId(sversionId);
		}

		/// <summary>
		/// Keeps the existing TextBuffer objects and calls _KXf on each rather than creating new
		/// ones, so the fields point at the same buffers before and after.
		/// </summary>
		public void Reset()
		{
			_deleted = false;
			_active = true;
			_size = 0;
			_contentType._KXf();
			_key._KXf();
			_bucketName._KXf();
			_eTag._KXf();
			_storageClass._KXf();
			_ownerId._KXf();
			_versionId._KXf();
			_checksum._KXf();
		}

		/// <summary>
		/// Deleted and active are separate flags; nothing here ties one to the other, so an object
		/// can be both deleted and active.
		/// </summary>
		public bool IsDeleted()
		{
			return _deleted;
		}
		public void SetDeleted(bool value)
		{
			_deleted = value;
		}

		public String GetContentType()
		{
			return _contentType._3aF();
		}
		public void SetContentType(String value)
		{
			_contentType._kFd(value);
		}

		public String GetKey()
		{
			return _key._3aF();
		}
		public void SetKey(String value)
		{
			_key._kFd(value);
		}

		public bool IsActive()
		{
			return _active;
		}
		public void SetActive(bool value)
		{
			_active = value;
		}

		public String GetBucketName()
		{
			return _bucketName._3aF();
		}
		public void SetBucketName(String value)
		{
			_bucketName._kFd(value);
		}

		public String GetETag()
		{
			return _eTag._3aF();
		}
		public void SetETag(String value)
		{
			_eTag._kFd(value);
		}

		public String GetStorageClass()
		{
			return _storageClass._3aF();
		}
		public void SetStorageClass(String value)
		{
			_storageClass._kFd(value);
		}

		public long GetSize()
		{
			return _size;
		}
		public void SetSize(long value)
		{
			_size = value;
		}

		public String GetOwnerId()
		{
			return _ownerId._3aF();
		}
		public void SetOwnerId(String value)
		{
			_ownerId._kFd(value);
		}

		public String GetVersionId()
		{
			return _versionId._3aF();
		}
		public void SetVersionId(String value)
		{
			_versionId._kFd(value);
		}

		public String GetChecksum()
		{
			return _checksum._3aF();
		}
		public void SetChecksum(String value)
		{
			_checksum._kFd(value);
		}

		/// <summary>
		/// The clone gets its own TextBuffer instances holding the same text.
		/// </summary>
		public virtual Object Clone()
		{
			// MemberwiseClone brings across both bools and _size by value; only the eight buffer
			// fields need the explicit copying below.
			StorageObject copy = (StorageObject)this.MemberwiseClone();
			copy._contentType = new TextBuffer();
			copy._contentType._kFd(this._contentType._3aF());
			copy._key = new TextBuffer();
			copy._key._kFd(this._key._3aF());
			copy._bucketName = new TextBuffer();
			copy._bucketName._kFd(this._bucketName._3aF());
			copy._eTag = new TextBuffer();
			copy._eTag._kFd(this._eTag._3aF());
			copy._storageClass = new TextBuffer();
			copy._storageClass._kFd(this._storageClass._3aF());
			copy._ownerId = new TextBuffer();
			copy._ownerId._kFd(this._ownerId._3aF());
			copy._versionId = new TextBuffer();
			copy._versionId._kFd(this._versionId._3aF());
			copy._checksum = new TextBuffer();
			copy._checksum._kFd(this._checksum._3aF());
			return copy;
		}
	}
}
