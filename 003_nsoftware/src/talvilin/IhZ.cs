/*
 * Exposes an SSH client's terminal settings. Columns, rows, width, height and terminal type go
 * through the TerminalInfo captured at construction. The environment text and RequestTerminal go
 * through the client itself. When the object a member needs is null, including after av clears
 * both references, getters return 0, empty text or false and setters do nothing.
 */
using System;

namespace talvilin
{
	public class IhZ : Op, ITerminalSettings
	{
		protected SBSimpleSSH.TElSimpleSSHClient P;
		protected SBSSHTerm.TElTerminalInfo fmc;
		protected byte[] fmd;
		
		/// <summary>
		/// TerminalInfo is read only here, so fmc keeps the object the client held at construction.
		/// </summary>
		public IhZ(SBSimpleSSH.TElSimpleSSHClient a)
		{
			fmd = new byte[0];
			
			P = a;
			
			if (P != null)
				fmc = P.TerminalInfo;
			else
				fmc = null;
		}
		
		public override void av()
		{
			P = null;
			fmc = null;
			base.av();
		}
		
		public int Lm()
		{
			if (fmc != null)
				return fmc.Cols;
			else
				return 0;
		}
		
		public void ab(int a)
		{
			if (fmc != null)
				fmc.Cols = a;
		}
		
		public int Lz()
		{
			if (fmc != null)
				return fmc.Rows;
			else
				return 0;
		}
		
		public void aF(int a)
		{
			if (fmc != null)
				fmc.Rows = a;
		}
		
		public int pN()
		{
			if (fmc != null)
				return fmc.Width;
			else
				return 0;
		}
		
		public void aR(int a)
		{
			if (fmc != null)
				fmc.Width = a;
		}
		
		public int pD()
		{
			if (fmc != null)
				return fmc.Height;
			else
				return 0;
		}
		
		public void ae(int a)
		{
			if (fmc != null)
				fmc.Height = a;
		}
		
		public string pa()
		{
			if (P != null)
				return P.Environment.Text;
			else
				return "";
		}
		
		public void aQ(string a)
		{
			if (P != null)
				P.Environment.Text = a;
		}
		
		/// <summary>
		/// Always returns null, and av(string) ignores its argument.
		/// </summary>
		public string pL()
		{
			string result = default(string);
			return result;
		}
		
		public void av(string a)
		{

		}
		
		public string pp()
		{
			if (fmc != null)
				return fmc.TerminalType;
			else
				return "";
		}
		
		public void aI(string a)
		{
			if (fmc != null)
				fmc.TerminalType = a;
		}
		
		public bool pu()
		{
			if (P != null)
				return P.RequestTerminal;
			else
				return false;
		}
		
		public void ay(bool a)
		{
			if (P != null)
				P.RequestTerminal = a;
		}
		
		public byte[] pH()
		{
			return fmd;
		}
		
		/// <summary>
		/// Stored through Ol.Iy. The field starts as an empty array, not null.
		/// </summary>
		public void ak(byte[] a)
		{
			fmd = Ol.Iy(a);
		}
	}
}
