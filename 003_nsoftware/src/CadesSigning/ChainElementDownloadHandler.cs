/*
 * A callback without a sender; writes the handler makes to elements of the Action array are
 * visible to the caller.
 */
using System;

namespace CadesSigning
{
    public delegate void ChainElementDownloadHandler(int ElementKind, string Cert, string CACert, string Location, int[] Action);
}
