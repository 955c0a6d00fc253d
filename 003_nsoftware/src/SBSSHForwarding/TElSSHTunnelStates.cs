/*
 * Keeps per-tunnel state for local and remote port forwarding. Each state owns a forwarding tunnel
 * component that it creates, fills from a TElSSHForwardingTunnel in Import and frees in Destroy.
 */
using SBBaseClasses;
using SBSSHCommon;

namespace SBSSHForwarding
{
    public class TElSSHLocalTunnelState : TElSSHTunnelState
    {
        protected internal TElLocalPortForwardSSHTunnel FTunnel;

        protected internal TElSSHLPFListeningThread FThread;

        /// <summary>
        /// Runs the base import first, then copies the forwarded port and the destination host and
        /// port into the owned local tunnel.
        /// </summary>
        protected internal override void Import(TElSSHForwardingTunnel Tunnel)
        {
            base.Import(Tunnel);
            FTunnel.Port = Tunnel.FForwardedPort;
            FTunnel.ToHost = Tunnel.FDestHost;
            FTunnel.ToPort = Tunnel.FDestPort;
        }

        public TElSSHLocalTunnelState(TElSSHForwardingTunnel Tunnel) : base(Tunnel)
        {
            FTunnel = new TElLocalPortForwardSSHTunnel((Component)null);
        }

        /// <summary>
        /// Frees the owned tunnel and writes the nulled reference back before the base destruction,
        /// so the field never points at a freed tunnel.
        /// </summary>
        public override void Destroy()
        {
            object tunnel = FTunnel;
            SBUtils.__Global.FreeAndNil(ref tunnel);
            FTunnel = (TElLocalPortForwardSSHTunnel)tunnel;
            base.Destroy();
        }
    }

    public class TElSSHRemoteTunnelState : TElSSHTunnelState
    {
        protected internal TElRemotePortForwardSSHTunnel FTunnel;

        /// <summary>
        /// Same copy as the local state, plus the forwarded host and the default-bind-address flag,
        /// which only the remote tunnel takes.
        /// </summary>
        protected internal override void Import(TElSSHForwardingTunnel Tunnel)
        {
            base.Import(Tunnel);
            FTunnel.Host = Tunnel.FForwardedHost;
            FTunnel.Port = Tunnel.FForwardedPort;
            FTunnel.ToHost = Tunnel.FDestHost;
            FTunnel.ToPort = Tunnel.FDestPort;
            FTunnel.UseDefaultBindAddress = Tunnel.UseDefaultBindAddress;
        }

        public TElSSHRemoteTunnelState(TElSSHForwardingTunnel Tunnel) : base(Tunnel)
        {
            FTunnel = new TElRemotePortForwardSSHTunnel((Component)null);
        }

        public override void Destroy()
        {
            object tunnel = FTunnel;
            SBUtils.__Global.FreeAndNil(ref tunnel);
            FTunnel = (TElRemotePortForwardSSHTunnel)tunnel;
            base.Destroy();
        }
    }
}
