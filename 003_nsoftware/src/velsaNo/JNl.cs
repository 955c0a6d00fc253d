/*
 * Holds two byte buffers, two integers and an array of 64-bit words, and frees the three arrays
 * together through Release.
 */
using sb240N;
using sb47F;
using sb47d;
using sb487;
using sbx240M;
using sbx480;
using sbx492;
using sbx493;
using sbx85E;
using sbx9a7;
using sbxAAA;
using sbxAD3;
using sbxADD;
using sbxAFD;
using sbxAFF;
using sbxAd9;
using sbxB18;
using sbxB35;
using sbxB38;
using sbxB4C;
using sbxB9F;
using sbxC82;
using sbxCB9;
using sbxCBB;
using sbxD92;
using sbxE3A;
using sbxE9C;
using sbxE9E;
using sbxEE5;
using sbxF11;
using sbxF9A;
using sbxFEB;
using sbxIAA;
using sbxIC7;
using sbxICD;
using sbxIF3;
using sbxIF5;
using sbxIF6;
using sbxIF9;
using sbxIFB;
using sbxIFD;
using sbxIFE;
using sbxIFG;
using sbxIFH;
using sbxIFI;
using sbxII5;
using sbxII6;
using sbxJB9;
using sbxJD1;
using sbxJDE;
using syspublickeycrypto;
using sysrandom;
using sysutils;
using sysx493;
using sysx494;
using sysx496;
using sysx497;
using sysx4B8;
using sysx4FE;
using sysx526;
using sysx53D;
using sysx54B;
using sysx56D;
using sysx578;
using sysx581;
using sysx59C;
using sysx5A9;
using sysx5DC;
using sysx664;
using sysxAAA;
using sysxAB3;
using sysxACA;
using sysxACB;
using sysxACE;
using sysxAD8;
using sysxAE9;
using sysxB1A;
using sysxB1C;
using sysxB37;
using sysxB39;
using sysxB49;
using sysxB4B;
using sysxB92;
using sysxB95;
using sysxBA8;
using sysxC15;
using sysxD3B;
using sysxD3D;
using sysxD40;
using sysxD48;
using sysxE12;
using sysxE85;
using sysxECC;
using sysxED7;
using sysxEEE;
using sysxF22;
using sysxF27;
using sysxF43;
using sysxF54;
using sysxF67;
using sysxF6F;
using System.ComponentModel.Design;
using System.Windows.Forms;

using SBMath;
using SBUtils;

namespace velsaNo
{
	internal struct JNl
	{
		internal byte[] BufferA;

		internal byte[] BufferB;

		internal int ValueA;

		internal int ValueB;

		/// <summary>
		/// Released together with the two byte buffers; the two int fields keep their values.
		/// </summary>
		internal ulong[] Words;

		/// <summary>
		/// Because JNl is a struct, Release acts on the instance it is called on; called on a copy,
		/// any change ReleaseArray makes to the references lands only in that copy.
		/// </summary>
		internal void Release()
		{
			SBUtils.__Global.ReleaseArrays(ref this.BufferA, ref this.BufferB);
			SBUtils.__Global.ReleaseArray(ref this.Words);
		}
	}
}
