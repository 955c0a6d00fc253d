// Absent from the first commit; written from its callers (PasswordVault2's EntryKeyNeeded event and the host's
// FireEntryKeyNeeded(entryName, cancel)): CancelEvent with the entry's name.
using System;

namespace Core
{
    public delegate void EntryCancelEvent(Object Sender, string EntryName, ref bool Cancel);
}
