/*
 * A progress callback without a sender; the handler can write a choice into elements of the Action
 * array.
 */
using System;

namespace CadesSigning
{
    public delegate void ChainValidationProgressHandler(string ValidationEventType, string Cert, string CACert, int[] Action);
}
