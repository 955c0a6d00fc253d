/*
 * Bit flags meant to be OR-ed together. The *All values are unions: RevocationAll 1792 =
 * 256|512|1024, and ValuesAll 28672 = 4096|8192|16384.
 */
namespace Core {
    [ClassName("SelectedInfoTypes")]
    public class SelectedInfoTypes {
        public const int Basic = 1;
        public const int Certificates = 2;
        public const int Signatures = 4;
        public const int Policies = 8;
        public const int Timestamps = 16;
        public const int Revocation = 256;
        public const int Ocsp = 512;
        public const int Crl = 1024;
        public const int RevocationAll = 1792;
        public const int References = 4096;
        public const int Values = 8192;
        public const int Archive = 16384;
        public const int ValuesAll = 28672;
        public const int Digests = 65536;
        public const int Attributes = 131072;
        public const int Extensions = 262144;
        /// <summary>
        /// 30495 = 31 (Basic through Timestamps) + 1792 + 28672, so Digests, Attributes and
        /// Extensions are not included.
        /// </summary>
        public const int All = 30495;

        public SelectedInfoTypes() {
        }
    }
}
