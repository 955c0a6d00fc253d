namespace ipw240P {
#pragma warning disable 1591

internal partial class dFV : Md {
}
}
