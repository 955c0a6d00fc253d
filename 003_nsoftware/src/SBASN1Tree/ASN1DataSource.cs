/*
 * Gives the ASN.1 tree classes one read interface over content that may sit in a byte array, a
 * window of a stream, a window of a root tag's buffer, or nowhere at all, with a handler supplying
 * the bytes on demand. One of the Init overloads picks the kind by setting FSourceType and the
 * fields that kind uses. Read, ToBuffer and GetSize then branch on FSourceType and touch only
 * those fields. Offsets passed to Read count from the start of the content, and the stream and
 * reference kinds add FContentOffset to reach the real position. Clone copies one source's
 * settings into another, and CloneVirtual turns the copy into a virtual source of the same size.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using System.Collections.Generic;

namespace SBASN1Tree
{
    public class ASN1DataSource: TSBDisposableBase
    {
        /// <summary>
        /// Only a reference is held: Destroy sets it to null without closing it, so the stream
        /// stays with whoever supplied it.
        /// </summary>
        protected internal Stream FContentStream;                                 //Stream
        /// <summary>
        /// Start of the content inside the stream or inside the root tag's buffer; Read adds it to
        /// every caller offset.
        /// </summary>
        protected internal long FContentOffset;                                   //Int64
        /// <summary>
        /// Byte count for the stream, virtual and reference kinds; the buffer kind takes its size
        /// from FContent's length instead.
        /// </summary>
        protected internal long FContentSize;                                     //Int64
        protected internal byte[] FContent;                                       //ByteArray
        protected internal TElASN1ConstrainedTag FContentRefRootTag;      //TElASN1ConstrainedTag      
        /// <summary>
        /// When true, the stream is read from its current position until it yields no more bytes,
        /// and the offset and size stay 0.
        /// </summary>
        protected internal bool FUnknownSize;                                     //Boolean
        protected internal TSBASN1DataSourceType FSourceType;                     //TSBASN1DataSourceType
        protected internal TSBASN1VirtualDataNeededEvent FOnVirtualDataNeeded;    //Event
        /// <summary>
        /// When set, virtual reads return no bytes even if a handler is attached.
        /// </summary>
        protected internal bool FSkipVirtualData;                                 //Boolean


        /// <summary>
        /// The buffer kind reports its array length, or 0 for a null array; every other known kind
        /// reports FContentSize, which is 0 for an unknown-size stream; any other type yields 0.
        /// </summary>
        protected internal long GetSize()
        {
            long Result;
            if (FSourceType==TSBASN1DataSourceType.dstBuffer)
            {
                Result = ((FContent != null) ? FContent.Length : 0);

            }
            else if (FSourceType==TSBASN1DataSourceType.dstStream)
            {
                Result = FContentSize;

            }
            else if (FSourceType==TSBASN1DataSourceType.dstVirtual)
            {
                Result = FContentSize;

            }
            else if (FSourceType==TSBASN1DataSourceType.dstReference)
            {
                Result = FContentSize;
            }
            else
            {
                Result = 0;
            }
            return Result;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FContent);
            FContentStream = null;
            base.Destroy();
        }

        /// <summary>
        /// Passes Value through CloneArray, unlike InitNoCopy, which stores the caller's array
        /// itself.
        /// </summary>
        public void Init(byte[] Value)
        {
            FUnknownSize = false;
            FSourceType = TSBASN1DataSourceType.dstBuffer;
            FContent = SBBufferUtils.__Global.CloneArray(Value);
            FSkipVirtualData = false;
        }

        /// <summary>
        /// Size 0 means the content runs to the end of the stream: a 1000-byte stream with Offset
        /// 200 gives FContentSize 800.
        /// </summary>
        public void Init(Stream Stream, long Offset, long Size)
        {
            FUnknownSize = false;
            FSourceType = TSBASN1DataSourceType.dstStream;
            FContentStream = Stream;
            FContentOffset = Offset;

            if (0 == Size)
            {
                Size = SBStreams.__Global.StreamSize(Stream) - Offset;
            }

            FContentSize = Size;
            FSkipVirtualData = false;
        }

        /// <summary>
        /// With UnknownSize false the content starts at the stream's current position and runs to
        /// its end: position 16 in a 100-byte stream gives offset 16 and size 84.
        /// </summary>
        public void Init(Stream Stream, bool UnknownSize)
        {
            FSourceType = TSBASN1DataSourceType.dstStream;
            FContentStream = Stream;
            FUnknownSize = UnknownSize;
            FSkipVirtualData = false;

            if (!UnknownSize)
            {
                FContentOffset = Stream.Position;
                FContentSize = SBStreams.__Global.StreamSize(Stream) - FContentOffset;
            }
            else
            {
                // Read ignores its offset in this mode and keeps reading wherever the stream
                // position is.
                FContentOffset = 0;
                FContentSize = 0;
            }
        }

        public void Init(byte[] Buffer, int StartIndex, int Size)
        {
            FUnknownSize = false;

            FSourceType = TSBASN1DataSourceType.dstBuffer;

            // FContent is sized to Size, and that many bytes from Buffer starting at StartIndex
            // are moved into it.
            SBUtils.__Global.SetLength(ref FContent, Size);
            SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FContent, 0, (FContent != null) ? FContent.Length : 0);
            FSkipVirtualData = false;
        }

        /// <summary>
        /// Stores only the root tag and the window bounds; the window is checked against the tag's
        /// buffer when Read or ToBuffer runs. Unlike the other overloads it leaves FUnknownSize and
        /// FSkipVirtualData as they were.
        /// </summary>
        public void Init(TElASN1ConstrainedTag RootTag, long Offset, long Length)
        {
            FSourceType = TSBASN1DataSourceType.dstReference;
            FContentRefRootTag = RootTag;
            FContentOffset = Offset;
            FContentSize = Length;
        }

        /// <summary>
        /// Later changes the caller makes to Value show through this source, because the array
        /// itself is stored.
        /// </summary>
        public void InitNoCopy(byte[] Value)
        {
            FUnknownSize = false;
            FSourceType = TSBASN1DataSourceType.dstBuffer;
            FContent = Value;
            FSkipVirtualData = false;
        }

        /// <summary>
        /// No bytes are stored; Read and ToBuffer ask OnVirtualDataNeeded for them, and Size
        /// reports the given value.
        /// </summary>
        public void InitVirtual(long Size)
        {
            FUnknownSize = false;
            FSourceType = TSBASN1DataSourceType.dstVirtual;
            FSkipVirtualData = false;
            FContentSize = Size;
        }

        /// <summary>
        /// Copies up to Size bytes, starting Offset bytes into the content, into Buffer at
        /// StartIndex, and returns how many were placed. The count is capped at the bytes left
        /// after Offset.
        /// </summary>
        public int Read(byte[] Buffer, int StartIndex, int Size, long Offset)
        {
            int Result;
            if (FSourceType==TSBASN1DataSourceType.dstBuffer)
            {
                // With a 100-byte array, Offset 90 and Size 32, Min(10, 32) gives 10 bytes copied.
                Result = (int)(SBUtils.__Global.Min((((FContent != null) ? FContent.Length : 0) - Offset), Size));
                SBBufferUtils.__Global.SBMove(FContent, (int)Offset, Buffer, StartIndex, Result);
            }
            else if (FSourceType==TSBASN1DataSourceType.dstStream)
            {
                if (!FUnknownSize)
                {
                    Result = (int)(SBUtils.__Global.Min(FContentSize - Offset, Size));

                    // The position is set on every call, so callers can read pieces in any order;
                    // the stream's position moves as a side effect.
                    SBStreams.__Global.StreamSetPosition(FContentStream, FContentOffset + Offset);
                    Result = SBStreams.__Global.StreamReadAvailable(FContentStream, Buffer, StartIndex, Result);
                }
                else
                {
                    // Offset is ignored here; bytes come from wherever the stream currently is,
                    // and fewer than Size come back near its end.
                    Result = Size;
                    Result = SBStreams.__Global.StreamReadAvailable(FContentStream, Buffer, StartIndex, Result);
                }
            }
            else if (FSourceType==TSBASN1DataSourceType.dstVirtual)
            {
                // With no handler or with skipping on, nothing is written to Buffer and 0 is
                // returned.
                if (FSkipVirtualData || FOnVirtualDataNeeded == null)
                {
                    Result = 0;
                }
                else
                {
                    Result = 0;
                    // The handler reports the byte count through Result, which starts at 0; with
                    // several handlers combined, each sees the count left by the one before.
                    FOnVirtualDataNeeded(this, Offset, Buffer, StartIndex, Size, ref Result);
                }
            }
            else if (FSourceType==TSBASN1DataSourceType.dstReference)
            {
                if (FContentRefRootTag == null)
                {
                    throw new EElASN1Error(519, "Internal error");
                }

                // The window must fit inside the root tag's buffer: offset 10 with size 20 needs a
                // buffer of at least 30 bytes.
                if (FContentOffset + FContentSize > ((FContentRefRootTag.FBuffer != null) ? FContentRefRootTag.FBuffer.Length : 0))
                {

                    throw new EElASN1Error(519, "Internal error");
                }

                Result = (int)(SBUtils.__Global.Min((FContentSize - Offset), Size));
                SBBufferUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int)(FContentOffset + Offset), Buffer, StartIndex, Result);
            }
            else
            {
                Result = 0;
            }

            return Result;
        }

        /// <summary>
        /// Copies the kind and flags, plus only the fields that kind uses. For the stream,
        /// reference and virtual kinds Dest ends up sharing the same stream, root tag or handler.
        /// </summary>
        public void Clone(ASN1DataSource Dest)
        {
            Dest.FSourceType = FSourceType;
            Dest.FUnknownSize = FUnknownSize;
            Dest.FSkipVirtualData = FSkipVirtualData;
            if (FSourceType==TSBASN1DataSourceType.dstBuffer)
            {
                Dest.FContent = SBBufferUtils.__Global.CloneArray(FContent);
            }                                                       
            else if (FSourceType==TSBASN1DataSourceType.dstVirtual)
            {
                Dest.FContentSize = FContentSize;
                Dest.FOnVirtualDataNeeded = FOnVirtualDataNeeded;
            }
            else if (FSourceType==TSBASN1DataSourceType.dstStream)
            {
                Dest.FContentStream = FContentStream;
                Dest.FContentOffset = FContentOffset;
                Dest.FContentSize = FContentSize;
            }
            else if (FSourceType==TSBASN1DataSourceType.dstReference)
            {
                Dest.FContentRefRootTag = FContentRefRootTag;
                Dest.FContentOffset = FContentOffset;
                Dest.FContentSize = FContentSize;
            }
        }

        /// <summary>
        /// Dest becomes a virtual source with the same size and flags but no bytes. The handler is
        /// not copied, so Dest returns nothing until one is attached. For a source that is already
        /// virtual, Dest's size is left as it was.
        /// </summary>
        public void CloneVirtual(ASN1DataSource Dest)
        {
            Dest.FSourceType = TSBASN1DataSourceType.dstVirtual;
            Dest.FUnknownSize = FUnknownSize;
            Dest.FSkipVirtualData = FSkipVirtualData;
            if (FSourceType==TSBASN1DataSourceType.dstBuffer)
            {
                Dest.FContentSize = (FContent != null) ? FContent.Length : 0;
            }
            else if (FSourceType==TSBASN1DataSourceType.dstStream)
            {
                Dest.FContentSize = FContentSize;
            }
            else if (FSourceType==TSBASN1DataSourceType.dstReference)
            {
                Dest.FContentSize = FContentSize;
            }
        }

        /// <summary>
        /// Returns the whole content as one array, built according to the source kind.
        /// </summary>
        public byte[] ToBuffer()
        {
            int R;
            int I;
            byte[] Tmp = null;
            byte[] Result = null;
            if (FSourceType==TSBASN1DataSourceType.dstBuffer)
            {
                Tmp = SBBufferUtils.__Global.CloneArray(FContent);
            }
            else if (FSourceType==TSBASN1DataSourceType.dstStream)
            {
                if (!FUnknownSize)
                {
                    SBUtils.__Global.SetLength(ref Tmp, (int)FContentSize);
                    FContentStream.Position = FContentOffset;
                    R = SBStreams.__Global.StreamReadAvailable(FContentStream, Tmp, 0, (Tmp != null) ? Tmp.Length : 0);
                    // The array is trimmed to the bytes actually read if the stream ends early.
                    SBUtils.__Global.SetLength(ref Tmp, R);
                }
                else
                {
                    // Result serves as a 32768-byte scratch buffer and Tmp grows by each chunk
                    // until a read returns 0: 70000 bytes arrive as 32768, 32768 and 4464, then 0.
                    SBUtils.__Global.SetLength(ref Tmp, 0);
                    SBUtils.__Global.SetLength(ref Result, 32768);
                    try
                    {
                        do
                        {
                            I = (Tmp != null) ? Tmp.Length : 0;
                            R = SBStreams.__Global.StreamReadAvailable(FContentStream, Result, 0, 32768);
                            if (R > 0)
                            {
                                SBUtils.__Global.SetLength(ref Tmp, I + R);
                                SBBufferUtils.__Global.SBMove(Result, 0, Tmp, I, R);
                            }
                        } while (!(R == 0));
                    }
                    finally
                    {
                        // The scratch buffer is released even if a read throws.
                        SBUtils.__Global.ReleaseArray(ref Result);
                    }
                }
            }
            else if (FSourceType==TSBASN1DataSourceType.dstVirtual)
            {
                if (FSkipVirtualData || FOnVirtualDataNeeded == null)
                {
                    // Skipping, or having no handler, yields an empty array.
                    Tmp = SBBufferUtils.__Global.CloneArray(SBUtils.__Global.EmptyArray());
                }
                else
                {
                    SBUtils.__Global.SetLength(ref Tmp, (int)FContentSize);
                    R = 0;
                    // The handler is asked once for the whole content from offset 0. The count it
                    // reports is not used, and the array stays FContentSize long.
                    FOnVirtualDataNeeded(this, 0, Tmp, 0, (Tmp != null) ? Tmp.Length : 0, ref R);
                    SBUtils.__Global.SetLength(ref Tmp, (int)FContentSize);
                }
            }
            else if (FSourceType==TSBASN1DataSourceType.dstReference)
            {
                // The same bound checks as in Read apply before the window is copied.
                if (FContentRefRootTag == null)
                {
                    throw new EElASN1Error(519, "Internal error");
                }

                if (FContentOffset + FContentSize > ((FContentRefRootTag.FBuffer != null) ? FContentRefRootTag.FBuffer.Length : 0))
                {

                    throw new EElASN1Error(519, "Internal error");
                }

                SBUtils.__Global.SetLength(ref Tmp, (int)FContentSize);
                SBBufferUtils.__Global.SBMove(FContentRefRootTag.FBuffer, (int)FContentOffset, Tmp, 0, (Tmp != null) ? Tmp.Length : 0);
            }
            else
            {
                Tmp = SBBufferUtils.__Global.CloneArray(SBUtils.__Global.EmptyArray());
            }

            return Tmp;
        }

        public long Size
        {
            get
            {
                return GetSize();
            } 			
        }

        public bool UnknownSize
        {
            get { return FUnknownSize; }
        }

        public bool SkipVirtualData
        {
            get { return FSkipVirtualData; }
            set { FSkipVirtualData = value; }
        }

        public TSBASN1DataSourceType SourceType
        {
           get { return FSourceType; }
        }


        /// <summary>
        /// Delegate.Combine and Delegate.Remove let several handlers be attached; Read and ToBuffer
        /// invoke all of them in order.
        /// </summary>
        public event TSBASN1VirtualDataNeededEvent OnVirtualDataNeeded
        {
            add { FOnVirtualDataNeeded = (TSBASN1VirtualDataNeededEvent)Delegate.Combine(FOnVirtualDataNeeded, value); }
            remove { FOnVirtualDataNeeded = (TSBASN1VirtualDataNeededEvent)Delegate.Remove(FOnVirtualDataNeeded, value); }
        }
    }
}
