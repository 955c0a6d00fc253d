/*
 * Adds shallow memberwise cloning to a sealed subclass.
 */
namespace ipc220m
{
    internal sealed class CloneableEntry: WWc
    {
        public CloneableEntry() : base()
        {
        }

        public override object Clone()
        {
            // Copied reference fields still point to the same objects.
            return MemberwiseClone();
        }
    }
}
