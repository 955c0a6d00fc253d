/*
 * Lets an object list the property names that describe it and report whether it should be
 * serialized.
 */
namespace App.Cryptography{
public interface IDescriptiveObject{string[] GetDescriptiveProps();bool GetShouldSerialize();}}
