/*
 * Implements the IDEA block cipher on 8-byte blocks of big-endian 16-bit words. ExpandKey builds
 * the 52-word encryption schedule, ComputeDecryptKey inverts and reorders it, and CryptBlock
 * encrypts or decrypts a block in place depending on which schedule it gets. Multiply and Inverse
 * work modulo 65537, where the word 0 stands for 65536.
 */
namespace KerberosClient
{
	class IdeaCipher : CipherBase
	{
		static ushort ReadUInt16(byte[] buffer, int offset)
		{
			return (ushort)((ushort)(buffer[offset]<<8)&0xff00 | buffer[offset+1]&0xff);
		}
		static void WriteUInt16(ushort value, byte[] buffer, int offset)
		{
			buffer[offset]=(byte)(value >> 8);
			buffer[offset+1]=(byte)value;
		}
		internal static void ExpandKey(byte[] key, ushort[] schedule)
		{
			for(int i=0; i<schedule.Length; i++)
			{
				if(i<key.Length/2)
				{
					schedule[i]=ReadUInt16(key, i*2);
				}
				else
				{
					// Each derived word joins the low 9 bits of one earlier word with the top 7
					// bits of another. This rotates the 128-bit key left 25 bits per group of
					// eight, and the index choices handle wrap at a group's end.
					uint high=schedule[(i+1)%8 != 0?i-7:i-15] & 0xffffu;
					uint low=schedule[(i+2)%8 < 2?i-14:i-6] & 0xffffu;
					schedule[i]=(ushort)((high << 9 | low >> 7) & 0xffff);
				}
			}
		}
		internal static void ComputeDecryptKey(byte[] key, ushort[] schedule)
		{
			ushort[] encrypt=new ushort[52];
			ExpandKey(key, encrypt);
			int index=0;
			// Decryption runs the rounds backward, so the last encryption keys come first:
			// multiplication keys are inverted and addition keys negated.
			schedule[48]=Inverse(encrypt[index++]);
			schedule[49]=(ushort)((-encrypt[index++])& 0xFFFF);
			schedule[50]=(ushort)((-encrypt[index++])& 0xFFFF);
			schedule[51]=Inverse(encrypt[index++]);
			for(int round=42; round>=0; round-=6)
			{
				schedule[round+4]=encrypt[index++];
				schedule[round+5]=encrypt[index++];
				schedule[round+0]=Inverse(encrypt[index++]);
				if(round>0)
				{
					schedule[round+2]=(ushort)((-encrypt[index++])& 0xFFFF);
					schedule[round+1]=(ushort)((-encrypt[index++])& 0xFFFF);
				}
				else
				{
					// Only the outer rounds keep the addition keys in order; the inner ones swap
					// them to match CryptBlock's per-round swap of x2 and x3.
					schedule[1]=(ushort)((-encrypt[index++])& 0xFFFF);
					schedule[2]=(ushort)((-encrypt[index++])& 0xFFFF);
				}
				schedule[round+3]=Inverse(encrypt[index++]);
			}
		}
		internal static void CryptBlock(byte[] block, ushort[] schedule)
		{
			ushort x1=ReadUInt16(block, 0), x2=ReadUInt16(block, 2), x3=ReadUInt16(block, 4), x4=ReadUInt16(block, 6);
			int index=0;
			{
				ushort t1, t2;
				for(int round=8; round>0; round--)
				{
					x1=Multiply(x1, schedule[index++]);
					x2=(ushort)((x2+(schedule[index++]))& 0xFFFF);
					x3=(ushort)((x3+(schedule[index++]))& 0xFFFF);
					x4=Multiply(x4, schedule[index++]);
					t2=(ushort)(x1 ^ x3);
					t2=Multiply(t2, schedule[index++]);
					t1=(ushort)(((t2+(x2 ^ x4))& 0xFFFF));
					t1=Multiply(t1, schedule[index++]);
					t2=(ushort)((t1+t2)& 0xFFFF);
					x1 ^= t1;
					x4 ^= t2;
					t2 ^= x2;
					x2=(ushort)(x3 ^ t1);
					x3=t2;
				}
			}
			// The output transform undoes the final round's swap of x2 and x3.
			x1=Multiply(x1, schedule[index++]);
			WriteUInt16(x1, block, 0);
			WriteUInt16((ushort)((x3+(schedule[index++]))& 0xFFFF), block, 2);
			WriteUInt16((ushort)((x2+(schedule[index++]))& 0xFFFF), block, 4);
			x4=Multiply(x4, schedule[index]);
			WriteUInt16(x4, block, 6);
		}
		static ushort Multiply(ushort a, ushort b)
		{
			a=(ushort)(((((a)&0xFFFF)-1)& 0xFFFF));
			ushort c=(ushort)(((((b)&0xFFFF)-1)& 0xFFFF));
			// Equals a·b with 0 read as 65536, e.g. 2·3 gives 1·2+1+2+1=6.
			int product=((a)&0xFFFF)*((c)&0xFFFF)+((a)&0xFFFF)+((c)&0xFFFF)+1;
			a=(ushort)(((product)&0xFFFF));
			c=(ushort)((((int)((uint)product >> 16))&0xFFFF));
			// Since 65536 ≡ −1, the remainder is low minus high; carry adds 65537 when negative.
			int difference=((a)&0xFFFF)-((c)&0xFFFF), carry;
			if(((a)&0xFFFF) > ((c)&0xFFFF))
				carry=0;
			else
				carry=1;
			a=(ushort)((difference+carry)& 0xFFFF);
			return a;
		}
		static ushort Inverse(ushort value)
		{
			int modulus=65537, divisor=value & 0xffff, previous=0, current=1;
			// 0 (as 65536 ≡ −1) and 1 are their own inverses.
			if(divisor<=1)
				return value;
			for(;;)
			{
				int remainder=modulus%divisor, quotient=modulus/divisor;
				if(remainder==0)
				{
					if(current<0)
						current+=65537;
					return (ushort)(current&0xffff);
				}
				modulus=divisor;
				divisor=remainder;
				int saved=current;
				current=previous-quotient*current;
				previous=saved;
			}
		}
	}
}
