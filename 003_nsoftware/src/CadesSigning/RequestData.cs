/*
 * Holds an address, name, label and raw payload bytes, with no behaviour.
 */
namespace CadesSigning
{
    public class RequestData
    {
        public string Address;
        public string Name;
        public string Label;
        public byte[] Payload;
    }
}
