/*
 * Carries one item's mutable state in public fields, each given a starting value at construction,
 * and can be copied through Clone.
 */
using System;

namespace melnoLor {
    internal sealed class ItemState : RoY
    {
        public override Object Clone()
        {
            // MemberwiseClone makes a shallow copy, so a clone shares its byte arrays and both RMG
            // instances with the source, and changes to their contents show in both objects.
            return this.MemberwiseClone();
        }

        public string    FirstText = "";
        public string    SecondText = "";

        public int    Kind = 0;
        public byte[] Payload = Roc.j;
        public long    Length = 0;
        public long    Position = 0, Received = 0, Total = 0;
        public RMG FirstList = new RMG();
        public RMG SecondList = new RMG();
        public bool    Done = false;

        public int    Flags = 0;
        public byte[] Buffer = Roc.j;
        public byte[] ExtraBuffer = Roc.j;
    }
}
