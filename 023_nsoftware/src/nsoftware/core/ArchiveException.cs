/*
 * Builds an ipz72b3-based error, either from a given code and message or from an IOException. For
 * the IOException form, GetErrorCode and BuildMessage test the exception against the same ordered
 * list of types, so each type gets a matching pair. For example, an ipz72ad yields code 101 with
 * the corrupt-zip-or-password text, and an unlisted IOException yields 150 with the generic I/O
 * text.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	class ArchiveException:ipz72b3{
	public ArchiveException(int code,nsoftware.core.j2cs.ipz72i message):base(code,message)
	{
	}
	private static nsoftware.core.j2cs.ipz72i BuildMessage(System.IO.IOException error)
	{
		// The detail text is appended after each category prefix, except for ipz72q, which uses it
		// unchanged.
		nsoftware.core.j2cs.ipz72i detail=ipz72b3.a(error);
		nsoftware.core.j2cs.ipz72i message;
		if ((error is ipz72bi))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("An internal error has occurred: "),detail);
		}
		else if ((error is ipz72x))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("The checksum is incorrect: "),detail);
		}
		else if ((error is ipz72q))
		{
			message=detail;
		}
		else if ((error is ipz72ad))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("The zip file is corrupt, or the password is incorrect: "),detail);
		}
		else if ((error is ipz72a8))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("The gzip file is corrupt or of a nonsupported format: "),detail);
		}
		else if ((error is ipz72ax))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("The tar file is corrupt or of a nonsupported format: "),detail);
		}
		else if ((error is System.IO.FileNotFoundException))
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("File access error: "),detail);
		}
		else
		{
			message=j2cs.ipz72i.a(j2cs.ipz72i.a("An I/O error has occurred: "),detail);
		}
		return message;
	}
	private static int GetErrorCode(System.IO.IOException error)
	{
		int code=0;
		if ((error is ipz72bi))
		{
			code=199;
		}
		else if ((error is ipz72x))
		{
			// Checksum failures keep code 0, the same as the starting value.
			code=0;
		}
		else if ((error is ipz72q))
		{
			code=105;
		}
		else if ((error is ipz72ad))
		{
			code=101;
		}
		else if ((error is ipz72a8))
		{
			code=102;
		}
		else if ((error is ipz72ax))
		{
			code=103;
		}
		else if ((error is System.IO.FileNotFoundException))
		{
			code=111;
		}
		else
		{
			code=150;
		}
		int result=code;
		return result;
	}
	/// <summary>
	/// The base arguments come from static helpers because they must exist before the constructor
	/// body runs.
	/// </summary>
	public ArchiveException(System.IO.IOException error):base(GetErrorCode(error),BuildMessage(error))
	{
	}
}
}
