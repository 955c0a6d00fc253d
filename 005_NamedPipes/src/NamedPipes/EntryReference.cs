using System;
namespace NamedPipes
{
    internal class EntryReference
    {
        public NamedPipeChannel Reference;
        /// <summary>
        /// Minus one marks that no index has been set yet.
        /// </summary>
        public int Index = -1;
    }
}
