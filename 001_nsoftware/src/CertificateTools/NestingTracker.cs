/*
 * Keeps a stack of NestingFrame objects, with current pointing at the top frame after each Push,
 * Pop or Reset. CurrentValue and SetValue use that frame's _4wD, or defaultValue while the stack
 * is empty.
 */
using System;
using Asn1Support;

namespace CertificateTools
{
  internal class NestingTracker
  {
    private NestingFrame current;
    private ObjectList frames = new ObjectList();
    private int defaultValue;

    public void Push(int kind)
    {
      // Kinds other than 0 and 1 are ignored, leaving the stack and current unchanged.
      if (kind != 0 && kind != 1) { return; }
      frames.Add(new NestingFrame(kind));
      current = (NestingFrame)frames[frames.Count - 1];
    }

    public void Pop()
    {
      if (frames.Count <= 0) { return; }
      frames.RemoveAt(frames.Count - 1);
      current = frames.Count > 0 ? (NestingFrame)frames[frames.Count - 1] : null;
      if (current == null)
      {
        // Emptying the stack leaves defaultValue at 4, so IsEmpty stays false until Reset or
        // SetValue(0) clears it.
        defaultValue = 4;
      }
    }

    public void Increment()
    {
      current._5be++;
    }

    public int CurrentCount()
    {
      return current._5be;
    }

    public int Depth()
    {
      return frames.Count;
    }

    public bool HasFrame()
    {
      return current != null;
    }

    public bool IsEmpty()
    {
      return current == null && frames.Count == 0 && defaultValue == 0;
    }

    public void Reset()
    {
      frames.Clear();
      current = null;
      defaultValue = 0;
    }

    public int CurrentValue()
    {
      return current != null ? current._4wD : defaultValue;
    }

    public void SetValue(int newValue)
    {
      if (current != null)
      {
        current._4wD = newValue;
        return;
      }
      defaultValue = newValue;
    }
  }
}
