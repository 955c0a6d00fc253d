/*
 * Internal contract for anything that can hand out an IHandleFactory.
 */
namespace App.Cryptography{
internal interface IDescriptorProvider{IHandleFactory GetFactory();}}
