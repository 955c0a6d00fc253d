/*
 * Holds the state for HMAC over SHA-1, SHA-256 and SHA-512. Each Initialize allocates the key and
 * data buffers, and the SHA-2 variants also initialize their embedded hash context.
 */
using System;


namespace SBHMAC
{
public struct TMACSHA1Context
{
	public byte[] NKey;
	public byte[] iKey;
	public byte[] oKey;
	public uint Size;
	
	public byte[] Buffer;
	public uint BufSize;
	
	public uint StateA, StateB, StateC, StateD, StateE;
	
	public void Initialize()
	{
		NKey = SBBufferUtils.__Global.NewByteArray(64);
		iKey = SBBufferUtils.__Global.NewByteArray(64);
		oKey = SBBufferUtils.__Global.NewByteArray(84);
		Buffer = SBBufferUtils.__Global.NewByteArray(64);
	}
}

public struct TMACSHA256Context
{
	public byte[] oKey;
	public SBSHA2.TSHA256Context Ctx;
	
	public void Initialize()
	{
		oKey = SBBufferUtils.__Global.NewByteArray(64);
		Ctx.Initialize();
	}
}

public struct TMACSHA512Context
{
	public byte[] oKey;
	public SBSHA2.TSHA512Context Ctx;
	
	public void Initialize()
	{
		// The pad here is 128 bytes, against 64 for SHA-256, because SHA-512 has the larger block
		// size.
		oKey = SBBufferUtils.__Global.NewByteArray(128);
		Ctx.Initialize();
	}
}
} // SBHMAC
