/*
 * Static helpers with no shared state: they turn numeric reply and abort codes into two-digit
 * strings or readable text, map certificate type names to small integers and back, and name
 * message tags by their character code. They also reserve a temporary file path, pick a buffer
 * size and delete a file quietly. Only o needs outside coordination: a lock object that every
 * caller reserving paths in the same place must share.
 */
using System;
using System.IO;

namespace ibe160C {
	internal sealed class IEl {
		/// <summary>
		/// Pads 1 to 9 to two digits and passes 10 to 12 through, so 7 gives "07" and 12 gives
		/// "12". Zero, negatives and 13 or more all collapse to "99". These are the same codes T
		/// knows.
		/// </summary>
		public static String QL(int value) {
			if (value >= 1 && value <= 9) {
				return "0" + value.ToString();
			}

			if (value >= 10 && value <= 12) {
				return "" + value;
			}

			return "99";
		}

		/// <summary>
		/// A non-empty errorText always wins over the code. Otherwise the code is looked up, and 99
		/// and any unlisted code both give the same unspecified text.
		/// </summary>
		public static String T(int code, String errorText) {
			if (errorText != null && errorText.Length > 0) {
				return errorText;
			}

			switch (code) {
				case 1:
					return "Command not recognised.";
				case 2:
					return "Protocol violation.";
				case 3:
					return "User code not known.";
				case 4:
					return "Invalid password.";
				case 5:
					return "Local site emergency close down.";
				case 6:
					return "Command contained invalid data.";
				case 7:
					return "Exchange Buffer size error.";
				case 8:
					return "Resources not available.";
				case 9:
					return "Time out.";
				case 10:
					return "Mode or capabilities incompatible.";
				case 11:
					return "Invalid challenge response.";
				case 12:
					return "Secure authentication requirements incompatible.";
				case 99:
					return "Unspecified Abort code.";
				default:
					return "Unspecified Abort code.";
			}
		}

		/// <summary>
		/// Same padding as QL but for the ranges 1-6 and 10-20, the codes QN knows; 7, 8, 9 and
		/// anything else become "99".
		/// </summary>
		public static String QI(int code) {
			try {
				if (code >= 1 && code <= 6) {
					return "0" + code;
				}
				if (code >= 10 && code <= 20) {
					return "" + code;
				}

				return "99";
			} catch (System.Exception e) {
				return "99";
			}
		}

		/// <summary>
		/// A null or empty reply is treated as "99". A numeric string such as "05" parses to 5 and
		/// goes through QN, while non-numeric text is returned unchanged. A number QN does not
		/// list, such as "07", yields an empty string.
		/// </summary>
		public static String QY(String replyCode) {
			if ((replyCode == null) || (replyCode.Length == 0)) {
				replyCode = "99";
			}

			try {
				int code = int.Parse(replyCode);
				return QN(code);
			} catch (System.Exception e) {
				return replyCode;
			}
		}

		/// <summary>
		/// Codes 1-6, 10-20 and 99 have texts; every other code returns an empty string rather than
		/// a fallback message.
		/// </summary>
		public static String QN(int code) {
			switch (code) {
				case 1:
					return "Invalid filename.";
				case 2:
					return "Invalid destination.";
				case 3:
					return "Invalid origin.";
				case 4:
					return "Storage record format not supported.";
				case 5:
					return "Maximum record length not supported.";
				case 6:
					return "File size is too big.";
				case 10:
					return "Invalid record count.";
				case 11:
					return "Invalid byte count.";
				case 12:
					return "Access method failure.";
				case 13:
					return "Duplicate file.";
				case 14:
					return "File direction refused.";
				case 15:
					return "Cipher suite not supported.";
				case 16:
					return "Encrypted file not allowed.";
				case 17:
					return "Unencrypted file not allowed.";
				case 18:
					return "Compression not allowed.";
				case 19:
					return "Signed file not allowed.";
				case 20:
					return "Unsigned file not allowed.";
				case 99:
					return "Unspecified reason.";
				default:
					return "";
			}
		}

		/// <summary>
		/// Same table as QN with codes 21 to 23 added; unknown codes also return an empty string.
		/// </summary>
		public static String QB(int code) {
			switch (code) {
				case 1:
					return "Invalid filename.";
				case 2:
					return "Invalid destination.";
				case 3:
					return "Invalid origin.";
				case 4:
					return "Storage record format not supported.";
				case 5:
					return "Maximum record length not supported.";
				case 6:
					return "File size is too big.";
				case 10:
					return "Invalid record count.";
				case 11:
					return "Invalid byte count.";
				case 12:
					return "Access method failure.";
				case 13:
					return "Duplicate file.";
				case 14:
					return "File direction refused.";
				case 15:
					return "Cipher suite not supported.";
				case 16:
					return "Encrypted file not allowed.";
				case 17:
					return "Unencrypted file not allowed.";
				case 18:
					return "Compression not allowed.";
				case 19:
					return "Signed file not allowed.";
				case 20:
					return "Unsigned file not allowed.";
				case 21:
					return "Invalid file signature.";
				case 22:
					return "File decryption failure.";
				case 23:
					return "File decompression failure.";
				case 99:
					return "Unspecified reason.";
				default:
					return "";
			}
		}

		/// <summary>
		/// Uses its own numbering, in which 11 is a file name error and not a record count.
		/// Unlisted codes keep the number in the text, so 40 gives "Unknown reason(40)".
		/// </summary>
		public static string Qf(int code) {
			switch (code) {
				case 3:
					return "User code not known";
				case 4:
					return "Invalid password";
				case 9:
					return "Unspecified reason";
				case 11:
					return "Invalid file name";
				case 12:
					return "Invalid destination";
				case 13:
					return "Invalid origin";
				case 14:
					return "Invalid storage record format.";
				case 15:
					return "Maximum record length not supported.";
				case 16:
					return "File size too big.";
				case 20:
					return "Invalid record count.";
				case 21:
					return "Invalid byte count.";
				case 22:
					return "Access method failure.";
				case 23:
					return "Duplicate file.";
				case 24:
					return "File direction refused.";
				case 25:
					return "Cipher suite not supported.";
				case 26:
					return "Encrypted file not allowed.";
				case 27:
					return "Unencrypted file not allowed.";
				case 28:
					return "Compression not allowed.";
				case 29:
					return "Signed file not allowed.";
				case 30:
					return "Unsigned file not allowed";
				case 31:
					return "File signature not valid.";
				case 32:
					return "File decompression failed.";
				case 33:
					return "File decryption failed.";
				case 34:
					return "File processing failed.";
				case 35:
					return "Not delivered to recipient.";
				case 36:
					return "Not acknowledged by recipient.";
				case 50:
					return "Transmission stopped by the operator.";
				case 90:
					return "File size incompatible with recipient's protocol version.";
				case 99:
					return "Unspecified reason.";
				default:
					return "Unknown reason(" + code + ")";
			}
		}

		/// <summary>
		/// Exact, case-sensitive match against three names; anything else gives -1, and a null type
		/// throws NullReferenceException. Qu reverses the mapping, except that -1 and other values
		/// map back to "".
		/// </summary>
		public static int QJ(String type) {
			if (type.Equals("ODETTE_CERTIFICATE_REQUEST")) {
				return 0;
			} else if (type.Equals("ODETTE_CERTIFICATE_REPLACE")) {
				return 1;
			} else if (type.Equals("ODETTE_CERTIFICATE_DELIVER")) {
				return 2;
			} else {
				return -1;
			}
		}

		public static String Qu(int type) {
			switch (type) {
				case 0:
					return "ODETTE_CERTIFICATE_REQUEST";
				case 1:
					return "ODETTE_CERTIFICATE_REPLACE";
				case 2:
					return "ODETTE_CERTIFICATE_DELIVER";
				default:
					return "";
			}
		}

		/// <summary>
		/// The tag is a character code: the switch compares against char constants, so 73 matches
		/// 'I'. Unlisted tags come back as their decimal number in text, for example 90 gives "90".
		/// </summary>
		public static String QD(int tag) {
			String tagName = "" + tag;
			switch (tag) {
				case 'I': //73
					tagName = "SSRM (Start Session Ready Message)";
					break;
				case 'X': //88
					tagName = "SSID (Start Session)";
					break;
				case 'H': //72
					tagName = "SFID (Start File)";
					break;
				case '2': //50
					tagName = "SFPA (Start File Positive Answer)";
					break;
				case '3': //51
					tagName = "SFNA (Start File Negative Answer)";
					break;
				case 'D': //68
					tagName = "DATA (Data Exchange Buffer)";
					break;
				case 'C': //67
					tagName = "CDT (Set Credit)";
					break;
				case 'T': //84
					tagName = "EFID (End File)";
					break;
				case '4': //52
					tagName = "EFPA (End File Positive Answer)";
					break;
				case '5': //53
					tagName = "EFNA (End File Negative Answer)";
					break;
				case 'F': //70
					tagName = "ESID (End Session)";
					break;
				case 'R': //82
					tagName = "CD (Change Direction)";
					break;
				case 'E': //69
					tagName = "EERP (End to End Response)";
					break;
				case 'N': //78
					tagName = "NERP (Negative End Response)";
					break;
				case 'P': //80
					tagName = "RTR (Ready To Receive)";
					break;
				case 'J': //74
					tagName = "SECD (Security Change Direction)";
					break;
				case 'A': //65
					tagName = "AUCH (Authentication Challenge)";
					break;
				case 'S': //83
					tagName = "AURP (Authentication Response)";
					break;
			}
			return tagName;
		}

		/// <summary>
		/// The lock keeps concurrent callers from racing while they create and rename files. The
		/// placeholder file is moved into tmpDir and then renamed to name's last path part. That
		/// file is deleted before returning, so only the path survives. Without a name, the EngineClock.F()
		/// suffix is appended so different calls get different paths.
		/// </summary>
		public static string o(String tmpDir, String name, Object mutex) {
			FilePath file;
			FilePath file2;
			lock (mutex) {
				file = FilePath.o("ipw", "tmp");
				// With an empty tmpDir the placeholder stays where it was first created.
				if (tmpDir.Length > 0) {
					file2 = new FilePath(Path.Combine(tmpDir, file.j()));
					if (!wx.W(file, file2)) {
						file.P();
						throw new EdiEngineException(304, "Failed to create the temporary file \"" + file2.j() + "\" in the directory \"" + tmpDir + "\".");
					}

					file = file2;
				}

				if (name.Length > 0) {
					// Only the last path part of name is kept, so directories in name are dropped
					// and the file stays in the directory it already sits in.
					name = new FilePath(name).j();
					file2 = new FilePath(Path.Combine(file.w(), name));
					if (!wx.W(file, file2)) {
						file.P();
						// The message names tmpDir even though this move is within the current
						// directory.
						throw new EdiEngineException(304, "Failed to create the temporary file \"" + file2.j() + "\" in the directory \"" + tmpDir + "\".");
					}

					file = file2;
				}

				String result = file.wv();
				file.P();
				// With a name the caller gets that exact path. Without one, the suffix keeps paths
				// from repeated calls apart, although the placeholder file itself is gone.
				return name.Length > 0 ? result : (result + EngineClock.F());
			}
		}

		/// <summary>
		/// Types 0 and 1, or a true b, give 0. Types 2 and 3 with n of 0 default to 4096, and
		/// everything else returns n unchanged. For example x(2,false,0)=4096, x(3,false,512)=512
		/// and x(5,false,0)=0.
		/// </summary>
		public static int x(int type, bool b, int n) {
			if (type == 0 || type == 1) {
				return 0;
			}

			if (b) {
				return 0;
			}

			if ((type == 2 || type == 3) && n == 0) {
				return 4096;
			}

			return n;
		}

		/// <summary>
		/// Every exception is swallowed, so a missing or locked file leaves no trace.
		/// </summary>
		public static void QM(String filename) {
			try {
				new FilePath(filename).P();
			} catch (System.Exception e) {
			}
		}
	}
}
