/*
 * Holds small helpers. TokenResolver derives integers from its TextBuffer base through
 * ByteTransform.J, Rc2Encryptor pads and encrypts with RC2, and Rc4Unsupported rejects every call.
 * IntParser reads attributes from an XmlResponseReader, and ReadInt chains TryReadString into a
 * lenient integer parser.
 */
using System;
namespace PaymentGateway
{
    internal sealed partial class TokenResolver : TextBuffer
    {
        public int BuildKeyBlock()
        {
            int retVal;
            // base.i() is read into hToSend before base.a() runs. Al then receives hToSend's i()
            // and o().
            TextBuffer hToSend = new TextBuffer();
            hToSend.a(base.i());
            base.a();
            retVal = Al(hToSend.i(), hToSend.o());
            return retVal;
        }

        public int GetHeaderValue()
        {
            return this.a(ByteTransform.J(8, base.i()));
        }

        public int GetLocalValue()
        {
            return this.ResolveLow(base.K(), base.o());
        }

        /// <summary>
        /// ResolveHigh differs only in its J selector (7 instead of 6) and in the second argument
        /// to v (20 instead of 16).
        /// </summary>
        public int ResolveLow(string text, int count)
        {
            StringCursor c = new StringCursor();
            c.ft(text);
            return this.v(ByteTransform.J(6, c.a(0, (count))), 16);
        }

        public int GetRemoteValue()
        {
            return this.ResolveHigh(base.K(), base.o());
        }

        public int ResolveHigh(string text, int count)
        {
            StringCursor c = new StringCursor();
            c.ft(text);
            return this.v(ByteTransform.J(7, c.a(0, (count))), 20);
        }
    }

    internal sealed class Rc2Encryptor
    {
        /// <summary>
        ///		Form the RC2-CBC encrypted content octets.
        /// </summary>
        public static byte[] EncryptRc2(byte[] m_Content, byte[] m_Key, byte[] m_IV, int m_KeyBitLength)
        {
            // The FIPS check comes before any algorithm object is created, so nothing is built
            // when StringHelper.Q is true.
            if (StringHelper.Q)
            {
                throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }

            System.Security.Cryptography.ICryptoTransform iCT = null;
            System.Security.Cryptography.SymmetricAlgorithm RC2 = new Rc2Algorithm();

            ((Rc2Algorithm)RC2).KeySize = m_KeyBitLength;
            // PKCS7 always adds padding up to RC2's 8-byte block. For example, 13 content bytes
            // encrypt to 16 bytes, and 16 bytes encrypt to 24.
            RC2.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            iCT = RC2.CreateEncryptor(m_Key, m_IV);

            return iCT.TransformFinalBlock(m_Content, 0, m_Content.Length);
        }
    }

    internal sealed class Rc4Unsupported
    {
        internal static byte[] FallbackBuffer;

        public static byte[] EncryptRc4(byte[] m_Content, byte[] m_Key)
        {
            // Both methods throw whatever key or content they are given.
            throw new System.Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static byte[] DecryptRc4(byte[] m_Content, byte[] m_Key)
        {
            throw new System.Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }
    }

    internal sealed class IntParser
    {        
        /// <summary>
        ///		Gets the value of the specified attribute.
        /// </summary>
        public string TryReadString(XmlResponseReader result, string attribute)
        {
            /*
            * This method gets the value of the specified attribute
            * The attribute parameter shows which attribute we are looking for
            * The result shows where we are looking
            *
            */

            bool found = false;

            // A missing attribute, or a GatewayException from cg or Wm, yields "" instead of an
            // error. Other exception types propagate.
            found = result.cD(attribute);
            if (found == true)
            {
                try
                {
                    result.cg(attribute);
                    return result.Wm();
                }
                catch (GatewayException)
                {
                    return "";
                }
            }
            else return "";
        }

        /// <summary>
        ///		Converts the returned attribute to an integer value.
        /// </summary>
        public int ReadInt(XmlResponseReader result, string attribute)
        {
            return ParseInt(TryReadString(result, attribute));
        }

        /// <summary>
        ///		Gets the Information for each attribute.
        /// </summary>
        public int ParseWith(XmlResponseReader result, string attribute, TextBuffer hToSend)
        {
            // Unlike TryReadString, this makes no presence check and catches nothing, so failures
            // reach the caller.
            result.cg(attribute);
            return hToSend.P(result.Wm());
        }

        /// <summary>
        ///		Converts an string to an integer value.
        /// </summary>
        public int ParseInt(string inp)
        {
            int intVal;
            int sign;
            int i;

            // Parsing is lenient. An optional leading '-' is followed by digits up to the first
            // non-digit, and there is no range check. For example, "-12a3" gives -12, while "+5",
            // " 5" and "-" give 0.
            if (inp == null || inp.Length == 0)
                return 0;

            sign = 1;
            i = 0;
            if ('-' == inp[0])
            {
                sign = -1;
                i++;
            }
            intVal = 0;

            for (; i < inp.Length; i++)
            {
                if ('0' <= inp[i] && inp[i] <= '9')
                {
                    intVal *= 10;
                    intVal += inp[i] - '0';
                }
                else return sign*intVal;
            }
            return sign*intVal;
        }
    }
}
