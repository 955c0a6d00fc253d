/*
 * Adds a BigNumber result value to the writable, payload-source and result-provider roles it
 * inherits.
 */
namespace App.Cryptography{
internal interface IHandleProvider2:IWritable ,IPayloadSource ,IResultProvider{BigNumber GetResultNumber();}}
