// Written from its callers: the public list of SSH keys the SFTPServer component returns for ServerKeys
// (absent from every file); only the members called: the wrapping constructor and the underlying Core list.
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    public sealed class SSHKeyList {
        private SSHKeyList2 m_ListObj;
        private bool readOnly;

        internal SSHKeyList(SSHKeyList2 list, bool readOnly, int dummy) {
            m_ListObj = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject() {
            return m_ListObj;
        }
    }
}
