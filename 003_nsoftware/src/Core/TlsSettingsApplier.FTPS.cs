using System;

namespace Core
{
	// Moved unchanged out of the unbuilt TlsSettingsApplier.cs: the members that apply the TLS settings to the
	// FTPS client (Core.SecureFtpClient) and its SSL engine client (SBSSLClient.TElSSLClient, a declaration that holds
	// them). Named cipher suites and curves are looked up in the engine's name tables, which are empty (SBSSLConstants).
	public partial class TlsSettingsApplier
	{
		protected internal static void ApplyTLSCiphersuites(SBSSLClient.TElSSLClient Client, string Value)
		{
			// Each suite enabled by name gets a priority one lower than the previous, so the order
			// in the text becomes the preference order, starting at 10000 and counting down.
			int priority = 10000;
			// Commas and semicolons are both accepted as separators, so "a,b;c" yields three
			// items. Each item may start with '-' to disable or '+' to enable; with no sign it
			// enables.
			string item = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			if (items != null)
			{
				for (int index = 0; index < items.Length; index++)
				{
					item = items[index];
					bool enable = true;
					// An empty item would fail here, so this relies on the split dropping empty
					// entries.
					if (item[ValueUtilities.Zero()] == '-')
					{
						enable = false;
					}

					if ((item[ValueUtilities.Zero()] == '-') || (item[ValueUtilities.Zero()] == '+'))
					{
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}

					// "all" switches every suite index 0..241 but sets no priorities, so a later
					// named suite still gets ranked. A list like "-all;+X" leaves only X on.
					if (item == "all")
					{
						for (short suite = 0; suite <= 241; suite++)
						{
							Client[suite] = enable;
						}
					}

					// The name lookup still runs after "all"; it finds nothing unless a suite is
					// literally named "all". The match ignores case and stops at the first hit.
					for (short suite = 0; suite <= 241; suite++)
					{
						if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLCipherSuiteNames[suite], true))
						{
							Client[suite] = enable;
							if (enable)
							{
								Client.set_CipherSuitePriorities(suite, priority);
								priority--;
							}

							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same item syntax as the cipher suite list ("," or ";", optional '-' or '+'), but curves
		/// carry no priority.
		/// </summary>
		protected internal static void ApplyTLSECCurves(SBSSLClient.TElSSLClient Client, string Value)
		{
			string item = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			if (items != null)
			{
				for (int index = 0; index < items.Length; index++)
				{
					item = items[index];
					bool enable = true;
					if (item[ValueUtilities.Zero()] == '-')
					{
						enable = false;
					}

					if ((item[ValueUtilities.Zero()] == '-') || (item[ValueUtilities.Zero()] == '+'))
					{
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}

					if (item == "all")
					{
						// "all" covers only ids 1..30; the ids in the 512 and 4587 ranges below
						// must be named one by one.
						for (int curve = 1; curve <= 30; curve++)
						{
							Client.set_ECCurves(curve, enable);
						}
					}

					// The name tables are indexed from zero, so id N sits at N - 1 here, N - 512
					// and N - 4587 below. A name is looked up in all three ranges, so it is
					// applied once per range where it matches.
					for (int curve = 1; curve <= 30; curve++)
					{
						if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLEllipticCurvesNames[curve - 1], true))
						{
							Client.set_ECCurves(curve, enable);
							break;
						}
					}

					for (int curve = 512; curve <= 514; curve++)
					{
						if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLNamedGroupPQCNames[curve - 512], true))
						{
							Client.set_ECCurves(curve, enable);
							break;
						}
					}

					for (int curve = 4587; curve <= 4589; curve++)
					{
						if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLNamedGroupPQTNames[curve - 4587], true))
						{
							Client.set_ECCurves(curve, enable);
							break;
						}
					}
				}
			}
		}

		public static void ApplySettings(SBSSLClient.TElSSLClient Client, TlsSettingsData TLSSettings)
		{
			if (TLSSettings != null)
			{
				Client.Configure(TLSSettings.GetBaseConfigurationValue());
				Client.Versions = TLSSettings.GetVersionFlags();
				Client.UseExtendedMasterSecret = TLSSettings.UseExtendedMasterSecret;
				// On the plain client the option flags go to Options, which
				// ApplyServerNameExtension also changes; the extensions below therefore run after
				// this assignment, or bit 16 would be overwritten.
				Client.Options = TLSSettings.GetSslOptionFlags();
				Client.RenegotiationAttackPreventionMode = TLSSettings.GetRenegotiationAttackPreventionModeValue();
				Client.AutoValidateCertificates = TLSSettings.AutoValidateCertificates;
				ApplyTLSCiphersuites(Client, TLSSettings.CipherSuites);
				ApplyTLSECCurves(Client, TLSSettings.ECCurves);

				if (!string.IsNullOrEmpty(TLSSettings.Extensions))
				{
					ApplyTLSExtensions(Client, TLSSettings.Extensions);
				}
			}
		}

		public static void ApplySettings(SBSimpleFTPS.TElSimpleFTPSClient Client, TlsSettingsData TLSSettings)
		{
			// The TLS part goes to the inner SSL client; only session resumption is set on the
			// FTPS object.
			ApplySettings(Client.SSLClient, TLSSettings);
			if (TLSSettings != null)
			{
				Client.UseSSLSessionResumption = TLSSettings.UseSessionResumption;
			}
		}
	}
}
