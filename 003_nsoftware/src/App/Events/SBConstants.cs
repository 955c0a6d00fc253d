/*
 * Declares the TLS event callbacks a component can raise, plus delegate types for processing,
 * certificate, password-prompt and file-data events. Handlers answer back through ref parameters
 * or through array arguments, whose elements the handler can set and the caller reads after the
 * call.
 */
using System;

#pragma warning disable CS0168, CS1591, CS0169, CS3021
namespace App.Events
{
    public interface ITlsEventSink
    {
        void FireError(System.Int32 ErrorCode, System.String Description);
        void FireExternalSign(System.String OperationId, System.String HashAlgorithm, System.String Pars, System.String Data, System.String[] SignedData);
        void FireNotification(System.String EventID, System.String EventParam);
        /// <summary>
        /// Accept is an array so the sink can write its decision into an element that the caller
        /// still sees after the call returns.
        /// </summary>
        void FireTLSCertValidate(System.String ServerHostname, System.String ServerIP, System.Boolean[] Accept);
        void FireTLSCertNeeded(System.String Host, System.String CANames);
        void FireTLSHandshake(System.String Host, System.Boolean[] Abort);
        void FireTLSEstablished(System.String Host, System.String Version, System.String Ciphersuite, System.Byte[] ConnectionId, System.Boolean[] Abort);
        void FireTLSShutdown(System.String Host);
    }
    public delegate void BeforeProcessHandler(object Sender, ref System.Boolean Skip);
    public delegate void CertificateElementHandler(System.Int32 ElementKind, System.String Cert, System.String CACert, System.String Location, System.Int32[] Action);
    public delegate void PasswordPromptHandler(object Sender, System.String Prompt, ref System.String NewPassword, ref System.Boolean Cancel);
    public delegate void CertificateNeededHandler(System.String Host, System.String CANames);

    /// <summary>
    /// DataSource, LocalPath and Skip are ref, so the handler's assignments replace the caller's
    /// own variables.
    /// </summary>
    public delegate void FileDataHandler(object Sender, System.String FileName, System.Int64 FileSize, ref System.Int32 DataSource, ref System.String LocalPath, ref System.Boolean Skip);
}
