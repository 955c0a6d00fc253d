/*
 * ExpectSession keeps per-session state: timeouts, idle tracking, a stack of owning threads,
 * pending interrupts and string options read or written through ApplyOption. It can also record
 * traffic as lines of the form expect -exact "..." and send ... "..." to a file, to an in-memory
 * buffer, or to both. WaitFor, WaitRemaining and WaitShort wait in short slices on SyncRoot.
 * Setters and RaiseInterrupted wake those waiters with NotifyAll. CalendarAlarm builds and parses
 * VALARM blocks, CalendarProperties is a case-insensitive key/value list with a cursor, and
 * ChannelSlot and StringTriplet are small value holders.
 */
using System;
using Asn1Support;
using System.Threading;

using System.IO;
namespace CertificateTools {
#region InnerClasses
internal partial class ExpectSession : ByteConstants {
/// <summary>
/// WriteCommand only writes output for PhaseStart (an expect line) and PhaseMiddle (a send line);
/// any other mode records nothing.
/// </summary>
internal const int PhaseStart = (0);
internal const int PhaseMiddle = (1);
internal const int PhaseEnd = (2);
internal const int OriginStart = (0);
internal const int OriginCurrent = (1);
internal const int OriginEnd = (2);
internal const int OriginOther = (3);
/// <summary>
/// Fallback used by the constructor when probing SynchronizationContext.Current throws.
/// </summary>
static private bool DefaultGuiAvailable=true;
static internal string[] ModeNames={ "CLIENT", "SERVER", "INFO"};

protected internal ChannelSlot Slot;
/// <summary>
/// Multiplied by TimeoutInMilliseconds in WaitRemaining to give the timeout budget; 0 means no
/// deadline is stamped.
/// </summary>
protected internal int RetryCount;
protected internal bool UseDaemonThreads=true;
/// <summary>
/// Start time of the current timeout window in milliseconds; 0 means no timeout is running.
/// </summary>
protected internal long LastTimeoutStamp;
protected internal bool AbsoluteTimeout;
protected internal int IdleLimit;
/// <summary>
/// Only ever 1000 or 1, switched by the boolean TimeoutInMilliseconds option, so RetryCount counts
/// seconds or milliseconds.
/// </summary>
protected internal int TimeoutInMilliseconds=1000;
/// <summary>
/// Stamped only when IdleLimit is nonzero; otherwise held at 0.
/// </summary>
protected internal long LastActivityTicks;
protected internal Thread ActiveThread;
protected internal bool SynchronizeEvents;
/// <summary>
/// Holds the earlier ActiveThread values pushed by SetActiveThread so that PopThread can restore
/// them in LIFO order.
/// </summary>
private ObjectList threadStack = new ObjectList();
private bool useMasterThread=true;
private bool guiAvailable;
private FileWriteStream recordingStream;
private bool useCustomAwtEventQueue=true;
/// <summary>
/// In-memory recording; it is non-null only while RecordToString has been set to "on".
/// </summary>
protected internal ByteBuffer2 Transcript;
private String recordToFile="";
private String threadCulture="";
private String threadUiCulture="";
private int logLevel=1;
/// <summary>
/// GUI availability starts as true when the constructing thread has a SynchronizationContext. If
/// that probe throws, DefaultGuiAvailable is used, and a NativeException from either call is
/// swallowed.
/// </summary>
internal ExpectSession ( object owner):base(owner){
try {
try {
 SetGuiAvailable(System.Threading.SynchronizationContext.Current!=null);
return;
}
catch (Exception) {
}
SetGuiAvailable(DefaultGuiAvailable);
}
catch (NativeException) {
}
}
/// <summary>
/// Static, so the context is created at most once per process and shared by every session.
/// </summary>
static private bool contextChecked=false;
static private object cachedContext=null;
private object CreateContext(){
return null;
}
/// <summary>
/// The flag is set before CreateContext runs, so a failing creation is not retried; any exception
/// yields null.
/// </summary>
private object GetContext(){
try {
if (!contextChecked) {
contextChecked=true;
cachedContext=CreateContext();
}
return cachedContext;
}catch (Exception) {
return null;
}
}
protected internal void SetUseMasterThread(bool value) {
useMasterThread=value;
}
protected internal bool GetUseMasterThread() {
return useMasterThread;
}
protected internal void SetSynchronizeEvents(bool value) {
SynchronizeEvents=value;
}
protected internal bool GetSynchronizeEvents() {
return SynchronizeEvents;
}
public virtual int GetLogLevel() {
return logLevel;
}
public virtual void SetLogLevel(int value) {
logLevel=value;
}
/// <summary>
/// Does nothing when UseMasterThread is off, so ActiveThread is left untouched.
/// </summary>
internal void PushCurrentThread() {
if (useMasterThread) {
SetActiveThread(ThreadWaiter.CurrentThread());
}
}
internal Thread GetActiveThread() {
return ActiveThread;
}
/// <summary>
/// Pushes the previous owner (possibly null) only when the owner actually changes. Setting the same
/// thread twice adds no stack entry.
/// </summary>
internal void SetActiveThread(Thread thread) {
if ((ActiveThread)!=(thread)) {
threadStack.Add(ActiveThread);
ActiveThread=thread;
}
}
/// <summary>
/// With an empty stack the owner becomes null instead of failing.
/// </summary>
internal virtual void PopThread() {
if (threadStack.Count>0) {
ActiveThread=(Thread)threadStack[threadStack.Count-1];
threadStack.RemoveAt(threadStack.Count-1);
}
else {
ActiveThread=null;
}
}
public String GetThreadCulture() {
return threadCulture;
}
public void SetThreadCulture(String value) {
threadCulture=value;
}
public String GetThreadUiCulture() {
return threadUiCulture;
}
public void SetThreadUiCulture(String value) {
threadUiCulture=value;
}
/// <summary>
/// Each known option returns its current value as text on a get and applies the value on a set,
/// after which it returns "". Booleans are rendered with C# bool formatting ("True"/"False").
/// Unrecognised names fall through to the base class.
/// </summary>
protected internal override String ApplyOption(PropertyRequest request) {
if (request.Is("AbsoluteTimeout")) {
if (request.IsGet()) {
return ""+(IsAbsoluteTimeout());
}
SetAbsoluteTimeout(request.GetBoolValue());
}
 else if (request.Is("UseMasterThread")) {
if (request.IsGet()) {
return ""+(GetUseMasterThread());
}
SetUseMasterThread(request.GetBoolValue());
}
 else if (request.Is("SynchronizeEvents")) {
if (request.IsGet()) {
return ""+(GetSynchronizeEvents());
}
SetSynchronizeEvents(request.GetBoolValue());
}
 else if (request.Is("TimeoutInMilliseconds")) {
// Exposed as a boolean: true selects a 1 ms unit and false a 1000 ms unit. For example, RetryCount
// 30 with this option true gives a 30 ms budget in WaitRemaining.
if (request.IsGet()) {
return ""+((TimeoutInMilliseconds==1));
}
TimeoutInMilliseconds=request.GetBoolValue()?1:1000;
}
 else if (request.Is("GuiAvailable")) {
if (request.IsGet()) {
return ""+(IsGuiAvailable());
}
SetGuiAvailable(request.GetBoolValue());
}
 else if (request.Is("RecordToFile")) {
if (request.IsGet()) {
return GetRecordToFile();
}
SetRecordToFile(request.GetStringValue());
}
 else if (request.Is("RecordToString")) {
if (request.IsGet()) {
if (Transcript!=null) {
return StringUtil.BytesToString(Transcript.ToArray());
}
return "";
}
// "on" (any case) starts a fresh, empty buffer and discards earlier content; any other value turns
// in-memory recording off.
if (StringUtil.EqualsIgnoreCase(request.GetValue(),"on")) {
Transcript=new ByteBuffer2();
}
 else {
Transcript=null;
}
}
 else if (request.Is("UseCustomAWTEventQueue")) {
if (request.IsGet()) {
return ""+(GetUseCustomAWTEventQueue());
}
SetUseCustomAWTEventQueue(request.GetBoolValue());
}
 else if (request.Is("ThreadCulture")) {
if (request.IsGet()) {
return GetThreadCulture();
}
SetThreadCulture(request.GetStringValue());
}
 else if (request.Is("ThreadUICulture")) {
if (request.IsGet()) {
return GetThreadUiCulture();
}
SetThreadUiCulture(request.GetStringValue());
}
 else if (request.Is("UseDaemonThreads")) {
if (request.IsGet()) {
return ""+(UseDaemonThreads);
}
UseDaemonThreads=request.GetBoolValue();
}
 else if (request.Is("LogLevel")) {
if (request.IsGet()) {
return ""+(GetLogLevel());
}
SetLogLevel(request.GetIntValue());
}
 else {
return base.ApplyOption(request);
}
return "";
}
public virtual void SetAbsoluteTimeout(bool value) {
AbsoluteTimeout=value;
}
public virtual bool IsAbsoluteTimeout() {
return AbsoluteTimeout;
}
public void SetRecordToFile(String value) {
recordToFile=value;
}
public String GetRecordToFile() {
return recordToFile;
}
/// <summary>
/// The clamp keeps RetryCount*1000 within int range (2147483*1000 = 2,147,483,000). NotifyAll wakes
/// threads blocked in WaitFor so they re-evaluate the new value.
/// </summary>
public virtual void SetRetryCount(int value) {
lock (SyncRoot) {
if (value>2147483) {
value=2147483;
}
RetryCount=value;
ThreadWaiter.NotifyAll(SyncRoot);
}
}
public virtual int GetRetryCount() {
return RetryCount;
}
/// <summary>
/// Restamping makes the new limit count from now, then the overridable hook is told.
/// </summary>
public void SetIdleLimit(int value) {
IdleLimit=value;
StampActivity();
OnIdleLimitChanged(value);
}
protected internal virtual void OnIdleLimitChanged(int value) {
}
public int GetIdleLimit() {
return IdleLimit;
}
public bool GetUseCustomAWTEventQueue() {
return useCustomAwtEventQueue;
}
public void SetUseCustomAWTEventQueue(bool value) {
useCustomAwtEventQueue=value;
}
/// <summary>
/// Under the lock: claims thread ownership when events are synchronized, restarts the timeout and
/// idle windows, and clears any leftover pending exception.
/// </summary>
internal virtual void ResetSession4() {
lock (SyncRoot) {
if (SynchronizeEvents) {
PushCurrentThread();
}
StampTimeout();
PendingException=null;
}
}
internal virtual void StampTimeout() {
StampActivity();
// Also refreshes the idle stamp; a RetryCount of 0 leaves LastTimeoutStamp at 0, meaning no
// deadline.
LastTimeoutStamp=(RetryCount==0)?0:ArrayUtil.CurrentTimeMillis();
}
internal virtual void StampActivity() {
LastActivityTicks=(IdleLimit==0)?0:ArrayUtil.CurrentTimeMillis();
}
public virtual void Interrupt() {
RaiseInterrupted();
}
/// <summary>
/// Stores the interrupt as the pending exception and wakes waiters, so a thread in WaitFor reaches
/// CheckPendingException promptly.
/// </summary>
internal virtual void RaiseInterrupted() {
lock (SyncRoot) {
SetPendingException(new NativeException(InterruptedErrorCode,"Interrupted."));
ThreadWaiter.NotifyAll(SyncRoot);
}
}
public override void OnInterruptRequested(bool value) {
if ((value)&&(!Disposed)) {
RaiseInterrupted();
}
}
/// <summary>
/// A true value is kept only when GetContext returns null; false is stored as is.
/// </summary>
public override void SetGuiAvailable(bool value) {
lock (SyncRoot) {
guiAvailable=value;
if (value) {
guiAvailable=GetContext()==null;
}
}
}
public override bool IsGuiAvailable() {
return guiAvailable;
}
/// <summary>
/// Idle time always restarts on incoming data. The timeout window slides forward only when it is
/// not absolute and a deadline is running.
/// </summary>
public virtual void OnDataRead(int count) {
StampActivity();
if (!AbsoluteTimeout && LastTimeoutStamp!=0) {
StampTimeout();
}
}
public virtual void WaitShort() {
WaitFor(50);
}
public virtual void WaitRemaining() {
// The remaining time is LastTimeoutStamp + RetryCount*TimeoutInMilliseconds - now. Example: stamp
// at T, RetryCount 5, unit 1000, now T+4200, giving 800. Once past the deadline the value goes
// negative and WaitFor throws 201. With no deadline, 100 is used.
int remaining=((LastTimeoutStamp==0)?100:(int)(LastTimeoutStamp+(RetryCount*TimeoutInMilliseconds-ArrayUtil.CurrentTimeMillis())));
WaitFor(remaining);
}
/// <summary>
/// Negative input throws Timeout. Zero only checks for a pending exception. Positive waits last at
/// most 20 ms, so callers must loop, and a pending exception is checked both before and after the
/// wait.
/// </summary>
internal virtual void WaitFor(int milliseconds) {
lock (SyncRoot) {
if (milliseconds<0) {
throw new NativeException(201,"Timeout.");
}
CheckPendingException();
// When a GUI is marked available, the delegate invoker is initialised before blocking.
if (guiAvailable && DelegateInvoker.IsLoaded) {
DelegateInvoker.InvokeInitializer();
}
if (milliseconds>0) {
ThreadWaiter.Wait(SyncRoot,milliseconds>20?20:milliseconds);
}
CheckPendingException();
}
}
/// <summary>
/// Any earlier recording file is closed first. An open failure is reported as FileOpenErrorCode.
/// The in-memory transcript is emptied but stays enabled.
/// </summary>
internal void OpenRecording() {
CloseRecording();
if (recordToFile.Length>0) {
try {
recordingStream=new FileWriteStream(recordToFile,true,FileShare.ReadWrite);
}
catch (IOException) {
throw new NativeException(FileOpenErrorCode,"Error opening file specified by RecordToFile.");
}
}
if (Transcript!=null) {
Transcript.Clear();
}
}
/// <summary>
/// Errors on close are ignored, and the field is cleared even if Close throws.
/// </summary>
internal void CloseRecording() {
if (recordingStream!=null) {
try {
recordingStream.Close();
}
catch (IOException) {
}
finally {
recordingStream=null;
}
}
}
/// <summary>
/// Sends the same bytes to both sinks; a file write error becomes FileWriteErrorCode before the
/// transcript is appended.
/// </summary>
internal void WriteRecording(byte[] data) {
if (recordingStream!=null) {
try {
recordingStream.WriteBytes(data);
}
catch (IOException) {
throw new NativeException(FileWriteErrorCode,"Error writing recorded data to file.");
}
}
if (Transcript!=null) {
Transcript.Append(data);
}
}
internal void SendBytes(int mode,byte[] data) {
WriteCommand(mode,data,0,data.Length);
}
/// <summary>
/// Does nothing unless some recording sink is active or the length is zero. A partial range is
/// copied out first. Data counts as binary when it holds any line break other than CRLF. For
/// example, "a\r\nb" is written with send -nonewline, and "a\nb" with send -binary, where the LF is
/// escaped.
/// </summary>
internal void WriteCommand(int mode,byte[] data,int offset,int length) {
if ((recordingStream!=null) || (Transcript!=null)) {
if (length>0) {
if ((offset!=0) || (length!=data.Length)) {
data=StringUtil.SubArray(data,offset,length);
}
bool binary=!HasOnlyCrLfLineBreaks(data);
switch (mode) {
case PhaseStart  : {
WriteRecording(StringUtil.GetBytes("\r\nexpect -exact \""));
WriteEscapedBytes(data,binary);
WriteRecording(StringUtil.GetBytes("\"\r\n"));
break;
}
case PhaseMiddle  : {
WriteRecording(binary?StringUtil.GetBytes("\r\nsend -binary \""):StringUtil.GetBytes("\r\nsend -nonewline \""));
WriteEscapedBytes(data,binary);
WriteRecording(StringUtil.GetBytes("\"\r\n"));
break;
}
}
}
}
}
/// <summary>
/// Bytes below 32 or above 122 become a backslash plus three octal digits. For example, 10 becomes
/// \012 and 255 becomes \377. In text mode CR and LF are written raw instead. In-range characters
/// from the listed set get a leading backslash, so '$' becomes \$.
/// </summary>
internal void WriteEscapedBytes(byte[] data,bool binary) {
byte[] single=new byte[1];
for (int i=0; i<data.Length; i++) {
char c=(char)data[i];
if (c<32 || c>122) {
if (!binary) {
if ((c=='\r') || (c=='\n')) {
single[0]=data[i];
WriteRecording(single);
continue;
}
}
int code=data[i];
String escaped="\\"+((code>>6)&7)+((code>>3)&7)+((code>>0)&7);
WriteRecording(StringUtil.GetBytes(escaped));
}
 else {
if ((c=='\\') || (c=='$') || (c=='"') || (c=='{') || (c=='}') || (c=='[') || (c==']')) {
WriteRecording(StringUtil.GetBytes("\\"));
}
single[0]=data[i];
WriteRecording(single);
}
}
}
/// <summary>
/// True only when every CR is immediately followed by LF and no LF stands alone. "x\r\n" gives
/// true, "x\r" or "x\n" gives false, and an empty array gives true.
/// </summary>
private bool HasOnlyCrLfLineBreaks(byte[] data) {
for (int i=0; i<data.Length; i++) {
if (data[i]=='\r') {
if (i+1<data.Length && data[i+1]=='\n') {
i++;
}
 else {
return false;
}
}
 else if (data[i]=='\n') {
return false;
}
}
return true;
}
}

/// <summary>
/// Pairs an index fixed at construction with a mutable flag.
/// </summary>
internal class ChannelSlot {
internal int Index;
internal bool Flagged;
internal ChannelSlot( int index) {
Index=index;
}
public int GetIndex() {
return Index;
}
public bool IsFlagged() {
return Flagged;
}
public void SetFlagged(bool value) {
Flagged=value;
}
}

/// <summary>
/// Holds the fields of one VALARM. The action is 0 (none), 1 (audio), 2 (display) or 3 (email), and
/// every string starts as "".
/// </summary>
internal class CalendarAlarm {
private String attachment;
private String attachmentFormat;
private String duration;
private String description;
private String attendee;
private String summary;
private String trigger;
private int action;
private int repeat;
private const int ActionNone=0;
private const int ActionAudio=1;
private const int ActionDisplay=2;
private const int ActionEmail=3;
private const int ActionLimit=4;
public CalendarAlarm() {
Reset();
}
public CalendarAlarm(String trigger,int action) {
Reset();
SetTrigger(trigger);
SetAction(action);
}
public void Reset() {
attachment="";
attachmentFormat="";
duration="";
description="";
attendee="";
summary="";
trigger="";
action=0;
repeat=0;
}
public void SetAction(int value) {
// Only 0 to 3 are accepted; anything else throws 222.
if (value<0 || value>=4) {
throw new NativeException(222,"Invalid value for AlarmAction.");
}
action=value;
}
public void SetAttachment(String value) {
attachment=value;
}
public void SetAttachmentFormat(String value) {
attachmentFormat=value;
}
public void SetDuration(String value) {
duration=value;
}
public void SetDescription(String value) {
description=value;
}
public void SetAttendee(String value) {
attendee=value;
}
public void SetSummary(String value) {
summary=value;
}
public void SetTrigger(String value) {
trigger=value;
}
public void SetRepeat(int value) {
repeat=value;
}
public int GetAction() {
return action;
}
public String GetAttachment() {
return attachment;
}
public String GetAttachmentFormat() {
return attachmentFormat;
}
public String GetDuration() {
return duration;
}
public String GetDescription() {
return description;
}
public String GetAttendee() {
return attendee;
}
public String GetSummary() {
return summary;
}
public String GetTrigger() {
return trigger;
}
public int GetRepeat() {
return repeat;
}
/// <summary>
/// Reads the child elements under path. An ACTION value other than AUDIO, DISPLAY or EMAIL maps to
/// 0. FMTTYPE is read only when the ATTACH element validates; otherwise the exception is swallowed
/// and attachmentFormat keeps its prior value.
/// </summary>
public void ParseFrom(XmlParser parser,String path) {
XmlQueryEvaluator evaluator=new XmlQueryEvaluator();
String actionName=evaluator.QueryValue(parser,path,"/ACTION");
SetDuration(evaluator.QueryValue(parser,path,"/DURATION"));
SetDescription(evaluator.QueryValue(parser,path,"/DESCRIPTION"));
SetAttendee(evaluator.QueryValue(parser,path,"/ATTENDEE"));
SetSummary(evaluator.QueryValue(parser,path,"/SUMMARY"));
SetTrigger(evaluator.QueryValue(parser,path,"/TRIGGER"));
SetAttachment(evaluator.QueryValue(parser,path,"/ATTACH"));
SetRepeat(evaluator.ParseInt(evaluator.QueryValue(parser,path,"/REPEAT")));
if (actionName.Equals("AUDIO")) {
SetAction(1);
}
 else if (actionName.Equals("DISPLAY")) {
SetAction(2);
}
 else if (actionName.Equals("EMAIL")) {
SetAction(3);
}
 else {
SetAction(0);
}
String attachPath=path+"/ATTACH";
try {
parser.ValidateXPath(attachPath);
SetAttachmentFormat(parser.GetAttributeValueByName("FMTTYPE"));
}
catch (NativeException) {
}
}
/// <summary>
/// An alarm with action 0 yields "" without validation. Otherwise a trigger is required (702), and
/// duration and repeat must be both set or both unset (703); for example, a duration of "PT15M"
/// with repeat 0 throws 703. The properties written after TRIGGER depend on the action.
/// </summary>
public String BuildVAlarm() {
TextBuffer buffer=new TextBuffer();
if (GetAction()==0) {
return "";
}
if (trigger.Length==0) {
throw new NativeException(702,"A Trigger is required for each alarm.");
}
if (duration.Length>0 && repeat==0) {
throw new NativeException(703,"Alarm Duration and Repeat must both have a value, or both be 0.");
}
if (duration.Length==0 && repeat>0) {
throw new NativeException(703,"Alarm Duration and Repeat must both have a value, or both be 0.");
}
String formatParam="";
if (GetAttachmentFormat().Length>0) {
// Passed as a parameter on the ATTACH line for audio and email alarms.
formatParam="FMTTYPE="+GetAttachmentFormat().Trim();
}
CalendarClient.WriteProperty(buffer,"BEGIN","VALARM");
CalendarClient.WriteProperty(buffer,"TRIGGER",GetTrigger());
CalendarClient.WriteProperty(buffer,"DURATION",GetDuration());
CalendarClient.WriteIntProperty(buffer,"REPEAT",GetRepeat());
switch (GetAction()) {
case 1  :
CalendarClient.WriteProperty(buffer,"ACTION","AUDIO");
CalendarClient.WritePropertyParams(buffer,"ATTACH",GetAttachment(),formatParam);
break;
case 2  :
CalendarClient.WriteProperty(buffer,"ACTION","DISPLAY");
CalendarClient.WriteProperty(buffer,"DESCRIPTION",GetDescription());
break;
case 3  :
CalendarClient.WriteProperty(buffer,"ACTION","EMAIL");
CalendarClient.WriteProperty(buffer,"SUMMARY",GetSummary());
CalendarClient.WriteProperty(buffer,"DESCRIPTION",GetDescription());
CalendarClient.WriteProperty(buffer,"ATTENDEE",GetAttendee());
CalendarClient.WritePropertyParams(buffer,"ATTACH",GetAttachment(),formatParam);
break;
default  :
throw new NativeException(222,"Invalid action encountered when building an alarm.");
}
CalendarClient.WriteProperty(buffer,"END","VALARM");
return buffer.GetText();
}
/// <summary>
/// A shallow copy; all fields are strings or ints, so the clone can be modified independently.
/// </summary>
public Object Clone() {
return this.MemberwiseClone();
}
/// <summary>
/// Null gives null. A non-alarm object gives a freshly reset alarm instead of failing.
/// </summary>
public static CalendarAlarm CopyOf(Object source) {
if (source==null) {
return null;
}
CalendarAlarm copy=new CalendarAlarm();
if (source is CalendarAlarm) {
CalendarAlarm other=(CalendarAlarm)source;
copy.attachment=other.attachment;
copy.attachmentFormat=other.attachmentFormat;
copy.duration=other.duration;
copy.description=other.description;
copy.attendee=other.attendee;
copy.summary=other.summary;
copy.trigger=other.trigger;
copy.action=other.action;
copy.repeat=other.repeat;
}
return copy;
}
/// <summary>
/// A null argument compares as a reset alarm, so null equals a default alarm. A non-null object of
/// another type fails the cast.
/// </summary>
public static bool AreEqual(Object first,Object second) {
CalendarAlarm left=first==null?new CalendarAlarm():(CalendarAlarm)first;
CalendarAlarm right=second==null?new CalendarAlarm():(CalendarAlarm)second;
return (left.attachment.Equals(right.attachment) && left.attachmentFormat.Equals(right.attachmentFormat) && left.duration.Equals(right.duration) && left.description.Equals(right.description) && left.attendee.Equals(right.attendee) && left.summary.Equals(right.summary) && left.trigger.Equals(right.trigger) && left.action==right.action && left.repeat==right.repeat);
}
}

/// <summary>
/// Keeps keys and values in parallel lists. Lookups ignore case and take the first match, a missing
/// key reads as "", and Add can create duplicates. currentIndex is a cursor for walking entries and
/// is not range-checked here.
/// </summary>
internal class CalendarProperties {
private int currentIndex;
private StringList keys=new StringList();
private StringList values=new StringList();
public CalendarProperties() {
}
public void Add(String key,String value) {
keys.Add(key);
values.Add(value);
}
public String FindValue(String key) {
for (int i=0; i<keys.Count(); i++) {
if (StringUtil.EqualsIgnoreCase(key,keys.Get(i))) {
return values.Get(i);
}
}
return "";
}
/// <summary>
/// Replaces the first case-insensitive match, or appends a new pair when the key is absent.
/// </summary>
public void SetValue(String key,String value) {
for (int i=0; i<keys.Count(); i++) {
if (StringUtil.EqualsIgnoreCase(key,keys.Get(i))) {
values.Set(i,value);
return;
}
}
Add(key,value);
}
public String GetDisplayName() {
return FindValue("displayname");
}
public void SetDisplayName(String value) {
SetValue("displayname",value);
}
public String GetHref() {
return FindValue("href");
}
public void SetHref(String value) {
SetValue("href",value);
}
public String GetCalendarColor() {
return FindValue("calendar-color");
}
public void SetCalendarColor(String value) {
SetValue("calendar-color",value);
}
public String GetCtag() {
return FindValue("getctag");
}
public void SetCtag(String value) {
SetValue("getctag",value);
}
public String GetCalendarDescription() {
return FindValue("calendar-description");
}
public void SetCalendarDescription(String value) {
SetValue("calendar-description",value);
}
public int GetCount() {
return keys.Count();
}
public int GetCurrentIndex() {
return currentIndex;
}
public void SetCurrentIndex(int value) {
currentIndex=value;
}
public String GetCurrentKey() {
return keys.Get(currentIndex);
}
public String GetCurrentValue() {
return values.Get(currentIndex);
}
public Object Clone() {
return this.MemberwiseClone();
}
}

/// <summary>
/// Three strings that default to "" when not supplied.
/// </summary>
internal class StringTriplet {
private String first;
private String second;
private String third;
public StringTriplet():this("","","") {
}
public StringTriplet(String first,String second):this(first,second,"") {
}
public StringTriplet(String first,String second,String third) {
this.first=first;
this.second=second;
this.third=third;
}
public String GetFirst() {
return first;
}
public String GetSecond() {
return second;
}
public String GetThird() {
return third;
}
public void SetFirst(String value) {
first=value;
}
public void SetSecond(String value) {
second=value;
}
public void SetThird(String value) {
third=value;
}
public Object Clone() {
return this.MemberwiseClone();
}
/// <summary>
/// Null gives null; an object of another type gives an empty triplet.
/// </summary>
public static StringTriplet CopyOf(Object source) {
if (source==null) {
return null;
}
StringTriplet copy=new StringTriplet();
if (source is StringTriplet) {
StringTriplet other=(StringTriplet)source;
copy.first=other.first;
copy.second=other.second;
copy.third=other.third;
}
return copy;
}
/// <summary>
/// A null argument compares as ("", "", ""), so null equals an empty triplet.
/// </summary>
public static bool AreEqual(Object left,Object right) {
StringTriplet a=left==null?new StringTriplet():(StringTriplet)left;
StringTriplet b=right==null?new StringTriplet():(StringTriplet)right;
return (a.first.Equals(b.first) && a.second.Equals(b.second) && a.third.Equals(b.third));
}
}

#endregion

}
