/*
 * Holds static helpers used around timestamping. They check hash algorithm names, decode prefixed
 * binary strings, and raise coded errors for cancellation and invalid entities. They also build
 * separator-joined and numbered names, merge integer arrays, and test small integer codes against
 * fixed sets.
 */
using System;
using System.Security.Cryptography;
using SBUtils;
using SBBaseClasses;
using SBTSPClient;
using SBHTTPSClient;

namespace Core
{
    public class TspHelpers
    {
        /// <summary>
        /// Returns the name unchanged. A null or empty name passes through; an unknown name, one
        /// whose lookup throws, or one that maps to 32767 raises error code 1048580.
        /// </summary>
        public static string CheckHashAlgorithm(string hashName)
        {
		
		    int algorithm;          

            if (ValueUtilities.IsNullOrEmptyString(hashName))
                return hashName;
		
		    algorithm = 32767;

		    try
		    {
                algorithm = CryptoHelpers.GetHashAlgorithmId(hashName);
            }
		    catch (Exception)
		    {
			    ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
		    }
		    
            if (algorithm == 32767)
			    ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
		    return hashName;
        }
		
        /// <summary>
        /// "base64:" and "hex:" prefixes choose the decoder, and text with no prefix is read as
        /// hex. Only the hex remainder is trimmed, so "hex: 0A0B" decodes "0A0B".
        /// </summary>
        public static byte[] DecodeBinaryValue(string value)
        {
            string payload;

            if (SBStrUtils.__Global.StringStartsWith(value, "base64:", true))
            {
                payload = ValueUtilities.SubstringFrom(value, 7 + ValueUtilities.Zero());
                return  SBEncoding.__Global.Base64DecodeArray(payload);
            }
            else if (SBStrUtils.__Global.StringStartsWith(value, "hex:", true))
            {
			    payload = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(value, 4 + ValueUtilities.Zero()));
                return ValueUtilities.HexToBytes(payload);
            }
            else
            {
                return ValueUtilities.HexToBytes(value);
            }
        }
		
        /// <summary>
        /// Throws an ArchiveException, while RaiseCancelled reports the same text with error code
        /// 1048582.
        /// </summary>
        public static void ThrowCancelled()
        {
		    throw new ArchiveException("Cancelled by the user");
        }
		
        public static void RaiseCancelled()
        {
            ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
        }
	
        public static void RaiseInvalidEntityLabel()
        {
            ValueUtilities.ThrowWithCode(1048577, "Invalid entity label");
        }
	
        public static void RaiseInvalidParentEntity()
        {
            ValueUtilities.ThrowWithCode(1048577, "Invalid parent entity");
        }
		
        public static char GetSeparator()
        {
            return ':';
        }
        
        /// <summary>
        /// For example, "a" and "b" give "a:b", and an empty prefix returns the name alone.
        /// </summary>
        public static string JoinWithSeparator(string prefix, string name)
        {
            if (ValueUtilities.IsNullOrEmptyString(prefix))
                return name;
            else
                return prefix + new string(GetSeparator(),1) + name;
        }
	
        /// <summary>
        /// Digit strings become "S" plus the number, so "12" gives "S12". Text that does not parse,
        /// or parses to a negative value, is returned unchanged.
        /// </summary>
        public static string ToSequenceName(string name)
        {
            long number;

            number = ValueUtilities.ParseLongOrDefault(name, -1);

            if (number >= 0)
                return "S" + ValueUtilities.LongToString(number);
            else
                return name;
        }

        /// <summary>
        /// Null arrays count as empty. The result is first sized for both arrays, then trimmed in
        /// unique mode after filtering.
        /// </summary>
        public static int[] MergeIntArrays(int[] first, int[] second, bool unique)
        {
		    int i;
		    int count;
		    int j;
		    bool found;         
		    int[] result = null;         
		
		    result = ValueUtilities.ResizeInts(result, (first == null ? 0 : first.Length) + (second == null ? 0 : second.Length));
		
		    if (first != null)
		    {
			    i = 0;
                
			    while (i < first.Length)
			    {
				    result[i] = first[i];
				    i++;
			    }
		    }
		
		    // Unique mode drops only values of second already present in first, while repeats
		    // within second stay. For first [1,2] and second [2,3,3], unique gives [1,2,3,3] and
		    // non-unique gives [1,2,2,3,3].
		    if (unique)
            {
			    count = (first == null ? 0 : first.Length);
	
			    if (second != null)
                {
				    i = 0;
				    while (i < second.Length)
                    {
					    found = false;
					    if (first != null)
                        {
						    j = 0;
						    while (j < first.Length)
                            {
							    if (second[i] == first[j])
                                {
								    found = true;
								    break;
							    }
							    j++;
						    }
					    }
					    if (!found)
                        {
						    result[count] = second[i];
						    count++;
					    }
					    i++;
				    }
			    }
			    result = ValueUtilities.ResizeInts(result, count);
		    }
		    else
            {
			    count = (first == null ? 0 : first.Length);
			    if (second != null)
                {
				    i = 0;
				    while (i < second.Length)
                    {
					    result[count + i] = second[i];
					    i++;
				    }
			    }
		    }
		
		    return result;
        }
        
        /// <summary>
        /// True for codes 2 through 32.
        /// </summary>
        public static bool IsControlOrSpace(int code)
        {
            return ((1 < code) && (code <= 32));
        }

        public static bool IsOne(int value)
        {
            return value == 1;
        }
        
        /// <summary>
        /// Codes 2 through 32 minus the listed exclusions.
        /// </summary>
        public static bool IsSafeChar(int code)
        {
            return ((1 < code) && (code <= 32) && (code != 10) && (code != 13) && (code != 21) && (code != 25) && (code != 24) && (code != 29) && (code != 30) && (code != 31) && (code != 32));
        }
        
        public static bool IsAllowedChar(int code)
        {
            return ((1 < code) && (code <= 32) && (code != 11) && (code != 12) && (code != 14) && (code != 15) && (code != 22) && (code != 23) && (code != 26) && (code != 27));
        }
        
        public static bool IsCodeSetA(int code)
        {
            return ((code == 2) || (code == 3) || (code == 4) || (code == 5) || (code == 29) || (code == 30) || (code == 31) || (code == 32));
        }
       
        /// <summary>
        /// The two ranges join into one, so this is true for every code from 17 through 32.
        /// </summary>
        public static bool IsCodeSetB(int code)
        {
            return (((17 <= code) && (code <= 28)) || ((29 <= code) && (code <= 32)));
        }
        
        public static bool IsCodeSetC(int code)
        {
            return ((code == 5) || (code == 16) || (code == 28) || (code == 32));
        }
        
        public TspHelpers()
        {
        }
    }
}
