/*
 * Encodes data through a state machine held in j. The first call writes a two-byte options header
 * into G, built from Order and MemSize, and allocates the Clm model. Later calls run the model
 * against G and return the count from Sz. A finishing state ends in j = 2, after which calls
 * return 0. SO and Sb follow the same steps, and wroteHeader carries across calls so the options
 * bytes are written once.
 */
using System;
using System.Threading.Tasks;
using nsoftware.IPWorks;


namespace zalveZo {
internal sealed class CtF : CtA
{
	public CtF(int Order, int MemSize)
	{
		this.Order = Order;
		this.MemSize = MemSize;
		G = new Ctv();
		j = 0;
		lwj = 0L;
		J = new byte[65535];
		L = 0;
		y = 0;
		this.tI();
	}
			
	public override int SO(byte[] outbuf, int offset, int length)
	{
		try
		{
			int options = 0;

			// j selects the step: 0 starts the stream, 3 continues it, and 1 finishes it. Any
			// other value, including the 2 set once finished, returns 0 without writing.
			switch(j) {
				case 1:
				{
					// Skipped when state 0 or 3 already wrote the options, so the header appears
					// only once.
					if (!wroteHeader) {
						// Packs Order-1 into the low four bits and MemSize-1 from bit 4 up, masked
						// to 16 bits and written low byte first. With the defaults 16 and 64 this
						// is 15 | (63 << 4) = 1023, giving bytes 255 then 3.
						options = 65535 & ((Order-1)|((MemSize-1)<<4));
						G.fW(options & 255, 8);
						G.fW((options >> 8) & 255, 8);
					}

					if (MaxOrder == null) {
						MaxOrder = new Clm(Order, MemSize);
						if (!MaxOrder.s(0L)) {
							throw new CpJ(153, "Memory allocation for PPMd failed.");
						}
					}

					Clm.Drt rangeCoder = new Clm.Drt();
					MaxOrder.y(rangeCoder, G);

					int encoded = Sz(outbuf, offset, length);

					j = 2;
					wroteHeader = false;

					return encoded;
				}

				case 0:
					options = 65535 & ((Order-1)|((MemSize-1)<<4));
					G.fW(options & 255, 8);
					G.fW((options >> 8) & 255, 8);

					MaxOrder = new Clm(Order, MemSize);
					if (!MaxOrder.s(0L)) {
						throw new CpJ(153, "Memory allocation for PPMd failed.");
					}

					j = 3;
					break;

				case 3:
					break;

				default:
					return 0;
			}

			wroteHeader = true;

			Clm.Drt maxOrderCoder = new Clm.Drt(this);

			int result = MaxOrder.y(maxOrderCoder, G);
			int count = Sz(outbuf, offset, length);

			// A result of 1 moves to state 2, so every later call returns 0.
			if (result == 1) {
				j = 2;
			}

			return count;
		}
		catch (Exception)
		{
			// Every failure inside the try, including the allocation error 153, reaches the caller
			// as code 101.
			throw new CpJ(101, "Error encoding data.");
		}
	}
	
	/// <summary>
	/// Takes the same steps as SO; nothing inside is awaited.
	/// </summary>
	public override async Task<int> Sb(byte[] outbuf, int offset, int length)
	{
		try
		{
			int options = 0;

			switch(j) {
				case 1:
				{
					if (!wroteHeader) {
						options = 65535 & ((Order-1)|((MemSize-1)<<4));
						G.fW(options & 255, 8);
						G.fW((options >> 8) & 255, 8);
					}

					if (MaxOrder == null) {
						MaxOrder = new Clm(Order, MemSize);
						if (!MaxOrder.s(0L)) {
							throw new CpJ(153, "Memory allocation for PPMd failed.");
						}
					}

					Clm.Drt rangeCoder = new Clm.Drt();
					MaxOrder.y(rangeCoder, G);

					int encoded = Sz(outbuf, offset, length);

					j = 2;
					wroteHeader = false;

					return encoded;
				}

				case 0:
					options = 65535 & ((Order-1)|((MemSize-1)<<4));
					G.fW(options & 255, 8);
					G.fW((options >> 8) & 255, 8);

					MaxOrder = new Clm(Order, MemSize);
					if (!MaxOrder.s(0L)) {
						throw new CpJ(153, "Memory allocation for PPMd failed.");
					}

					j = 3;
					break;

				case 3:
					break;

				default:
					return 0;
			}

			wroteHeader = true;

			Clm.Drt maxOrderCoder = new Clm.Drt(this);

			int result = MaxOrder.y(maxOrderCoder, G);
			int count = Sz(outbuf, offset, length);

			if (result == 1) {
				j = 2;
			}

			return count;
		}
		catch (Exception)
		{
			throw new CpJ(101, "Error encoding data.");
		}
	}

	/// <summary>
	/// Created on the first call (state 0, or state 1 if still null) and reused by every later
	/// call.
	/// </summary>
	private Clm MaxOrder;
	private bool wroteHeader = false;
	private int Order = 16;
	private int MemSize = 64;
}

}
