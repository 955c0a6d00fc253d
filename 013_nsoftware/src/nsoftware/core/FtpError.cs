/*
 * Maps FTP error codes 141 to 148 to fixed message text, filled in the first time the message is
 * requested unless one was given at construction.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class FtpError:ips61a7
	{
		internal FtpError(int code,ips61n message):base(code,message)
		{
		}
		/// <summary>
		/// Passing null lets a() later pick the message from the code.
		/// </summary>
		internal FtpError(int code):this(code,null)
		{
		}
		public override ips61n a()
		{
			// A stored message is kept, so the lookup runs at most until dy is set.
			if(dy==null)
			{
				switch(dx)
				{
					case 141:
					{
						dy=ips61n.a("FTP protocol error.");
						break;
					}

					case 142:
					{
						dy=ips61n.a("Communication error.");
						break;
					}

					case 143:
					{
						dy=ips61n.a("Busy performing current action.");
						break;
					}

					case 144:
					{
						dy=ips61n.a("Local file exists and overwrite is set to false.");
						break;
					}

					case 145:
					{
						dy=ips61n.a("Can't open LocalFile for reading.");
						break;
					}

					case 146:
					{
						dy=ips61n.a("No remote file.");
						break;
					}

					case 147:
					{
						dy=ips61n.a("Data interface error.");
						break;
					}

					case 148:
					{
						dy=ips61n.a("Transfer aborted.");
						break;
					}

					default:
					{
						// The return value is discarded; dy is returned as it stands afterward.
						base.a();
						break;
					}
				}
			}
			return dy;
		}
	}

}
