/*
 * Converts PDF signing and document settings between text and the flag, enum and object forms used
 * by the SBPDF and SBPAdES types. It also answers indexed property queries about a loaded
 * document's pages and empty signature fields. Each comma-list parser has a matching formatter
 * with the same keywords and bit values. Build properties travel as JSON through qE and K, which
 * delegate to the private BuildDataToJson and ReadBuildData families. Font directory and font file
 * discovery store their text in JTa.gvm and JTa.gvn and reuse it on later calls, and qu takes its
 * directories from qg. p prepares input streams and can copy input into temporary files named by s
 * and recorded in a list that qr later walks and clears.
 */
using System;
using System.IO;
using System.Runtime;

#pragma warning disable 1591

namespace velsaNo
{
	/// <summary>
	/// Holds only static helpers and declares no fields; the only state they touch is the two
	/// cached strings on JTa used by qg and qu.
	/// </summary>
	internal sealed class JVr
	{
		/// <summary>
		/// Parses a comma-separated keyword list into a bit set: AcrobatFriendlyAcroForm sets 1 and
		/// AdjustTimesToUTC sets 2, so "AcrobatFriendlyAcroForm, AdjustTimesToUTC" yields 3.
		/// Repeating a keyword changes nothing because bits are ORed. Any other item throws aY, so
		/// one bad item rejects the whole list.
		/// </summary>
		public static int q(string value)
		{
			string rest = aT.qh(aT.b(value));
			// "none" on its own, or input the aT.a check accepts, means no flags; "none" mixed
			// with other items is not special and reaches the throw below.
			if (aT.a(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				return 0;
			}
			int flags = 0;
			while (!aT.a(rest))
			{
				// Each pass peels off one item, using the position of "," as the boundary. The
				// text after the comma becomes the remainder for the next pass.
				int commaPos = aT.EZ(rest, ",");
				string item;
				if (commaPos >= aT.f())
				{
					item = aT.b(aT.p(rest, aT.f(), commaPos - aT.f()));
					rest = aT.b(aT.xJ(rest, commaPos + 1));
				}
				else
				{
					// With no comma left, the rest is the last item, and clearing rest ends the
					// loop after this pass.
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "AcrobatFriendlyAcroForm", true))
				{
					flags |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "AdjustTimesToUTC", true))
				{
					flags |= 2;
				}
				else
				{
					throw new aY(1048580, "Invalid value");
				}
			}
			return flags;
		}

		/// <summary>
		/// Formats the bit set from q back into a keyword list in fixed bit order. For example, 3
		/// gives "AcrobatFriendlyAcroForm,AdjustTimesToUTC", 2 gives "AdjustTimesToUTC", and 0 or 4
		/// gives "", because bits other than 1 and 2 are ignored.
		/// </summary>
		public static string a(int flags)
		{
			string result = "";
			if ((1 & flags) > 0)
				result = "AcrobatFriendlyAcroForm";
			if ((2 & flags) > 0)
			{
				// A comma is added only when an earlier keyword is already present, so the list
				// never starts with a separator.
				if (!aT.a(result))
					result = result + ",";
				result = result + "AdjustTimesToUTC";
			}
			return result;
		}

		/// <summary>
		/// Same parsing scheme as q, but with its own keyword set: SuppressEmptyAuthorName is bit 1
		/// and AddAnnotationForInvisibleSignature is bit 2. Unknown items throw aY.
		/// </summary>
		public static int w(string value)
		{
			string rest = aT.qh(aT.b(value));
			if (aT.a(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				return 0;
			}
			int flags = 0;
			while (!aT.a(rest))
			{
				int commaPos = aT.EZ(rest, ",");
				string item;
				if (commaPos >= aT.f())
				{
					item = aT.b(aT.p(rest, aT.f(), commaPos - aT.f()));
					rest = aT.b(aT.xJ(rest, commaPos + 1));
				}
				else
				{
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "SuppressEmptyAuthorName", true))
				{
					flags |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "AddAnnotationForInvisibleSignature", true))
				{
					flags |= 2;
				}
				else
				{
					throw new aY(1048580, "Invalid value");
				}
			}
			return flags;
		}

		/// <summary>
		/// Reverse of w. For example, flags 2 give "AddAnnotationForInvisibleSignature", and bits
		/// other than 1 and 2 are dropped.
		/// </summary>
		public static string X(int flags)
		{
			string result = "";
			if ((1 & flags) > 0)
				result = "SuppressEmptyAuthorName";
			if ((2 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "AddAnnotationForInvisibleSignature";
			}
			return result;
		}

		/// <summary>
		/// Same parsing scheme as q over eight keywords, which map to the powers of two from 1 to
		/// 128 in the order listed. For example, "UseSigningCertificateV2,CreateVRIDictionaries"
		/// yields 1 | 4 = 5. Unknown items throw aY.
		/// </summary>
		public static int I(string value)
		{
			string rest = aT.qh(aT.b(value));
			if (aT.a(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				return 0;
			}
			int flags = 0;
			while (!aT.a(rest))
			{
				int commaPos = aT.EZ(rest, ",");
				string item;
				if (commaPos >= aT.f())
				{
					item = aT.b(aT.p(rest, aT.f(), commaPos - aT.f()));
					rest = aT.b(aT.xJ(rest, commaPos + 1));
				}
				else
				{
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "UseSigningCertificateV2", true))
				{
					flags |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "IncludeAllRevInfoToDSS", true))
				{
					flags |= 2;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "CreateVRIDictionaries", true))
				{
					flags |= 4;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "UseUndefBEREncoding", true))
				{
					flags |= 8;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "TolerateMissingSigningCertificate", true))
				{
					flags |= 16;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "CompressDSS", true))
				{
					flags |= 32;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "CreatePBADCompatibleSignature", true))
				{
					flags |= 64;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "EnforcePDFACompliance", true))
				{
					flags |= 128;
				}
				else
				{
					throw new aY(1048580, "Invalid value");
				}
			}
			return flags;
		}

		/// <summary>
		/// Reverse of I. It emits keywords in ascending bit order whatever order they were parsed
		/// in, so flags 5 give "UseSigningCertificateV2,CreateVRIDictionaries". Bits above 128 are
		/// ignored.
		/// </summary>
		public static string t(int flags)
		{
			string result = "";
			if ((1 & flags) > 0)
				result = "UseSigningCertificateV2";
			if ((2 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "IncludeAllRevInfoToDSS";
			}
			if ((4 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "CreateVRIDictionaries";
			}
			if ((8 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "UseUndefBEREncoding";
			}
			if ((16 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "TolerateMissingSigningCertificate";
			}
			if ((32 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "CompressDSS";
			}
			if ((64 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "CreatePBADCompatibleSignature";
			}
			if ((128 & flags) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "EnforcePDFACompliance";
			}
			return result;
		}

		/// <summary>
		/// Maps a single name, not a list, to an extension identifier mode. "none" and
		/// "NoExtensionIdentifier" both select peimNoExtensionIdentifier, and an unrecognised name
		/// throws aY.
		/// </summary>
		public static SBPAdES.TSBPAdESExtensionIdentifierMode K(string value)
		{
			if (aT.a(value) || SBStrUtils.__Global.StringEquals(value, "none", true) || SBStrUtils.__Global.StringEquals(value, "NoExtensionIdentifier", true))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "ESIC", true))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "ADBE", true))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "ADBEIfNotPresent", true))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "Both", true))
			{
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth;
			}
			else
			{
				throw new aY(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Reverse of K for the named modes. peimNoExtensionIdentifier and any mode not listed both
		/// come back as "none", so "NoExtensionIdentifier" read by K is written back as "none".
		/// </summary>
		public static string o(SBPAdES.TSBPAdESExtensionIdentifierMode mode)
		{
			if (mode == SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC)
			{
				return "ESIC";
			}
			else if (mode == SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE)
			{
				return "ADBE";
			}
			else if (mode == SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent)
			{
				return "ADBEIfNotPresent";
			}
			else if (mode == SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth)
			{
				return "Both";
			}
			else
			{
				return "none";
			}
		}

		/// <summary>
		/// Maps a colour space name to its enum value through aT.EW comparisons tried in the order
		/// none, RGB, Gray, CMYK. An unrecognised name throws aY.
		/// </summary>
		public static SBPDF.TSBPDFColorSpaceType z(string value)
		{
			if (aT.a(value) || aT.EW(value, "none"))
			{
				return SBPDF.TSBPDFColorSpaceType.pcstNone;
			}
			else if (aT.a(value) || aT.EW(value, "RGB"))
			{
				return SBPDF.TSBPDFColorSpaceType.pcstRGB;
			}
			else if (aT.a(value) || aT.EW(value, "Gray"))
			{
				return SBPDF.TSBPDFColorSpaceType.pcstGray;
			}
			else if (aT.a(value) || aT.EW(value, "CMYK"))
			{
				return SBPDF.TSBPDFColorSpaceType.pcstCMYK;
			}
			else
			{
				throw new aY(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Reverse of z, except that pcstNone and any unlisted value produce "" rather than "none".
		/// </summary>
		public static string qC(SBPDF.TSBPDFColorSpaceType colorSpace)
		{
			if (colorSpace == SBPDF.TSBPDFColorSpaceType.pcstRGB)
			{
				return "RGB";
			}
			else if (colorSpace == SBPDF.TSBPDFColorSpaceType.pcstGray)
			{
				return "Gray";
			}
			else if (colorSpace == SBPDF.TSBPDFColorSpaceType.pcstCMYK)
			{
				return "CMYK";
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Same parsing scheme as q over two output intent names: GTS_PDFA1.sRGB sets bit 1 and
		/// GTS_PDFX.sRGB sets bit 2. Both names together yield 3.
		/// </summary>
		public static int qq(string value)
		{
			string rest = aT.qh(aT.b(value));
			if (aT.a(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				return 0;
			}
			int flags = 0;
			while (!aT.a(rest))
			{
				int commaPos = aT.EZ(rest, ",");
				string item;
				if (commaPos >= aT.f())
				{
					item = aT.b(aT.p(rest, aT.f(), commaPos - aT.f()));
					rest = aT.b(aT.xJ(rest, commaPos + 1));
				}
				else
				{
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "GTS_PDFA1.sRGB", true))
				{
					flags |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "GTS_PDFX.sRGB", true))
				{
					flags |= 2;
				}
				else
				{
					throw new aY(1048580, "Invalid value");
				}
			}
			return flags;
		}

		/// <summary>
		/// Reverse of qq. For example, 3 gives "GTS_PDFA1.sRGB,GTS_PDFX.sRGB", and other bits are
		/// ignored.
		/// </summary>
		public static string qa(int flags)
		{
			string result = "";
			if ((flags & 1) > 0)
				result = "GTS_PDFA1.sRGB";
			if ((flags & 2) > 0)
			{
				if (!aT.a(result))
					result = result + ",";
				result = result + "GTS_PDFX.sRGB";
			}
			return result;
		}

		/// <summary>
		/// Fills fontDirs with directories to search for fonts, chosen by operating system. Entries
		/// are added after whatever the list already holds, and the final text of the list is
		/// stored in JTa.gvm.
		/// </summary>
		public static void qg(SBStringList.TElStringList fontDirs)
		{
			// When the stored text from an earlier call passes this check, it is copied into the
			// list and the platform lookup is skipped entirely, so later calls return the first
			// result.
			if (!aT.a(JTa.gvm))
			{
				fontDirs.Text = JTa.gvm;
				return;
			}
			if (SBUtils.__Global.IsWindowsOS())
			{
				string windowsDir;
				string localAppData;

				// The shell Fonts folder is preferred. The windir variable, then SystemRoot, with
				// "Fonts" appended, is used only when that lookup comes back unusable.
				string fontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				if (!aT.a(fontsFolder))
				{
					fontDirs.Add(fontsFolder);
				}
				else
				{
	                windowsDir = Environment.GetEnvironmentVariable("windir");
	                if (aT.a(windowsDir))
	                    windowsDir = Environment.GetEnvironmentVariable("SystemRoot");
	                if (!aT.a(windowsDir))
	                    fontDirs.Add(Path.Combine(windowsDir, "Fonts"));
				}
                // The per-user font folder is added in addition to the system one. Its base is
                // LocalApplicationData, falling back to the LOCALAPPDATA variable.
                localAppData = "";
                localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (aT.a(localAppData))
                    localAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                if (!aT.a(localAppData))
                    fontDirs.Add(Path.Combine(localAppData, "Microsoft\\Windows\\Fonts"));
			}
			else if (SBUtils.__Global.IsMacOS())
			{
				fontDirs.Add("/System/Library/Fonts/");
				fontDirs.Add("/Library/Fonts/");
				fontDirs.Add("~/Library/Fonts/");
			}
			else
			{
				// Other systems read directory entries from two fontconfig files. Directories
				// found in both files can appear twice, because only /system/fonts is checked for
				// an existing entry before it is added.
				ReadFontConfigDirs("/etc/fonts/fonts.conf", fontDirs);
				ReadFontConfigDirs("/usr/local/etc/fonts/fonts.conf", fontDirs);
                if (fontDirs.IndexOf("/system/fonts") < 0)
					fontDirs.Add("/system/fonts");
			}
			// Storing the text here is what makes the shortcut at the top apply to every later
			// call.
			JTa.gvm = fontDirs.Text;
		}

		/// <summary>
		/// Builds a name-to-path table of TrueType fonts. It scans every directory from qg, adds
		/// each file whose extension compares as "ttf", keys it by the font's full name or its
		/// PostScript name, and caches the table text in JTa.gvn.
		/// </summary>
		public static void qu(SBStringList.TElStringList fontFiles)
		{
			if (!aT.a(JTa.gvn))
			{
				fontFiles.Text = JTa.gvn;
				return;
			}
			SBCustomFSAdapter.TElVFSEntryInformationList entries;
            // dirs and fs are created fresh for each scan and are passed to aT.j in the outer
            // finally block, even when the scan fails.
            SBStringList.TElStringList dirs = new SBStringList.TElStringList();
            SBDiskFSAdapter.TElDiskFileSystemAdapter fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			fs.CaseSensitive = false;
			try
			{
				qg(dirs);
				// This loop pattern stands for a count-based for loop. With 3 directories the
				// limit becomes 2, is then raised to 3, and indices 0, 1 and 2 run; an empty list
				// skips the loop. The count is read once, so entries added later are not visited.
				int dirCount = dirs.Count - 1;
				int dirIndex = 0;
				if (dirIndex <= dirCount)
				{
					dirCount++;
					do
					{
						try
						{
							entries = null;
							try
							{
								// A nonzero result from the enumeration is passed to aT.Ed with a
								// message, and the entry list still reaches aT.j in the finally
								// block below.
								int res = fs.EnumDirectoryEntries(dirs[dirIndex], "*.*", false, out entries);
								if (res != 0)
								{
									aT.Ed(res, "Failed to enumerate directory");
								}
								int entryCount = entries.Count - 1;
								int entryIndex = 0;
								if (entryIndex <= entryCount)
								{
									entryCount++;
									do
									{
										if (entries[entryIndex].FileType == SBCustomFSAdapter.TSBFileSystemFileType.fstFile && aT.EW(SBStrUtils.__Global.SBExtractFileExt(entries[entryIndex].FullName, false), "ttf"))
										{
											try
											{
                                                SBOpenTypeFont.TElOTFFileInfo fontInfo = new SBOpenTypeFont.TElOTFFileInfo();
												try
												{
													// The entry name is joined to its directory with the
													// adapter's separator, then normalised with
													// Path.GetFullPath, so the stored path is absolute.
													string fileName = Path.GetFullPath(dirs[dirIndex] + new string(fs.PathSeparator, 1) + entries[entryIndex].FullName);
													fontInfo.LoadFromFile(fileName, false);
													string fontName = fontInfo.FullFontName;
													// A font with no full name falls back to its
													// PostScript name. A font with neither name is not
													// recorded.
													if (aT.a(fontName))
														fontName = fontInfo.PostscriptName;
													if (!aT.a(fontName))
														fontFiles.SetValue(fontName, fileName);
												}
                                                    finally
												{
													object obj = fontInfo;
													aT.j(ref obj);
													fontInfo = (SBOpenTypeFont.TElOTFFileInfo)obj;
												}
											}
											catch (Exception fontError)
											{
                                                System.Exception x = fontError;
												// A failure on one font file is handed to
												// DefaultExceptionHandler. It is rethrown only when
												// that handler returns true; otherwise the scan
												// moves on to the next entry.
												if (SBBaseClasses.__Global.DefaultExceptionHandler(x, ""))
													throw;
											}
										}
										entryIndex++;
									}
									while (entryIndex != entryCount);
								}
							}
							finally
							{
								object entriesObj = entries;
								aT.j(ref entriesObj);
								entries = (SBCustomFSAdapter.TElVFSEntryInformationList)entriesObj;
							}
						}
						catch (Exception dirError)
						{
                            System.Exception x = dirError;
							// Same rule at directory level: an unreadable directory is skipped
							// unless the handler asks for a rethrow.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(x, ""))
								throw;
						}
						dirIndex++;
					}
					while (dirIndex != dirCount);
				}
			}
			finally
			{
				object obj = fs;
				aT.j(ref obj);
				fs = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
				obj = dirs;
				aT.j(ref obj);
				dirs = (SBStringList.TElStringList)obj;
			}
			JTa.gvn = fontFiles.Text;
		}

		/// <summary>
		/// Serialises build properties to a JSON object string. The sections App, Filter, PubSec
		/// and SigQ are written only when they are not empty, and an empty property set gives ""
		/// with no JSON at all.
		/// </summary>
		public static string qE(SBPDF.TElPDFBuildProperties props)
		{
			if (props.IsEmpty())
			{
				return "";
			}
			try
			{
                SBJSON.TElJsonObject json = new SBJSON.TElJsonObject();
				try
				{
					if (!props.Application.IsEmpty())
						json.SetObject("App", ApplicationBuildDataToJson(props.Application));
					if (!props.Filter.IsEmpty())
						json.SetObject("Filter", BuildDataToJson(props.Filter));
					if (!props.PubSec.IsEmpty())
						json.SetObject("PubSec", BuildDataToJson(props.PubSec));
					if (!props.SigQ.IsEmpty())
						json.SetObject("SigQ", SigQBuildDataToJson(props.SigQ));
					return json.Write();
				}
				finally
				{
					object obj = json;
					aT.j(ref obj);
					json = (SBJSON.TElJsonObject)obj;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Invalid value");
				return default;
			}
		}

		/// <summary>
		/// Parses JSON from qE back into props, clearing props first, so text that the aT.a check
		/// accepts leaves props empty. Sections are read in the order App, Filter, PubSec, SigQ,
		/// and a failure in a later section leaves the earlier ones already filled.
		/// </summary>
		public static void K(string value, SBPDF.TElPDFBuildProperties props)
		{
			props.Clear();
			string text = aT.b(value);
			if (aT.a(text))
			{
				return;
			}
			try
			{
                SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(text), true);
				try
				{
					SBJSON.TElJsonEntity appEntry;
					SBJSON.TElJsonEntity filterEntry;
					SBJSON.TElJsonEntity pubSecEntry;
					SBJSON.TElJsonEntity sigQEntry;

					appEntry = json.GetValueIfExists("App");
					if (zq.ka(appEntry))
					{
						// A section that exists but is not a JSON object is passed to aT.Ed before
						// any of its keys are read.
						if (!(appEntry is SBJSON.TElJsonObject))
						{
							aT.Ed(1048577, "Invalid value");
						}
						ReadApplicationBuildData(appEntry as SBJSON.TElJsonObject, props.Application);
					}
					filterEntry = json.GetValueIfExists("Filter");
					if (zq.ka(filterEntry))
					{
						if (!(filterEntry is SBJSON.TElJsonObject))
						{
							aT.Ed(1048577, "Invalid value");
						}
						ReadBuildData(filterEntry as SBJSON.TElJsonObject, props.Filter);
					}
					pubSecEntry = json.GetValueIfExists("PubSec");
					if (zq.ka(pubSecEntry))
					{
						if (!(pubSecEntry is SBJSON.TElJsonObject))
						{
							aT.Ed(1048577, "Invalid value");
						}
						ReadBuildData(pubSecEntry as SBJSON.TElJsonObject, props.PubSec);
					}
					sigQEntry = json.GetValueIfExists("SigQ");
					if (zq.ka(sigQEntry))
					{
						if (!(sigQEntry is SBJSON.TElJsonObject))
						{
							aT.Ed(1048577, "Invalid value");
						}
						ReadSigQBuildData(sigQEntry as SBJSON.TElJsonObject, props.SigQ);
					}
				}
				finally
				{
					object obj = json;
					aT.j(ref obj);
					json = (SBJSON.TElJsonObject)obj;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Exceptions other than aY are passed to zq.f with the same code and message used
				// for a malformed section above.
				zq.f(ex, 1048577, "Invalid value");
			}
		}

		/// <summary>
		/// Packs the eight permission switches into a mask with bits 1 through 128. For example,
		/// Annotations plus FillInForms gives 1 | 16 = 17.
		/// </summary>
		public static int qw(SBPDFUtils.TElPDFPermissions perms)
		{
			int mask = 0;
			if (perms.Annotations)
				mask |= 1;
			if (perms.Assemble)
				mask |= 2;
			if (perms.Extract)
				mask |= 4;
			if (perms.ExtractAcc)
				mask |= 8;
			if (perms.FillInForms)
				mask |= 16;
			if (perms.HighQualityPrint)
				mask |= 32;
			if (perms.LowQualityPrint)
				mask |= 64;
			if (perms.Modify)
				mask |= 128;
			return mask;
		}

		/// <summary>
		/// Unpacks a mask into the switches using the same bit order as qw, after DisableAll. Mask
		/// 17 turns on Annotations and FillInForms and turns off the other six, and bits above 128
		/// have no effect.
		/// </summary>
		public static void q(int mask, SBPDFUtils.TElPDFPermissions perms)
		{
			perms.DisableAll();
			perms.Annotations = (1 & mask) == 1;
			perms.Assemble = (2 & mask) == 2;
			perms.Extract = (4 & mask) == 4;
			perms.ExtractAcc = (8 & mask) == 8;
			perms.FillInForms = (16 & mask) == 16;
			perms.HighQualityPrint = (32 & mask) == 32;
			perms.LowQualityPrint = (64 & mask) == 64;
			perms.Modify = (128 & mask) == 128;
		}

		/// <summary>
		/// Answers a named page property query. "PageInfoCount" returns the page count; any other
		/// name must start with "PageInfo", and its remainder is split by JTa.W into a page index
		/// and a property name. Each answer is formatted through aN.sd.R().xA.
		/// </summary>
		public static string R(SBPDF.TElPDFDocument doc, string name)
		{
			int index = 0;
			string propName = null;
			// The exact count name is tested first because it also starts with "PageInfo" and
			// would otherwise be treated as an indexed query.
			if (aT.EW(name, "PageInfoCount"))
			{
				if (doc == null)
				{
					// With no document, the count query answers with zero and indexed queries
					// answer with an empty string, so neither branch touches doc.
					return aN.sd.R().xA(0L);
				}
				else
				{
					return aN.sd.R().xA(doc.PageInfoCount);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
			{
				if (doc == null)
				{
					return aN.sd.R().xA("");
				}
				else
				{
					// Eight characters are removed because "PageInfo" is eight characters long.
					// The remainder goes to JTa.W together with the page count, which fills index
					// and propName.
					string suffix = SBStrUtils.__Global.StringRemove(name, 0, 8);
					JTa.W(suffix, doc.PageInfoCount, ref index, ref propName);
                    SBPDF.TElPDFPageInfo page = doc[index];
                    string result;
                    if (aT.EW(propName, "Width"))
					{
						result = aN.sd.R().xA(page.Width);
					}
					else if (aT.EW(propName, "Height"))
					{
						result = aN.sd.R().xA(page.Height);
					}
					else if (aT.EW(propName, "Rotate"))
					{
						result = aN.sd.R().xA(page.Rotate);
					}
					else if (aT.EW(propName, "CropBoxEmpty"))
					{
						result = aN.sd.R().xA(page.CropBoxEmpty());
					}
					else if (aT.EW(propName, "CropLLX"))
					{
						// Box coordinates are rounded with Math.Round, which by default rounds
						// halves to even: 10.5 becomes 10 and 11.5 becomes 12. They are then
						// formatted as integers.
						result = aN.sd.R().xA((int)Math.Round(page.CropLLX));
					}
					else if (aT.EW(propName, "CropLLY"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.CropLLY));
					}
					else if (aT.EW(propName, "CropURX"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.CropURX));
					}
					else if (aT.EW(propName, "CropURY"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.CropURY));
					}
					else if (aT.EW(propName, "MediaLLX"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.MediaLLX));
					}
					else if (aT.EW(propName, "MediaLLY"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.MediaLLY));
					}
					else if (aT.EW(propName, "MediaURX"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.MediaURX));
					}
					else if (aT.EW(propName, "MediaURY"))
					{
						result = aN.sd.R().xA((int)Math.Round(page.MediaURY));
					}
					else if (aT.EW(propName, "UserUnit"))
					{
						result = aN.sd.R().xA(page.UserUnit);
					}
					else
					{
						// Unknown property names go to aT.Ed. The default return is reached only
						// if that call returns.
						aT.Ed(1048580, "Invalid property name");
						return default;
					}
					return result;
				}
			}
			else
			{
				aT.Ed(1048580, "Invalid property name");
				return default;
			}
		}

		/// <summary>
		/// Answers a named query about an empty signature field, with the same count-first and
		/// prefix rules as R. The prefix is "EmptySignatureField" and the lookup uses
		/// get_EmptySignatureFields.
		/// </summary>
		public static string M(SBPDF.TElPDFDocument doc, string name)
		{
			int index = 0;
			string propName = null;
			string result;

			if (aT.EW(name, "EmptySignatureFieldCount"))
			{
				if (doc == null)
				{
					return aN.sd.R().xA(0L);
				}
				else
				{
					return aN.sd.R().xA(doc.EmptySignatureFieldCount);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
			{
				if (doc == null)
				{
					return aN.sd.R().xA("");
				}
				else
				{
					// Nineteen characters are removed because "EmptySignatureField" is nineteen
					// characters long.
					string suffix = SBStrUtils.__Global.StringRemove(name, 0, 19);
					JTa.W(suffix, doc.EmptySignatureFieldCount, ref index, ref propName);
                    SBPDF.TElPDFSignatureInfo field = doc.get_EmptySignatureFields(index);
					if (aT.EW(propName, "Width"))
					{
						result = aN.sd.R().xA(field.Width);
					}
					else if (aT.EW(propName, "Height"))
					{
						result = aN.sd.R().xA(field.Height);
					}
					else if (aT.EW(propName, "ViewWidth"))
					{
						// ViewWidth and ViewHeight describe the field as seen on its page. Width
						// and height swap only when the page Rotate is exactly 90 or 270, so a 200
						// by 50 field on a page rotated 90 reports a ViewWidth of 50. When the
						// field's page index is outside the page list, the raw size is used.
						if (field.Page >= 0 && field.Page < doc.PageInfoCount)
						{
                            SBPDF.TElPDFPageInfo page = doc[field.Page];
							if (page.Rotate == 90 || page.Rotate == 270)
							{
								result = aN.sd.R().xA(field.Height);
							}
							else
							{
								result = aN.sd.R().xA(field.Width);
							}
						}
						else
						{
							result = aN.sd.R().xA(field.Width);
						}
					}
					else if (aT.EW(propName, "ViewHeight"))
					{
						if (field.Page >= 0 && field.Page < doc.PageInfoCount)
						{
                            SBPDF.TElPDFPageInfo page = doc[field.Page];
							if (page.Rotate == 90 || page.Rotate == 270)
							{
								result = aN.sd.R().xA(field.Width);
							}
							else
							{
								result = aN.sd.R().xA(field.Height);
							}
						}
						else
						{
							result = aN.sd.R().xA(field.Height);
						}
					}
					else if (aT.EW(propName, "OffsetX"))
					{
						result = aN.sd.R().xA(field.OffsetX);
					}
					else if (aT.EW(propName, "OffsetY"))
					{
						result = aN.sd.R().xA(field.OffsetY);
					}
					else if (aT.EW(propName, "Page"))
					{
						result = aN.sd.R().xA(field.Page);
					}
					else if (aT.EW(propName, "Invisible"))
					{
						result = aN.sd.R().xA(field.Invisible);
					}
					else if (aT.EW(propName, "AddRevInfo"))
					{
						result = aN.sd.R().xA(field.AddRevInfo);
					}
					else if (aT.EW(propName, "LegalAttestations"))
					{
						result = aN.sd.R().xA(field.LegalAttestations.Text);
					}
					else if (aT.EW(propName, "TimestampRequired"))
					{
						result = aN.sd.R().xA(field.TimestampRequired);
					}
					else if (aT.EW(propName, "TSPURL"))
					{
						result = aN.sd.R().xA(field.TSPURL);
					}
					else if (aT.EW(propName, "FieldName") || aT.EW(propName, "Name"))
					{
						result = aN.sd.R().xA(field.FieldName);
					}
					else if (aT.EW(propName, "FieldFlags") || aT.EW(propName, "Flags"))
					{
						// Field flag bits 1, 2 and 4 map to readonly, required and noexport. Flags
						// 5 give "readonly,noexport", and other bits are ignored.
						string list = "";
						if ((field.FieldFlags & 1) > 0)
							list = "readonly";
						if ((field.FieldFlags & 2) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "required";
						}
						if ((field.FieldFlags & 4) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "noexport";
						}
						result = aN.sd.R().xA(list);
					}
					else if (aT.EW(propName, "MappingName"))
					{
						result = aN.sd.R().xA(field.MappingName);
					}
					else if (aT.EW(propName, "AlternateName"))
					{
						result = aN.sd.R().xA(field.AlternateName);
					}
					else if (aT.EW(propName, "RequiredConstraints"))
					{
						// Nine constraint bits from 1 to 256 map to the names below in order. For
						// example, 1 | 4 | 32 = 37 gives "filter,v,addrevinfo".
						string list = "";
						if ((field.RequiredConstraints & 1) > 0)
							list = "filter";
						if ((field.RequiredConstraints & 2) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "subfilter";
						}
						if ((field.RequiredConstraints & 4) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "v";
						}
						if ((field.RequiredConstraints & 8) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "reasons";
						}
						if ((field.RequiredConstraints & 16) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "legalattestation";
						}
						if ((field.RequiredConstraints & 32) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "addrevinfo";
						}
						if ((field.RequiredConstraints & 64) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "digestmethod";
						}
						if ((field.RequiredConstraints & 128) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "lockdocument";
						}
						if ((field.RequiredConstraints & 256) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "appearancefilter";
						}
						result = aN.sd.R().xA(list);
					}
					else if (aT.EW(propName, "RequiredFilter"))
					{
						result = aN.sd.R().xA(field.RequiredFilter);
					}
					else if (aT.EW(propName, "RequiredSubfilters"))
					{
						result = aN.sd.R().xA(field.RequiredSubfilters.Text);
					}
					else if (aT.EW(propName, "RequiredDigestAlgorithms"))
					{
						// A null algorithm array counts as length zero and gives "". Entries equal
						// to 32767 are skipped, and the rest are turned into names by JfV.kU and
						// joined with commas.
						string list = "";
						int count;
                        int[] algorithms = field.RequiredDigestAlgorithms;
                        if (algorithms != null)
                        {
                            count = algorithms.Length;
                        }
                        else
                        {
                            count = 0;
                        }
						int last = count - 1;
						int idx = 0;
						if (idx <= last)
						{
							last++;
							do
							{
								if (field.RequiredDigestAlgorithms[idx] != 32767)
								{
									if (!aT.a(list))
										list = list + ",";
									list = list + JfV.kU(field.RequiredDigestAlgorithms[idx]);
								}
								idx++;
							}
							while (idx != last);
						}
						result = aN.sd.R().xA(list);
					}
					else if (aT.EW(propName, "RequiredReasons"))
					{
						result = aN.sd.R().xA(field.RequiredReasons.Text);
					}
					else if (aT.EW(propName, "RequiredLockAction"))
					{
						string list;
						// Lock action 1, 2 or 3 gives all, include or exclude; any other value
						// gives "".
						if (field.RequiredLockAction == 1)
						{
							list = "all";
						}
						else if (field.RequiredLockAction == 2)
						{
							list = "include";
						}
						else if (field.RequiredLockAction == 3)
						{
							list = "exclude";
						}
						else
						{
							list = "";
						}
						result = aN.sd.R().xA(list);
					}
					else if (aT.EW(propName, "RequiredLockFields"))
					{
						result = aN.sd.R().xA(field.RequiredLockFields.Text);
					}
					else if (aT.EW(propName, "RequiredAllowedChanges"))
					{
						string list = "";
						// Allowed-change bit 1 is fillinforms and bit 2 is comment, joined in that
						// order.
						if ((field.RequiredAllowedChanges & 1) > 0)
							list = "fillinforms";
						if ((field.RequiredAllowedChanges & 2) > 0)
						{
							if (!aT.a(list))
								list = list + ",";
							list = list + "comment";
						}
						result = aN.sd.R().xA(list);
					}
					else
					{
						aT.Ed(1048580, "Invalid property name");
						return default;
					}
				}
                return result;
			}
			else
			{
				aT.Ed(1048580, "Invalid property name");
			}
			return default;
		}

		/// <summary>
		/// Picks a file path in dir that File.Exists does not report. It starts from the base name
		/// of fileName, or "temp.tmp" when aT.a accepts fileName, and passes it through ReplaceExt
		/// with "tmp". Each collision retries with "tmp" plus a counter that starts at 1.
		/// </summary>
		public static string s(string fileName, string dir)
		{
			string baseName;
			if (!aT.a(fileName))
			{
				baseName = SBStrUtils.__Global.SBExtractFileName(fileName);
			}
			else
			{
				baseName = "temp.tmp";
			}
			string path = SBStrUtils.__Global.PathConcatenate(dir, SBStrUtils.__Global.ReplaceExt(baseName, "tmp"));
			int counter = 0;
			while (File.Exists(path))
			{
				counter++;
				path = SBStrUtils.__Global.PathConcatenate(dir, SBStrUtils.__Global.ReplaceExt(baseName, "tmp" + aT.qC(counter)));
			}
			return path;
		}

		/// <summary>
		/// Builds a candidate path of the form dir plus a backslash plus "sbxt", then eight hex
		/// digits and ".tmp". The starting number comes from SBRndGenerate, and on each collision
		/// the number is incremented and tried again.
		/// </summary>
		public static string qX(string dir)
		{
			string prefix = dir;
            // The backslash is added only when dir does not already end with one; other separators
            // are not checked.
            if (!SBStrUtils.__Global.StringEndsWith(prefix, "\\"))
				prefix = prefix + "\\";
			prefix = prefix + "sbxt";
			uint randomValue = SBRandom.__Global.SBRndGenerate(2147483647u);
			int number = (int)randomValue;
			string path = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
			while (File.Exists(path))
			{
				number++;
				path = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
			}
			return path;
		}

		/// <summary>
		/// Passes each listed path to aT.qT when aT.qU accepts it. The list is always cleared in
		/// the finally block, even when an exception escapes.
		/// </summary>
		public static void qr(SBStringList.TElStringList files)
		{
			try
			{
				int last = files.Count - 1;
				int idx = 0;
				if (idx <= last)
				{
					last++;
					do
					{
						try
						{
							if (aT.qU(files[idx]))
							{
								aT.qT(files[idx]);
							}
						}
						catch (Exception ex)
						{
                            System.Exception x = ex;
							// A failure on one path is rethrown only when DefaultExceptionHandler
							// returns true; otherwise the remaining paths are still processed.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(x, ""))
								throw;
						}
						idx++;
					}
					while (idx != last);
				}
			}
			finally
			{
				files.Clear();
			}
		}

		/// <summary>
		/// Returns a readable stream for input given as a file name, a stream or a byte array. A
		/// file name takes priority over a stream, and a stream over data. The caller owns the
		/// returned stream and must remove any temporary file recorded in tempFiles, for example
		/// through qr.
		/// </summary>
		public static System.IO.Stream p(string fileName, System.IO.Stream stream, byte[] data, string tempDir, SBStringList.TElStringList tempFiles)
		{
			// Rejects calls where no file name, stream or non-empty data is given. Data alongside
			// a file name or stream is accepted but ignored.
			if ((aT.a(fileName) && stream == null) && (((data == null) || (data.Length == 0))))
			{
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!aT.a(fileName) && !(stream == null))
			{
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!aT.a(fileName))
			{
				if (!File.Exists(fileName))
				{
					aT.Ed(26214401, "The input file does not exist");
				}
			}
			string tempFile = "";
            System.IO.Stream result;
			if (!aT.a(fileName))
			{
				// In the in-memory branch the file is copied into a MemoryStream rewound to
				// position 0, and the source stream goes to aT.j in the finally block.
				if (aT.a(tempDir))
				{
					System.IO.Stream fileStream = zq.f(fileName);
					try
					{
						result = new MemoryStream();
						SBStreams.__Global.CopyStream(fileStream, result, 0L, SBStreams.__Global.StreamSize(fileStream), false);
						SBStreams.__Global.SetStreamPosition(result, 0L);
					}
					finally
					{
						object obj = fileStream;
						aT.j(ref obj);
						fileStream = (System.IO.Stream)obj;
					}
				}
				else
				{
					try
					{
						try
						{
							// The temporary name is added to tempFiles before the copy, so even a
							// failed copy leaves the name listed for cleanup. tempFiles is used
							// only on the temp-file branches.
							tempFile = s(fileName, tempDir);
							tempFiles.Add(tempFile);
						}
						catch (Exception nameError)
						{
							System.Exception err = nameError;
							zq.Ep(err, "Failed to create a temporary file");
						}
						// File.Copy overwrites with true, because s only returns a name that did
						// not exist when it was checked.
						File.Copy(fileName, tempFile, true);
					}
					catch (Exception copyError)
					{
						System.Exception err = copyError;
						zq.Ep(err, "Failed to create a temporary file");
					}
					result = zq.P(tempFile);
				}
			}
			else if (stream == null)
			{
				result = zq.a(data);
			}
			else
			{
				if (aT.a(tempDir))
				{
					result = new MemoryStream();
					SBStreams.__Global.CopyStream(stream, result, 0L, SBStreams.__Global.StreamSize(stream), true);
					SBStreams.__Global.SetStreamPosition(result, 0L);
				}
				else
				{
					try
					{
						// Stream input has no file name, so its temporary name is based on
						// "temp.tmp". The copy is rewound to position 0 before it is returned.
						tempFile = s("", tempDir);
						tempFiles.Add(tempFile);
					}
					catch (Exception nameError)
					{
						System.Exception err = nameError;
						zq.Ep(err, "Failed to create a temporary file");
					}
					result = zq.e(tempFile);
					SBStreams.__Global.CopyStream(stream, result, 0L, SBStreams.__Global.StreamSize(stream), true);
					SBStreams.__Global.SetStreamPosition(result, 0L);
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a version number into major.minor text: the hundreds are the major part and the
		/// remainder is the minor part. A minor part ending in 0 loses that digit, so 170 becomes 1
		/// and 7, while 105 stays 1 and 5.
		/// </summary>
		public static string qm(int version)
		{
			int minor = version % 100;
			if (minor % 10 == 0)
				minor = minor / 10;
			return aT.qC(version / 100) + "." + aT.qC(minor);
		}

		/// <summary>
		/// Reverse of qm. Text with no dot counts as a whole major number times 100. Otherwise the
		/// value read after the dot is multiplied by 10 when it is below 10, so 7 becomes 70, and
		/// the value before the dot adds 100 per unit, so readings 1 and 7 give 170. When nothing
		/// follows the dot, the minor part is 1, which becomes 10.
		/// </summary>
		public static int qI(string version)
		{
			int dotPos = aT.EZ(version, ".");
			int result;
			if (dotPos < aT.f())
			{
				result = aT.qb(version) * 100;
			}
			else
			{
				string text = version;
				int length;
				if (text != null)
				{
					length = text.Length;
				}
				else
				{
					length = 0;
				}
				if (length > dotPos + aT.s())
				{
					result = aT.qb(aT.xJ(version, dotPos + 1));
				}
				else
				{
					result = 1;
				}
				if (result < 10)
				{
					result = result * 10;
				}
				result = result + aT.qb(aT.p(version, aT.f(), dotPos - aT.f())) * 100;
			}
			return result;
		}

		/// <summary>
		/// Adds the text of each "dir" element found directly under the root of a fontconfig XML
		/// file. NodeType 1 is the DOM element type. Nested and included elements are not followed.
		/// </summary>
		private static void ReadFontConfigDirs(string fileName, SBStringList.TElStringList dirs)
		{
			if (!aT.qU(fileName))
				return;
			try
			{
                SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					doc.LoadFromFile(fileName);
					if (zq.ka(doc.DocumentElement))
					{
						SBXMLCore.TElXMLDOMNode node = doc.DocumentElement.FirstChild;
						while (zq.ka(node))
						{
							if (node.NodeType == 1 && node.LocalName == "dir")
								dirs.Add(SBXMLUtils.__Global.GetTextFromXMLElement(node as SBXMLCore.TElXMLDOMElement));
							node = node.NextSibling;
						}
					}
				}
				finally
				{
					object obj = doc;
					aT.j(ref obj);
					doc = (SBXMLCore.TElXMLDOMDocument)obj;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes the common build data fields as JSON. Name is always written. Zero R and V
		/// values, and booleans whose IsSet flag is false, are left out, so reading the JSON back
		/// leaves those fields at whatever value the target already held.
		/// </summary>
		private static SBJSON.TElJsonObject BuildDataToJson(SBPDF.TElPDFBuildData data)
		{
            SBJSON.TElJsonObject json = new SBJSON.TElJsonObject();
            SBJWCrypto.__Global.SaveStringToJSON(json, "Name", data.ModuleName);
			if (!aT.q(data.BuildDate))
			{
				SBJWCrypto.__Global.SaveStringToJSON(json, "Date", aT.U(data.BuildDate));
			}
			if (data.RevisionNumber != 0)
			{
				json.SetIntegerValue("R", data.RevisionNumber);
			}
			if (data.PreReleaseIsSet)
			{
				json.SetBooleanValue("PreRelease", data.PreRelease);
			}
			if (data.OSes.Count > 0)
			{
				SBJWCrypto.__Global.SaveStringListToJSON(json, "OS", data.OSes);
			}
			if (data.NonEmbeddedFontsNoWarnIsSet)
			{
				json.SetBooleanValue("NonEFontNoWarn", data.NonEmbeddedFontsNoWarn);
			}
			if (data.TrustedModeIsSet)
			{
				json.SetBooleanValue("TrustedMode", data.TrustedMode);
			}
			if (data.MinimumVersionNumber != 0)
			{
				json.SetIntegerValue("V", data.MinimumVersionNumber);
			}
			return json;
		}

		/// <summary>
		/// Adds the REx field to the common build data keys.
		/// </summary>
		private static SBJSON.TElJsonObject ApplicationBuildDataToJson(SBPDF.TElPDFApplicationBuildData data)
		{
            SBJSON.TElJsonObject json = BuildDataToJson(data);
			SBJWCrypto.__Global.SaveStringToJSON(json, "REx", data.RevisionNumberEx);
			return json;
		}

		/// <summary>
		/// Adds Preview, only when it has been set, to the common build data keys.
		/// </summary>
		private static SBJSON.TElJsonObject SigQBuildDataToJson(SBPDF.TElPDFSigQBuildData data)
		{
            SBJSON.TElJsonObject json = BuildDataToJson(data);
			if (data.PreviewIsSet)
			{
				json.SetBooleanValue("Preview", data.Preview);
			}
			return json;
		}

		/// <summary>
		/// Accepts only a JSON value of string type. Anything else, including a number, goes to
		/// aT.Ed with "Invalid value". The JsonToInteger and JsonToBoolean helpers below follow the
		/// same rule for their own types.
		/// </summary>
		private static string JsonToString(SBJSON.TElJsonEntity entity)
		{
			if (!(entity is SBJSON.TElJsonValue) || ((entity as SBJSON.TElJsonValue).ValueType != SBJSON.TSBJsonValueType.jvtString))
			{
				aT.Ed(1048577, "Invalid value");
			}
			return (entity as SBJSON.TElJsonValue).AsString;
		}

		private static int JsonToInteger(SBJSON.TElJsonEntity entity)
		{
			if (!(entity is SBJSON.TElJsonValue) || ((entity as SBJSON.TElJsonValue).ValueType != SBJSON.TSBJsonValueType.jvtInteger))
			{
				aT.Ed(1048577, "Invalid value");
			}
			return (int)(entity as SBJSON.TElJsonValue).AsInteger;
		}

		private static bool JsonToBoolean(SBJSON.TElJsonEntity entity)
		{
			if (!(entity is SBJSON.TElJsonValue) || ((entity as SBJSON.TElJsonValue).ValueType != SBJSON.TSBJsonValueType.jvtBoolean))
			{
				aT.Ed(1048577, "Invalid value");
			}
			return (entity as SBJSON.TElJsonValue).AsBoolean;
		}

		/// <summary>
		/// Reads back the keys written by BuildDataToJson. Each key is optional and, when absent,
		/// leaves its field untouched. A key holding the wrong JSON type fails through the JsonTo
		/// helpers.
		/// </summary>
		private static void ReadBuildData(SBJSON.TElJsonObject json, SBPDF.TElPDFBuildData data)
		{
            SBJSON.TElJsonEntity entry = json.GetValueIfExists("Name");
			if (zq.ka(entry))
			{
				data.ModuleName = JsonToString(entry);
			}
			entry = json.GetValueIfExists("Date");
			if (zq.ka(entry))
			{
				data.BuildDate = aT.e(JsonToString(entry));
			}
			entry = json.GetValueIfExists("R");
			if (zq.ka(entry))
			{
				data.RevisionNumber = JsonToInteger(entry);
			}
			entry = json.GetValueIfExists("PreRelease");
			if (zq.ka(entry))
			{
				data.PreRelease = JsonToBoolean(entry);
			}
            // OS strings are appended to data.OSes, so entries already in the list are kept. K
            // clears props first, which leaves only the parsed values.
            SBJSON.TElJsonArray oses = json.GetArrayIfExists("OS");
			if (zq.ka(oses))
			{
				int last = oses.Length - 1;
				int idx = 0;
				if (idx <= last)
				{
					last++;
					do
					{
						data.OSes.Add(JsonToString(oses[idx]));
						idx++;
					}
					while (idx != last);
				}
			}
			entry = json.GetValueIfExists("NonEFontNoWarn");
			if (zq.ka(entry))
			{
				data.NonEmbeddedFontsNoWarn = JsonToBoolean(entry);
			}
			entry = json.GetValueIfExists("TrustedMode");
			if (zq.ka(entry))
			{
				data.TrustedMode = JsonToBoolean(entry);
			}
			entry = json.GetValueIfExists("V");
			if (zq.ka(entry))
			{
				data.MinimumVersionNumber = JsonToInteger(entry);
			}
		}

		/// <summary>
		/// Reads the extra REx key first and then the common keys, mirroring
		/// ApplicationBuildDataToJson.
		/// </summary>
		private static void ReadApplicationBuildData(SBJSON.TElJsonObject json, SBPDF.TElPDFApplicationBuildData data)
		{
            SBJSON.TElJsonEntity entry = json.GetValueIfExists("REx");
			if (zq.ka(entry))
			{
				data.RevisionNumberEx = JsonToString(entry);
			}
			ReadBuildData(json, data);
		}

		/// <summary>
		/// Reads the extra Preview key first and then the common keys, mirroring
		/// SigQBuildDataToJson.
		/// </summary>
		private static void ReadSigQBuildData(SBJSON.TElJsonObject json, SBPDF.TElPDFSigQBuildData data)
		{
            SBJSON.TElJsonEntity entry = json.GetValueIfExists("Preview");
			if (zq.ka(entry))
			{
				data.Preview = JsonToBoolean(entry);
			}
			ReadBuildData(json, data);
		}
	}
}
