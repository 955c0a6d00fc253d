/*
 * Base certificate storage control; AddToChain lets derived storages put a certificate into a
 * chain through the chain's DoAdd.
 */
using System.Security;


namespace SBX509
{
    public class TElBaseCertStorage : SBBaseClasses.TSBControlBase
    {
        protected internal void AddToChain(TElX509CertificateChain Chain, TElX509Certificate Certificate)
        {
            Chain.DoAdd(Certificate);
        }

        public TElBaseCertStorage() : base()
        {
        }

        public TElBaseCertStorage(string rtk) : base(rtk)
        {
        }
    }

}
