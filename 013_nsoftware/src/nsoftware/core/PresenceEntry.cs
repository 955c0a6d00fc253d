/*
 * Holds one presence record with an identifier, name, group, resource, numeric kind, state and
 * status text, and matches entries by identifier alone.
 */
namespace nsoftware.core
{
    using System.Net.Sockets;
    using nsoftware.core.j2cs;
    
    internal class PresenceEntry
    {
        public override bool Equals(object item)
        {
            bool result;
            // Another entry matches when its Id matches; an ips62t value is compared with Id
            // directly, and anything else, null included, gives false.
            if (item is PresenceEntry)
            {
                result = Id.e(ips62t.a(((PresenceEntry) item).Id));
            }
            else if (item is ips62t)
            {
                result = Id.e(ips62t.a((ips62t) item));
            }
            else
            {
                result = false;
            }
            return result;
        }
        
        public override int GetHashCode()
        {
            int hash;
            hash = base.GetHashCode();
            return hash;
        }
        internal ips62t Id = ips62t.a("");
        internal ips62t Name = ips62t.a("");
        internal int Kind = 0;
        internal ips62t Group = ips62t.a("");
        internal ips62t Resource = ips62t.a("");
        internal int State = 0;
        internal ips62t Status = ips62t.a("Available.");
    }
}
