/*
 * Names four JSON value kinds, numbered 0 to 3 from jsonNull to jsonNumber.
 */
using System; using SBJSON; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBJSON {
    public enum TSBJsonType:int {jsonNull, jsonBoolean, jsonString, jsonNumber}
}
