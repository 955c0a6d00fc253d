/*
 * Defines the two JNLP security values and mirrors them as constants, then sets an error facility
 * code, one error code built on it and that error's message text.
 */
using System;using System.ComponentModel;using System.Text; namespace SBJNLP {
public enum TSBJNLPSecurityValue:int {jsvSandbox, jsvAllPermissions}
public static class __Global
{
    public const TSBJNLPSecurityValue jsvSandbox = TSBJNLPSecurityValue.jsvSandbox;
    public const TSBJNLPSecurityValue jsvAllPermissions = TSBJNLPSecurityValue.jsvAllPermissions;
    public const int ERROR_FACILITY_JLNP = 225280;
    /// <summary>
    /// Equals ERROR_FACILITY_JLNP plus one.
    /// </summary>
    public const int SB_JLNP_ERROR_NODE_NOT_FOUND = 225281;
    public const string SNodeNotFound = "<jnlp> node not found";
}}
