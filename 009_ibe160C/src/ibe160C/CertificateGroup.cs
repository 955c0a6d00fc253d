/*
 * Collects CertificateObject entries under one type string. The constructor calls Reset, which
 * empties the type and starts a new list, so Add always has a list to append to.
 */
using System;
using ibe160C;

namespace ibe160C
{
    internal sealed class CertificateGroup
    {
        private String type;
        private EngineArrayList certificates;

        public CertificateGroup()
        {
            Reset();
        }

        public void Reset()
        {
            type = "";
            certificates = new EngineArrayList();
        }

        public void SetType(string type)
        {
            this.type = type;
        }

        public void Add(CertificateObject val)
        {
            certificates.Add(val);
        }
    }
}
