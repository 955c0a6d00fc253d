using System;
using System.Collections.Generic;

namespace nsoftware.BribeNex {
// The typed enumerators the calendar record lists hand out (CalCustomPropList, CalFreeBusyList, CalLockList,
// CalRecurrenceList, CalReportFilterList), written from those callers in the form of CalCalendarInfoEnumerator: each item of the
// storage list is wrapped as the list's record type.
public class CalRecordEnumerator<T> : IEnumerator<T>, System.Collections.IEnumerator, IDisposable {
  private System.Collections.IEnumerator __enumerator;
  private CertificateTools.ObjectTransform Wrap;
  internal CalRecordEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
    this.__enumerator = enumerator;
    this.Wrap = wrap;
  }
  protected object WrapHelper(object o) {
    return (o != null ? Wrap(o) : null);
  }
  public T Current {
    get { return (T)WrapHelper(__enumerator.Current); }
  }
  object System.Collections.IEnumerator.Current {
    get { return WrapHelper(__enumerator.Current); }
  }
  public bool MoveNext() {
    return __enumerator.MoveNext();
  }
  public void Reset() {
    __enumerator.Reset();
  }
  public void Dispose() {
    __enumerator = null;
  }
}
public class CalCustomPropEnumerator : CalRecordEnumerator<CalCustomProp> {
  internal CalCustomPropEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
public class CalFreeBusyEnumerator : CalRecordEnumerator<CalFreeBusy> {
  internal CalFreeBusyEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
public class CalLockEnumerator : CalRecordEnumerator<CalLock> {
  internal CalLockEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
public class CalRecurrenceEnumerator : CalRecordEnumerator<CalRecurrence> {
  internal CalRecurrenceEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
public class CalReportFilterEnumerator : CalRecordEnumerator<CalReportFilter> {
  internal CalReportFilterEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
}

namespace nsoftware.IPWorks {
// The same for the sync lists CalTimezoneList and AtomChannelList.
public class CalTimezoneEnumerator : nsoftware.BribeNex.CalRecordEnumerator<CalTimezone> {
  internal CalTimezoneEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
public class AtomChannelEnumerator : nsoftware.BribeNex.CalRecordEnumerator<AtomChannel> {
  internal AtomChannelEnumerator(System.Collections.IEnumerator enumerator, CertificateTools.ObjectTransform wrap) : base(enumerator, wrap) { }
}
}
