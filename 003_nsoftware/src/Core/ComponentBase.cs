/*
 * A base component holding a result code and message, a detail string and index, the first
 * recorded error, a dirty flag and config values such as CodePage and Tag, plus static helpers
 * that turn values into text and back. HandleConfig reads "name=value" strings into SetConfig and
 * bare names into GetConfig. Both are virtual, and both use the converter returned by
 * GetConverter. The nested ValueConverter forwards each of its virtual methods to the matching
 * static ComponentBase helper. The static wrappers always use its shared Default instance.
 * SetError locks on Gate when Gate is set.
 */
namespace Core {
    using System;

    
    public class ComponentBase : DisposableBase {
        /// <summary>
        /// The owner passed to the constructor; if it implements ISupercoreEvents it also becomes
        /// Interceptor.
        /// </summary>
        protected internal object Host;
        
        /// <summary>
        /// A context object that SetContext replaces and GetContext returns; when it is non-null,
        /// SetError also uses it as the monitor lock.
        /// </summary>
        protected internal object Gate;
        
        /// <summary>
        /// Holds the first error recorded since it was last cleared by SetError(null); ClearState
        /// leaves it untouched.
        /// </summary>
        protected internal System.Exception LastError;
        
        /// <summary>
        /// Receives RaiseIntercept calls; it stays null when the host does not implement
        /// ISupercoreEvents.
        /// </summary>
        protected internal ISupercoreEvents Interceptor;
        
        protected internal object UserData;
        
        /// <summary>
        /// The result code and Text are cleared together by ResetResult; SetResultCode and SetText
        /// change each one alone.
        /// </summary>
        protected internal int ResultCode;
        
        protected internal string Text;
        
        /// <summary>
        /// Detail and Index are set together by SetDetail and cleared together by ResetDetail.
        /// </summary>
        protected internal string Detail;
        
        protected internal int Index;
        
        protected internal bool Enabled;
        
        protected internal int CodePageId;
        
        protected internal bool StrictFlag;
        
        protected internal bool CacheableFlag;
        
        protected internal bool Dirty;
        
        /// <summary>
        /// The backing store of the Tag property, which is also readable and writable through the
        /// "Tag" config name.
        /// </summary>
        protected internal string TagValue;
        /// <summary>
        /// Config names are matched without regard to case. CodePage is returned as decimal text,
        /// Tag is returned unchanged, and any other name throws "Unknown config property name".
        /// Overrides can add names of their own.
        /// </summary>
        protected internal virtual string GetConfig(string name) {
            ComponentBase self = this;
            string result = default;
            if (ValueUtilities.EqualsIgnoreCase(name, "CodePage")) {
                result = GetConverter().FormatLong(CodePageId);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "Tag")) {
                result = GetConverter().FormatString(self.Tag);
            } else {
                ValueUtilities.ThrowError(("Unknown config property name: " + name));
            }
            return result;
        }
        /// <summary>
        /// CodePage is parsed with a fallback of 0, so a value that does not parse, such as "abc",
        /// sets the code page to 0 instead of throwing. Tag is stored as given. Unknown names
        /// throw, just as in GetConfig.
        /// </summary>
        protected internal virtual void SetConfig(string name, string value) {
            ComponentBase self = this;
            if (ValueUtilities.EqualsIgnoreCase(name, "CodePage")) {
                CodePageId = GetConverter().ParseIntValueOr(value, 0);
            } else if (ValueUtilities.EqualsIgnoreCase(name, "Tag")) {
                self.Tag = GetConverter().FormatRaw(value);
            } else {
                ValueUtilities.ThrowError(("Unknown config property name: " + name));
            }
        }
        /// <summary>
        /// Does nothing when there is no interceptor, so callers need not check first.
        /// </summary>
        protected internal void RaiseIntercept(int code, string name, object data) {
            if ((Interceptor != null)) {
                Interceptor.FireSupercoreIntercept(code, name, data);
            }
        }
        /// <summary>
        /// Clears the result code, text, detail, index and dirty flag. The last error, Enabled,
        /// CodePage, Tag and user data are kept.
        /// </summary>
        protected internal virtual void ClearState() {
            ComponentBase self = this;
            self.ResetResult();
            self.ResetDetail();
            Dirty = false;
        }
        protected internal void ResetResult() {
            ResultCode = 0;
            Text = "";
        }
        /// <summary>
        /// Defaults: enabled, cacheable, not strict, code page 0, not dirty, and no user data.
        /// </summary>
        public ComponentBase(object host, object gate) {
            Host = host;
            Gate = gate;
            UserData = null;
            ResultCode = 0;
            Enabled = true;
            CodePageId = 0;
            Dirty = false;
            StrictFlag = false;
            CacheableFlag = true;
            TagValue = ValueUtilities.Empty();
            if ((Host is ISupercoreEvents)) {
                Interceptor = ((ISupercoreEvents)(Host));
            }
        }
        /// <summary>
        /// Re-enables the component and clears the result code and text, then always returns 1.
        /// Detail and the last error are left as they were.
        /// </summary>
        public int Restart() {
            ComponentBase self = this;
            ResultCode = 0;
            self.ResetResult();
            Enabled = true;
            int result = 1;
            return result;
        }
        [MethodInfoAttribute("Config")]
        public string HandleConfig(string config) {
            // Only the first '=' splits the string, so "Tag=a=b" sets Tag to "a=b" and returns "".
            int position = ValueUtilities.IndexOfOrdinal(config, new string('=', 1));
            string result;
            if ((position >= ValueUtilities.Zero())) {
                // The name, taken as the text before the '=', is trimmed; the value after it is
                // passed on untrimmed.
                SetConfig(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(config, ValueUtilities.Zero(), (position - ValueUtilities.Zero()))), ValueUtilities.SubstringFrom(config, (position + 1)));
                result = "";
            } else {
                // With no '=', the trimmed string is read as a name, so " Tag " returns the
                // current tag.
                result = GetConfig(ValueUtilities.TrimOrEmpty(config));
            }
            return result;
        }
        [MethodInfoAttribute("DoAction")]
        public virtual string DoAction(string action, string parameters) {
            string result = default;
            return result;
        }
        [MethodInfoAttribute("Reset")]
        public virtual void Reset() {
            ClearState();
        }
        public virtual void SetContext(object context) {
            Gate = context;
        }
        public virtual object GetContext() {
            object result = Gate;
            return result;
        }
        public virtual string GetName() {
            string result = "";
            return result;
        }
        /// <summary>
        /// A null argument clears the stored error. A non-null error is recorded only when none is
        /// stored, so the first error wins until it is cleared. An exception that is not already
        /// the library's error base type is wrapped in that type. The lock on Gate is released in
        /// finally, even if the wrapping throws.
        /// </summary>
        public virtual void SetError(System.Exception error) {
            if ((Gate != null)) {
                System.Threading.Monitor.Enter(Gate);
            }
            try {
                if ((error == null)) {
                    LastError = null;
                } else if ((LastError == null)) {
                    if ((error is SecureBlackboxErrorBase)) {
                        LastError = (error as SecureBlackboxErrorBase);
                    } else {
                        LastError = new SecureBlackboxErrorBase(error);
                    }
                }
            }
            finally {
                if ((Gate != null)) {
                    System.Threading.Monitor.Exit(Gate);
                }
            }
        }
        /// <summary>
        /// Reads the field without taking the Gate lock.
        /// </summary>
        public virtual System.Exception GetError() {
            System.Exception result = LastError;
            return result;
        }
        public void SetUserData(object data) {
            UserData = data;
        }
        public object GetUserData() {
            object result = UserData;
            return result;
        }
        /// <summary>
        /// Treats both null and "" as an empty message.
        /// </summary>
        public bool IsMessageEmpty() {
            string text = Text;
            int length;
            if ((text != null)) {
                length = text.Length;
            } else {
                length = 0;
            }
            bool result = (length == 0);
            return result;
        }
        public int GetResultCode() {
            int result = ResultCode;
            return result;
        }
        /// <summary>
        /// Returns the code it stored, so callers can write `return SetResultCode(5);`.
        /// </summary>
        public int SetResultCode(int code) {
            ResultCode = code;
            int result = code;
            return result;
        }
        public string GetText() {
            string result = Text;
            return result;
        }
        /// <summary>
        /// Always returns 0, whatever the text.
        /// </summary>
        public int SetText(string text) {
            Text = text;
            int result = 0;
            return result;
        }
        /// <summary>
        /// ResetResult first sets the result code to 0, and the code passed in appears only in the
        /// text. For example, ("Error ", 12, ".") leaves the result code at 0 and the text as
        /// "Error 12.".
        /// </summary>
        public int SetFormattedText(string prefix, int code, string suffix = "") {
            ComponentBase self = this;
            self.ResetResult();
            Text = ((prefix + code.ToString()) + suffix);
            int result = 0;
            return result;
        }
        /// <summary>
        /// Returns its argument unchanged: a nonzero value passes through and zero yields zero.
        /// </summary>
        public int ValueOrZero(int value) {
            int result;
            if ((value != 0)) {
                result = value;
            } else {
                result = 0;
            }
            return result;
        }
        public void ResetDetail() {
            Detail = "";
            Index = 0;
        }
        public int GetIndex() {
            int result = Index;
            return result;
        }
        public string GetDetail() {
            string result = Detail;
            return result;
        }
        /// <summary>
        /// Returns the index it stored, in the same way that SetResultCode returns the code.
        /// </summary>
        public int SetDetail(int index, string detail) {
            Detail = detail;
            Index = index;
            int result = Index;
            return result;
        }
        /// <summary>
        /// Treats both null and "" as an empty detail, in the same way as IsMessageEmpty.
        /// </summary>
        public bool IsDetailEmpty() {
            string detail = Detail;
            int length;
            if ((detail != null)) {
                length = detail.Length;
            } else {
                length = 0;
            }
            bool result = (length == 0);
            return result;
        }
        public bool GetDirty() {
            bool result = Dirty;
            return result;
        }
        public void SetDirty(bool value) {
            Dirty = value;
        }
        
        /// <summary>
        /// Both calls reach OpenConverter and CloseConverter, whose bodies are empty in this class.
        /// </summary>
        public static void OpenDefault() {
            OpenConverter(ValueConverter.Default);
        }
        
        public static void CloseDefault() {
            CloseConverter(ValueConverter.Default);
        }

        /// <summary>
        /// Reads and writes the same field as the "CodePage" config name, but without the parsing
        /// fallback to 0.
        /// </summary>
        public int CodePage {
            get {
                return CodePageId;
            }
            set {
                CodePageId = value;
            }
        }

        public bool IsDirty {
            get {
                ComponentBase self = this;
                return self.GetDirty();
            }
            set {
                ComponentBase self = this;
                self.SetDirty(value);
            }
        }

        public bool Strict {
            get {
                return StrictFlag;
            }
            set {
                StrictFlag = value;
            }
        }

        public string Tag {
            get {
                return TagValue;
            }
            set {
                TagValue = value;
            }
        }

        public bool Cacheable {
            get {
                return CacheableFlag;
            }
            set {
                CacheableFlag = value;
            }
        }
        
        /// <summary>
        /// Each static wrapper passes ValueConverter.Default to the matching static helper and so
        /// bypasses the converter's virtual methods. ParseIntArrayOr is the one exception, because
        /// its helper calls back through the converter.
        /// </summary>
        public static string LongToString(long value) {
            return FormatLong(ValueConverter.Default, value);
        }
        
        public static string BoolToString(bool value) {
            return FormatBool(ValueConverter.Default, value);
        }
        
        public static string IdentityString(string value) {
            return FormatString(ValueConverter.Default, value);
        }
        
        public static string BytesToString(byte[] value) {
            return FormatBytes(ValueConverter.Default, value);
        }
        
        public static string IntArrayToString(int[] value) {
            return FormatIntArray(ValueConverter.Default, value);
        }
        
        public static string DoubleToString(double value) {
            return FormatDouble(ValueConverter.Default, value);
        }
        
        public static string KeepString(string value) {
            return FormatRaw(ValueConverter.Default, value);
        }
        
        public static bool ParseBool(string value) {
            return ParseBoolValue(ValueConverter.Default, value);
        }
        
        public static bool ParseBoolOr(string value, bool defaultValue) {
            return ParseBoolValueOr(ValueConverter.Default, value, defaultValue);
        }
        
        public static byte[] ParseBytes(string value) {
            return ParseBytesValue(ValueConverter.Default, value);
        }
        
        public static byte[] ParseBytesOr(string value, byte[] defaultValue) {
            return ParseBytesValueOr(ValueConverter.Default, value, defaultValue);
        }
        
        public static double ParseDouble(string value) {
            return ParseDoubleValue(ValueConverter.Default, value);
        }
        
        public static double ParseDoubleOr(string value, double defaultValue) {
            return ParseDoubleValueOr(ValueConverter.Default, value, defaultValue);
        }
        
        public static int[] ParseIntArray(string value) {
            return ParseIntArrayValue(ValueConverter.Default, value);
        }
        
        public static int[] ParseIntArrayOr(string value, int[] defaultValue) {
            return ParseIntArrayValueOr(ValueConverter.Default, value, defaultValue);
        }
        
        public static int ParseInt(string value) {
            return ParseIntValue(ValueConverter.Default, value);
        }
        
        public static int ParseIntOr(string value, int defaultValue) {
            return ParseIntValueOr(ValueConverter.Default, value, defaultValue);
        }
        
        public static long ParseLong(string value) {
            return ParseLongValue(ValueConverter.Default, value);
        }
        
        public static long ParseLongOr(string value, long defaultValue) {
            return ParseLongValueOr(ValueConverter.Default, value, defaultValue);
        }
        /// <summary>
        /// GetConfig and SetConfig format and parse through this method, so an override changes how
        /// config values are converted.
        /// </summary>
        public virtual ValueConverter GetConverter() {
            return ValueConverter.Default;
        }
        
        public static void OpenConverter(ValueConverter converter) {
        }
        
        public static void CloseConverter(ValueConverter converter) {
        }
        
        public static string FormatLong(ValueConverter converter, long value) {
            string result = ValueUtilities.LongToString(value);
            return result;
        }
        
        /// <summary>
        /// Returns capitalised "True" or "False"; ParseBoolValue accepts these because it
        /// lowercases its input.
        /// </summary>
        public static string FormatBool(ValueConverter converter, bool value) {
            string result;
            if (value) {
                result = "True";
            } else {
                result = "False";
            }
            return result;
        }
        
        public static string FormatString(ValueConverter converter, string value) {
            string result = value;
            return result;
        }
        
        /// <summary>
        /// A null array is passed on with a length of 0 instead of reading Length from it.
        /// </summary>
        public static string FormatBytes(ValueConverter converter, byte[] value) {
            byte[] data = value;
            int start = 0;
            byte[] array = value;
            int length;
            if ((value != null)) {
                length = array.Length;
            } else {
                length = 0;
            }
            string result = ValueUtilities.BytesToString(data, start, length);
            return result;
        }
        
        /// <summary>
        /// Joins the values with commas and then removes the trailing comma. For example, {1, 2, 3}
        /// builds "1,2,3," and returns "1,2,3", while a null or empty array gives "".
        /// </summary>
        public static string FormatIntArray(ValueConverter converter, int[] value) {
            int i;
            string result = "";
            if ((value != null)) {
                for (i = 0; (i < value.Length); i++) {
                    result = (result + (ValueUtilities.IntToString(value[i]) + ","));
                }
            }
            string text = result;
            int length;
            if ((result != null)) {
                length = text.Length;
            } else {
                length = 0;
            }
            if ((length > 0)) {
                string source = result;
                int start = ValueUtilities.Zero();
                string current = result;
                int currentLength;
                if ((result != null)) {
                    currentLength = current.Length;
                } else {
                    currentLength = 0;
                }
                result = ValueUtilities.SubstringSafe(source, start, (currentLength - 1));
            }
            return result;
        }
        
        public static string FormatDouble(ValueConverter converter, double value) {
            string result = ValueUtilities.DoubleToString(value);
            return result;
        }
        
        public static string FormatRaw(ValueConverter converter, string value) {
            string result = value;
            return result;
        }
        
        /// <summary>
        /// Input is lowercased before matching, so "TRUE", "Yes" and "1" give true, and "False",
        /// "NO" and "0" give false. Any other text throws an error that quotes the original value.
        /// </summary>
        public static bool ParseBoolValue(ValueConverter converter, string value) {
            string text;
            bool result = false;
            text = ValueUtilities.ToLowerSafe(value);
            if ((((text == "true")) 
                        || ((text == new string('1', 1))) 
                        || (text == "yes"))) {
                result = true;
            } else if ((((text == "false")) 
                        || ((text == new string('0', 1))) 
                        || (text == "no"))) {
                result = false;
            } else {
                ValueUtilities.ThrowFormatted("Invalid Boolean value ({0})", new object[] {
                            value});
            }
            return result;
        }
        
        /// <summary>
        /// Accepts the same words as ParseBoolValue, but returns defaultValue instead of throwing
        /// for any other text.
        /// </summary>
        public static bool ParseBoolValueOr(ValueConverter converter, string value, bool defaultValue) {
            string text = ValueUtilities.ToLowerSafe(value);
            bool result;
            if ((((text == "true")) 
                        || ((text == new string('1', 1))) 
                        || (text == "yes"))) {
                result = true;
            } else if ((((text == "false")) 
                        || ((text == new string('0', 1))) 
                        || (text == "no"))) {
                result = false;
            } else {
                result = defaultValue;
            }
            return result;
        }
        
        /// <summary>
        /// Any exception from the conversion is replaced by a formatted error that quotes the
        /// input.
        /// </summary>
        public static byte[] ParseBytesValue(ValueConverter converter, string value) {
            byte[] result = default;
            try {
                result = ValueUtilities.StringToBytes(value);
            } catch (Exception ) {
                ValueUtilities.ThrowFormatted("Invalid Byte Array value [{0}]", new object[] {
                            value});
            }
            return result;
        }
        
        /// <summary>
        /// Any exception from the conversion yields defaultValue instead.
        /// </summary>
        public static byte[] ParseBytesValueOr(ValueConverter converter, string value, byte[] defaultValue) {
            try {
                return ValueUtilities.StringToBytes(value);
            }
            catch (Exception ) {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// A failed parse is replaced by a formatted error that quotes the input; the Or variant
        /// below returns the default instead.
        /// </summary>
        public static double ParseDoubleValue(ValueConverter converter, string value) {
            double result = 0;
            try {
                result = ValueUtilities.ParseDouble(value);
            } catch (Exception ) {
                ValueUtilities.ThrowFormatted("Invalid Double value ({0})", new object[] {
                            value});
            }
            return result;
        }
        
        public static double ParseDoubleValueOr(ValueConverter converter, string value, double defaultValue) {
            try {
                return ValueUtilities.ParseDouble(value);
            }
            catch (Exception ) {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// Splits the input at commas and parses each item as a long narrowed to int, growing the
        /// array by one per item. For example, "4,5" gives [4, 5] and "1," gives [1], because the
        /// loop ends once the rest is empty. Empty input skips the loop and returns the zero-length
        /// array from the first resize. A failure on any item throws an error that quotes the whole
        /// input.
        /// </summary>
        public static int[] ParseIntArrayValue(ValueConverter converter, string value) {
            int[] values = default;
            values = ValueUtilities.ResizeInts(values, 0);
            try {
                string rest = value;
                // Each pass takes the text before the first comma as the item and keeps the text
                // after it as the rest; with no comma left, the whole rest is the final item.
                while (((rest != null) ? rest.Length : 0) > 0) {
                    int position = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
                    string item;
                    if ((position >= ValueUtilities.Zero())) {
                        item = ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), (position - ValueUtilities.Zero()));
                        rest = ValueUtilities.SubstringFrom(rest, (position + 1));
                    } else {
                        item = rest;
                        rest = "";
                    }
                    int[] current = values;
                    int length;
                    if ((values != null)) {
                        length = current.Length;
                    } else {
                        length = 0;
                    }
                    int count = length;
                    values = ValueUtilities.ResizeInts(values, (count + 1));
                    values[count] = ((int)(ValueUtilities.ParseLong(item)));
                }
            } catch (Exception ) {
                ValueUtilities.ThrowFormatted("Invalid Integer Array value [{0}]", new object[] {
                            value});
            }
            return values;
        }
        
        /// <summary>
        /// Unlike the other Or helpers, this one goes through the converter's virtual method, so an
        /// override in a converter subclass takes effect. Any exception, including one from that
        /// override, yields defaultValue.
        /// </summary>
        public static int[] ParseIntArrayValueOr(ValueConverter converter, string value, int[] defaultValue) {
            try {
                return converter.ParseIntArrayValue(value);
            }
            catch (Exception ) {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// Failures come back as a formatted Int32 error; ParseIntValueOr returns the default
        /// instead.
        /// </summary>
        public static int ParseIntValue(ValueConverter converter, string value) {
            int result = 0;
            try {
                result = ValueUtilities.ParseInt(value);
            } catch (Exception ) {
                ValueUtilities.ThrowFormatted("Invalid Int32 value ({0})", new object[] {
                            value});
            }
            return result;
        }
        
        public static int ParseIntValueOr(ValueConverter converter, string value, int defaultValue) {
            try {
                return ValueUtilities.ParseInt(value);
            }
            catch (Exception ) {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// Failures come back as a formatted Int64 error; ParseLongValueOr returns the default
        /// instead.
        /// </summary>
        public static long ParseLongValue(ValueConverter converter, string value) {
            long result = 0;
            try {
                result = ValueUtilities.ParseLong(value);
            } catch (Exception ) {
                ValueUtilities.ThrowFormatted("Invalid Int64 value ({0})", new object[] {
                            value});
            }
            return result;
        }
        
        public static long ParseLongValueOr(ValueConverter converter, string value, long defaultValue) {
            try {
                return ValueUtilities.ParseLong(value);
            }
            catch (Exception ) {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// A conversion strategy whose virtual methods each call the static ComponentBase helper of
        /// the same name, passing itself. Default is created once by the static constructor. The
        /// protected internal constructor allows other instances only from subclasses or from code
        /// in this assembly.
        /// </summary>
        public class ValueConverter {
            public static readonly ValueConverter Default;
            protected internal ValueConverter() {
            }
            static ValueConverter() {
                Default = new ValueConverter();
            }
            public virtual System.Type GetComponentType() {
                return typeof(ComponentBase);
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            public static System.Type GetComponentTypeOf(ValueConverter converter) {
                return converter.GetComponentType();
            }
            /// <summary>
            /// The base converter creates a plain ComponentBase from the given host and gate.
            /// </summary>
            public virtual object CreateComponent(object host, object gate) {
                return new ComponentBase(host, gate);
            }
            public virtual void Open2() {
                ComponentBase.OpenConverter(this);
            }
            public virtual void Close2() {
                ComponentBase.CloseConverter(this);
            }
            public virtual string FormatLong(long value) {
                return ComponentBase.FormatLong(this, value);
            }
            public virtual string FormatBool(bool value) {
                return ComponentBase.FormatBool(this, value);
            }
            public virtual string FormatString(string value) {
                return ComponentBase.FormatString(this, value);
            }
            public virtual string FormatBytes(byte[] value) {
                return ComponentBase.FormatBytes(this, value);
            }
            public virtual string FormatIntArray(int[] value) {
                return ComponentBase.FormatIntArray(this, value);
            }
            public virtual string FormatDouble(double value) {
                return ComponentBase.FormatDouble(this, value);
            }
            public virtual string FormatRaw(string value) {
                return ComponentBase.FormatRaw(this, value);
            }
            public virtual bool ParseBoolValue(string value) {
                return ComponentBase.ParseBoolValue(this, value);
            }
            public virtual bool ParseBoolValueOr(string value, bool defaultValue) {
                return ComponentBase.ParseBoolValueOr(this, value, defaultValue);
            }
            public virtual byte[] ParseBytesValue(string value) {
                return ComponentBase.ParseBytesValue(this, value);
            }
            public virtual byte[] ParseBytesValueOr(string value, byte[] defaultValue) {
                return ComponentBase.ParseBytesValueOr(this, value, defaultValue);
            }
            public virtual double ParseDoubleValue(string value) {
                return ComponentBase.ParseDoubleValue(this, value);
            }
            public virtual double ParseDoubleValueOr(string value, double defaultValue) {
                return ComponentBase.ParseDoubleValueOr(this, value, defaultValue);
            }
            public virtual int[] ParseIntArrayValue(string value) {
                return ComponentBase.ParseIntArrayValue(this, value);
            }
            public virtual int[] ParseIntArrayValueOr(string value, int[] defaultValue) {
                return ComponentBase.ParseIntArrayValueOr(this, value, defaultValue);
            }
            public virtual int ParseIntValue(string value) {
                return ComponentBase.ParseIntValue(this, value);
            }
            public virtual int ParseIntValueOr(string value, int defaultValue) {
                return ComponentBase.ParseIntValueOr(this, value, defaultValue);
            }
            public virtual long ParseLongValue(string value) {
                return ComponentBase.ParseLongValue(this, value);
            }
            public virtual long ParseLongValueOr(string value, long defaultValue) {
                return ComponentBase.ParseLongValueOr(this, value, defaultValue);
            }
        }
    }
}
