/*
 * Groups CertificateGroup objects under a tag, an ecn value and a description name. The
 * constructor calls Reset, which blanks the three strings and swaps in a new empty group list, so
 * calling Reset later discards every group added before it.
 */
using System;
using ibe160C;

namespace ibe160C
{
    internal sealed class CertificateGroupList
    {
        private String tag;
        private String ecn;
        private String descriptionName;
        private EngineArrayList groups;

        public CertificateGroupList()
        {
            Reset();
        }

        public void Reset()
        {
            tag = "";
            ecn = "";
            descriptionName = "";
            groups = new EngineArrayList();
        }

        public void SetTag(string tag)
        {
            this.tag = tag;
        }

        public void SetEcn(string ecn)
        {
            this.ecn = ecn;
        }

        public void SetDescriptionName(string descName)
        {
            descriptionName = descName;
        }

        public void AddGroup(CertificateGroup group)
        {
            groups.Add(group);
        }
    }
}
