using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalbeDex.Platforms;
using NLog;
using NLua;
using DalbeDex.Reflection;

namespace DalbeDex.Core.Luas
{
	/// <summary>
	/// Exposes one module method to Lua through a fixed-signature stub, chosen by name from this
	/// class.
	/// </summary>
	public class LuaExportFunctionWrapper
	{
		// For generation
		private readonly PlatformModule _module;
		private readonly MethodInfo _method;

		// Logger
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Source text of the stubs GetMethod found missing, kept without duplicates for Log.
		/// </summary>
		private static List<string> _codes = new List<string>();

		/// <summary>
		/// Converts one Lua value to a .NET argument. Null passes through unchanged.
		/// </summary>
		public static object FromLua(object obj, System.Type paramType)
		{
			if (obj == null)
			{
				return null;
			}

			if (obj is Array arr)
			{
				// Arrays are converted in place, so the caller's array is changed. Elements get no
				// target type, so numbers inside an array stay double.
				for (int i = 0; i < arr.Length; i++)
				{
					arr.SetValue(FromLua(arr.GetValue(i), null), i);
				}
			}
			else if (obj is LuaTable luaTable)
			{
				// A table becomes a copied snapshot, so later script edits to it are not seen.
				obj = new LuaTableWrapper(luaTable);
			}
			else if (obj is Double && paramType != null)
			{
				// Lua numbers arrive as double. ChangeType to an integer type rounds to even, so
				// 2.5 becomes 2 and 3.5 becomes 4.
				obj = Convert.ChangeType(obj, paramType.GetNullableType() ?? paramType);
			}

			return obj;
		}

		public static object ToLua(object obj, Platform platform)
		{
			if (obj == null)
			{
				return null;
			}

			// Arrays are converted in place. Wrappers become fresh Lua tables built by the
			// platform factory.
			if (obj is Array arr)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					arr.SetValue(ToLua(arr.GetValue(i), platform), i);
				}
			}
			else if (obj is LuaTableWrapper tableWrapper)
			{
				obj = tableWrapper.ToLua(platform.Factory);
			}

			return obj;
		}
		
		private static object CallMethod(PlatformModule module, MethodInfo method, object[] args)
		{
			try
			{
				// Needs at least one args entry per parameter; the stubs always pass exactly that
				// many.
				var @params = method.GetParameters();
				var parsedArgs = new object[@params.Length];
				for (int i = 0; i < @params.Length; i++)
				{
					parsedArgs[i] = FromLua(args[i], @params[i].ParameterType);
				}

				var result = method.Invoke(module, parsedArgs);
				result = ToLua(result, module.Platform);
				return result;
			}
			catch (Exception ex)
			{
				// Failures never reach the script. They are logged, and the caller gets null,
				// which is nil in Lua.
				logger.Error(ex);
				// Invoke wraps an exception thrown by the method in TargetInvocationException, so
				// the inner exception carries the real message.
				var ex1 = ex.InnerException ?? ex;
				module.Platform.LogError(ex1.Message + "\n" + module.Platform.GetStackTrace());
				module.Platform.LogError(ex1);
			}
			return null;
		}

		public static void Log()
		{
			// Prints the missing stubs, shortest first.
			_codes.Sort(delegate (string s1, string s2)
			{
				return Comparer<int>.Default.Compare(s1.Length, s2.Length);
			});

			System.Console.WriteLine(string.Join("\n\n", _codes));
		}

		public static void Register(NLua.Lua lua, Platforms.PlatformModule module, MethodInfo method, string name)
		{
			var wrapper = new LuaExportFunctionWrapper(module, method);
			var finalFunction = wrapper.GetMethod();
			// A null method means no stub matches, and the function is then not registered with
			// Lua.
			if (finalFunction != null)
			{
				lua.RegisterFunction(name, wrapper, finalFunction);
			}
		}

		public LuaExportFunctionWrapper(PlatformModule module, MethodInfo method)
		{
			_module = module;
			_method = method;
		}

		private MethodInfo GetMethod()
		{
			var param = _method.GetParameters();

			var args = new string[param.Length + 1];
			// The stub name is a return token followed by one token per parameter, with each
			// optional parameter suffixed _default or _default_string. A non-void method taking
			// (object a, string b = "") maps to OBJECT_OBJECT_OBJECT_DEFAULT_STRING.
			args[0] = _method.ReturnType == typeof(void) ? "void" : "object";

			for (int i = 0; i < param.Length; i++)
			{
				args[i + 1] = param[i].IsDefined(typeof(ParamArrayAttribute), false) ? "params_object" : "object";
				if (param[i].IsOptional)
				{
					if (param[i].ParameterType == typeof(string))
					{
						args[i + 1] += "_default_string";
					}
					else
					{
						args[i + 1] += "_default";
					}				
				}
			}

			var methodName = string.Join("_", args).Replace(".", "_dot_").Replace("[]", "_br_").ToUpper();
			// Stubs are found only as private instance methods.
			var finalFunction = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);

			if (finalFunction != null)
			{
				return finalFunction;
			}

			// When no stub exists, its source is recorded for Log and null is returned.
			string code = string.Empty;
			if (_method.ReturnType == typeof(void))
			{
				code = "void ";
			}
			else
			{
				code = "object ";
			}

			code = code + methodName + " (";

			for (int i = 0; i < param.Length; i++)
			{
				// The generated parameter is typed string only when its default value is a string.
				var type = param[i].DefaultValue is string ? "string" : "object";

				code += param[i].IsDefined(typeof(ParamArrayAttribute), false) ? $"params {type}[] p{i + 1}" : $"{type} p{i + 1}";
				if (param[i].IsOptional)
				{
					if (param[i].DefaultValue is string val)
					{
						code += " = \"" + val + "\"";
					}
					else if (param[i].DefaultValue == null)
					{
						code += " = null";
					}
					else
					{
						code += $" = {param[i].DefaultValue}";
					}
				}
				if (i != param.Length - 1)
				{
					code += ", ";
				}
			}

			code += ")";

			var dynamicInput = "CallMethod(_module, _method, new object[] { ";
			for (int i = 0; i < param.Length; i++)
			{
				dynamicInput += $"p{i + 1}";
				if (i != param.Length - 1)
				{
					dynamicInput += ", ";
				}
			}

			dynamicInput += " });";

			if (_method.ReturnType != typeof(void))
			{
				dynamicInput = "return " + dynamicInput;
			}

			code = code + "\n{\n " + dynamicInput + " \n}";

			if (!_codes.Contains(code))
			{
				_codes.Add(code);
			}

			return null;
		}

		/// <summary>
		/// Stubs take untyped parameters, so NLua passes raw Lua values and CallMethod does all
		/// conversion. Renaming a stub unlinks every method with that signature.
		/// </summary>
		private object OBJECT()
		{
			return CallMethod(_module, _method, new object[] { });
		}

		private void VOID_OBJECT(object p1)
		{
			CallMethod(_module, _method, new object[] { p1 });
		}

		private object OBJECT_OBJECT(object p1)
		{
			return CallMethod(_module, _method, new object[] { p1 });
		}

		private void VOID_PARAMS_OBJECT(params object[] p1)
		{
			// The params array goes in as one argument, matching the single params parameter of
			// the target.
			CallMethod(_module, _method, new object[] { p1 });
		}

		private void VOID_OBJECT_OBJECT(object p1, object p2)
		{
			CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private object OBJECT_PARAMS_OBJECT(params object[] p1)
		{
			return CallMethod(_module, _method, new object[] { p1 });
		}

		private object OBJECT_OBJECT_OBJECT(object p1, object p2)
		{
			return CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private object OBJECT_OBJECT_DEFAULT_STRING(object p1 = null)
		{
			return CallMethod(_module, _method, new object[] { p1 });
		}

		private void VOID_OBJECT_PARAMS_OBJECT(object p1, params object[] p2)
		{
			CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT(object p1, object p2, object p3)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3 });
		}

		private object OBJECT_OBJECT_OBJECT_DEFAULT(object p1, object p2 = null)
		{
			return CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private object OBJECT_OBJECT_PARAMS_OBJECT(object p1, params object[] p2)
		{
			return CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private object OBJECT_OBJECT_OBJECT_DEFAULT_STRING(object p1, string p2 = "")
		{
			return CallMethod(_module, _method, new object[] { p1, p2 });
		}

		private object OBJECT_OBJECT_OBJECT_OBJECT(object p1, object p2, object p3)
		{
			return CallMethod(_module, _method, new object[] { p1, p2, p3 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT_OBJECT(object p1, object p2, object p3, object p4)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3, p4 });
		}

		private object OBJECT_OBJECT_OBJECT_OBJECT_DEFAULT(object p1, object p2, object p3 = null)
		{
			return CallMethod(_module, _method, new object[] { p1, p2, p3 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT(object p1, object p2, object p3, object p4, object p5, object p6)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3, p4, p5, p6 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT_OBJECT_DEFAULT_STRING_OBJECT_DEFAULT(object p1, object p2, object p3, object p4 = null, object p5 = null)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3, p4, p5 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT_DEFAULT_STRING_OBJECT_DEFAULT_OBJECT_DEFAULT(object p1, object p2, object p3 = null, object p4 = null, object p5 = null)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3, p4, p5 });
		}

		private void VOID_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT_OBJECT(object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10)
		{
			CallMethod(_module, _method, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
		}
	}
}
