/*
 * Combines factory, writable and payload-source roles with access to a BigNumber descriptor value.
 */
namespace App.Cryptography{
internal interface IDescriptorSource:IDescriptorProvider ,IWritable ,IPayloadSource{BigNumber GetDescriptorNumber();}}
