/*
 * Holds one destination's address text and numeric type, defaulting to an empty address of type 0
 * (TypeUnknown). SendMessageBody tests for that type to choose its short single-destination form
 * and entry tag 1. Clone returns a shallow memberwise copy.
 */
using System;

namespace FtpClient
{
    internal class DestinationAddress : AddressBase
    {
        private String address;
        private int addressType;
        internal const int TypeUnknown = 0;
        internal const int TypeInternational = 1;

        public DestinationAddress()
            : this("", 0)
        {
        }

        public DestinationAddress(string value)
            : this(value, 0)
        {
        }

        public DestinationAddress(string value, int type)
            : base()
        {
            address = value;
            addressType = type;
        }

        public string GetAddress()
        {
            return address;
        }
        public int GetAddressType()
        {
            return addressType;
        }
        public void SetAddress(string value)
        {
            address = value;
        }
        public void SetAddressType(int type)
        {
            addressType = type;
        }

        public override Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
