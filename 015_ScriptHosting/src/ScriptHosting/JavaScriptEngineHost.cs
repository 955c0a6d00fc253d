/*
 * Hosts a JavaScript engine that is loaded at run time from a separate assembly and exposes its
 * operations to scripts. makeEngineObject creates the engine on first use and registers this class
 * as its sink, so the engine can call back into FireFunction and FireError. Those callbacks are
 * forwarded to the IScriptEventHandler given at construction. If the engine file cannot be found
 * or loaded, EngineException 1502 is thrown, while failures inside engine calls are reported
 * through the handler as error 1501. CloseEngine or a new engine file name drops the current
 * engine, so the next use loads a fresh one.
 */
using System;
using System.IO;
using System.Reflection;
using nsoftware.InScript;

namespace ScriptHosting
{
	internal sealed class JavaScriptEngineHost : ScriptEngineBase, IJavaScriptEngineSink
	{
		/// <summary>
		/// This is null until first needed and again after CloseEngine or a file name change, so
		/// each method that uses the engine checks it first.
		/// </summary>
		private IJavaScriptEngine engine = null;
		private string engineFileName = "NSILP_JavaScript.v8.dll";
		/// <summary>
		/// This source name is passed to the engine with every Eval. It stays empty until it is set
		/// explicitly or by the first EvaluateFile.
		/// </summary>
		private string global_id = "";
		/// <summary>
		/// The list is filled only while the host's function callback runs, so the host reads the
		/// current call's arguments through GetFunctionArguments.
		/// </summary>
		private FunctionArgumentList functionArguments = new FunctionArgumentList();
		private IScriptEventHandler eventHandler = null;

		// Public constructor.
		public JavaScriptEngineHost(IScriptEventHandler pmi, object obj) : base(obj)
		{
			eventHandler = pmi;
		}

		/// <summary>
		/// Instantiate the JS engine object.
		/// </summary>
		private void makeEngineObject()
		{
			if (engine != null)
				return;
			//check for engine file
			string sfmt = null;
			// A bare file name is looked for beside the assembly that contains this class, e.g.
			// "NSILP_JavaScript.v8.dll" becomes that assembly's folder plus
			// "\NSILP_JavaScript.v8.dll". A name with a folder part is resolved against the
			// current directory.
			if (string.IsNullOrEmpty(Path.GetDirectoryName(engineFileName)))
				sfmt = string.Concat(Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location), "\\", engineFileName);
			else
				sfmt = Path.GetFullPath(engineFileName);

			if (!File.Exists(sfmt))
				throw new EngineException(1502, string.Concat("Could not find engine file ", engineFileName, "."));
			Type[] types;
			Type[] itypes;
			Assembly asmb = null;
			try
			{
				asmb = Assembly.LoadFile(sfmt);
				types = asmb.GetExportedTypes();
				// The search creates the first exported type that implements IJavaScriptEngine
				// with its parameterless constructor and then stops.
				for (int i = 0; i < types.Length; i++)
				{
					itypes = types[i].GetInterfaces();
					for (int j = 0; j < itypes.Length; j++)
					{
						if (itypes[j].Equals(typeof(IJavaScriptEngine)))
						{
							engine = Activator.CreateInstance(types[i]) as IJavaScriptEngine;
							break;
						}
					}
					if (engine != null)
						break;
				}
			}
			catch (Exception ex)
			{
				// When the exception wraps another one, such as a constructor failure surfaced
				// through Activator, the inner message is used because it is the more specific
				// one.
				if (ex.InnerException != null)
					throw new EngineException(1502, ex.InnerException.Message);
				else
					throw new EngineException(1502, string.Concat("Could not load engine file ", engineFileName, " or one of its dependencies."));
			}
			if (engine != null)
				engine.SetSink((IJavaScriptEngineSink)this);
			else
				throw new EngineException(1502, string.Concat("Could not load engine file ", engineFileName, " or one of its dependencies."));
		}

		// Management of Config() runtime config calls.
		protected internal override string ReadSetting(SettingRequest request)
		{
			// Querying EngineName or EngineVersion loads the engine if needed and asks it for the
			// value. Setting either one is accepted, ignored and answered with an empty string.
			if (request.IsName("EngineName"))
			{
				if (engine == null)
					makeEngineObject();
				if (request.IsQuery())
					return engine.Config("EngineName");
				else
					return "";
			}
			else
				if (request.IsName("EngineVersion"))
				{
					if (engine == null)
						makeEngineObject();
					if (request.IsQuery())
						return engine.Config("EngineVersion");
					else
						return "";
				}
				else
					return base.ReadSetting(request);
		}

		public string GetSourceName()
		{
			return global_id;
		}

		public void SetSourceName(string value)
		{
			global_id = value;
		}

		// JavaScript property EnginePath.
		public string GetEngineFileName()
		{
			return engineFileName;
		}

		// JavaScript property EnginePath.
		public void SetEngineFileName(string value)
		{
			// Changing the name closes the current engine and loads the new one at once, so a
			// missing or unloadable file throws here rather than on the next call.
			if (engineFileName.Equals(value)) { return; }
			if (engine != null) { engine.Close(); engine = null; }
			engineFileName = value;
			makeEngineObject();
		}

		public FunctionArgumentList GetFunctionArguments()
		{
			return functionArguments;
		}

		// JavaScript method AddFunction.
		public void AddFunction(string function)
		{
			if (engine == null)
				makeEngineObject();
			try
			{
				engine.AddFunction(function);
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
		}

		// JavaScript method Eval.
		public string Eval(string js)
		{
			if (engine == null)
				makeEngineObject();
			string result = "";
			try
			{
				// On failure the error goes to the event handler and the method returns an empty
				// string.
				result = engine.Eval(js, global_id);
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
			return result;
		}

		// JavaScript method EvalFile.
		public string EvaluateFile(string path)
		{
			if (engine == null)
				makeEngineObject();
			string script = CharsetCodec.GetString(ReadFileBytes(path));
			// The path becomes the source name only when none is set yet, so the first file
			// evaluated also names every later Eval.
			if (string.IsNullOrEmpty(global_id))
				global_id = path;
			return Eval(script);
		}

		// JavaScript method Interrupt.
		public void Interrupt()
		{
			if (engine == null)
				return;
			try
			{
				engine.Interrupt();
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
		}

		// JavaScript method GarbageCollect.
		public void CollectGarbage()
		{
			if (engine == null)
				return;
			try
			{
				engine.GarbageCollect();
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
		}

		// JavaScript method AddVariable.
		public void AddVariable(string variable, string value)
		{
			if (engine == null)
				makeEngineObject();
			try
			{
				engine.AddVariable(variable, value);
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
		}

		// JavaScript method CloseEngine.
		public void CloseEngine()
		{
			if (engine == null)
				return;
			try
			{
				// engine is cleared afterwards, so later calls load a new engine object.
				engine.Close();
			}
			catch (Exception ex)
			{
				eventHandler.FireError(1501, ex.Message);
			}
			engine = null;
		}

		string IJavaScriptEngineSink.FireFunction(string name, string[] paramsNames, string[] paramsValues)
		{
			// Without a handler the engine gets an empty string back.
			if (eventHandler == null)
				return "";
			int cnt = 0;
			functionArguments.Clear();
			// paramsValues is read at the same index as paramsNames, so it must be at least as
			// long as paramsNames.
			for (cnt = 0; cnt < paramsNames.Length; cnt++)
			{
				functionArguments.Add(new NamedValue(paramsNames[cnt], paramsValues[cnt]));
			}
			// The handler writes its result into the single slot. If it writes nothing, null goes
			// back to the engine.
			string[] sN = new string[1];
			eventHandler.FireFunction(name, sN);
			// Because the list is cleared after the callback, the arguments can only be read while
			// the callback runs.
			functionArguments.Clear();
			return sN[0];
		}

		void IJavaScriptEngineSink.FireError(int ErrorCode, string msg)
		{
			eventHandler.FireError(ErrorCode, msg);
		}

		public static byte[] ReadFileBytes(string text)
		{
			FileReader bfd = null;
			try
			{
				bfd = new FileReader(text);
			}
			catch (IOException)
			{
				// A failure to open the file raises error 303, which is kept separate from the
				// read errors (305) below.
				string ms1 = "Could not open file (" + text + ").";
				throw new EngineException(303, ms1);
			}
			FileDetails uf2 = new FileDetails(text);
			// The buffer is sized from the file length read at this moment, so the whole file
			// lands in one array.
			byte[] buffer5 = new byte[(int)uf2.GetLength()];
			int count = 0;
			int offset = 0;
			try
			{
				// Reading stops when the buffer is full or a read returns 0. For example, a
				// 10-byte file read as 6 then 4 bytes ends with offset 10.
				while ((count = bfd.Read(buffer5, offset, buffer5.Length - offset)) > 0 && offset < buffer5.Length)
				{
					offset += count;
				}
			}
			catch (IOException)
			{
				throw new EngineException(305, "Could not read file contents (" + text + ").");
			}
			finally
			{
				try
				{
					bfd.Close();
				}
				catch (IOException)
				{
				}
			}
			// A short read leaves offset below the buffer length and raises error 305. This
			// happens, for example, when the file shrank to 6 bytes after its length was taken.
			if (offset < buffer5.Length)
			{
				string ms2 = "Could not read file contents: reached unexpected EOF (" + text + ").";
				throw new EngineException(305, ms2);
			}
			return buffer5;
		}
	}
}
