/*
 * Exposes archive entries to callers as TARFile and ZIPFile objects, each a thin shell over an
 * engine object that holds the real state, plus list types that store engines but hand out shells.
 * Property accessors forward to the engine and translate ArchiveException2 into RalnoLorException;
 * constructors, Clone and Dispose do not translate. The lists unwrap each incoming shell to its
 * engine before storing it and wrap on the way out, building a fresh shell on each read. So
 * lookups compare engines, and two reads of one index give different shells over the same engine.
 * ZIPFileEnumerator does the same wrapping during typed enumeration of a ZIPFileList.
 */
#pragma warning disable CA1405 // Type has generic ThreadStatic instances.

#pragma warning disable CS1584 // XML comment has syntactically incorrect cref attribute
#pragma warning disable CS1658 // XML comment has syntactically incorrect cref attribute or using tag
#pragma warning disable CS1734 // XML comment has a param tag, but there is no parameter by that name
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using Archiving;

namespace nsoftware.RalnoLor
{
   using System;
   using System.ComponentModel;
   using System.Collections;
   using System.Collections.Generic;

#region TARFile

   /// <summary>
   /// Public wrapper around one TAR archive entry. Every property forwards to the wrapped
   /// TarEngine, and an ArchiveException2 thrown underneath is rethrown as an RalnoLorException,
   /// so callers only ever see the public exception type.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class TARFile : System.ICloneable, System.IDisposable, Archiving.IDescriptiveProps
   {
      /// <summary>
      /// Set to null by Dispose. Any member used after disposal then fails with a
      /// NullReferenceException, not an RalnoLorException.
      /// </summary>
      private TarEngine obj = null;

      /// <summary>
      /// Each public constructor builds a new engine from its arguments; none of them catches
      /// ArchiveException2, so an engine failure here reaches the caller untranslated.
      /// </summary>
      public TARFile()
      {
         obj = new TarEngine();
      }

      public TARFile(string decompressedName)
      {
         obj = new TarEngine(decompressedName);
      }

      public TARFile(string compressedName, string decompressedName)
      {
         obj = new TarEngine(compressedName, decompressedName);
      }

      /// <summary>
      /// The Stream is cast to ArchiveStream2 before it reaches the engine, so the caller's stream
      /// must be usable as that type.
      /// </summary>
      public TARFile(string compressedName, System.IO.Stream inputStream)
      {
         obj = new TarEngine(compressedName, (ArchiveStream2)inputStream);
      }

      /// <summary>
      /// Adopts an existing engine without copying it; TARFileList.Wrap uses this, so several
      /// shells can point at one engine and see each other's property changes.
      /// </summary>
      internal TARFile(TarEngine obj)
      {
         this.obj = obj;
      }
      /// <summary>
      /// Returns the engine itself; TARFileList stores these, so Contains, IndexOf and Remove
      /// compare engines rather than shells.
      /// </summary>
      internal TarEngine Unwrap()
      {
         return obj;
      }

      
      /// <summary>
      /// DefaultValue only tells designers and serializers what default to expect; it sets nothing,
      /// so the real starting value is whatever the engine returns.
      /// </summary>
      [DefaultValue(0)]
      public long CompressedDate
      {
         get
		 {
			try
			{
               return obj.GetCompressedDate();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetCompressedDate(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue("")]
      public string CompressedName
      {
         get
		 {
			try
			{
               return obj.GetCompressedName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetCompressedName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      /// <summary>
      /// Has only a getter, so the size is whatever the engine reports; DecompressedSize below has
      /// the same shape.
      /// </summary>
      [DefaultValue(-1)]
      public long CompressedSize
      {
         get
		 {
			try
			{
               return obj.GetCompressedSize();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      
      [DefaultValue("")]
      public string DecompressedName
      {
         get
		 {
			try
			{
               return obj.GetDecompressedName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetDecompressedName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue(-1)]
      public long DecompressedSize
      {
         get
		 {
			try
			{
               return obj.GetDecompressedSize();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      
      [DefaultValue("")]
      public string HardLinkName
      {
         get
		 {
			try
			{
               return obj.GetHardLinkName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetHardLinkName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      /// <summary>
      /// The getter returns GetInputData's result as it comes, while the setter clones the caller's
      /// array first, so later writes into the caller's array do not reach what was handed to the
      /// engine; null is passed on as null.
      /// </summary>
      public byte[] InputDataB
      {
         get
		 {
			try
			{
               return obj.GetInputData();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetInputData((value == null) ? null : (byte[])value.Clone());
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      /// <summary>
      /// Text view over the same engine calls as InputDataB, GetInputData and SetInputData, with
      /// each direction converted through TextCodec2 using a value taken from the engine through
      /// Archiving.ICodecSource.
      /// </summary>
      public string InputData
      {
         get
		 {
			try
			{
               return TextCodec2.s(obj.GetInputData(), ((Archiving.ICodecSource)obj).d());
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetInputData(TextCodec2.M(value, ((Archiving.ICodecSource)obj).d()));
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      /// <summary>
      /// Passes the caller's array, offset and length straight to the engine with no Clone, unlike
      /// the InputDataB setter.
      /// </summary>
      public void SetInputData(byte[] inputData, int offset, int length)
      {
         try
		 {
			obj.SetInputData(inputData, offset, length);
		 }
		 catch(ArchiveException2 ex)
		 {
			throw new RalnoLorException(ex);
		 }
      }
      
      [DefaultValue("644")]
      public string Permissions
      {
         get
		 {
			try
			{
               return obj.GetPermissions();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetPermissions(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue("")]
      public string SymLinkName
      {
         get
		 {
			try
			{
               return obj.GetSymLinkName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetSymLinkName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      /// <summary>
      /// A second call finds obj null and does nothing. Shells built by TARFileList share one
      /// engine, so disposing one here disposes (when it is IDisposable) the engine the others
      /// still point at.
      /// </summary>
      public void Dispose()
      {
		  if (obj != null && obj is IDisposable)
			  ((IDisposable)obj).Dispose();
          obj = null;
      }
	  /// <summary>
	  /// Wraps whatever the engine's own Clone returns in a new shell, so how much the copy shares
	  /// with the original is decided by TarEngine.Clone; TARFileList.AddRange and Clone rely on
	  /// this to copy entries.
	  /// </summary>
	  public object Clone()
      {
         return new TARFile((TarEngine)obj.Clone());
      }


      /// <summary>
      /// This functionality is for internal use only. It is used by the .NET designer to get properties to show as descriptive.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps()
      {
         // After Dispose obj is null, so the is test fails and the empty array comes back instead
         // of an exception.
         if (obj is Archiving.IDescriptiveProps)
            return ((Archiving.IDescriptiveProps)obj).GetDescriptiveProps();
         return new string[0];
      }
      /// <summary>
      /// This functionality is for internal use only. It is used by the .NET designer to indicate which properties have been changed.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize()
      {
         // The same fallback applies: false when obj is null or does not implement the interface.
         if (obj is Archiving.IDescriptiveProps)
            return ((Archiving.IDescriptiveProps)obj).GetShouldSerialize();
         return false;
      }
   }

   /// <summary>
   /// Presents a non-generic IList of engines as a list of TARFile shells. The readOnly flag is
   /// enforced only here, on each mutating member; reads and the synchronization properties pass
   /// straight to the underlying list, and IsReadOnly reports the flag, not the underlying list's
   /// own state.
   /// </summary>
   public sealed class TARFileList : System.ICloneable, IList<TARFile>, ICollection<TARFile>, IEnumerable<TARFile>, IEnumerable, IList, ICollection
   {
      private System.Collections.IList m_List = null;
      private bool readOnly = false;
      internal TARFileList(System.Collections.IList list, bool readOnly)
      {
         m_List = list;
         this.readOnly = readOnly;
      }
      public void Add(TARFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Add(UnwrapHelper(value));
      }
      public bool Contains(TARFile value)
      {
         return m_List.Contains(UnwrapHelper(value));
      }
      public Int32 IndexOf(TARFile value)
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(Int32 index, TARFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Insert(index, UnwrapHelper(value));
      }
      /// <summary>
      /// IList.Remove returns nothing, so presence is checked first to produce the result; removing
      /// an engine that is not stored returns false.
      /// </summary>
      public bool Remove(TARFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         bool retVal = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return retVal;
      }
      /// <summary>
      /// Stops quietly once the array is full instead of throwing: with five entries, a three-slot
      /// array and index 1, the first two entries land in slots 1 and 2 and the rest are skipped.
      /// Items already come out of the enumeration as shells, so WrapHelper hands them back
      /// unchanged.
      /// </summary>
      public void CopyTo(TARFile[] array, int index)
      {
          foreach (TARFile o in this) {
              if (index >= array.Length) break;
              array.SetValue(WrapHelper(o), index++);
          }
      }
      /// <summary>
      /// Enumerates the stored engines and uses Wrap to give each one out as a TARFile.
      /// </summary>
      public IEnumerator<TARFile> GetEnumerator()
      {
         return new TARFileEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(TARFileList.Wrap));
      }

      /// <summary>
      /// Returns the index that the underlying IList.Add reports for the stored engine.
      /// </summary>
      public Int32 Add(object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         return m_List.Add(UnwrapHelper(value));
      }
      public bool Contains(object value)
      {
         return m_List.Contains(UnwrapHelper(value));
      }
      public Int32 IndexOf(object value)
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(Int32 index, object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Insert(index, UnwrapHelper(value));
      }
      object IList.this[Int32 index]
      {
         get
         {
            return WrapHelper(m_List[index]);
         }
         set
         {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
         }
      }
      public void Remove(object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Remove(UnwrapHelper(value));
      }
      public void CopyTo(System.Array array, Int32 index)
      {
         foreach (object o in m_List) {
             if (index >= array.Length) break;
             array.SetValue(WrapHelper(o), index++);
         }
      }
      /// <summary>
      /// Accepts a shell as it is and otherwise casts to TarEngine, so any other item type fails
      /// with InvalidCastException; each call on an engine makes a new shell.
      /// </summary>
      static object Wrap(object o)
      {
         if (o is TARFile)
            return o;
         else
            return new TARFile((TarEngine)o);
      }
      /// <summary>
      /// Lets the object-based members accept either a shell or a bare engine; an object of any
      /// other type fails at the TARFile cast.
      /// </summary>
      static object Unwrap(object o)
      {
         if (o is TarEngine)
            return o;
         else
            return ((TARFile)o).Unwrap();
      }
      /// <summary>
      /// Keeps null as null, so null entries can be stored and read back without reaching the casts
      /// in Wrap and Unwrap.
      /// </summary>
      private object WrapHelper(object o)
      {
         return o == null ? null : TARFileList.Wrap(o);
      }
      private object UnwrapHelper(Object o)
      {
         return o == null ? null : TARFileList.Unwrap(o);
      }
      public int Count
      {
         get
         {
            return m_List.Count;
         }
      }
      public bool IsSynchronized
      {
         get
        {
            return m_List.IsSynchronized;
        }
      }
      public object SyncRoot
      {
         get
         {
            return m_List.SyncRoot;
         }
      }
      /// <summary>
      /// Adds a clone of each entry of coll rather than the entry itself, so the two lists don't
      /// hold the same engines as long as the engine's Clone makes new ones. Each add goes through
      /// Add, so a read-only list throws at the first entry, and an empty coll throws nothing.
      /// </summary>
      public void AddRange (TARFileList coll)
      {
         foreach (TARFile entry in coll) {
            this.Add((TARFile)entry.Clone());
         }
      }

      public void Clear()
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Clear();
      }

      
      public bool IsFixedSize
      {
         get
         {
            return m_List.IsFixedSize;
         }
      }
      public bool IsReadOnly
      {
         get
         {
            return readOnly;
         }
      }
      public void RemoveAt(Int32 index)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.RemoveAt(index);
      }

      /// <summary>
      /// Wrap returns a TARFile for every non-null item, so the as cast gives null only for a
      /// stored null; each read builds a new shell over the stored engine.
      /// </summary>
      public TARFile this[Int32 index]
      {
         get
         {
            return (WrapHelper(m_List[index]) as TARFile);
         }
         set
         {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
         }
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return new NativeEnumerator(m_List.GetEnumerator(), Wrap);
      }
      /// <summary>
      /// Builds a new list of cloned engines in the same order, keeps null entries as null and
      /// copies the readOnly flag: for an entry, a null and an entry, the result holds a clone, a
      /// null and a clone.
      /// </summary>
      public object Clone()
      {
         ItemList retVal = new ItemList();
         int i;
         for (i = 0; i < this.Count; i++)
         {
            retVal.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
         }
         return new TARFileList(retVal, this.readOnly);
      }

   }
#endregion

#region ZIPFile

   /// <summary>
   /// Same shell pattern as TARFile over a ZipEngine: property accessors forward to the engine and
   /// rethrow ArchiveException2 as RalnoLorException, while constructors, Clone and Dispose let
   /// exceptions through unchanged. After Dispose obj is null, and the accessors throw
   /// NullReferenceException.
   /// </summary>
   [TypeConverter(typeof(ExpandableObjectConverter))]
   public class ZIPFile : System.ICloneable, System.IDisposable, Archiving.IDescriptiveProps
   {
      private ZipEngine obj = null;

      public ZIPFile()
      {
         obj = new ZipEngine();
      }

      public ZIPFile(string decompressedName)
      {
         obj = new ZipEngine(decompressedName);
      }

      public ZIPFile(string compressedName, string decompressedName)
      {
         obj = new ZipEngine(compressedName, decompressedName);
      }

      public ZIPFile(string compressedName, System.IO.Stream inputStream)
      {
         obj = new ZipEngine(compressedName, (ArchiveStream2)inputStream);
      }

      /// <summary>
      /// Used by ZIPFileList.Wrap, and so by ZIPFileEnumerator, to put a shell over a stored engine
      /// without copying it.
      /// </summary>
      internal ZIPFile(ZipEngine obj)
      {
         this.obj = obj;
      }
      internal ZipEngine Unwrap()
      {
         return obj;
      }

      
      [DefaultValue(0)]
      public int Attributes
      {
         get
		 {
			try
			{
               return obj.GetAttributes();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetAttributes(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue("")]
      public string Comment
      {
         get
		 {
			try
			{
               return obj.GetComment();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetComment(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue(0)]
      public long CompressedDate
      {
         get
		 {
			try
			{
               return obj.GetCompressedDate();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetCompressedDate(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue("")]
      public string CompressedName
      {
         get
		 {
			try
			{
               return obj.GetCompressedName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetCompressedName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue(-1)]
      public long CompressedSize
      {
         get
		 {
			try
			{
               return obj.GetCompressedSize();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      
      /// <summary>
      /// No range check happens here; the value goes to SetCompressionLevel as given, and 4 is only
      /// the designer default.
      /// </summary>
      [DefaultValue(4)]
      public int CompressionLevel
      {
         get
		 {
			try
			{
               return obj.GetCompressionLevel();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetCompressionLevel(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      /// <summary>
      /// Exposed as a long with only a getter, so it is whatever value the engine reports.
      /// </summary>
      [DefaultValue(0)]
      public long CRC
      {
         get
		 {
			try
			{
               return obj.GetCRC();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      
      [DefaultValue("")]
      public string DecompressedName
      {
         get
		 {
			try
			{
               return obj.GetDecompressedName();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetDecompressedName(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue(-1)]
      public long DecompressedSize
      {
         get
		 {
			try
			{
               return obj.GetDecompressedSize();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      
      /// <summary>
      /// Crosses to the engine as an int in both directions, so the enum's numeric values must
      /// match the engine's codes; an int outside the named values is still cast back to the enum
      /// without an error.
      /// </summary>
      [DefaultValue(EncryptionAlgorithms.eaDefault)]
      public EncryptionAlgorithms EncryptionAlgorithm
      {
         get
		 {
			try
			{
               return (EncryptionAlgorithms)obj.GetEncryptionAlgorithm();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetEncryptionAlgorithm((int)value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      [DefaultValue("")]
      public string Hash
      {
         get
		 {
			try
			{
               return obj.GetHash();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      /// <summary>
      /// Same copy rule as TARFile.InputDataB: the setter hands the engine a clone of the caller's
      /// array, and the getter returns the engine's result as it is.
      /// </summary>
      public byte[] InputDataB
      {
         get
		 {
			try
			{
               return obj.GetInputData();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetInputData((value == null) ? null : (byte[])value.Clone());
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      public string InputData
      {
         get
		 {
			try
			{
               return TextCodec2.s(obj.GetInputData(), ((Archiving.ICodecSource)obj).d());
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetInputData(TextCodec2.M(value, ((Archiving.ICodecSource)obj).d()));
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      public void SetInputData(byte[] inputData, int offset, int length)
      {
         try
		 {
			obj.SetInputData(inputData, offset, length);
		 }
		 catch(ArchiveException2 ex)
		 {
			throw new RalnoLorException(ex);
		 }
      }
      /// <summary>
      /// Hidden from the property grid and from designer code generation, so the designer neither
      /// lists nor serializes it; the getter casts the engine's ArchiveStream2 to Stream and the
      /// setter casts the other way.
      /// </summary>
      [Browsable   (false)]
         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
         public System.IO.Stream InputStream
      {
         get
		 {
			try
			{
               return (System.IO.Stream)obj.GetInputStream();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetInputStream((ArchiveStream2)value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
         /// <summary>
         /// Mirrors InputStream, with the same designer hiding and the same casts in both
         /// directions.
         /// </summary>
         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
         [Browsable   (false)]
         public System.IO.Stream OutputStream
      {
         get
		 {
			try
			{
               return (System.IO.Stream)obj.GetOutputStream();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetOutputStream((ArchiveStream2)value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      /// <summary>
      /// The password string goes to the engine unchanged; this wrapper keeps no copy of it.
      /// </summary>
      [DefaultValue("")]
      public string Password
      {
         get
		 {
			try
			{
               return obj.GetPassword();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }		   set
		 {
			try
			{
               obj.SetPassword(value);
			}
			catch(ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }
      }
      
      /// <summary>
      /// A flag reported by the engine; there is no setter here.
      /// </summary>
      [DefaultValue(false)]
      public bool PasswordRequired
      {
         get
		 {
			try
			{
               return obj.GetPasswordRequired();
			}
			catch (ArchiveException2 ex)
			{
               throw new RalnoLorException(ex);
			}
		 }	   }
      /// <summary>
      /// Same disposal rule as TARFile: a second call finds obj null and does nothing, and other
      /// ZIPFileList shells over the same engine are left pointing at the disposed engine.
      /// </summary>
      public void Dispose()
      {
		  if (obj != null && obj is IDisposable)
			  ((IDisposable)obj).Dispose();
          obj = null;
      }
	  public object Clone()
      {
         return new ZIPFile((ZipEngine)obj.Clone());
      }


      /// <summary>
      /// This functionality is for internal use only. It is used by the .NET designer to get properties to show as descriptive.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps()
      {
         if (obj is Archiving.IDescriptiveProps)
            return ((Archiving.IDescriptiveProps)obj).GetDescriptiveProps();
         return new string[0];
      }
      /// <summary>
      /// This functionality is for internal use only. It is used by the .NET designer to indicate which properties have been changed.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize()
      {
         if (obj is Archiving.IDescriptiveProps)
            return ((Archiving.IDescriptiveProps)obj).GetShouldSerialize();
         return false;
      }
   }

   /// <summary>
   /// Counterpart of TARFileList for ZipEngine items: it stores engines, returns ZIPFile shells,
   /// and checks its own readOnly flag on every mutating member.
   /// </summary>
   public sealed class ZIPFileList : System.ICloneable, IList<ZIPFile>, ICollection<ZIPFile>, IEnumerable<ZIPFile>, IEnumerable, IList, ICollection
   {
      private System.Collections.IList m_List = null;
      private bool readOnly = false;
      internal ZIPFileList(System.Collections.IList list, bool readOnly)
      {
         m_List = list;
         this.readOnly = readOnly;
      }
      public void Add(ZIPFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Add(UnwrapHelper(value));
      }
      public bool Contains(ZIPFile value)
      {
         return m_List.Contains(UnwrapHelper(value));
      }
      public Int32 IndexOf(ZIPFile value)
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(Int32 index, ZIPFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Insert(index, UnwrapHelper(value));
      }
      /// <summary>
      /// Contains runs first because IList.Remove gives no result, so the return is true only when
      /// the engine was present before removal.
      /// </summary>
      public bool Remove(ZIPFile value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         bool retVal = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return retVal;
      }
      /// <summary>
      /// The silent stop applies here too: with two entries, a one-slot array and index 0, only the
      /// first entry is copied.
      /// </summary>
      public void CopyTo(ZIPFile[] array, int index)
      {
          foreach (ZIPFile o in this) {
              if (index >= array.Length) break;
              array.SetValue(WrapHelper(o), index++);
          }
      }
      /// <summary>
      /// Returns a ZIPFileEnumerator over the stored engines with ZIPFileList.Wrap as its wrap
      /// function.
      /// </summary>
      public IEnumerator<ZIPFile> GetEnumerator()
      {
         return new ZIPFileEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(ZIPFileList.Wrap));
      }

      public Int32 Add(object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         return m_List.Add(UnwrapHelper(value));
      }
      public bool Contains(object value)
      {
         return m_List.Contains(UnwrapHelper(value));
      }
      public Int32 IndexOf(object value)
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(Int32 index, object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Insert(index, UnwrapHelper(value));
      }
      object IList.this[Int32 index]
      {
         get
         {
            return WrapHelper(m_List[index]);
         }
         set
         {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
         }
      }
      public void Remove(object value)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Remove(UnwrapHelper(value));
      }
      public void CopyTo(System.Array array, Int32 index)
      {
         foreach (object o in m_List) {
             if (index >= array.Length) break;
             array.SetValue(WrapHelper(o), index++);
         }
      }
      /// <summary>
      /// Returns shells unchanged and builds a new ZIPFile around a ZipEngine; any other type
      /// throws InvalidCastException.
      /// </summary>
      static object Wrap(object o)
      {
         if (o is ZIPFile)
            return o;
         else
            return new ZIPFile((ZipEngine)o);
      }
      /// <summary>
      /// A bare ZipEngine passes through, so the object-based members accept engines as well as
      /// shells.
      /// </summary>
      static object Unwrap(object o)
      {
         if (o is ZipEngine)
            return o;
         else
            return ((ZIPFile)o).Unwrap();
      }
      private object WrapHelper(object o)
      {
         return o == null ? null : ZIPFileList.Wrap(o);
      }
      private object UnwrapHelper(Object o)
      {
         return o == null ? null : ZIPFileList.Unwrap(o);
      }
      public int Count
      {
         get
         {
            return m_List.Count;
         }
      }
      public bool IsSynchronized
      {
         get
        {
            return m_List.IsSynchronized;
        }
      }
      public object SyncRoot
      {
         get
         {
            return m_List.SyncRoot;
         }
      }
      /// <summary>
      /// Copies through ZIPFile.Clone, so each added entry gets the engine returned by
      /// ZipEngine.Clone; a read-only target throws at the first entry.
      /// </summary>
      public void AddRange (ZIPFileList coll)
      {
         foreach (ZIPFile entry in coll) {
            this.Add((ZIPFile)entry.Clone());
         }
      }

      public void Clear()
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.Clear();
      }

      
      public bool IsFixedSize
      {
         get
         {
            return m_List.IsFixedSize;
         }
      }
      public bool IsReadOnly
      {
         get
         {
            return readOnly;
         }
      }
      public void RemoveAt(Int32 index)
      {
         if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
         m_List.RemoveAt(index);
      }

      /// <summary>
      /// The as cast yields null only for a stored null, since Wrap returns a ZIPFile for anything
      /// else or throws.
      /// </summary>
      public ZIPFile this[Int32 index]
      {
         get
         {
            return (WrapHelper(m_List[index]) as ZIPFile);
         }
         set
         {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List[index] = UnwrapHelper(value);
         }
      }
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return new NativeEnumerator(m_List.GetEnumerator(), Wrap);
      }
      /// <summary>
      /// The result keeps the order, the readOnly flag and null entries; this[i] is read twice per
      /// element, building two shells over one engine, and the second is the one cloned.
      /// </summary>
      public object Clone()
      {
         ItemList retVal = new ItemList();
         int i;
         for (i = 0; i < this.Count; i++)
         {
            retVal.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
         }
         return new ZIPFileList(retVal, this.readOnly);
      }

   }
#endregion

   /// <summary>
   /// Turns a non-generic enumerator over stored engines into typed ZIPFile enumeration by passing
   /// each Current through the supplied wrap function, with null kept as null.
   /// </summary>
   public class ZIPFileEnumerator : IEnumerator<ZIPFile>
   {
      private IEnumerator m_Enumerator = null;
      private WrapFunc Wrap;
      internal ZIPFileEnumerator(IEnumerator enumerator, WrapFunc wrap)
      {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }
      protected object WrapHelper(Object o)
      {
         return o == null ? null : Wrap(o);
      }
      /// <summary>
      /// With ZIPFileList.Wrap, each read of Current builds a new ZIPFile, so two reads at one
      /// position give different shells over one engine.
      /// </summary>
      public ZIPFile Current
      {
         get
         {
            return (ZIPFile)WrapHelper(m_Enumerator.Current);
         }
      }
      Object System.Collections.IEnumerator.Current
      {
         get
         {
            return WrapHelper(m_Enumerator.Current);
         }
      }
      public bool MoveNext()
      {
         return m_Enumerator.MoveNext();
      }
      public void Reset()
      {
         m_Enumerator.Reset();
      }
      /// <summary>
      /// Drops the reference to the inner enumerator without disposing it; MoveNext, Reset or
      /// Current after this throw NullReferenceException.
      /// </summary>
      public void Dispose()
      {
         m_Enumerator = null;
      }
   }

}
