/*
 * Converts between a semicolon-separated text list of TLS extension settings and the extension
 * state of a TLS client object. ApplyTLSExtensions parses entries such as +mfl(1024) or
 * -srvname(host), each starting with +, - or *, whose effect differs per extension. It writes each
 * entry onto the client and hands server-name entries to ApplyServerNameExtension, which uses
 * FindServerNameIndex for a case-insensitive lookup in the client's server-name list.
 * EncodeTLSExtensions and EncodeTLSPeerExtensions go the other way, rendering the client's own
 * settings and the peer's extensions as name(parameter) entries without a mode prefix.
 */
using System;

namespace Core
{
	public partial class TlsSettingsApplier
	{
		/// <summary>
		/// Bundles the client and the server name so that FindServerNameIndex can receive both
		/// through one by-reference argument; neither method in this file changes the fields after
		/// they are set.
		/// </summary>
		internal struct ServerNameContext
		{
			public SBSSLClient.TElSSLClient Client;
			public string ServerName;
		}

		// ApplyTLSCiphersuites and ApplyTLSECCurves moved unchanged to TlsSettingsApplier.FTPS.cs.

		protected internal static void ApplyServerNameExtension(SBSSLClient.TElSSLClient Client, int Cmd, string Data)
		{
			// Cmd is the mode from ApplyTLSExtensions: 0 for '*', 1 for '+', -1 for '-'. For
			// example, with the list ["a.com"], "+srvname(A.COM)" adds nothing because the lookup
			// ignores case, "*srvname(b.com)" leaves ["b.com"], and "-srvname(a.com)" empties the
			// list.
			ServerNameContext context = new ServerNameContext();
			int index;

			context.Client = Client;
			context.ServerName = Data;
			// An empty name means no specific host, so the list is emptied. Bit 16 of Options is
			// then set for '+' and '*' and cleared for '-'; -17 is every bit except 16.
			if (ValueUtilities.IsNullOrEmptyString(context.ServerName))
			{
				context.Client.Extensions.ServerName.Clear();
				if ((Cmd == 0) || (Cmd == 1))
				{
					context.Client.Options = (short) (context.Client.Options | 16);
				}
				else
				{
					context.Client.Options = (short) (context.Client.Options & -17);
				}
			}
			else
			{
				// A concrete name always clears bit 16 and turns the extension on, even when the
				// name is about to be removed.
				context.Client.Options = (short) (context.Client.Options & -17);
				context.Client.Extensions.ServerName.Enabled = true;
				if (Cmd == 0)
				{
					// '*' replaces the whole list, so it is cleared before the add below.
					context.Client.Extensions.ServerName.Clear();
				}

				if ((Cmd == 0) || (Cmd == 1))
				{
					// Adding only when the name is absent keeps the list free of case-insensitive
					// duplicates.
					index = FindServerNameIndex(ref context);
					if (index < 0)
					{
						index = context.Client.Extensions.ServerName.Add();
						context.Client.Extensions.ServerName.GetName(index).Name = context.ServerName;
					}
				}
				else
				{
					// Only the first match is removed; the duplicate check above means there is
					// normally at most one.
					index = FindServerNameIndex(ref context);
					if (index >= 0)
					{
						context.Client.Extensions.ServerName.Remove(index);
					}
				}
			}
		}

		// ApplySettings(TElCustomSimpleSSLClient, ...) moved unchanged to TlsSettingsApplier.Client.cs.

		// ApplySettings(TElSSLClient, ...) and ApplySettings(TElSimpleFTPSClient, ...) moved unchanged to TlsSettingsApplier.FTPS.cs.

		// ApplySocketSettings(TElBaseSocketClient, ...) moved unchanged to TlsSettingsApplier.Client.cs.

		// ApplySocketSettings(TElSocket, ...) moved unchanged to TlsSettingsApplier.Engine.Declarations.cs.

		public static void ApplyTLSExtensions(SBSSLClient.TElSSLClient Client, string Extensions)
		{
			// A null or empty string leaves the client unchanged.
			if (string.IsNullOrEmpty(Extensions))
			{
				return;
			}

			string name, parameter;
			string[] items = SBStrUtils.__Global.StringSplit(Extensions, ';', true);
			string[] parts;
			byte[] bytes;
			int index, partIndex, position, profile;
			// The mode is reset from each item's first character, so it never carries over from a
			// previous item.
			int mode = 0;
			if (items != null)
			{
				for (index = 0; index < items.Length; index++)
				{
					name = items[index];
					// Items that don't start with '-', '+' or '*' are skipped silently.
					if (name[ValueUtilities.Zero()] == '-')
					{
						mode = -1;
					}
					else if (name[ValueUtilities.Zero()] == '+')
					{
						mode = 1;
					}
					else if (name[ValueUtilities.Zero()] == '*')
					{
						mode = 0;
					}
					else
					{
						continue;
					}

					// Drops the mode character. The text from the first '(' on becomes the
					// parameter, with one leading '(' and one trailing ')' stripped. For example,
					// "mfl(1024)" gives name "mfl" and parameter "1024", while an unclosed
					// "mfl(1024" gives the same result.
					name = SBStrUtils.__Global.StringSubstring(name, 1);
					position = SBStrUtils.__Global.StringIndexOf(name, '(');
					if (position >= 0)
					{
						parameter = SBStrUtils.__Global.StringSubstring(name, position);
						if (SBStrUtils.__Global.StringStartsWith(parameter, new string('(', 1)))
						{
							parameter = SBStrUtils.__Global.StringSubstring(parameter, 1);
						}

						if (SBStrUtils.__Global.StringEndsWith(parameter, new string(')', 1)))
						{
							parameter = SBStrUtils.__Global.StringSubstring(parameter, 0, parameter.Length - 1);
						}

						name = SBStrUtils.__Global.StringSubstring(name, 0, position);
					}
					else
					{
						parameter = "";
					}

					// Only the name is lowercased, so keyword matching inside the parameter
					// depends on how the parameter is written.
					name = SBStrUtils.__Global.StringToLower(name);
					if (SBStrUtils.__Global.StringEquals(name, "mfl"))
					{
						// '*' leaves Enabled as it is. The length is still applied for every mode,
						// including '-', and an unlisted value such as "8192" leaves MaxLength
						// unchanged.
						if (mode == 1)
						{
							Client.Extensions.MaxFragmentLength.Enabled = true;
						}
						else if (mode == -1)
						{
							Client.Extensions.MaxFragmentLength.Enabled = false;
						}

						if (!string.IsNullOrEmpty(parameter))
						{
							if (SBStrUtils.__Global.StringEquals(parameter, "512"))
							{
								Client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl512;
							}
							else if (SBStrUtils.__Global.StringEquals(parameter, "1024"))
							{
								Client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl1024;
							}
							else if (SBStrUtils.__Global.StringEquals(parameter, "2048"))
							{
								Client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl2048;
							}
							else if (SBStrUtils.__Global.StringEquals(parameter, "4096"))
							{
								Client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl4096;
							}
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "srvname"))
					{
						ApplyServerNameExtension(Client, mode, parameter);
					}
					else if (SBStrUtils.__Global.StringEquals(name, "stateless"))
					{
						// This entry, ems and certstatus only switch a flag; '*' does nothing for
						// them.
						if (mode == 1)
						{
							Client.Extensions.StatelessTLS = true;
						}
						else if (mode == -1)
						{
							Client.Extensions.StatelessTLS = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "ems"))
					{
						if (mode == 1)
						{
							Client.UseExtendedMasterSecret = true;
						}
						else if (mode == -1)
						{
							Client.UseExtendedMasterSecret = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "pskmodes"))
					{
						// '+' and '*' both enable the extension. A parameter resets both flags and
						// then sets each one whose keyword appears anywhere in it, so
						// "pskonly:pskwithdhe" sets both and "pskwithdhe" sets only the DHE flag.
						if ((mode == 1) || (mode == 0))
						{
							Client.Extensions.PSKExchangeModes.Enabled = true;
							if (!string.IsNullOrEmpty(parameter))
							{
								Client.Extensions.PSKExchangeModes.PSKOnly = false;
								Client.Extensions.PSKExchangeModes.PSKWithDHE = false;
								if (SBStrUtils.__Global.StringIndexOf(parameter, "pskonly") >= 0)
								{
									Client.Extensions.PSKExchangeModes.PSKOnly = true;
								}

								if (SBStrUtils.__Global.StringIndexOf(parameter, "pskwithdhe") >= 0)
								{
									Client.Extensions.PSKExchangeModes.PSKWithDHE = true;
								}
							}
						}
						else if (mode == -1)
						{
							Client.Extensions.PSKExchangeModes.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "srtp"))
					{
						if (mode == 1)
						{
							// The parameter is a list of profiles followed by the MKI as its last
							// part. At least two parts are needed; otherwise the method returns,
							// and the items after this one are not applied.
							parts = SBStrUtils.__Global.StringSplit(parameter, ':', false);
							if ((parts != null ? parts.Length : 0) < 2)
							{
								return;
							}

							Client.Extensions.UseSRTP.Clear();
							// The last part is excluded here because it is the MKI. Each profile
							// is matched by name against IDs 1, 2, 5 and 6, or else read as an
							// integer. For example, "<name of 1>:7:abc" adds profiles 1 and 7 with
							// MKI "abc", and text that is neither becomes -1 and is skipped.
							for (partIndex = 0; partIndex < parts.Length - 1; partIndex++)
							{
								if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[partIndex], SBSSLCommon.__Global.GetSRTPProfileNameByID(1)) == 0)
								{
									profile = 1;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[partIndex], SBSSLCommon.__Global.GetSRTPProfileNameByID(2)) == 0)
								{
									profile = 2;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[partIndex], SBSSLCommon.__Global.GetSRTPProfileNameByID(5)) == 0)
								{
									profile = 5;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[partIndex], SBSSLCommon.__Global.GetSRTPProfileNameByID(6)) == 0)
								{
									profile = 6;
								}
								else
								{
									profile = SBStrUtils.__Global.StrToIntDef(parts[partIndex], -1);
								}

								if (profile != -1)
								{
									Client.Extensions.UseSRTP.AddProfile(profile);
								}
							}

							Client.Extensions.UseSRTP.SrtpMKI = ValueUtilities.StringToBytes(parts[parts.Length - 1]);
							Client.Extensions.UseSRTP.Enabled = true;
						}
						else
						{
							// Both '-' and '*' disable SRTP here; only '+' configures it.
							Client.Extensions.UseSRTP.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "appproto"))
					{
						if (mode == 1)
						{
							// Each ':'-separated part is stored as its UTF-8 bytes in the order
							// given; a '+' entry replaces the previous list.
							parts = SBStrUtils.__Global.StringSplit(parameter, ':', false);
							if ((parts != null ? parts.Length : 0) < 1)
							{
								// Returning here also skips the remaining items in the string.
								return;
							}

							Client.Extensions.AppLayerProtocolNegotiation.Clear();
							for (partIndex = 0; partIndex < parts.Length; partIndex++)
							{
								Client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Add(SBStrUtils.__Global.StrToUTF8(parts[partIndex]));
							}

							Client.Extensions.AppLayerProtocolNegotiation.Enabled = true;
						}
						else
						{
							Client.Extensions.AppLayerProtocolNegotiation.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "certstatus"))
					{
						if (mode == 1)
						{
							Client.Extensions.CertificateStatus.Enabled = true;
						}
						else if (mode == -1)
						{
							Client.Extensions.CertificateStatus.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "cas"))
					{
						if (mode == 1)
						{
							Client.Extensions.CertificateAuthorities.Enabled = true;
							// Without a parameter, '+' only enables the extension and keeps any
							// existing authorities.
							if (!string.IsNullOrEmpty(parameter))
							{
								Client.Extensions.CertificateAuthorities.Clear();
								parts = SBStrUtils.__Global.StringSplit(parameter, '|', false);
								if (parts != null)
								{
									for (partIndex = 0; partIndex < parts.Length; partIndex++)
									{
										bytes = SBStrUtils.__Global.StrToUTF8(parts[partIndex]);
										// A part made only of hex characters is decoded, and the
										// decoded bytes are read as UTF-8 text for the DN. If that
										// conversion throws, the hex text itself is parsed as the
										// DN.
										if (SBEncoding.__Global.IsBase16Sequence(bytes, 0, bytes != null ? bytes.Length : 0))
										{
											bytes = SBEncoding.__Global.Base16DecodeString(parts[partIndex]);
											try
											{
												parts[partIndex] = SBStrUtils.__Global.UTF8ToStr(bytes);
											}
											catch (Exception)
											{
											}
										}

										// The slot is added before parsing so the DN can be loaded
										// into it. A DN that fails to parse removes its slot, so
										// bad entries are dropped without stopping the loop.
										position = Client.Extensions.CertificateAuthorities.Add();
										try
										{
											Client.Extensions.CertificateAuthorities[position].LoadFromDNString(parts[partIndex], true);
										}
										catch (Exception)
										{
											Client.Extensions.CertificateAuthorities.Remove(position);
										}
									}
								}
							}
						}
						else if (mode == -1)
						{
							Client.Extensions.CertificateAuthorities.Enabled = false;
						}
					}
				}
			}
		}

		public static string EncodeTLSExtensions(SBSSLClient.TElSSLClient Client)
		{
			// The variable is shared by all sections and is reset by each section that uses it. It
			// starts as null so the server-name section can detect its first name.
			string value = null;
			int index;
			string result = "";
			// Sections are written in a fixed order, each ending in ';'. The final semicolon is
			// removed at the end, so enabled mfl(1024) and ems alone encode as "mfl(1024);ems".
			if (Client.Extensions.MaxFragmentLength.Enabled)
			{
				switch (Client.Extensions.MaxFragmentLength.MaxLength)
				{
					case SBSSLCommon.TSBSSLFragmentLength.fl512:
						result += "mfl(512);";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl1024:
						result += "mfl(1024);";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl2048:
						result += "mfl(2048);";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl4096:
						result += "mfl(4096);";
						break;
					default:
						result += "mfl(UNK);";
						break;
				}
			}

			if (Client.Extensions.ServerName.Enabled)
			{
				// Names are joined with single spaces. An enabled but empty list leaves value
				// null, which string.Concat writes as nothing, giving "srvname()".
				for (index = 0; index < Client.Extensions.ServerName.Count; index++)
				{
					if (ValueUtilities.IsNullOrEmptyString(value))
					{
						value = Client.Extensions.ServerName.GetName(index).Name;
					}
					else
					{
						value = string.Concat(value, " ", Client.Extensions.ServerName.GetName(index).Name);
					}
				}

				result = string.Concat(new string[]{result, "srvname(", value, ");"});
			}

			if (Client.Extensions.StatelessTLS)
			{
				result += "stateless;";
			}

			// This reads Extensions.ExtendedMasterSecret.Enabled, while the ems entry in
			// ApplyTLSExtensions sets Client.UseExtendedMasterSecret.
			if (Client.Extensions.ExtendedMasterSecret.Enabled)
			{
				result += "ems;";
			}

			if (Client.Extensions.PSKExchangeModes.Enabled)
			{
				value = "";
				// Keywords are joined with ':', so both flags give "pskmodes(pskonly:pskwithdhe)"
				// and neither gives "pskmodes()".
				if (Client.Extensions.PSKExchangeModes.PSKOnly)
				{
					value += "pskonly";
				}

				if (Client.Extensions.PSKExchangeModes.PSKWithDHE)
				{
					if (!string.IsNullOrEmpty(value))
					{
						value += ":";
					}

					value += "pskwithdhe";
				}

				result = string.Concat(new string[]{result, "pskmodes(", value, ");"});
			}

			if (Client.Extensions.UseSRTP.Enabled)
			{
				value = "";
				int[] profiles = Client.Extensions.UseSRTP.SrtpProtectionProfiles;
				int profileCount = profiles != null ? profiles.Length : 0;
				// Every profile name is followed by ':', and the MKI comes last, matching the
				// parsing rule that the final part is the MKI. Profiles 1 and 2 with no MKI give
				// "srtp(name1:name2:)".
				for (index = 0; index < profileCount; index++)
				{
					value = string.Concat(value, SBSSLCommon.__Global.GetSRTPProfileNameByID(Client.Extensions.UseSRTP.SrtpProtectionProfiles[index]), ":");
				}

				byte[] mki = Client.Extensions.UseSRTP.SrtpMKI;
				if ((mki != null ? mki.Length : 0) > 0)
				{
					value = string.Concat(value, ValueUtilities.BytesToString(mki, 0, mki.Length));
				}

				result = string.Concat(new string[]{result, "srtp(", value, ");"});
			}

			if (Client.Extensions.AppLayerProtocolNegotiation.Enabled)
			{
				value = "";
				for (index = 0; index < Client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Count; index++)
				{
					try
					{
						// A protocol that fails UTF-8 decoding adds no text but still gets its ':'
						// separator, so the positions of the other entries are kept.
						value += SBStrUtils.__Global.UTF8ToStr(Client.Extensions.AppLayerProtocolNegotiation.ProtocolList[index]);
					}
					catch (Exception)
					{
					}

					if (index != Client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Count - 1)
					{
						value += ":";
					}
				}

				result = string.Concat(new string[]{result, "appproto(", value, ");"});
			}

			if (Client.Extensions.CertificateStatus.Enabled)
			{
				result += "certstatus;";
			}

			if (Client.Extensions.CertificateAuthorities.Enabled)
			{
				value = ValueUtilities.Empty();
				// Authorities are written as DN strings joined with '|', the same separator
				// ApplyTLSExtensions splits on.
				for (index = 0; index < Client.Extensions.CertificateAuthorities.Count; index++)
				{
					value += Client.Extensions.CertificateAuthorities[index].SaveToDNString();
					if (index != Client.Extensions.CertificateAuthorities.Count - 1)
					{
						value += "|";
					}
				}

				result = string.Concat(new string[]{result, "cas(", value, ");"});
			}

			// Removes the final ';'. When nothing is enabled, an empty string is returned.
			if (!string.IsNullOrEmpty(result))
			{
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
			}

			return result;
		}

		public static string EncodeTLSPeerExtensions(SBSSLClient.TElSSLClient Client)
		{
			string value = null;
			int index;
			string result = "";
			// The peer's extensions are mostly encoded as bare flags; only mfl, cas and certstatus
			// carry parameters. The names and order differ from EncodeTLSExtensions, and several
			// of these names have no handler in ApplyTLSExtensions.
			if (Client.PeerExtensions.ECPoints.Enabled)
			{
				result += "ecpoints;";
			}

			if (Client.PeerExtensions.RenegotiationInfo.Enabled)
			{
				result += "reninfo;";
			}

			if (Client.PeerExtensions.MaxFragmentLength.Enabled)
			{
				// A length outside the four known values is written as "mfl(UNK)".
				switch (Client.PeerExtensions.MaxFragmentLength.MaxLength)
				{
					case SBSSLCommon.TSBSSLFragmentLength.fl512:
						value = "512";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl1024:
						value = "1024";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl2048:
						value = "2048";
						break;
					case SBSSLCommon.TSBSSLFragmentLength.fl4096:
						value = "4096";
						break;
					default:
						value = "UNK";
						break;
				}

				result = string.Concat(new string[]{result, "mfl(", value, ");"});
			}

			if (Client.PeerExtensions.StrictCertRequest)
			{
				result += "strictcert;";
			}

			if (Client.PeerExtensions.PreSharedKey.Enabled)
			{
				result += "psk;";
			}

			if (Client.PeerExtensions.KeyShare.Enabled)
			{
				result += "keyshare;";
			}

			if (Client.PeerExtensions.CertificateAuthorities.Enabled)
			{
				value = "";
				for (index = 0; index < Client.PeerExtensions.CertificateAuthorities.Count; index++)
				{
					value += Client.PeerExtensions.CertificateAuthorities[index].SaveToDNString();
					if (index != Client.PeerExtensions.CertificateAuthorities.Count - 1)
					{
						value += "|";
					}
				}

				result = string.Concat(new string[]{result, "cas(", value, ");"});
			}

			if (Client.PeerExtensions.CertificateStatus.Enabled)
			{
				value = "";
				// Each OCSP response is converted to text by BinaryToString, and the responses are
				// joined with ':'.
				for (index = 0; index < Client.PeerExtensions.CertificateStatus.OCSPResponseCount; index++)
				{
					value += SBBufferUtils.__Global.BinaryToString(Client.PeerExtensions.CertificateStatus.get_OCSPResponses(index));
					if (index != Client.PeerExtensions.CertificateStatus.OCSPResponseCount - 1)
					{
						value += ":";
					}
				}

				result = string.Concat(new string[]{result, "certstatus(", value, ");"});
			}

			if (Client.PeerExtensions.TruncatedHMAC.Enabled)
			{
				result += "trunchmac;";
			}

			if (Client.PeerExtensions.ECCurves.Enabled)
			{
				result += "eccurves;";
			}

			if (Client.PeerExtensions.StatelessTLS)
			{
				result += "stateless;";
			}

			if (Client.PeerExtensions.CertHashTypes.Enabled)
			{
				result += "hashtypes;";
			}

			if (Client.PeerExtensions.Heartbeat.Enabled)
			{
				result += "heartbeat;";
			}

			if (Client.PeerExtensions.SignatureAlgorithms.Enabled)
			{
				result += "sigalgs;";
			}

			if (Client.PeerExtensions.SRP.Enabled)
			{
				result += "srp;";
			}

			if (Client.PeerExtensions.ExtendedMasterSecret.Enabled)
			{
				result += "ems;";
			}

			if (Client.PeerExtensions.SupportedVersions.Enabled)
			{
				result += "versions;";
			}

			if (Client.PeerExtensions.Cookie.Enabled)
			{
				result += "cookie;";
			}

			if (Client.PeerExtensions.AppLayerProtocolNegotiation.Enabled)
			{
				result += "appproto;";
			}

			if (Client.PeerExtensions.OIDFilters.Enabled)
			{
				result += "oidfilters;";
			}

			// The final separator is dropped in the same way as in EncodeTLSExtensions.
			if (!string.IsNullOrEmpty(result))
			{
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
			}

			return result;
		}

		// FindCipherSuiteIndex moved unchanged to Core/TlsSettingsApplier.Server.cs.

		// GetCipherSuiteName moved unchanged to Core/TlsSettingsApplier.Server.cs.

		internal static int FindServerNameIndex(ref ServerNameContext context)
		{
			string name;
			// Linear scan comparing names without regard to case. It returns the index of the
			// first match, or -1 if the list is empty or has no match.
			for (int index = 0; index < context.Client.Extensions.ServerName.Count; index++)
			{
				name = context.Client.Extensions.ServerName.GetName(index).Name;
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, context.ServerName))
				{
					return index;
				}
			}

			return -1;
		}
	}
}
