/*
 * Getter and setter pairs for four ints, three strings, one flag and one byte buffer, addressed by
 * position rather than by meaning. Each implementation decides where these values are stored.
 */
namespace App.Events
{
    public interface IConfigurationAccessor
    {
        int GetFirstInt();
        void SetFirstInt(int value);
        int GetSecondInt();
        void SetSecondInt(int value);
        int GetThirdInt();
        void SetThirdInt(int value);
        int GetFourthInt();
        void SetFourthInt(int value);
        string GetFirstString();
        void SetFirstString(string value);
        string GetSecondString();
        void SetSecondString(string value);
        string GetThirdString();
        void SetThirdString(string value);
        bool GetFlag();
        void SetFlag(bool value);
        byte[] GetBuffer();
        void SetBuffer(byte[] value);
    }

}
