/*
 * A tree node for a schema. Each node holds integer settings (minimum, maximum, offset, repeat
 * count, level) and five text fields (code, name, description, format, value), each kept in its
 * own dk instance that is read through h() and written through d(). Child nodes go in an fL list
 * that is created only when the first child is added. GetKey and GetDisplayText each pick one text
 * field by falling back in a fixed order.
 */
namespace braranex {
    internal sealed class SchemaNode : Lz {
        private int minCount;
        private int maxCount;
        private int offset;
        private int repeatCount;
        /// <summary>
        /// Stays null until the first AddChild call, so GetChildren can return null. HasChildren
        /// checks for null before calling e().
        /// </summary>
        private fL children;
        private int level;
        private dk code = new dk();
        private dk name = new dk();
        private dk description = new dk();
        private dk format = new dk();
        private dk value = new dk();
        /// <summary>
        /// Minimum, maximum, repeat count and level all start at 1, and offset starts at 0.
        /// </summary>
        public SchemaNode() {
            minCount = 1;
            maxCount = 1;
            offset = 0;
            repeatCount = 1;
            level = 1;
        }
        public string GetCode() {
            return code.h();
        }
        public void SetCode(string text) {
            code.d(text);
        }
        public string GetName() {
            return this.name.h();
        }
        public void SetName(string text) {
            this.name.d(text);
        }
        public string GetDescription() {
            return description.h();
        }
        public void SetDescription(string text) {
            description.d(text);
        }
        public int GetMinCount() {
            return minCount;
        }
        public void SetMinCount(int count) {
            minCount = count;
        }
        public int GetMaxCount() {
            return maxCount;
        }
        public void SetMaxCount(int count) {
            maxCount = count;
        }
        public int GetOffset() {
            return offset;
        }
        public void SetOffset(int number) {
            offset = number;
        }
        public int GetRepeatCount() {
            return repeatCount;
        }
        public void SetRepeatCount(int count) {
            repeatCount = count;
        }
        public string GetFormat() {
            return format.h();
        }
        public void SetFormat(string text) {
            format.d(text);
        }
        public int GetLevel() {
            return level;
        }
        public void SetLevel(int number) {
            level = number;
        }
        public fL GetChildren() {
            return children;
        }
        public string GetValue() {
            return value.h();
        }
        public void SetValue(string text) {
            value.d(text);
        }
        /// <summary>
        /// Creates the list on the first call, so a node that never gets a child keeps children as
        /// null.
        /// </summary>
        public void AddChild(SchemaNode child) {
            bool isEmpty = children == null;
            if (isEmpty) {
                children = new fL();
            }
            children.Add(child);
        }
        public bool HasChildren() {
            return children != null && children.e() > 0;
        }
        /// <summary>
        /// Follows the first child at each level down to a node with no children, then uses that
        /// node's code, or its name if code.Q() is zero or less. For example, if A's first child B
        /// has code "X", A.GetKey() returns "X".
        /// </summary>
        public string GetKey() {
            bool noChildren = !HasChildren();
            if (!noChildren) {
                SchemaNode first = (SchemaNode)children.d(0);
                return first.GetKey();
            }
            // The flag is reused here. It is true when code.Q() is zero or less, and then the name
            // is used instead.
            noChildren = code.Q() <= 0;
            if (!noChildren) {
                return GetCode();
            }
            return this.GetName();
        }
        /// <summary>
        /// Tries the description first, then the name. It returns the code as the last fallback
        /// without checking its Q().
        /// </summary>
        public string GetDisplayText() {
            bool isEmpty = description.Q() <= 0;
            if (!isEmpty) {
                return GetDescription();
            }
            isEmpty = this.name.Q() <= 0;
            if (!isEmpty) {
                return this.GetName();
            }
            return GetCode();
        }
    }
}
