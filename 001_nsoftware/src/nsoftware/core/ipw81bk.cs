namespace nsoftware.core {
    internal class ipw81bk : ipw81dc {

        /// <summary>
        /// Runs once, before this type's first use, setting fields inherited from ipw81dc.
        /// </summary>
        static ipw81bk() {
            ipworksLocations = 0;
            SQBUtilities = 1;
            ipworksBuild = 2;
        }
    }

}
