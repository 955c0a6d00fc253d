/*
 * Internal contract exposing a length as a long.
 */
namespace App.Cryptography{
internal interface ILengthProvider{long GetLength();}}
