/*
 * Holds one SSH configuration as public fields: algorithm lists as text, compression, window and
 * packet sizes, a timeout and several flags. Each property forwards to a Get/Set method pair, and
 * most pairs store and return their field unchanged. Two pairs convert. The base configuration is
 * stored as a TSBSSHPredefinedConfiguration enum but read and written as an integer code from 0 to
 * 3. The option flags setter keeps only bits 1 and 2. The constructor calls ResetDefaults, so
 * every field has a known value before any property is read, and code that writes the public
 * fields directly skips these conversions and checks.
 */
using System;
using SBSSHCommon;

namespace Core
{
    [ParamInfoAttribute("SSHSettings", 2368, "")]
    public partial class SshSettings : CloneableItem
    {
#region Property Declarations

        /// <summary>
        /// Exposes the base configuration as an integer code rather than the enum, through
        /// GetBaseConfigurationCode and SetBaseConfigurationCode, so writing an out-of-range code
        /// throws instead of being stored.
        /// </summary>
        [LabelAttribute("SecureTransportPredefinedConfiguration")]
        public int BaseConfigurationCode
        {
            get => GetBaseConfigurationCode();
            set => SetBaseConfigurationCode(value);
        }

        /// <summary>
        /// Reading returns OptionFlagBits widened to int. Writing replaces the whole stored value
        /// and keeps only bits 1 and 2 of the new value, so new flags are never merged with flags
        /// already set.
        /// </summary>
        public int OptionFlags
        {
            get => GetOptionFlags();
            set => SetOptionFlags(value);
        }

        /// <summary>
        /// The algorithm list properties from here through CompressionAlgorithms store and return
        /// their text exactly as given, with no parsing, splitting or validation in this class.
        /// </summary>
        public string PublicKeyAlgorithms
        {
            get => GetPublicKeyAlgorithmsText();
            set => SetPublicKeyAlgorithmsText(value);
        }

        public string KexAlgorithms
        {
            get => GetKexAlgorithmsText();
            set => SetKexAlgorithmsText(value);
        }

        public string EncryptionAlgorithms
        {
            get => GetEncryptionAlgorithmsText();
            set => SetEncryptionAlgorithmsText(value);
        }

        public string MacAlgorithms
        {
            get => GetMacAlgorithmsText();
            set => SetMacAlgorithmsText(value);
        }

        public string CompressionAlgorithms
        {
            get => GetCompressionAlgorithmsText();
            set => SetCompressionAlgorithmsText(value);
        }

        public bool AutoAdjustCiphers
        {
            get => GetAutoAdjustCiphers();
            set => SetAutoAdjustCiphers(value);
        }

        /// <summary>
        /// CompressionLevel and ForceCompression are stored without any range check. ResetDefaults
        /// sets level 6 with forcing off, and nothing here ties the level to CompressionAlgorithms.
        /// </summary>
        public int CompressionLevel
        {
            get => GetCompressionLevel();
            set => SetCompressionLevel(value);
        }

        public bool ForceCompression
        {
            get => GetForceCompression();
            set => SetForceCompression(value);
        }

        /// <summary>
        /// The window and packet size setters store any int, including zero or negatives, and
        /// nothing checks that MinWindowSize stays below DefaultWindowSize.
        /// </summary>
        public int DefaultWindowSize
        {
            get => GetDefaultWindowSize();
            set => SetDefaultWindowSize(value);
        }

        public int MinWindowSize
        {
            get => GetMinWindowSize();
            set => SetMinWindowSize(value);
        }

        public int MaxSSHPacketSize
        {
            get => GetMaxSSHPacketSize();
            set => SetMaxSSHPacketSize(value);
        }

        public bool ObfuscateHandshake
        {
            get => GetObfuscateHandshake();
            set => SetObfuscateHandshake(value);
        }

        public string ObfuscationPassword
        {
            get => GetObfuscationPassword();
            set => SetObfuscationPassword(value);
        }

        /// <summary>
        /// Stores any string, null included, as given; ResetDefaults restores the fixed default
        /// name.
        /// </summary>
        public string SoftwareName
        {
            get => GetSoftwareName();
            set => SetSoftwareName(value);
        }

        public bool RequestPasswordChange
        {
            get => GetRequestPasswordChange();
            set => SetRequestPasswordChange(value);
        }

        /// <summary>
        /// Stored as given with no range check; ResetDefaults sets it to 45.
        /// </summary>
        public int SessionTimeout
        {
            get => GetSessionTimeout();
            set => SetSessionTimeout(value);
        }

        /// <summary>
        /// Unlike the other properties, this one reads and writes FServerStrictKexMode directly
        /// with no Get/Set method pair; ResetDefaults sets it to skmTry.
        /// </summary>
        public SBSSHCommon.TSBSSHStrictKexMode ServerStrictKexMode
        {
            get { return FServerStrictKexMode; }
            set { FServerStrictKexMode = value; }
        }

#endregion

        /// <summary>
        /// Adds no cleanup of its own, because every field here is a value or a string; disposal is
        /// left to the base class.
        /// </summary>
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// Backing store for BaseConfigurationCode. A direct write here can store any enum value,
        /// and GetBaseConfigurationCode reports any value outside its four mapped members as 0.
        /// </summary>
        public SBSSHCommon.TSBSSHPredefinedConfiguration FBaseConfiguration;
        /// <summary>
        /// SetOptionFlags leaves only bits 1 and 2 in this short. A direct write can store other
        /// bits, and GetOptionFlags and GetOptionBits both return those bits unmasked.
        /// </summary>
        public short OptionFlagBits;
        public string PublicKeyAlgorithmsText;
        public string KexAlgorithmsText;
        public string EncryptionAlgorithmsText;
        public string MacAlgorithmsText;
        public string CompressionAlgorithmsText;
        public bool AutoAdjustCiphersFlag;
        public int CompressionLevelValue;
        public bool ForceCompressionFlag;
        public int DefaultWindowSizeValue;
        public int MinWindowSizeValue;
        public int MaxPacketSizeValue;
        public bool ObfuscateHandshakeFlag;
        public string ObfuscationPasswordValue;
        public string SoftwareNameValue;
        public bool RequestPasswordChangeFlag;
        public Int32 SessionTimeoutValue;
        /// <summary>
        /// LegacyAlgorithmsEnabled, ExtendedLogging and VerboseOutput have Get/Set methods further
        /// down but no property; ResetDefaults sets all three to false.
        /// </summary>
        public bool LegacyAlgorithmsEnabled;
        public SBSSHCommon.TSBSSHStrictKexMode FServerStrictKexMode;
        public bool ExtendedLogging;
        public bool VerboseOutput;
        /// <summary>
        /// Maps the stored enum to its integer code: shpcDefault 0, shpcCompatible 1,
        /// shpcComprehensiveInsecure 2, shpcHighlySecure 3. Each mapped case returns at once, so
        /// only unmapped values reach the final return.
        /// </summary>
        public Int32 GetBaseConfigurationCode() // Property SecureTransportPredefinedConfiguration.
        {
            int Result;
            switch (FBaseConfiguration) { 
                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault:
                    Result = 0;
                    return Result;
                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcCompatible:
                    Result = 1;
                    return Result;
                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcComprehensiveInsecure:
                    Result = 2;
                    return Result;
                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcHighlySecure:
                    Result = 3;
                    return Result;
                // Any other enum value, which can only come from a direct field write, reads back
                // as 0. That is the same code as shpcDefault, so the code alone cannot tell the
                // two apart.
                default:
                    Result = 0;
                    break;
            } // switch
            return Result;
        }

        /// <summary>
        /// Inverse of GetBaseConfigurationCode: codes 0 to 3 select the matching enum member, so
        /// calling this with 2 and then reading back gives shpcComprehensiveInsecure and code 2
        /// again.
        /// </summary>
        public void SetBaseConfigurationCode([LabelAttribute("SecureTransportPredefinedConfiguration")] Int32 AValue) // Property SecureTransportPredefinedConfiguration.
        {
            Int32 LocalValue = AValue;
            switch (LocalValue) {
                case 0:
                    FBaseConfiguration = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault;
                    break;
                case 1:
                    FBaseConfiguration = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcCompatible;
                    break;
                case 2:
                    FBaseConfiguration = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcComprehensiveInsecure;
                    break;
                case 3:
                    FBaseConfiguration = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcHighlySecure;
                    break;
                // A code outside 0 to 3 throws through ValueUtilities.ThrowWithCode before
                // anything is assigned, so FBaseConfiguration keeps its previous value.
                default:
                    ValueUtilities.ThrowWithCode(0x100004, "Unsupported SSH base configuration");
                    break;
            }
        }

        /// <summary>
        /// Widens the stored short to Int32; after SetOptionFlags the result is always between 0
        /// and 3.
        /// </summary>
        public Int32 GetOptionFlags() // Property Flags.
        {
            Int32 Result = (Int32)OptionFlagBits;
            return Result;
        }

        /// <summary>
        /// Rebuilds the bits from scratch. For example, AValue 7 gives 3, AValue 4 gives 0, and
        /// AValue 2 gives 2, which is also the default from ResetDefaults.
        /// </summary>
        public void SetOptionFlags(Int32 AValue) // Property Flags.
        {
            // Clearing first makes each call a full replacement; without this line, bits from an
            // earlier call or from ResetDefaults would survive.
            OptionFlagBits = 0;
            if ((AValue & 1) != 0) {
                OptionFlagBits = (short)((Int32)OptionFlagBits | 1);
            }
            if ((AValue & 2) != 0) {
                OptionFlagBits = (short)((Int32)OptionFlagBits | 2);
            }
        }
        /// <summary>
        /// This getter, and each getter and setter after it through SetSessionTimeout, copies its
        /// field unchanged; in this file only the properties above call them.
        /// </summary>
        public string GetPublicKeyAlgorithmsText() // Property PublicKeyAlgorithms.
        {
            string Result = PublicKeyAlgorithmsText;
            return Result;
        }

        public void SetPublicKeyAlgorithmsText(string AValue) // Property PublicKeyAlgorithms.
        {
            PublicKeyAlgorithmsText = AValue;
        }

        public string GetKexAlgorithmsText() // Property KexAlgorithms.
        {
            string Result = KexAlgorithmsText;
            return Result;
        }
        
        public void SetKexAlgorithmsText(string AValue) // Property KexAlgorithms.
        {
            KexAlgorithmsText = AValue;
        }

        public string GetEncryptionAlgorithmsText() // Property EncryptionAlgorithms.
        {
            string Result = EncryptionAlgorithmsText;
            return Result;
        }
        public void SetEncryptionAlgorithmsText(string AValue) // Property EncryptionAlgorithms.
        {
            EncryptionAlgorithmsText = AValue;
        }

        public string GetMacAlgorithmsText() // Property MacAlgorithms.
        {
            string Result = MacAlgorithmsText;
            return Result;
        }
        
        public void SetMacAlgorithmsText(string AValue) // Property MacAlgorithms.
        {
            MacAlgorithmsText = AValue;
        }

        public string GetCompressionAlgorithmsText() // Property CompressionAlgorithms.
        {
            string Result = CompressionAlgorithmsText;
            return Result;
        }
        public void SetCompressionAlgorithmsText(string AValue) // Property CompressionAlgorithms.
        {
            CompressionAlgorithmsText = AValue;
        }

        public bool GetAutoAdjustCiphers() // Property AutoAdjustCiphers.
        {
            bool Result = AutoAdjustCiphersFlag;
            return Result;
        }
        public void SetAutoAdjustCiphers(bool AValue) // Property AutoAdjustCiphers.
        {
            AutoAdjustCiphersFlag = AValue;
        }

        public int GetCompressionLevel() // Property CompressionLevel.
        {
            int Result = CompressionLevelValue;
            return Result;
        }
        public void SetCompressionLevel(int AValue) // Property CompressionLevel.
        {
            CompressionLevelValue = AValue;
        }

        public bool GetForceCompression() // Property ForceCompression.
        {
            bool Result = ForceCompressionFlag;
            return Result;
        }
        public void SetForceCompression(bool AValue) // Property ForceCompression.
        {
            ForceCompressionFlag = AValue;
        }

        public Int32 GetDefaultWindowSize() // Property DefaultWindowSize.
        {
            Int32 Result = DefaultWindowSizeValue;
            return Result;
        }
        public void SetDefaultWindowSize(Int32 AValue) // Property DefaultWindowSize.
        {
            DefaultWindowSizeValue = AValue;
        }

        public Int32 GetMinWindowSize() // Property MinWindowSize.
        {
            Int32 Result = MinWindowSizeValue;
            return Result;
        }
        public void SetMinWindowSize(Int32 AValue) // Property MinWindowSize.
        {
            MinWindowSizeValue = AValue;
        }


        public Int32 GetMaxSSHPacketSize() // Property MaxSSHPacketSize.
        {
            Int32 Result = MaxPacketSizeValue;
            return Result;
        }
        public void SetMaxSSHPacketSize(Int32 AValue) // Property MaxSSHPacketSize.
        {
            MaxPacketSizeValue = AValue;
        }

        public bool GetObfuscateHandshake() // Property ObfuscateHandshake.
        {
            bool Result = ObfuscateHandshakeFlag;
            return Result;
        }
        public void SetObfuscateHandshake(bool AValue) // Property ObfuscateHandshake.
        {
            ObfuscateHandshakeFlag = AValue;
        }

        public string GetObfuscationPassword() // Property ObfuscationPassword.
        {
            string Result = ObfuscationPasswordValue;
            return Result;
        }
        public void SetObfuscationPassword(string AValue) // Property ObfuscationPassword.
        {
            ObfuscationPasswordValue = AValue;
        }

        public string GetSoftwareName() // Property SoftwareName.
        {
            string Result = SoftwareNameValue;
            return Result;
        }
        public void SetSoftwareName(string AValue) // Property SoftwareName.
        {
            SoftwareNameValue = AValue;
        }

        public bool GetRequestPasswordChange() // Property RequestPasswordChange.
        {
            bool Result = RequestPasswordChangeFlag;
            return Result;
        }
        public void SetRequestPasswordChange(bool AValue) // Property RequestPasswordChange.
        {
            RequestPasswordChangeFlag = AValue;
        }

        public Int32 GetSessionTimeout() // Property SessionTimeout.
        {
            Int32 Result = SessionTimeoutValue;
            return Result;
        }
        public void SetSessionTimeout(Int32 AValue) // Property SessionTimeout.
        {
            SessionTimeoutValue = AValue;
        }
        public string GetReservedTextA()
        {
            string Result = "";
            return Result;
        }
        public void SetReservedTextA(string AValue)
        {
        }

        public bool GetReservedFlag()
        {
            bool Result = false;
            return Result;
        }
        public void SetReservedFlag(bool AValue)
        {
        }

        public string GetReservedTextB()
        {
            string Result = "";
            return Result;
        }
        public void SetReservedTextB(string AValue)
        {
        }

        public string GetReservedTextC()
        {
            string Result = "";
            return Result;
        }
        public void SetReservedTextC(string AValue)
        {
        }

        public string GetReservedTextD()
        {
            string Result = "";
            return Result;
        }
        public void SetReservedTextD(string AValue)
        {
        }

        public string GetReservedTextE()
        {
            string Result = "";
            return Result;
        }
        public void SetReservedTextE(string AValue)
        {
        }


        /// <summary>
        /// These three pairs serve fields that have no matching property, so outside code reaches
        /// those fields only through these methods or by direct access.
        /// </summary>
        public bool GetVerboseOutput()
        {
            bool Result = VerboseOutput;
            return Result;
        }

        public void SetVerboseOutput(bool AValue)
        {
            VerboseOutput = AValue;
        }

        public bool GetLegacyAlgorithmsEnabled()
        {
            bool Result = LegacyAlgorithmsEnabled;
            return Result;
        }

        public void SetLegacyAlgorithmsEnabled(bool AValue)
        {
            LegacyAlgorithmsEnabled = AValue;
        }

        public bool GetExtendedLogging()
        {
            bool Result = ExtendedLogging;
            return Result;
        }

        public void SetExtendedLogging(bool AValue)
        {
            ExtendedLogging = AValue;
        }

        /// <summary>
        /// Runs ResetDefaults after the base constructor, so a new instance never exposes an unset
        /// field such as a null SoftwareNameValue.
        /// </summary>
        public SshSettings() : base()
        {
            ResetDefaults();
        }

        /// <summary>
        /// Assigns all 22 fields declared above directly, bypassing the setters. Calling it again
        /// later returns an instance to these values and overwrites anything set since.
        /// </summary>
        public void ResetDefaults()
        {
            FBaseConfiguration = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault;
            // Sets bit 2 and clears bit 1 directly, the same result SetOptionFlags(2) would give.
            OptionFlagBits = 2;
            PublicKeyAlgorithmsText = "";
            KexAlgorithmsText = "";
            EncryptionAlgorithmsText = "";
            MacAlgorithmsText = "";
            CompressionAlgorithmsText = "";
            AutoAdjustCiphersFlag = true;
            CompressionLevelValue = 6;
            ForceCompressionFlag = false;
            // The default window of 2048000 is 1000 times the 2048 minimum, and the 262144 packet
            // limit is 256 × 1024.
            DefaultWindowSizeValue = 2048000;
            MinWindowSizeValue = 2048;
            MaxPacketSizeValue = 262144;
            ObfuscateHandshakeFlag = false;
            ObfuscationPasswordValue = "";
            SoftwareNameValue = "SecureBlackbox";
            RequestPasswordChangeFlag = false;
            SessionTimeoutValue = 45;
            LegacyAlgorithmsEnabled = false;
            FServerStrictKexMode = SBSSHCommon.TSBSSHStrictKexMode.skmTry;
            ExtendedLogging = false;
            VerboseOutput = false;
        }

        /// <summary>
        /// Returns the raw short without widening it, unlike GetOptionFlags; both methods read the
        /// same field.
        /// </summary>
        public short GetOptionBits()
        {
            short Result = OptionFlagBits;
            return Result;
        }

        /// <summary>
        /// Returns the stored enum member itself, so a caller sees the exact value even where
        /// GetBaseConfigurationCode would report it as 0.
        /// </summary>
        public SBSSHCommon.TSBSSHPredefinedConfiguration GetBaseConfigurationValue() // GetBaseConfiguration.
        {
            SBSSHCommon.TSBSSHPredefinedConfiguration Result = FBaseConfiguration;
            return Result;
        }

    }
}
