/*
 * Sets credentials and issues a search with scope, base DN, filter, attributes, sort keys,
 * controls, referral, server and user strings.
 */
namespace TlsHandshake{
public interface IQueryCommands{void SetCredentials(string user ,string password);void SendSearch(int scope ,string baseDn ,string filter ,string attributes ,string sortKeys ,string controls ,string referral ,string
 server ,string user ,string extra);}}
