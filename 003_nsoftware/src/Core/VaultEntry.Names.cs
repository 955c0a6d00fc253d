// The password vault engine (Core/compoundcodecomp.cpp.cs) reads an entry's name and key as EntryName and EntryKey;
// VaultEntry holds them as Name and Value.
namespace Core
{
    public partial class VaultEntry
    {
        public string EntryName
        {
            get { return Name; }
            set { Name = value; }
        }

        public byte[] EntryKey
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
