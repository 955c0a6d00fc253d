// Moved unchanged from SshSettings.cs: the members that apply the settings to an SSH client or server object
// (TElSSHClass algorithm lists, Configure, SBSSHClient); they need the SSH client unit, which is not built.
using System;
using SBSSHCommon;

namespace Core
{
    public partial class SshSettings
    {
        /// <summary>
        /// The list may use commas or semicolons. An entry of the form "-name" disables that
        /// algorithm, while "name" or "+name" enables it and gives it the next lower priority.
        /// Example: "a;b" gives a priority 10000 and b priority 9999.
        /// </summary>
        public void ChangePublicKeyAlgorithms(SBSSHCommon.TElSSHClass Obj, string Value)
        {
            int i; Int32 Priority = 10000; short j; string[] s1; string s;
            s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
            s1 = SBStrUtils.__Global.StringSplit(s, ';', true);
            // A null split result means no changes are made, and the settings from Configure stay
            // as they were.
            if (s1 != null)
            {
                for (i = 0; i < s1.Length; i++)
                {
                    s = ValueUtilities.TrimOrEmpty(s1[i]);
                    bool v = true;
                    // Element 0 of each entry is read without a length check, so every entry is
                    // expected to be non-empty after trimming.
                    if (s[ValueUtilities.Zero()] == '-') v = false;
                    if ((s[ValueUtilities.Zero()] == '-') || (s[ValueUtilities.Zero()] == '+')) s = SBStrUtils.__Global.StringRemove(s, 0, 1);
                    // "all" turns every index from 0 to 60 on or off together, and is then
                    // compared against the names, which normally finds no match.
                    if (s == "all")
                        for (j = 0; j <= 60; j++)
                            Obj.set_PublicKeyAlgorithms(j, v);
                    for (j = 0; j <= 60; j++)
                    {
                        // Names are compared case-insensitively, and an entry that matches no name
                        // is skipped silently.
                        if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2PublicStrings[j], true))
                        {
                            Obj.set_PublicKeyAlgorithms(j, v);
                            if (v)
                            {
                                // Only enabled entries use up a priority, so disabled entries
                                // leave no gaps in the descending order.
                                Obj.set_PublicKeyAlgorithmPriorities(j, Priority);
                                Priority -= 1;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same syntax as the public key list, covering key exchange indexes 0 to 31.
        /// </summary>
        public void ChangeKexAlgorithms(SBSSHCommon.TElSSHClass Obj, string Value)
        {
            int i; Int32 Priority = 10000; short j; string[] s1; string s;
            s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
            s1 = SBStrUtils.__Global.StringSplit(s, ';', true);
            if (s1 != null)
            {
                for (i = 0; i < s1.Length; i++)
                {
                    s = ValueUtilities.TrimOrEmpty(s1[i]);
                    bool v = true;
                    if (s[ValueUtilities.Zero()] == '-') v = false;
                    if ((s[ValueUtilities.Zero()] == '-') || (s[ValueUtilities.Zero()] == '+')) s = SBStrUtils.__Global.StringRemove(s, 0, 1);
                    if (s == "all")
                        for (j = 0; j <= 31; j++)
                            Obj.set_KexAlgorithms(j, v);
                    for (j = 0; j <= 31; j++)
                    {
                        if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2KexStrings[j], true))
                        {
                            Obj.set_KexAlgorithms(j, v);
                            if (v)
                            {
                                Obj.set_KexAlgorithmPriorities(j, Priority);
                                Priority -= 1;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same syntax, covering cipher indexes 0 to 36. The enabled flag is set through the
        /// object's indexer, not through a named setter.
        /// </summary>
        public void ChangeEncryptionAlgorithms(SBSSHCommon.TElSSHClass Obj, string Value)
        {
            int i; Int32 Priority = 10000; short j; string[] s1; string s;
            s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
            s1 = SBStrUtils.__Global.StringSplit(s, ';', true);
            if (s1 != null)
            {
                for (i = 0; i < s1.Length; i++)
                {
                    s = ValueUtilities.TrimOrEmpty(s1[i]);
                    bool v = true;
                    if (s[ValueUtilities.Zero()] == '-') v = false;
                    if ((s[ValueUtilities.Zero()] == '-') || (s[ValueUtilities.Zero()] == '+')) s = SBStrUtils.__Global.StringRemove(s, 0, 1);
                    if (s == "all")
                    {
                        for (j = 0; j <= 36; j++)
                            Obj[j] = v;
                    }
                    for (j = 0; j <= 36; j++)
                    {
                        if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2CipherStrings[j], true))
                        {
                            Obj[j] = v;
                            if (v)
                            {
                                Obj.set_EncryptionAlgorithmPriorities(j, Priority);
                                Priority -= 1;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same syntax, covering MAC indexes 0 to 20.
        /// </summary>
        public void ChangeMacAlgorithms(SBSSHCommon.TElSSHClass Obj, string Value)
        {
            int i; Int32 Priority = 10000; short j; string[] s1; string s;
            s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
            s1 = SBStrUtils.__Global.StringSplit(s, ';', true);
            if (s1 != null)
            {
                for (i = 0; i < s1.Length; i++)
                {
                    s = ValueUtilities.TrimOrEmpty(s1[i]);
                    bool v = true;
                    if (s[ValueUtilities.Zero()] == '-') v = false;
                    if ((s[ValueUtilities.Zero()] == '-') || (s[ValueUtilities.Zero()] == '+')) s = SBStrUtils.__Global.StringRemove(s, 0, 1);
                    if (s == "all")
                        for (j = 0; j <= 20; j++)
                            Obj.set_MacAlgorithms(j, v);
                    for (j = 0; j <= 20; j++)
                    {
                        if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2MacStrings[j], true))
                        {
                            Obj.set_MacAlgorithms(j, v);
                            if (v)
                            {
                                Obj.set_MacAlgorithmPriorities(j, Priority);
                                Priority -= 1;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same syntax, covering compression indexes 0 to 2.
        /// </summary>
        public void ChangeCompressionAlgorithms(SBSSHCommon.TElSSHClass Obj, string Value)
        {
            int i; Int32 Priority = 10000; short j; string[] s1; string s;
            s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
            s1 = SBStrUtils.__Global.StringSplit(s, ';', true);
            if (s1 != null)
            {
                for (i = 0; i < s1.Length; i++)
                {
                    s = ValueUtilities.TrimOrEmpty(s1[i]);
                    bool v = true;
                    if (s[ValueUtilities.Zero()] == '-') v = false;
                    if ((s[ValueUtilities.Zero()] == '-') || (s[ValueUtilities.Zero()] == '+')) s = SBStrUtils.__Global.StringRemove(s, 0, 1);
                    if (s == "all")
                        for (j = 0; j <= 2; j++)
                            Obj.set_CompressionAlgorithms(j, v);
                    for (j = 0; j <= 2; j++)
                    {
                        if (SBStrUtils.__Global.StringEquals(s, SBSSHConstants.__Global.SSH2CompStrings[j], true))
                        {
                            Obj.set_CompressionAlgorithms(j, v);
                            if (v)
                            {
                                Obj.set_CompressionAlgorithmPriorities(j, Priority);
                                Priority -= 1;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Configure must run first because it resets the object to the base preset, and the
        /// algorithm lists then adjust that preset. Running the steps in the other order would let
        /// the preset overwrite the edits.
        /// </summary>
        public void Apply(SBSSHCommon.TElSSHClass Obj) // Apply.
        {
            SshSettings ASettings = this;
            Obj.Configure(ASettings.GetBaseConfigurationValue());
            ASettings.ChangePublicKeyAlgorithms(Obj, PublicKeyAlgorithmsText);
            ASettings.ChangeKexAlgorithms(Obj, KexAlgorithmsText);
            ASettings.ChangeEncryptionAlgorithms(Obj, EncryptionAlgorithmsText);
            ASettings.ChangeMacAlgorithms(Obj, MacAlgorithmsText);
            ASettings.ChangeCompressionAlgorithms(Obj, CompressionAlgorithmsText);
            // An empty software name here keeps the object's own name, and falls back to
            // "SecureBlackbox" only when that name is also empty.
            if (!ValueUtilities.IsNullOrEmptyString(SoftwareNameValue))
                Obj.SoftwareName = SoftwareNameValue;
            else
            {
                if (ValueUtilities.IsNullOrEmptyString(Obj.SoftwareName))
                    Obj.SoftwareName = "SecureBlackbox";
            }
            Obj.ForceCompression = ForceCompressionFlag;
            Obj.CompressionLevel = CompressionLevelValue;
            Obj.ObfuscateHandshake = ObfuscateHandshakeFlag;
            Obj.ObfuscationPassword = ObfuscationPasswordValue;
            // Window, packet and password-change options reach the client, but only the window
            // sizes and strict key exchange mode reach the server.
            if (Obj is SBSSHClient.TElSSHClient)
            {
                ((SBSSHClient.TElSSHClient)(Obj as SBSSHClient.TElSSHClient)).AutoAdjustCiphers = AutoAdjustCiphersFlag;
                ((SBSSHClient.TElSSHClient)(Obj as SBSSHClient.TElSSHClient)).DefaultWindowSize = (int)DefaultWindowSizeValue;
                ((SBSSHClient.TElSSHClient)(Obj as SBSSHClient.TElSSHClient)).MinWindowSize = (int)MinWindowSizeValue;
                ((SBSSHClient.TElSSHClient)(Obj as SBSSHClient.TElSSHClient)).MaxSSHPacketSize = (int)MaxPacketSizeValue;
                ((SBSSHClient.TElSSHClient)(Obj as SBSSHClient.TElSSHClient)).RequestPasswordChange = RequestPasswordChangeFlag;
            }
            if (Obj is SBSSHServer.TElSSHServer)
            {
                ((SBSSHServer.TElSSHServer)(Obj as SBSSHServer.TElSSHServer)).DefaultWindowSize = (int)DefaultWindowSizeValue;
                ((SBSSHServer.TElSSHServer)(Obj as SBSSHServer.TElSSHServer)).MinWindowSize = (int)MinWindowSizeValue;
                ((SBSSHServer.TElSSHServer)(Obj as SBSSHServer.TElSSHServer)).StrictKexMode = FServerStrictKexMode;
            }
        }

        /// <summary>
        /// Builds a temporary client or server, applies these settings to it, and fills List with
        /// its provisional key exchange strings. A null List does nothing, and the temporary object
        /// is always disposed.
        /// </summary>
        public void GetAlgorithmStrings(bool Client, SBStringList.TElStringList List)
        {
            SshSettings ASettings = this;
            if (List == null)
                return;
            List.Clear();
            SBSSHCommon.TElSSHClass Obj;
            if (Client)
                Obj = new SBSSHClient.TElSSHClient((SBBaseClasses.Component)null);
            else
                Obj = new SBSSHServer.TElSSHServer((SBBaseClasses.Component)null);
            try
            {
                ASettings.Apply(Obj);
                Obj.GetProvisionalKexInit(List);
            }
            finally
            {
                object objectRef; objectRef = Obj;
                ValueUtilities.DisposeAndNull(ref objectRef); Obj = (SBSSHCommon.TElSSHClass)(objectRef);
            }
        }

        /// <summary>
        /// Index must be in the range 0 to 7, otherwise an empty string is returned. An index
        /// beyond the list count also gives an empty string.
        /// </summary>
        public string GetClientAlgorithmString(bool Client, Int32 Index)
        {
            SshSettings ASettings = this;
            SBStringList.TElStringList Strings; string Result = "";
            if (((Index < 0) || (Index >= 8)))
                return Result;
            Strings = new SBStringList.TElStringList();
            try
            {
                // The client list is always queried, whatever value the Client argument has.
                ASettings.GetAlgorithmStrings(true, Strings);
                if ((Index < Strings.Count))
                    Result = Strings[Index];
            }
            finally
            {
                object objectRef; objectRef = Strings;
                ValueUtilities.DisposeAndNull(ref objectRef); Strings = (SBStringList.TElStringList)(objectRef);
            }
            return Result;
        }
    }
}
