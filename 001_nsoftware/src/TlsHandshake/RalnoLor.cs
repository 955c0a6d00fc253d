/*
 * Three mutable data holders with public fields and no behaviour, so any code holding a reference
 * can change them.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace TlsHandshake {
  internal class ItemStatus {
    public int Rank;
    public string Label;
    public int Level;
    public bool Enabled;
    public string Comment;
    public bool Hidden;

    /// <summary>
    /// Comment and Hidden are not set here, so they start as null and false.
    /// </summary>
    public ItemStatus(string label, int rank, int level, bool enabled) {
      this.Label = label;
      this.Rank = rank;
      this.Level = level;
      this.Enabled = enabled;
    }
  }

  internal class ConfigState {
    public bool IsReady;
    public int Width;
    public int Height;
    public int Depth;
    public int Offset;
    public int Limit;
    /// <summary>
    /// Version starts at 1, while the other numbers start at 0 and IsReady at false.
    /// </summary>
    public int Version = 1;
    /// <summary>
    /// Each instance gets its own new DefaultConfigSource object.
    /// </summary>
    public ByteBuffer2 Source = new DefaultConfigSource();

  }

  internal class ItemRecord {
    public string Title;
    public int Quantity;
    public int Capacity;
    public int Priority;
    public string Category;
    public string Description;
    public string Notes;
    public ArrayList Tags;

    public ItemRecord(string title, int quantity, int capacity, int priority, string category, string description, string notes, ArrayList tags) {
      this.Title = title;
      this.Quantity = quantity;
      this.Capacity = capacity;
      this.Priority = priority;
      this.Category = category;
      this.Description = description;
      this.Notes = notes;
      // The list reference is stored as given, so later changes to the caller's list show here.
      this.Tags = tags;
    }
  }
}
