// Stand-in for the Windows PowerShell engine (System.Management.Automation), which does not exist
// under Mono. It runs only a tiny subset of the language, enough for the hosts' own scripts and tests:
//   statements on separate lines or split by ';', '#' comments
//   $name = <element>                 assignment in the current scope
//   function NAME { ... } (or filter) definition; a call runs the body in a child scope with
//                                     $args and $MyInvocation.MyCommand
//   throw <expr>                      terminating error: the pipeline fails
//   NAME args...                      a defined function, Write-Output, Write-Error or Set-Location
//   & 'file' / . 'file'               run a script file in a child scope / in the current scope
//   expressions: $var, $null/$true/$false, 'text', "text with $var", numbers, ( element ),
//                .Property and .Method(a, b) (found by reflection)
// Any other error in a statement goes to the error stream and the script goes on.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace System.Management.Automation.Runspaces
{
    internal sealed class Interpreter
    {
        private readonly Runspace runspace;
        private readonly Pipeline pipeline;
        private readonly Dictionary<string, object> scope;
        private string s = "";
        private int p;

        internal Interpreter(Runspace runspace, Pipeline pipeline, Dictionary<string, object> scope)
        {
            this.runspace = runspace;
            this.pipeline = pipeline;
            this.scope = scope;
        }

        internal List<object> Run(string text)
        {
            s = text;
            p = 0;
            List<object> output = new List<object>();
            while (true)
            {
                SkipSpace(true);
                if (p >= s.Length) return output;
                if (pipeline.Stopping) throw new PipelineStoppedException();
                try
                {
                    Statement(output);
                    SkipSpace(false);
                    if (!AtEnd()) throw new RuntimeException("Unexpected token '" + Char() + "' at position " + p + ".");
                }
                catch (Exception e) when (!(e is RuntimeException || e is PipelineStoppedException))
                {
                    pipeline.Error.Write(new ErrorRecord(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
                    Scan(false);
                }
            }
        }

        private void Statement(List<object> output)
        {
            string word = PeekWord();
            if (Is(word, "function") || Is(word, "filter"))
            {
                p += word.Length;
                SkipSpace(false);
                string name = Word();
                SkipSpace(false);
                runspace.Functions[name] = Block();
                return;
            }
            if (Is(word, "throw"))
            {
                p += word.Length;
                SkipSpace(false);
                throw new RuntimeException(AtEnd() ? "ScriptHalted" : ToText(Expr()));
            }
            if (Char() == '$')
            {
                int start = p;
                string name = Variable();
                SkipSpace(false);
                if (Char() == '=')
                {
                    p++;
                    SkipSpace(false);
                    scope[name] = Single(Element());
                    return;
                }
                p = start;
            }
            output.AddRange(Element());
        }

        private List<object> Element()
        {
            char c = Char();
            if ((c == '&' || c == '.') && char.IsWhiteSpace(At(p + 1)))
            {
                p++;
                SkipSpace(false);
                string target = ToText(Expr());
                List<object> args = Args();
                if (runspace.Functions.ContainsKey(target)) return Invoke(target, args);
                string text = File.ReadAllText(target);
                return new Interpreter(runspace, pipeline, c == '.' ? scope : new Dictionary<string, object>(scope, StringComparer.OrdinalIgnoreCase)).Run(text);
            }
            if (char.IsLetter(c)) return Invoke(Word(), Args());
            return Unroll(Expr());
        }

        internal List<object> Invoke(string name, List<object> args)
        {
            string body;
            if (runspace.Functions.TryGetValue(name, out body))
            {
                Dictionary<string, object> local = new Dictionary<string, object>(scope, StringComparer.OrdinalIgnoreCase);
                PSObject invocation = new PSObject(name);
                invocation.Properties.Add(new PSNoteProperty("MyCommand", name));
                local["args"] = args.ToArray();
                local["MyInvocation"] = invocation;
                return new Interpreter(runspace, pipeline, local).Run(body);
            }
            List<object> output = new List<object>();
            if (Is(name, "Write-Output"))
                foreach (object arg in args) output.AddRange(Unroll(arg));
            else if (Is(name, "Write-Error"))
                pipeline.Error.Write(new ErrorRecord(new RuntimeException(ToText(Single(args)))));
            else if (Is(name, "Set-Location"))
                runspace.Variables["PWD"] = ToText(Single(args));
            else
                throw new InvalidOperationException("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            return output;
        }

        private List<object> Args()
        {
            List<object> args = new List<object>();
            while (true)
            {
                SkipSpace(false);
                if (AtEnd()) return args;
                char c = Char();
                args.Add(c == '$' || c == '\'' || c == '"' || c == '(' || char.IsDigit(c) ? Expr() : Word());
            }
        }

        private object Expr()
        {
            object value = Primary();
            while (Char() == '.' && char.IsLetter(At(p + 1)))
            {
                p++;
                string member = Name();
                if (Char() != '(')
                {
                    value = GetProperty(value, member);
                    continue;
                }
                p++;
                List<object> args = new List<object>();
                SkipSpace(true);
                while (Char() != ')')
                {
                    args.Add(Expr());
                    SkipSpace(true);
                    if (Char() == ',') p++;
                    SkipSpace(true);
                }
                p++;
                value = CallMethod(value, member, args);
            }
            return value;
        }

        private object Primary()
        {
            char c = Char();
            if (c == '$') return Lookup(Variable());
            if (c == '\'' || c == '"') return Quoted(c);
            if (c == '(')
            {
                p++;
                SkipSpace(true);
                object value = Single(Element());
                SkipSpace(true);
                if (Char() != ')') throw new RuntimeException("Missing closing ')' at position " + p + ".");
                p++;
                return value;
            }
            if (char.IsDigit(c))
            {
                int start = p;
                while (char.IsDigit(Char()) || (Char() == '.' && char.IsDigit(At(p + 1)))) p++;
                string number = s.Substring(start, p - start);
                return number.Contains(".") ? (object)double.Parse(number, CultureInfo.InvariantCulture) : int.Parse(number, CultureInfo.InvariantCulture);
            }
            throw new RuntimeException("Unexpected token '" + c + "' at position " + p + ".");
        }

        /// <summary>'…' keeps its text ('' is a quote); "…" also expands $name and `n, `t, `x.</summary>
        private string Quoted(char quote)
        {
            StringBuilder text = new StringBuilder();
            p++;
            while (true)
            {
                char c = Char();
                if (c == '\0') throw new RuntimeException("The string is missing the terminator: " + quote + ".");
                if (c == quote && At(p + 1) == quote) { text.Append(quote); p += 2; }
                else if (c == quote) { p++; return text.ToString(); }
                else if (quote == '"' && c == '`') { c = At(p + 1); text.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c); p += 2; }
                else if (quote == '"' && c == '$' && (char.IsLetterOrDigit(At(p + 1)) || At(p + 1) == '_')) text.Append(ToText(Lookup(Variable())));
                else { text.Append(c); p++; }
            }
        }

        private object Lookup(string name)
        {
            if (Is(name, "null")) return null;
            if (Is(name, "true")) return true;
            if (Is(name, "false")) return false;
            object value;
            return scope.TryGetValue(name, out value) ? value : null;
        }

        private static object GetProperty(object target, string name)
        {
            PSObject wrapped = target as PSObject;
            PSPropertyInfo note = wrapped == null ? null : wrapped.Properties.Find(name);
            if (note != null) return note.Value;
            object obj = wrapped == null ? target : wrapped.BaseObject;
            PropertyInfo property = obj == null ? null : obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property == null ? null : property.GetValue(obj, null);
        }

        private static object CallMethod(object target, string name, List<object> args)
        {
            object obj = target is PSObject ? ((PSObject)target).BaseObject : target;
            if (obj == null) throw new InvalidOperationException("You cannot call a method on a null-valued expression.");
            foreach (MethodInfo method in obj.GetType().GetMethods())
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (!Is(method.Name, name) || parameters.Length != args.Count) continue;
                object[] values = new object[args.Count];
                for (int i = 0; i < values.Length; i++) values[i] = ConvertTo(args[i], parameters[i].ParameterType);
                return method.Invoke(obj, values);
            }
            throw new MissingMethodException(obj.GetType().FullName, name);
        }

        private static object ConvertTo(object value, Type type)
        {
            object v = value is PSObject ? ((PSObject)value).BaseObject : value;
            if (v == null || type.IsInstanceOfType(v)) return v;
            if (type == typeof(string)) return ToText(v);
            if (type == typeof(object[])) return new object[] { v };
            return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        internal static string ToText(object value)
        {
            if (value is PSObject) return ToText(((PSObject)value).BaseObject);
            if (value is object[]) return string.Join(" ", Array.ConvertAll((object[])value, ToText));
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        private static List<object> Unroll(object value)
        {
            if (value is object[]) return new List<object>((object[])value);
            return value == null ? new List<object>() : new List<object> { value };
        }

        private static object Single(List<object> items)
        {
            return items.Count == 0 ? null : items.Count == 1 ? items[0] : items.ToArray();
        }

        private static bool Is(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        private char At(int i) { return i < s.Length ? s[i] : '\0'; }
        private char Char() { return At(p); }
        private bool AtEnd() { return "\0\r\n;})".IndexOf(Char()) >= 0; }

        private void SkipSpace(bool newlines)
        {
            while (true)
            {
                char c = Char();
                if (c == '#') while (Char() != '\n' && Char() != '\0') p++;
                else if (c == ' ' || c == '\t' || (newlines && (c == '\r' || c == '\n' || c == ';'))) p++;
                else return;
            }
        }

        private string Name()
        {
            int start = p;
            while (char.IsLetterOrDigit(Char()) || Char() == '_') p++;
            return s.Substring(start, p - start);
        }

        private string Variable()
        {
            p++;
            return Name();
        }

        private string PeekWord()
        {
            int i = p;
            while (char.IsLetterOrDigit(At(i)) || At(i) == '-' || At(i) == '_') i++;
            return s.Substring(p, i - p);
        }

        /// <summary>A bare word: a command name or an argument without quotes.</summary>
        private string Word()
        {
            int start = p;
            while (!char.IsWhiteSpace(Char()) && "\0;(){}'\"|,=".IndexOf(Char()) < 0) p++;
            return s.Substring(start, p - start);
        }

        /// <summary>Returns the text between '{' and its matching '}'.</summary>
        private string Block()
        {
            if (Char() != '{') throw new RuntimeException("Missing '{' at position " + p + ".");
            int start = ++p;
            Scan(true);
            if (Char() != '}') throw new RuntimeException("Missing closing '}' in statement block.");
            return s.Substring(start, p++ - start);
        }

        /// <summary>Moves to the closing brace of a block, or to the end of a statement, passing over strings and brackets.</summary>
        private void Scan(bool toBrace)
        {
            int depth = 0;
            char quote = '\0';
            for (char c = Char(); c != '\0'; c = Char())
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '(' || c == '{') depth++;
                else if ((c == ')' || c == '}') && depth-- == 0 && toBrace) return;
                else if (!toBrace && depth <= 0 && (c == '\n' || c == ';')) return;
                p++;
            }
        }
    }
}
