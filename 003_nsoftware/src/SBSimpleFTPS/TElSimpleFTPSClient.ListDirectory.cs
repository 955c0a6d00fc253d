using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace SBSimpleFTPS 
{
	#if !UNMANAGED_HEADERS
	using SBBase = SBBaseClasses;
	using SBUtils = SBUtils;
	using SBStrUtils = SBStrUtils;
	using TElBuiltinExpressionEvaluator = SBExprEval.TElBuiltinExpressionEvaluator;
	using SBDateUtils = SBDateUtils;
	using SBStringList = SBStringList;
	using SBFTPUtils = SBFTPUtils;
	using SBArrayList = SBLists.ArrayList;
	using SBDumper = SBDumper;
	#endif
	/// <summary>
	/// Represents the simple FTPS client. 
	/// </summary>
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		private static void FreeObject<T>(ref T obj) where T : class
		{
			object tmp = obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			obj = (T)tmp;
		}

		/// <summary>
		/// The <b>ListDirectory</b> method is used to retrieve the list of objects in the specified directory.
		/// </summary>
		/// <param name="Path">
		/// The <b>Path</b> parameter specifies the name of directory that should be listed; the 
		/// current directory is listed when this parameter is set to an empty string.
		/// </param>
		/// <param name="Listing">
		/// The <b>Listing</b> parameter receives the list of file system objects (see <see cref="TElFTPFileInfo"></see>) in the
		/// specified directory.
		/// </param>
		/// <param name="Mask">
		/// The <b>Mask</b> parameter may contain the mask for files that will be listed. 
		/// Only files with name matching the mask are returned in the listing. If the mask is
		/// empty, all files are retrieved. It is possible to use expressions (strings starting
		/// with <b>'expr:'</b> substring) in masks also. More than one mask can be specified
		/// using '|' symbol as a delimiter.
		/// </param>
		/// <param name="CaseSensitive">
		/// The <b>CaseSensitive</b> parameter defines if the search using wildcards if case sensitive.
		/// It is possible that some clients do no implement this feature and just do case sensitive comparison.
		/// </param>
		/// <param name="IncludeFiles">
		/// If the <b>IncludeFiles</b> parameter is true, information about files will be returned in the listing.
		/// </param>
		/// <param name="IncludeDirectories">
		/// If the <b>IncludeDirectories</b> parameter is true, information about directories will be returned in the listing.
		/// </param>
		/// <remarks>The <b>ListDirectory</b> method lists files and directories in the specified directory.</remarks>
		public void ListDirectory(String Path, SBArrayList Listing, String Mask, Boolean CaseSensitive, Boolean IncludeFiles, Boolean IncludeDirectories)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "Path: " + Path);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "Mask: " + Mask);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "CaseSensitive: " + SBUtils.__Global.SBBoolToStr(CaseSensitive));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "IncludeFiles: " + SBUtils.__Global.SBBoolToStr(IncludeFiles));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "IncludeDirectories: " + SBUtils.__Global.SBBoolToStr(IncludeDirectories));
			}

			string expr = "";
			TElBuiltinExpressionEvaluator eval = null;
			string pattern = null;
			Regex regex = null;
			SBStringList.TElStringList filters = null;
			String currDir = "";
			String cmd = "";
			bool pathvalid = (Path != null) && (Path.Length > 0);
			if (pathvalid)
				currDir = GetCurrentDir();
			try
			{
				if (pathvalid)
					Cwd(Path);

				if(ExtMLSTSupported)
				{
					cmd = "MLSD";
				}
				else
				{
					cmd = "LIST";
				}
				
				if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
				{
					expr = SBStrUtils.__Global.StringSubstring(Mask, 5, Mask.Length - 5);
					eval = new TElBuiltinExpressionEvaluator();
					eval.Expression = expr;
				}
				else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
				{
					pattern = SBStrUtils.__Global.StringSubstring(Mask, 6, Mask.Length - 6);
					regex = new Regex(pattern);
				}
				else
				{
					pattern = SBStrUtils.__Global.EmptyString;
					var tokenizer = new SBStringList.TElStringTokenizer();
					try
					{
						tokenizer.Delimiters = new String(new char[] { '|' });
						tokenizer.SourceString = Mask;
						filters = tokenizer.GetAll();
					}
					finally
					{
						FreeObject(ref tokenizer);
					}
				}

				try
				{
					SBStringList.TElStringList list = new SBStringList.TElStringList();
					try
					{
						ExecuteCommandWithDataTransfer(cmd, __Global.ListAccCodes, __Global.TransAccCodes, false, list);
						for (int i = 0, to_ = list.Count - 1; i <= to_; i++)
						{
							TElFTPFileInfo info = null;
							try
							{
								info = new TElFTPFileInfo();

								if(ExtMLSTSupported)
									ParseMLSDEntry(list[i], info);
								else
									InternalParseFileListEntry(list[i], info);

								bool match;
								if ((((info.FileType == SBFTPUtils.__Global.ftFile) || (info.FileType == SBFTPUtils.__Global.ftLink)) && IncludeFiles) ||
									((info.FileType == SBFTPUtils.__Global.ftDirectory) && IncludeDirectories))
								{
									if (!String.IsNullOrEmpty(expr))
									{
										eval.Variables.Clear();
										eval.Variables.Add("CurrentTime", SBDateUtils.__Global.DateTimeUtcNow());
										eval.Variables.Add("FileName", info.Name);
										eval.Variables.Add("FileSize", info.Size);
										eval.Variables.Add("FileCTime", info.CreationDate);
										eval.Variables.Add("FileMTime", info.ModificationDate);
										match = (bool)eval.ResultValue;
									}
									else if (!String.IsNullOrEmpty(pattern))
									{
										match = regex.IsMatch(info.Name);
									}
									else
									{
										match = false;
										for (int k = 0, to1_ = filters.Count - 1; k <= to1_; k++)
										{
											if (SBStrUtils.__Global.FilenameMatchesMask(info.Name, filters[k], CaseSensitive))
											{
												match = true;
												break;
											}
										}
									}
								}
								else
									match = false;
								if (match)
									Listing.Add(info);
								else
									FreeObject(ref info);

							}
							catch (Exception E)
							{
								if (SBBase.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;

								FreeObject(ref info);
							}
						}
					}
					finally
					{
						FreeObject(ref list);
					}
					
				}
				finally
				{
					FreeObject(ref regex);
					FreeObject(ref filters);
					FreeObject(ref eval);
					SBUtils.__Global.ReleaseString(ref pattern);
					SBUtils.__Global.ReleaseString(ref expr);
				}
			}
			finally
			{
				if (pathvalid)
					try
					{
						Cwd(currDir);
					}
					catch (Exception E)
					{
						if (SBBase.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}

				SBUtils.__Global.ReleaseString(ref currDir);
				SBUtils.__Global.ReleaseString(ref cmd);
			}
		}


		/// <summary>
		/// The <b>ListDirectory</b> method is used to retrieve the list of objects in the specified directory.
		/// </summary>
		/// <param name="Path">
		/// The <b>Path</b> parameter specifies the name of directory that should be listed; the 
		/// current directory is listed when this parameter is set to an empty string.
		/// </param>
		/// <param name="Listing">
		/// The <b>Listing</b> parameter receives the list of file system objects (see <see cref="TElFTPFileInfo"></see>) in the
		/// specified directory.
		/// </param>
		/// <param name="Mask">
		/// The <b>Mask</b> parameter may contain the mask for files that will be listed. 
		/// Only files with name matching the mask are returned in the listing. If the mask is
		/// empty, all files are retrieved. It is possible to use expressions (strings starting
		/// with <b>'expr:'</b> substring) in masks also. More than one mask can be specified
		/// using '|' symbol as a delimiter.
		/// </param>
		/// <param name="CaseSensitive">
		/// The <b>CaseSensitive</b> parameter defines if the search using wildcards if case sensitive.
		/// It is possible that some clients do no implement this feature and just do case sensitive comparison.
		/// </param>
		/// <param name="IncludeFiles">
		/// If the <b>IncludeFiles</b> parameter is true, information about files will be returned in the listing.
		/// </param>
		/// <param name="IncludeDirectories">
		/// If the <b>IncludeDirectories</b> parameter is true, information about directories will be returned in the listing.
		/// </param>
		/// <param name="Recursive">
		/// Whether to list recursively.
		/// </param>
		/// <remarks>The <b>ListDirectory</b> method lists files and directories in the specified directory.</remarks>
		public void ListDirectory(String Path, SBArrayList Listing, String Mask, Boolean CaseSensitive, Boolean IncludeFiles, Boolean IncludeDirectories, bool Recursive)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "Path: " + Path);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "Mask: " + Mask);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "CaseSensitive: " + SBUtils.__Global.SBBoolToStr(CaseSensitive));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "IncludeFiles: " + SBUtils.__Global.SBBoolToStr(IncludeFiles));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "IncludeDirectories: " + SBUtils.__Global.SBBoolToStr(IncludeDirectories));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ListDirectory", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
			}

			string expr = "";
			String listDir = null;
			TElBuiltinExpressionEvaluator eval = null;
			string pattern = null;
			Regex regex = null;
			SBStringList.TElStringList filters = null;
			String currDir = "";
			String cmd = "";
			bool pathvalid = (Path != null) && (Path.Length > 0);
			if (pathvalid)
				currDir = GetCurrentDir();
			try
			{
				if (pathvalid)
					Cwd(Path);

				if(ExtMLSTSupported)
				{
					cmd = "MLSD";
				}
				else
				{
					cmd = "LIST";
				}
				
				if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
				{
					expr = SBStrUtils.__Global.StringSubstring(Mask, 5, Mask.Length - 5);
					eval = new TElBuiltinExpressionEvaluator();
					eval.Expression = expr;
				}
				else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
				{
					pattern = SBStrUtils.__Global.StringSubstring(Mask, 6, Mask.Length - 6);
					regex = new Regex(pattern);
				}
				else
				{
					pattern = SBStrUtils.__Global.EmptyString;
					var tokenizer = new SBStringList.TElStringTokenizer();
					try
					{
						tokenizer.Delimiters = new String(new char[] { '|' });
						tokenizer.SourceString = Mask;
						filters = tokenizer.GetAll();
					}
					finally
					{
						FreeObject(ref tokenizer);
					}
				}

				try
				{
					SBStringList.TElStringList list = new SBStringList.TElStringList();
					try
					{
						ExecuteCommandWithDataTransfer(cmd, __Global.ListAccCodes, __Global.TransAccCodes, false, list);
						for (int i = 0, to_ = list.Count - 1; i <= to_; i++)
						{
							TElFTPFileInfo info = null;
							try
							{
								info = new TElFTPFileInfo();

								if(ExtMLSTSupported)
									ParseMLSDEntry(list[i], info);
								else
									InternalParseFileListEntry(list[i], info);


								if (listDir == null)
									listDir = GetCurrentDir();
								info.Path = listDir;
								if (listDir != new String(new char[] { '/' }))
								{
									info.Path = info.Path + "/";
								}


								if (Recursive && info.FileType == SBFTPUtils.__Global.ftDirectory && info.Name != "." && info.Name != "..")
								{
									ListDirectory(info.Path + info.Name, Listing, Mask, CaseSensitive, IncludeFiles, IncludeDirectories, Recursive);
								}

								bool match;
								if ((((info.FileType == SBFTPUtils.__Global.ftFile) || (info.FileType == SBFTPUtils.__Global.ftLink)) && IncludeFiles) ||
									((info.FileType == SBFTPUtils.__Global.ftDirectory) && IncludeDirectories))
								{
									if (!String.IsNullOrEmpty(expr))
									{
										eval.Variables.Clear();
										eval.Variables.Add("CurrentTime", SBDateUtils.__Global.DateTimeUtcNow());
										eval.Variables.Add("FileName", info.Name);
										eval.Variables.Add("FileSize", info.Size);
										eval.Variables.Add("FileCTime", info.CreationDate);
										eval.Variables.Add("FileMTime", info.ModificationDate);
										match = (bool)eval.ResultValue;
									}
									else if (!String.IsNullOrEmpty(pattern))
									{
										match = regex.IsMatch(info.Name);
									}
									else
									{
										match = false;
										for (int k = 0, to1_ = filters.Count - 1; k <= to1_; k++)
										{
											if (SBStrUtils.__Global.FilenameMatchesMask(info.Name, filters[k], CaseSensitive))
											{
												match = true;
												break;
											}
										}
									}
								}
								else
									match = false;
								if (match)
									Listing.Add(info);
								else
									FreeObject(ref info);

							}
							catch (Exception E)
							{
								if (SBBase.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;

								FreeObject(ref info);
							}
						}
					}
					finally
					{
						FreeObject(ref list);
					}
					
				}
				finally
				{
					FreeObject(ref regex);
					FreeObject(ref filters);
					FreeObject(ref eval);
					SBUtils.__Global.ReleaseString(ref pattern);
					SBUtils.__Global.ReleaseString(ref expr);
				}
			}
			finally
			{
				if (pathvalid)
					try
					{
						Cwd(currDir);
					}
					catch (Exception E)
					{
						if (SBBase.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}

				SBUtils.__Global.ReleaseString(ref currDir);
				SBUtils.__Global.ReleaseString(ref cmd);
			}
		}
	}
}
