/*
 * Adds a BigNumber value to the writable, payload-source and handle-provider roles.
 */
namespace App.Cryptography{
internal interface ISecureHandleProvider:IWritable ,IPayloadSource ,IHandleProvider{BigNumber GetSecureNumber();}}
