// Stand-in for NSILP_JavaScript.v8.dll, the outside V8 engine library that 015's JavaScriptEngineHost loads with
// Assembly.LoadFile from beside 015_ScriptHosting.dll: the same IJavaScriptEngine over the Jint interpreter.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;
using ScriptHosting;

namespace NSILP_JavaScript.v8
{
    public sealed class JavaScriptEngine : IJavaScriptEngine
    {
        // Neither a field nor the constructor names a Jint type (Mono loads field types with the class), so the static
        // constructor can first have Jint and its packages found beside this file: Assembly.LoadFile leaves them to
        // the program's folder.
        private volatile bool interruptRequested;
        private IDisposable engine;
        private IJavaScriptEngineSink sink;

        static JavaScriptEngine()
        {
            string folder = Path.GetDirectoryName(typeof(JavaScriptEngine).Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }

        public JavaScriptEngine()
        {
            engine = CreateInterpreter();
        }

        // Compiled apart from the constructor, once the static constructor has run.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDisposable CreateInterpreter()
        {
            return new Engine(options => options.Constraint(new InterruptConstraint(this)));
        }

        public void SetSink(IJavaScriptEngineSink sink)
        {
            this.sink = sink;
        }

        public string Config(string setting)
        {
            if (setting == "EngineName")
                return "Jint";
            if (setting == "EngineVersion")
                return typeof(Engine).Assembly.GetName().Version.ToString();
            return "";
        }

        /// <summary>
        /// The script's completion value as JavaScript's String() gives it ("" for undefined). A script error is
        /// reported through the sink as error 1501 and gives ""; an interrupted script gives "" (as a stopped
        /// PowerShell pipeline does).
        /// </summary>
        public string Eval(string script, string sourceName)
        {
            try
            {
                JsValue result = Open().Evaluate(script, sourceName);
                return result.IsUndefined() ? "" : TypeConverter.ToString(result);
            }
            catch (ExecutionCanceledException)
            {
                return "";
            }
            catch (JintException ex)
            {
                sink.FireError(1501, ex is JavaScriptException js ? js.Error + " (" + js.Location.SourceFile + ":" + js.Location.Start.Line + ")" : ex.Message);
                return "";
            }
        }

        /// <summary>
        /// A global function that hands its arguments to the host: their String() values as the names and their types
        /// as the values (the component reads them as Parameter.Value and Parameter.Type); the host's reply, if any,
        /// is the function's result.
        /// </summary>
        public void AddFunction(string name)
        {
            Engine current = Open();
            current.SetValue(name, new ClrFunction(current, name, (thisObject, arguments) =>
            {
                string[] values = new string[arguments.Length];
                string[] types = new string[arguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    values[i] = TypeConverter.ToString(arguments[i]);
                    types[i] = arguments[i].Type.ToString().ToLowerInvariant();
                }
                string reply = sink.FireFunction(name, values, types);
                return reply == null ? JsValue.Undefined : new JsString(reply);
            }));
        }

        public void AddVariable(string name, string value)
        {
            Open().SetValue(name, value);
        }

        /// <summary>Stops the script running now, from its next statement on; the next Eval runs as usual.</summary>
        public void Interrupt()
        {
            interruptRequested = true;
        }

        public void GarbageCollect()
        {
            GC.Collect();
        }

        public void Close()
        {
            if (engine != null)
                engine.Dispose();
            engine = null;
        }

        private Engine Open()
        {
            if (engine == null)
                throw new InvalidOperationException("The JavaScript engine is closed.");
            return (Engine)engine;
        }

        private sealed class InterruptConstraint : Constraint
        {
            private readonly JavaScriptEngine owner;

            public InterruptConstraint(JavaScriptEngine owner)
            {
                this.owner = owner;
            }

            public override void Check()
            {
                if (owner.interruptRequested)
                    throw new ExecutionCanceledException();
            }

            // Jint calls this as each script starts.
            public override void Reset()
            {
                owner.interruptRequested = false;
            }
        }
    }
}
