/*
 * An error callback taking a numeric code and a description, without a sender argument.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public delegate void ErrorHandler(int ErrorCode, string Description);
}
