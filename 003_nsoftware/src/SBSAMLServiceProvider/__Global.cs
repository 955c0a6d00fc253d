/*
 * Exposes the service provider's session stages as constants and converts each stage to a string
 * and back. SPSessionStageEnumToStr and SPSessionStageStrToEnum use the same names, so each of the
 * eleven stages survives a round trip. It also holds fixed message strings and a helper that takes
 * the path from a URL.
 */
namespace SBSAMLServiceProvider
{
	using SBUtils;
	using SBStrUtils;

	
	public class __Global
	{
		/// <summary>
		/// Each constant has the same value as the enum member it is named after.
		/// </summary>
		public const TSBSAMLSPStage spsStart = TSBSAMLSPStage.spsStart;
		public const TSBSAMLSPStage spsAuthnRequestPrepared = TSBSAMLSPStage.spsAuthnRequestPrepared;
		public const TSBSAMLSPStage spsResponseReceived = TSBSAMLSPStage.spsResponseReceived; 
		public const TSBSAMLSPStage spsResourceSupplied = TSBSAMLSPStage.spsResourceSupplied;
		public const TSBSAMLSPStage spsLogoutRequestPrepared = TSBSAMLSPStage.spsLogoutRequestPrepared; 
		public const TSBSAMLSPStage spsLogoutResponseReceived = TSBSAMLSPStage.spsLogoutResponseReceived;
		public const TSBSAMLSPStage spsLogoutRequestRecv = TSBSAMLSPStage.spsLogoutRequestRecv;
		public const TSBSAMLSPStage spsLogoutResponsePrepared = TSBSAMLSPStage.spsLogoutResponsePrepared;
		public const TSBSAMLSPStage spsArtifactResolveRecv = TSBSAMLSPStage.spsArtifactResolveRecv;
		public const TSBSAMLSPStage spsArtifactResponsePrepared = TSBSAMLSPStage.spsArtifactResponsePrepared;
		public const TSBSAMLSPStage spsFinish = TSBSAMLSPStage.spsFinish;

        public const string SServerName = "SecureBlackbox SAML SP";
        public const string SNoSessionManager = "SessionManager property is not assigned";
        public const string SNoArtifactStorage = "ArtifactStorage property is not assigned";
        public const string SWrongBinding = "Wrong binding type";
        public const string SInternalError = "Internal error";

        /// <summary>
        /// Each of the eleven stages maps to its name without the "sps" prefix. Any other value
        /// gives an empty string.
        /// </summary>
        public static string SPSessionStageEnumToStr(TSBSAMLSPStage Stage)
		{
			string result;
			switch (Stage)
			{
				case TSBSAMLSPStage.spsStart:
					result = "Start";
					break;
				case TSBSAMLSPStage.spsAuthnRequestPrepared:
					result = "AuthnRequestPrepared";
					break;
				case TSBSAMLSPStage.spsResponseReceived:
					result = "ResponseReceived";
					break;
				case TSBSAMLSPStage.spsResourceSupplied:
					result = "ResourceSupplied";
					break;
				case TSBSAMLSPStage.spsLogoutRequestPrepared:
					result = "LogoutRequestPrepared";
					break;
				case TSBSAMLSPStage.spsLogoutResponseReceived:
					result = "LogoutResponseReceived";
					break;
				case TSBSAMLSPStage.spsLogoutRequestRecv:
					result = "LogoutRequestRecv";
					break;
				case TSBSAMLSPStage.spsLogoutResponsePrepared:
					result = "LogoutResponsePrepared";
					break;
				case TSBSAMLSPStage.spsArtifactResolveRecv:
					result = "ArtifactResolveRecv";
					break;
				case TSBSAMLSPStage.spsArtifactResponsePrepared:
					result = "ArtifactResponsePrepared";
					break;
				case TSBSAMLSPStage.spsFinish:
					result = "Finish";
					break;
				default:
					result = "";
					break;
			}
			return result;
		}


		/// <summary>
		/// Matching ignores case, so "start" gives spsStart. Every string that is not recognised,
		/// including "Finish", an empty string and the empty result for an unknown stage, falls
		/// through to spsFinish.
		/// </summary>
		public static TSBSAMLSPStage SPSessionStageStrToEnum(string S)
		{
			TSBSAMLSPStage result;

			if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "Start"))
			{
				result = TSBSAMLSPStage.spsStart;
			}
			else
			{
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "AuthnRequestPrepared"))
				{
					result = TSBSAMLSPStage.spsAuthnRequestPrepared;
				}
				else
				{
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ResponseReceived"))
					{
						result = TSBSAMLSPStage.spsResponseReceived;
					}
					else
					{
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ResourceSupplied"))
						{
							result = TSBSAMLSPStage.spsResourceSupplied;
						}
						else
						{
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutRequestPrepared"))
							{
								result = TSBSAMLSPStage.spsLogoutRequestPrepared;
							}
							else
							{
								if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutResponseReceived"))
								{
									result = TSBSAMLSPStage.spsLogoutResponseReceived;
								}
								else
								{
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutRequestRecv"))
									{
										result = TSBSAMLSPStage.spsLogoutRequestRecv;
									}
									else
									{
										if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutResponsePrepared"))
										{
											result = TSBSAMLSPStage.spsLogoutResponsePrepared;
										}
										else
										{
											if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ArtifactResolveRecv"))
											{
												result = TSBSAMLSPStage.spsArtifactResolveRecv;
											}
											else
											{
												if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ArtifactResponsePrepared"))
												{
													result = TSBSAMLSPStage.spsArtifactResponsePrepared;
												}
												else
												{
													result = TSBSAMLSPStage.spsFinish;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns only the path part of a URL, so that later steps can compare paths without the
		/// host.
		/// </summary>
		internal static string URLExtractPath(string URL)
		{
			string Protocol = null;
			string Username = null;
			string Password = null;
			string Host = null;
			string Path = null;
			string Anchor = null;
			string Parameters = null;
			ushort Port = 0;
			string result;

			// A value that already starts with '/' counts as a path and is returned unchanged:
			// "/acs" gives "/acs". A null or empty URL goes to ParseURL.
			if (URL != null && URL.Length > 0 && URL[0] == '/')
			{
				result = URL;
			}
			else
			{
				SBStrUtils.__Global.ParseURL(URL, true, ref Protocol, ref Username, ref Password, ref Host, ref Port, ref Path, ref Anchor, ref Parameters);
				// Only the Path output is kept. The protocol, credentials, host, port, anchor and
				// parameters are discarded.
				result = Path;
			}

			// result already refers to the path string, so releasing the local Path variable below
			// does not change what is returned.
			SBUtils.__Global.ReleaseString(ref Protocol);
			SBUtils.__Global.ReleaseString(ref Username);
			SBUtils.__Global.ReleaseString(ref Password);
			SBUtils.__Global.ReleaseString(ref Host);
			SBUtils.__Global.ReleaseString(ref Path);
			SBUtils.__Global.ReleaseString(ref Anchor);
			SBUtils.__Global.ReleaseString(ref Parameters);
			return result;
		}
	}

}
