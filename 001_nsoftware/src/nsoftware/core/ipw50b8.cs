/*
 * A form-post client built on ipw50cg. It keeps two lists, name/value variables and
 * field-name/file-name pairs, that callers index from 1. Action 1 describes each entry as a part
 * to aky, creates a temporary file whose path goes to aky and to ai, sets a multipart/form-data
 * type using aky.h() as the boundary, and calls base.d(2). Action 2 empties both lists and calls
 * base.d(4); action 0 calls ay. The overrides forward callbacks to the owner when it is an
 * ipw50bh, and currentAction, guarded by ho, stops actions from overlapping.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ipw50b8 : ipw50cg
{
  private const int ActionNone = 0;
  internal const int akr = 1;
  private const int ActionReset = 2;
  protected internal ipw50ak aky;
  /// <summary>
  /// Set by each post to the temp file length plus 1, or to 1 when there are no fields. This keeps
  /// the progress divisor at least 1 once a post has run.
  /// </summary>
  private long uploadSize;
  private ipw50bh listener;

  /// <summary>
  /// 0 while idle; otherwise the code of the action that is running. It is changed only while
  /// holding the ho lock.
  /// </summary>
  private int currentAction = 0;
  /// <summary>
  /// Parallel arrays: varNames[i] goes with varValues[i], and fileVarNames[i] with fileNames[i].
  /// Each resize changes both arrays of a pair together.
  /// </summary>
  private ipw50v[] varNames = new ipw50v[0];
  private ipw50v[] varValues = new ipw50v[0];
  private ipw50v[] fileVarNames = new ipw50v[0];
  private ipw50v[] fileNames = new ipw50v[0];
  /// <summary>
  /// Callbacks reach the owner only when it is an ipw50bh; otherwise the overrides drop them.
  /// </summary>
  public ipw50b8(object owner, object context) : base(owner, context)
  {
    if (owner is ipw50bh) {
      listener = (ipw50bh)(owner);
    }

    aky = new ipw50ak(null, context);
  }

  /// <summary>
  /// Grows the file list by one and fills the new last slot. Because the setters are 1-based, the
  /// new count is also the new index: with 2 files, the count becomes 3 and entry 3 is set.
  /// </summary>
  public void a(ipw50v name, ipw50v fileName)
  {
    int count = b() + 1;
    l(count);
    a(count, name);
    d(count, fileName);
  }

  /// <summary>
  /// Appends a variable the same way: it grows the list by one and fills the new last entry, using
  /// the new count as its 1-based index.
  /// </summary>
  public void c(ipw50v name, ipw50v value)
  {
    int count = a() + 1;
    j(count);
    b(count, name);
    c(count, value);
  }

  /// <summary>
  /// Action 0, which goes to ay.
  /// </summary>
  public void f()
  {
    d(0);
  }

  /// <summary>
  /// Action 2, which resets both lists.
  /// </summary>
  public void c()
  {
    d(2);
  }

  /// <summary>
  /// Action 1, which posts.
  /// </summary>
  public void d()
  {
    d(1);
  }

  /// <summary>
  /// Passes the value to m first, then posts.
  /// </summary>
  public void a(ipw50v value)
  {
    m(value);
    d(1);
  }
  /// <summary>
  /// Takes an index that is already 0-based; an index out of range raises ipw50ax 158.
  /// </summary>
  private void checkFileIndex(int index)
  {
    if ((index < 0 || index >= fileVarNames.Length)) {
      throw (new ipw50ax(158));
    }
  }

  /// <summary>
  /// Resizes both file arrays to count, treating a negative count as 0. The overlapping prefix is
  /// copied and new slots are left null: growing from 2 to 4 copies slots 0 and 1, and shrinking
  /// from 4 to 1 keeps only slot 0.
  /// </summary>
  public void l(int count)
  {
    int size = (count < 0 ? 0 : count);
    ipw50v[] oldNames = fileVarNames;
    ipw50v[] oldFiles = fileNames;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        fileVarNames = new ipw50v[size];
        fileNames = new ipw50v[size];
        if ((size > oldNames.Length)) {
          size = oldNames.Length;
        }

        // Copies from the top down. size was first clamped to the old length, so no read goes past
        // the old arrays.
        while ((size-- > 0)) {
          fileVarNames[size] = oldNames[size];
          fileNames[size] = oldFiles[size];
        }

      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public int b()
  {
    int count = fileVarNames.Length;
    return count;
  }

  /// <summary>
  /// 1-based, so index 1 writes slot 0. The bounds check runs under the same lock as the resize, so
  /// the array can't change between the check and the write.
  /// </summary>
  public void a(int index, ipw50v name)
  {
    index = index - 1;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        checkFileIndex(index);
        fileVarNames[index] = name;
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  /// <summary>
  /// Getters check bounds but read without taking the lock.
  /// </summary>
  public ipw50v g(int index)
  {
    index = index - 1;
    checkFileIndex(index);
    ipw50v name = fileVarNames[index];
    return name;
  }

  public void d(int index, ipw50v fileName)
  {
    index = index - 1;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        checkFileIndex(index);
        fileNames[index] = fileName;
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public ipw50v h(int index)
  {
    index = index - 1;
    checkFileIndex(index);
    ipw50v fileName = fileNames[index];
    return fileName;
  }
  /// <summary>
  /// The variable counterpart of checkFileIndex, failing with ipw50ax 159.
  /// </summary>
  private void checkVarIndex(int index)
  {
    if ((index < 0 || index >= varNames.Length)) {
      throw (new ipw50ax(159));
    }
  }

  /// <summary>
  /// Resizes the variable arrays by the same rules as l(count): negatives become 0, the prefix is
  /// copied and new slots are null.
  /// </summary>
  public void j(int count)
  {
    int size = (count < 0 ? 0 : count);
    ipw50v[] oldNames = varNames;
    ipw50v[] oldValues = varValues;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        varNames = new ipw50v[size];
        varValues = new ipw50v[size];
        if ((size > oldNames.Length)) {
          size = oldNames.Length;
        }

        while ((size-- > 0)) {
          varNames[size] = oldNames[size];
          varValues[size] = oldValues[size];
        }

      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public int a()
  {
    int count = varNames.Length;
    return count;
  }

  public void b(int index, ipw50v name)
  {
    index = index - 1;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        checkVarIndex(index);
        varNames[index] = name;
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public ipw50v i(int index)
  {
    index = index - 1;
    checkVarIndex(index);
    ipw50v name = varNames[index];
    return name;
  }

  public void c(int index, ipw50v value)
  {
    index = index - 1;
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        checkVarIndex(index);
        varValues[index] = value;
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public ipw50v k(int index)
  {
    index = index - 1;
    checkVarIndex(index);
    ipw50v value = varValues[index];
    return value;
  }

  public int e()
  {
    int action = currentAction;
    return action;
  }

  public void d(int action)
  {
    doAction(action);
  }
  /// <summary>
  /// Action 0 calls ay and skips the busy check. Any other code claims currentAction under the lock
  /// and fails with ipw50ax 532 if an action is already running. Codes other than 1 and 2 do
  /// nothing more.
  /// </summary>
  private void doAction(int action)
  {
    if (action == 0) {
      ay();
    }
    else {
      ipw50t tempFile;

      int varCount;
      int fileCount;
      int varIndex;
      int fileIndex;
      {
        object  lockObj;
        System.Threading.Monitor.Enter(lockObj = ho);
        try {
          if (currentAction != 0) {
            throw (new ipw50ax(532));
          }

          ai();
          currentAction = action;
        }
        finally {
          System.Threading.Monitor.Exit(lockObj);
        }

      }
      // Stays null when there are no fields; this skips the temp-file cleanup and makes uploadSize
      // 1.
      tempFile = null;
      try {
        try {
          int selected = action;
          switch (selected) {
            case 2:
              j(0);
              l(0);
              base.d(4);
              break;

            case 1:
              // aky is filled from scratch with one part per variable and per file. Variables take
              // parts 0 to varCount-1 and files follow them: 2 variables and 3 files give 5 parts,
              // with the files at 2, 3 and 4.
              aky.t(5);
              varCount = a();
              fileCount = b();
              aky.u(varCount + fileCount);
              for (varIndex = 0; (varIndex < varCount); varIndex++) {
                // A variable part holds the value bytes and a Content-Disposition header with the
                // field name.
                aky.a(varIndex, ipw50bm.c(varValues[varIndex]));
                aky.b(varIndex, 0);
                aky.b(varIndex, ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Disposition: form-data; name=\""), varNames[varIndex]), ipw50v.a("\"")), ipw50q.o));
              }

              for (fileIndex = 0; (fileIndex < fileCount); fileIndex++) {
                // A file part refers to the file by name, is typed application/octet-stream, and
                // has a header that carries both the field name and the file name.
                aky.c(varCount + fileIndex, fileNames[fileIndex]);
                aky.a(varCount + fileIndex, ipw50v.a("form-data"));
                aky.e(varCount + fileIndex, ipw50v.a("application/octet-stream"));
                aky.b(varCount + fileIndex, 4);
                aky.b(varCount + fileIndex, ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Disposition: form-data; name=\""), fileVarNames[fileIndex]), ipw50v.a("\"; filename=\"")), fileNames[fileIndex]), ipw50v.a("\"")), ipw50q.o), ipw50v.a("Content-Type: application/octet-stream")), ipw50q.o));
              }

              // Only runs when there is at least one part; with none, no temp file is created and
              // no content type is passed to p.
              if (((varCount + fileCount) > 0)) {
                tempFile = ipw50t.a("ipw", "tmp");
                aky.a(ipw50bm.c(ipw50v.a(tempFile.k())));
                aky.t(3);
                p(ipw50v.a(ipw50v.a(ipw50v.a("multipart/form-data; boundary=\""), aky.h()), ipw50v.a("\"")));
                ai(ipw50v.a(tempFile.k()));
              }

              // For a temp file of 999 bytes, uploadSize is 1000.
              uploadSize = (tempFile == null ? 1L : tempFile.l() + 1L);
              base.d(2);
              break;
          }
        }
        catch (ipw50ax error) {
          // Only the first recorded error is kept; the finally block throws it again.
          if (hp == null) {
            hp = error;
          }

        }
      }
      finally {
        // Runs e() on the temp file whenever one was created, ignoring its failures so they can't
        // replace the outcome of the action.
        if (tempFile != null) {
          try {
            tempFile.e();
          }
          catch (Exception) {}
        }

        {
          object  lockObj;
          System.Threading.Monitor.Enter(lockObj = ho);
          try {
            // Cleared before any error is thrown again, so a failed action does not block the next
            // one. Error 201 also calls a(false, 0L), and errors from that call are swallowed.
            currentAction = 0;
            if (hp != null) {
              if (hp.b() == 201) {
                try {
                  a(false, 0L);
                }
                catch (ipw50ax) {}
              }

              throw (hp);
            }
          }
          finally {
            System.Threading.Monitor.Exit(lockObj);
          }

        }
      }
    }
  }

  /// <summary>
  /// Forwards to the listener when there is one. In this override and in b(ipw50ax), a null error
  /// is reported as code 0 with the text "OK".
  /// </summary>
  public override void c(ipw50ax error)
  {
    if (listener != null) {
      if (error != null) {
        listener.a(error.b(), error.c());
      }
      else {
        listener.a(0, ipw50v.a("OK"));
      }
    }
  }

  public override void b(ipw50ax error)
  {
    if (listener != null) {
      if (error != null) {
        listener.b(error.b(), error.c());
      }
      else {
        listener.b(0, ipw50v.a("OK"));
      }
    }
  }

  /// <summary>
  /// Requires a non-null error, since it has no "OK" case.
  /// </summary>
  public override void a(ipw50ax error)
  {
    if (listener != null) {
      listener.c(error.b(), error.c());
    }
  }

  public override void b(ipw50v field, ipw50v value)
  {
    if (listener != null) {
      listener.a(field, value);
    }
  }

  public override void a(ipw50v name, ipw50v value, ipw50v domain, ipw50v path, ipw50v expires, bool secure)
  {
    if (listener != null) {
      listener.a(name, value, domain, path, expires, secure);
    }
  }

  /// <summary>
  /// Direction 0 is the upload side, as its progress uses uploadSize; direction 1 carries received
  /// data. Nothing is forwarded once hp holds an error.
  /// </summary>
  public override void c(int direction)
  {
    if ((direction == 0 && listener != null && hp == null)) {
      listener.a(0);
    }

    if ((direction == 1 && listener != null && hp == null)) {
      listener.b();
    }
  }

  /// <summary>
  /// The percentage is computed in long and then cast, so count * 100 can't overflow int: 500 of an
  /// uploadSize of 1000 gives 50. Direction 1 passes the count and the data through unchanged.
  /// </summary>
  public override void a(int direction, int count, byte[] data)
  {
    if ((direction == 0 && listener != null && hp == null)) {
      listener.a((int)(count * 100L / uploadSize));
    }

    if ((direction == 1 && listener != null && hp == null)) {
      listener.a(count, data);
    }
  }

  /// <summary>
  /// On completion the upload side reports 100, and the receive side calls listener.a().
  /// </summary>
  public override void b(int direction)
  {
    if ((direction == 0 && listener != null && hp == null)) {
      listener.a(100);
    }

    if ((direction == 1 && listener != null && hp == null)) {
      listener.a();
    }
  }
}
}
