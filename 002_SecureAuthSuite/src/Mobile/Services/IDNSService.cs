/*
 * Supplies DNS-related entries as a list of strings.
 */
using System.Collections.Generic;

namespace Secure.Auth.Suite.Mobile.Services
{
    public interface IDNSService
    {
        List<string> GetDnsList();
    }
}
