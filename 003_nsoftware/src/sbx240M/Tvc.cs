/*
 * Keeps a list of TvL records, each holding a key and a Tyu value, and guards it with a write lock
 * taken from the shared resource pool. G stores a key/value pair either by reusing the first
 * record whose M() is true or by appending a new record. J disposes every value and record and
 * then empties the list. xg runs J before it frees the list and returns the lock to the pool.
 */
using System.Collections;

namespace sbx240M {
public class Tvc : Jo {
 protected System.Collections.ArrayList S ;
 protected SBSharedResource.TElSharedResource v ;
 protected int fer ;
 protected void G() => this.v .WaitToWrite() ;
 protected void k() => this.v .Done() ;
 public Tvc() {
  S= new System.Collections.ArrayList();
  // The lock resource is returned to the pool only in xg, after J has used it for the last time.
  this.v= SBSharedResource.__Global.SharedResourcePool() .Acquire();
  fer= 100;
 }
 public override void xg() {
  Tvc self= this;
  // J takes the write lock itself, so it has to run while v is still held.
  self.J();
  { object disposed = S; Jx.xg(ref disposed); S = (System.Collections.ArrayList)disposed; }
  SBSharedResource.__Global.SharedResourcePool() .NeoReleaseAndNil(ref this.v );
 }
 public void G(long key, Tyu value) {
  Tvc self= this;
  self.G();
  try {
   TvL record= default;
   record = null;
   { 
int last;
int index;
last= S.Count - 1;
index= 0;
// The count-1/last++ pattern walks indexes 0 to Count-1, and the preceding check skips the loop
// entirely when the list is empty.
if (index <= last) {
 last++;
 do {
  if ((S[index] as TvL) .M()) {
   record= S[index] as TvL;
   break;
  }
  index++;
 } while (index != last);
}
}
   // When no existing record can be reused, a new TvL is attached to this list through S(this) and
   // given its own Tyu copy of the value.
   if (record != null) {
    record.M(false);
    record.w(key);
    // A null value releases the value object and clears the record's reference to it.
    if (value == null) {
     if (record.I() != null) {
      Tyu oldValue= record.I();
      { object disposed = oldValue; Jx.xg(ref disposed); oldValue = (Tyu)disposed; }
      record.k(null);
     }
    }
    else {
     if (record.I() == null)
      record.k(new Tyu());
     record.I() .ig(value);
    }
   }
   else {
    record= new TvL();
    record.S(this);
    record.M(false);
    record.w(key);
    record.k(new Tyu());
    record.I() .ig(value);
    S.Add(record);
   }
  }
  finally {
   self.k();
  }
 }
 public void J() {
  Tvc self= this;
  self.G();
  try {
   { 
int last;
int index;
last= S.Count - 1;
index= 0;
if (index <= last) {
 last++;
 do {
  if ((S[index] as TvL) .I() != null) {
   Tyu value= (S[index] as TvL) .I();
   { object disposed = value; Jx.xg(ref disposed); value = (Tyu)disposed; }
  }
  { object disposed = S[index] as TvL; Jx.xg(ref disposed); }
  index++;
 } while (index != last);
}
}
   // The list is cleared only after every entry has been disposed, so no disposed entries are left
   // in it.
   S.Clear();
  }
  finally {
   self.k();
  }
 }
}
}
