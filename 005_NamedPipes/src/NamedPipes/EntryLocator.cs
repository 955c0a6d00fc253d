namespace NamedPipes
{
    internal class EntryLocator
    {
        public NamedPipeChannel Source;
        /// <summary>
        /// Minus one marks that no position has been set yet.
        /// </summary>
        public int Position = -1;
    }
}
