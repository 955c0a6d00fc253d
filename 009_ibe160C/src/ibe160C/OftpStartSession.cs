/*
 * Holds the fields of a command written with the letter 'X': identification code, password, buffer
 * size, send/receive mode, compression, restart and special logic flags, credit, an authentication
 * flag and user data. Parse reads them at fixed offsets from received bytes, and Write emits the
 * same 60-byte layout followed by the terminator. The level is stored as a code of 1, 2, 4 or 5
 * and exposed as 0 to 3 by GetLevel and SetLevel. Reset supplies the defaults: restart Y, mode B,
 * buffer 2048, credit 99 and level code 1.
 */
using System;

namespace ibe160C
{
    internal sealed class OftpStartSession
    {
        private String ssidCode;
        private String password;
        private String userData;
        private String restart;
        private String compression;
        private String specialLogic;
        private String sendReceive;
        private String authentication;
        private int levelCode;
        private int bufferSize;
        private int credit;
        private byte[] terminator;

        public OftpStartSession()
        {
            Reset();
        }

        public void Reset()
        {
            ssidCode = "";
            password = "";
            userData = "";
            restart = "Y";
            compression = "N";
            specialLogic = "N";
            sendReceive = "B";
            authentication = "N";
            levelCode = 1;
            bufferSize = 2048;
            credit = 99;
            terminator = um.K;
        }

        public String GetSsidCode()
        {
            return ssidCode;
        }

        public String GetPassword()
        {
            return password;
        }

        public String GetRestart()
        {
            return restart;
        }

        public int GetSendReceive()
        {
            // Tests sendReceive against B, S and R with Pb.fq, in that order, giving 0, 1 or 2.
            // Any other value, such as an empty field after Parse trims it, gives 0.
            if (Pb.fq(sendReceive, "B"))
                return 0;
            else if (Pb.fq(sendReceive, "S"))
                return 1;
            else if (Pb.fq(sendReceive, "R"))
                return 2;

            return 0;
        }

        public int GetBufferSize()
        {
            return bufferSize;
        }

        public int GetCredit()
        {
            return credit;
        }

        public int GetLevel()
        {
            // Maps code 1 to level 0, 2 to 1, 4 to 2 and 5 to 3. Any other code, including 3 or a
            // digit above 5 read by Parse, is treated as level 3.
            switch (levelCode)
            {
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 4:
                    return 2;
                case 5:
                    return 3;
                default:
                    return 3;
            }
        }

        public bool HasAuthentication()
        {
            return IsYes(authentication);
        }

        public void SetSsidCode(String s)
        {
            ssidCode = s;
        }

        public void SetPassword(String s)
        {
            password = s;
        }

        public void SetRestart(String b)
        {
            restart = b;
        }

        public void SetSendReceive(int b)
        {
            // Inverse of GetSendReceive: 0 gives B, 1 S, 2 R, and anything else B.
            if (b == 0)
                sendReceive = "B";
            else if (b == 2)
                sendReceive = "R";
            else if (b == 1)
                sendReceive = "S";
            else
                sendReceive = "B";
        }

        public void SetBufferSize(int b)
        {
            bufferSize = b;
        }

        public void SetCredit(int b)
        {
            credit = b;
        }

        /// <summary>
        /// Sets the protocol level.
        /// </summary>
        /// <param name="level">Protocol level, 0 to 3.</param>
        /// <returns></returns>
        public void SetLevel(int level)
        {
            // Inverse of GetLevel: 0 maps to 1, 1 to 2, 2 to 4 and 3 to 5. Any other level,
            // negative ones included, maps to 5.
            switch (level)
            {
                case 0:
                    levelCode = 1;
                    break;

                case 1:
                    levelCode = 2;
                    break;

                case 2:
                    levelCode = 4;
                    break;

                case 3:
                    levelCode = 5;
                    break;

                default:
                    levelCode = 5;
                    break;
            }
        }

        public void SetAuthentication(bool has)
        {
            authentication = ToYesNo(has);
        }

        /// <summary>
        /// Returns true if the flag is "Y".
        /// </summary>
        private bool IsYes(String b)
        {
            return Pb.fq(b, "Y");
        }

        private String ToYesNo(bool b)
        {
            return (b ? "Y" : "N");
        }

        /// <summary>
        /// Outputs whether authentication is requested at level 3.
        /// </summary>
        /// <returns>True if the level is 3 and authentication is requested.</returns>
        public bool UsesAuthentication()
        {
            // Unlike HasAuthentication, this also requires a level code of 5 or above, so the flag
            // has no effect at lower levels. Write uses this result for the authentication byte.
            return (levelCode >= 5 && IsYes(authentication));
        }

        public void Parse(byte[] b, int pos)
        {
            Reset();
            // Offsets are relative to pos, the 'X' byte: level code digit at 1, identification
            // code 25 wide at 2, password 8 at 27, a five-digit buffer size at 35, one-byte mode,
            // compression, restart and special logic flags at 40 to 43, and a three-digit credit
            // at 44. int.Parse throws FormatException on numeric fields that are not numbers.
            levelCode = int.Parse(Pb.U(b, pos + 1, 1));
            ssidCode = Pb.U(b, pos + 2, 25).Trim();
            password = Pb.U(b, pos + 27, 8).Trim();
            bufferSize = int.Parse(Pb.U(b, pos + 35, 5));
            sendReceive = Pb.U(b, pos + 40, 1).Trim();
            compression = Pb.U(b, pos + 41, 1).Trim();
            restart = Pb.U(b, pos + 42, 1).Trim();
            specialLogic = Pb.U(b, pos + 43, 1).Trim();
            credit = int.Parse(Pb.U(b, pos + 44, 3));

            // The authentication flag at 47 is read only for level code 5 and above; otherwise it
            // stays N from Reset. Bytes 48 to 51 are skipped, user data starts at 52 and a single
            // terminator byte is taken at 60.
            if (levelCode >= 5)
            {
                authentication = Pb.U(b, pos + 47, 1).Trim();
            }

            userData = Pb.U(b, pos + 52, 8).Trim();
            terminator = Pb.o(b, pos + 60, 1);
        }

        public void Write(OftpPacket pkt)
        {
            pkt.WriteString("X");
            // levelCode is written as decimal text without a width check, so it must stay a single
            // digit to keep the later offsets. Every code SetLevel stores is a single digit.
            pkt.WriteString("" + levelCode);
            pkt.WriteField(ssidCode, 25, "Remote SSID code");
            pkt.WriteField(password, 8, "Remote Password");
            pkt.WriteNumber(bufferSize, 5, "Data Exchange Buffer Size");
            pkt.WriteField(sendReceive, 1, "Send/Receive Capabilities");
            // compression, restart and specialLogic go out through WriteString without padding or
            // length checks, so each must hold exactly one character or every later field shifts.
            pkt.WriteString(compression);
            pkt.WriteString(restart);
            pkt.WriteString(specialLogic);
            pkt.WriteNumber(credit, 3, "Credit");

            // Both branches fill the five bytes from 47 to 51, so user data starts at 52 as Parse
            // expects.
            if (levelCode >= 5)
            {
                pkt.WriteString(UsesAuthentication() ? "Y" : "N");
                pkt.WriteField("", 4, "Reserved");
            }
            else
                pkt.WriteField("", 5, "Reserved");

            pkt.WriteField(userData, 8, "User Data");
            pkt.Write(terminator);
        }

        public bool CanReceive()
        {
            // True when Pb.fq matches sendReceive against B or R, false for S or any other value.
            return (Pb.fq(sendReceive, "B") || Pb.fq(sendReceive, "R"));
        }
    }
}
