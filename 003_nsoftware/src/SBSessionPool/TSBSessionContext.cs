using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBBaseClasses;
using SBArrayList;
using SBBinaryTreeMap;
using SBMap;
using SBDateUtils;
using SBCustomCertStorage;
using SBRandom;
using SBDigestCalculationAPI;
using SBSessionPool;
using SBX509;
using SBEncryptionAlgorithmsPubKey;
using SBRSA;
using SBDH;
using SBECCommon;
using SBGOSTCommon;
using SBGOSTHash;
using SBASN1;
using SBGOST95Keys;
using SBGOST95;
using SBGOST01;
using SBGOST12;
using SBCRLCommon;
using SBX509Extensions;
using SBSerpent;
using SBHash;
using SBHMAC;
using SBGMAC;
using SBSymmetricCryptoProviders;
using SBSocket;
using SBDatagram;
using SBJournal;
using SBDumper;
using SBFileDumper;
using SBTCPConnection;
using SBColCollections;
using SBTCPClient;
using SBTCPServer;
using SBX509Utils;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBRDNs;
using SBDHKeyMaterial;
using SBSSHCommon;
using SBPEM;
using SBPGPKeys;
using SBPGP;
using SBTLSInternalStructs;
using SBConstantsNetCore;
namespace SBSessionPool
{
#region SBSessionPool types

    #if !UNDERLYING_STRUCTURE_OVERLOAD
    [StructLayout(LayoutKind.Sequential)]
    #endif
    public struct TSBSessionContext
    {
        public byte[] SessionID;
        public byte[] MasterKey;
        public int Version;
        public uint StartTime;
        public bool AuthDone;
        public object SessionInfo;
        public bool FreeOnRelease;

        /// <summary>
        ///  Releases the session ID and master key and clears the session info.
        /// </summary>
        public void Cleanup()
        {
            SBUtils.__Global.ReleaseArray(ref SessionID);
            SBUtils.__Global.ReleaseArray(ref MasterKey);

            this.SessionInfo = null;
        }

    }

#endregion SBSessionPool types
}
