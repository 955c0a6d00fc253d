/*
 * Pairs a GCHandle with a native pointer; the implicit conversion to nint returns Ptr alone and
 * never reads Handle.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;


using SBConstants;
using Microsoft.Win32.SafeHandles;

#pragma warning disable CS8981

namespace SBDynStruct
{
  public struct TSBArrayPointer
  {
    public GCHandle Handle;
    public nint Ptr;

    public static implicit operator nint(TSBArrayPointer AValue)
    {
      IntPtr Result = AValue.Ptr;
      return Result;
    }
  }  

  /// <summary>
  /// Empty class deriving from __Global, exposing its statics.
  /// </summary>
  public class Unit : __Global
  {
    public Unit()
    {
    }
  }
}
