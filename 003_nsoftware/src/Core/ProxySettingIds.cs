/*
 * Exposes one public integer constant tagged as the proxy settings ID, with an empty constructor.
 */
namespace Core
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using global::System.ComponentModel;
    using global::System.Security.Permissions;

    public class ProxySettingIds
    {
        public const int SB_SA_ID_PROXY_SETTINGS = 2320;

        public ProxySettingIds() { }

    }

}
