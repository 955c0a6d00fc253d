using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace CertificateTools {
    internal class QosUpdater {
        /// <summary>
        /// Updates the QoS settings of a socket pair when a traffic setting is given.
        /// </summary>
        /// <param name="source">Source Socket</param>
        /// <param name="destination">Destination Socket</param>
        /// <param name="qosHandle">QoS handle</param>
        /// <param name="trafficType">Traffic type</param>
        /// <param name="flowId">Flow id</param>
        /// <param name="flags">Flags</param>
        public static void ApplyQos(Socket source, Socket destination, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
            // When both the traffic type and the flags are zero, no QoS update is made and the
            // socket pair keeps its current settings.
            if (trafficType != 0 || flags != 0) {
                NSSystem.UpdateQOS(source, destination, null, ref qosHandle, trafficType, ref flowId, flags);
            }            
        }
    }
}
