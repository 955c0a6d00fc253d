/*
 * Supplies two PKCS#11 marshalling structures built on the dynamic structure base: an array of
 * CK_ULONG-style integers whose width follows the long size, and the initialization arguments
 * record passed to C_Initialize. Each lays out its fields in DoSerialize and reads them back in
 * the same order in DoDeserialize, so the two methods must be changed together.
 */
#region Imports

using System;

#endregion


namespace SBPKCS11Common
{
#region Types

public class TElUlongArray : SBDynStruct.TElDynStruct
{
    protected internal bool FIs64;
    protected internal int FCount;

    public uint[] Buf32;
    public ulong[] Buf64;

	protected internal 
    override void DoSerialize()
    {
        // Count values are written from Buf64 when the long size is 8 bytes and from Buf32
        // otherwise; the unused buffer is ignored.
        for (int  i = 0, stop = (this.FCount - 1); i <= stop; i++)
        {
            if (this.FIs64)
                this.WriteLongInt((long)(this.Buf64[i]));
            else
                this.WriteLongInt((long)(this.Buf32[i]));
        }
    }

	protected internal 
    override void DoDeserialize()
    {
        for (int  i = 0, stop = (this.FCount - 1); i <= stop; i++)
        {
            if (this.FIs64)
                this.Buf64[i] = (ulong)(this.ReadLongInt());
            else
                this.Buf32[i] = (uint)(this.ReadLongInt());
        }
    }

	public TElUlongArray(int Alignment, int PointerSize, int LongIntSize, int Count, bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
    {
        this.FCount = Count;
        // Both buffers are allocated with Count entries so that either width can be filled; any
        // LongIntSize other than 8 selects the 32-bit buffer.
        this.FIs64 = (LongIntSize == 8);
        SBUtils.__Global.SetLength(ref this.Buf32, this.FCount);
        SBUtils.__Global.SetLength(ref this.Buf64, this.FCount);
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public bool Is64 { get { return FIs64; } }
    public int Count { get { return FCount; } }
}

public class TPKCS11InitializeArgs : SBDynStruct.TElDynStruct
{
    public IntPtr CreateMutex;
    public IntPtr DestroyMutex;
    public IntPtr LockMutex;
    public IntPtr UnlockMutex;
    public uint flags;
    public IntPtr pReserved;

	protected internal 
    override void DoSerialize()
    {
        // The order matches the PKCS#11 CK_C_INITIALIZE_ARGS layout: four mutex callback pointers,
        // the flags word, then the reserved pointer.
        this.WritePtr(this.CreateMutex);
        this.WritePtr(this.DestroyMutex);
        this.WritePtr(this.LockMutex);
        this.WritePtr(this.UnlockMutex);
        this.WriteLongInt((long)(this.flags));
        this.WritePtr(this.pReserved);
    }

	protected internal 
    override void DoDeserialize()
    {
        this.CreateMutex = this.ReadPtr();
        this.DestroyMutex = this.ReadPtr();
        this.LockMutex = this.ReadPtr();
        this.UnlockMutex = this.ReadPtr();
        this.flags = (uint)(this.ReadLongInt());
        this.pReserved = this.ReadPtr();
    }

	public TPKCS11InitializeArgs(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
    {
        this.CreateMutex = SBDynStruct.__Global.NullPtr();
        this.DestroyMutex = SBDynStruct.__Global.NullPtr();
        this.LockMutex = SBDynStruct.__Global.NullPtr();
        this.UnlockMutex = SBDynStruct.__Global.NullPtr();
        this.flags = (uint)(0);
        this.pReserved = SBDynStruct.__Global.NullPtr();
        this.FMaxFieldLength = PointerSize;
    }

    public override void Destroy()
    {
        base.Destroy();
    }
}

#endregion
}
