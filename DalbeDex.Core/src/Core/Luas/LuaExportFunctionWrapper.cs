/*
 * Exposes methods of a PlatformModule to NLua scripts. Register makes one wrapper per method and
 * binds it under a name to a private stub that GetMethod picks by a name encoding the return kind
 * and each parameter's shape. When no stub fits, OBJECT_ANY is used, and the source of a fitting
 * stub goes to a shared list that Log prints. Every stub hands its raw arguments to CallMethod,
 * which converts them with FromLua and invokes the method on the module. It converts the result
 * with WrapperConverter or ToLua, and turns an exception into logged errors and a nil result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalbeDex.Platforms;
using NLog;
using NLua;
using DalbeDex.Reflection;
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Utils;
using DalbeDex.Core.Wrappers;

namespace DalbeDex.Core.Luas
{
	public class LuaExportFunctionWrapper
	{
		// For generation
		private readonly PlatformModule _module;
		/// <summary>
		/// The module the method is invoked on and the method itself, fixed for the life of one
		/// registered function.
		/// </summary>
		private readonly MethodInfo _method;

		// Logger
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Stub source texts that GetMethod could not find, one copy of each, shared by all
		/// wrappers and never cleared.
		/// </summary>
		private static List<string> _codes = new List<string>();

		/// <summary>
		/// Converts one Lua value to a .NET argument. Null passes through unchanged. With a factory,
		/// SP objects arrive as handles and SP property lists and args as tables.
		/// </summary>
		public static object FromLua(object obj, System.Type paramType = null, SP_Factory factory = null)
		{
			if (obj == null)
			{
				return null;
			}

			// A value that already has the parameter's type, such as a LuaTable, a LuaFunction or
			// a string, is passed as is.
			if (paramType != null && paramType != typeof(object) && paramType.IsInstanceOfType(obj))
			{
				return obj;
			}

			if (factory != null && paramType != null && typeof(SP_Object).IsAssignableFrom(paramType))
			{
				// A handle of an unknown object or of another class gives null.
				var handle = LuaHelper.GetInt32(obj);
				var spObject = handle.HasValue ? factory.Objects[handle.Value] : null;
				obj = paramType.IsInstanceOfType(spObject) ? spObject : null;
			}
			else if (factory != null && paramType != null && factory.Converter(paramType) != null)
			{
				obj = factory.Converter(paramType).FromLua(obj);
			}
			else if (factory != null && typeof(SPArgs).IsAssignableFrom(paramType) && obj is LuaTable argsTable)
			{
				// Each property found in the table is converted like a parameter of its type.
				var args = Activator.CreateInstance(paramType);
				// Activator needs a public parameterless constructor; properties whose key is nil
				// in the table keep that constructor's values, such as null for an int? field.
				foreach (var property in paramType.GetProperties().Where(p => p.CanWrite && argsTable[p.Name] != null))
				{
					property.SetValue(args, FromLua(argsTable[property.Name], property.PropertyType, factory));
				}
				obj = args;
			}
			else if (obj is Array arr)
			{
				// Arrays are converted in place, so the caller's array is changed. Elements get no
				// target type, so numbers inside an array stay as Lua gave them.
				for (int i = 0; i < arr.Length; i++)
				{
					arr.SetValue(FromLua(arr.GetValue(i), null), i);
				}
			}
			else if (obj is LuaTable luaTable)
			{
				// A table meeting any other parameter, such as one typed object, becomes a wrapper
				// holding a copy of its contents.
				obj = new LuaTableWrapper(luaTable);
			}
			else if ((obj is Double || obj is Int64) && paramType != null)
			{
				// Lua integers arrive as long, other numbers as double. ChangeType to an integer
				// type rounds to even, so 2.5 becomes 2 and 3.5 becomes 4.
				obj = Convert.ChangeType(obj, paramType.GetNullableType() ?? paramType);
			}

			return obj;
		}

		/// <summary>
		/// Arrays are converted element by element in place; a LuaTableWrapper becomes a new table
		/// built through the platform's factory, and any other value is returned as is.
		/// </summary>
		public static object ToLua(object obj, Platform platform)
		{
			if (obj == null)
			{
				return null;
			}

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
				// A missing or nil argument of an optional parameter takes its default, and a params
				// parameter gets an array of its own element type.
				var @params = method.GetParameters();
				// There is one slot per declared parameter: script arguments past the last are
				// dropped, and missing ones count as nil. For F(a, b = 5) called with one
				// argument, b gets 5.
				var parsedArgs = new object[@params.Length];
				var factory = module.Platform?.Factory;
				for (int i = 0; i < @params.Length; i++)
				{
					var arg = i < args.Length ? args[i] : null;
					// A nil for a non-optional value-type parameter reaches Invoke as null, which
					// reflection replaces with the type's default, such as 0.
					if (arg == null && @params[i].IsOptional)
					{
						parsedArgs[i] = @params[i].DefaultValue;
					}
					else if (@params[i].IsDefined(typeof(ParamArrayAttribute), false))
					{
						// Stubs pass the whole params array as one argument; a lone value is
						// wrapped, and an empty array gives a zero-length parameter array.
						var items = arg as object[] ?? new object[] { arg };
						var elementType = @params[i].ParameterType.GetElementType();
						var array = Array.CreateInstance(elementType, items.Length);
						for (int j = 0; j < items.Length; j++)
						{
							array.SetValue(FromLua(items[j], elementType, factory), j);
						}
						parsedArgs[i] = array;
					}
					else
					{
						parsedArgs[i] = FromLua(arg, @params[i].ParameterType, factory);
					}
				}

				// Invoke wraps the method's own exceptions in TargetInvocationException, which is
				// why the catch reports InnerException when there is one.
				var result = method.Invoke(module, parsedArgs);
				// Data classes such as SPFSInfo and arrays of them become Lua tables.
				var type = method.ReturnType;
				// The choice follows the declared return type, not the returned value: a method
				// declared as returning object goes through ToLua whatever it returns.
				if (!type.IsValueType && type != typeof(object) && type != typeof(string) && type != typeof(LuaTableWrapper) && !typeof(LuaBase).IsAssignableFrom(type))
				{
					return WrapperConverter.ToLua(module.Platform, result);
				}
				return ToLua(result, module.Platform);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				var ex1 = ex.InnerException ?? ex;
				module.Platform.LogError(ex1.Message + "\n" + module.Platform.GetStackTrace());
				module.Platform.LogError(ex1);
			}
			return null;
		}

		public static void Log()
		{
			// Shortest text first; List.Sort is unstable, so texts of equal length print in no
			// fixed order.
			_codes.Sort(delegate (string s1, string s2)
			{
				return Comparer<int>.Default.Compare(s1.Length, s2.Length);
			});

			System.Console.WriteLine(string.Join("\n\n", _codes));
		}

		public static void Register(NLua.Lua lua, PlatformModule module, MethodInfo method, string name)
		{
			// NLua calls the stub as an instance method of this wrapper, which is how the stub
			// reaches _module and _method.
			var wrapper = new LuaExportFunctionWrapper(module, method);
			// A null method means no stub matches; the function is then registered through
			// OBJECT_ANY, which takes any arguments.
			var finalFunction = wrapper.GetMethod() ?? typeof(LuaExportFunctionWrapper).GetMethod(nameof(OBJECT_ANY), BindingFlags.NonPublic | BindingFlags.Instance);
			lua.RegisterFunction(name, wrapper, finalFunction);
		}

		public LuaExportFunctionWrapper(PlatformModule module, MethodInfo method)
		{
			_module = module;
			_method = method;
		}

		private MethodInfo GetMethod()
		{
			var param = _method.GetParameters();

			// Slot 0 is the return kind, and every non-void return counts as object; then one
			// token per parameter. For bool F(int a, string b = "") the tokens give
			// OBJECT_OBJECT_OBJECT_DEFAULT_STRING.
			var args = new string[param.Length + 1];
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
			// Only the name must match; the stub's own parameter types and defaults are not
			// compared with the method's.
			var finalFunction = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);

			if (finalFunction != null)
			{
				return finalFunction;
			}

			// From here, source for the missing stub is built. For object F(a, b, c, d) it is
			// object OBJECT_OBJECT_OBJECT_OBJECT_OBJECT (object p1, object p2, object p3, object
			// p4) with a body returning CallMethod(_module, _method, new object[] { p1, p2, p3, p4
			// }).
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
				// Unlike the name, which looks at the parameter type, the source types a parameter
				// as string only when its default value is a string.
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

			// Methods of the same shape produce the same text, which is stored once.
			if (!_codes.Contains(code))
			{
				_codes.Add(code);
			}

			return null;
		}

		/// <summary>
		/// Stub of every shape without its own: the script's arguments are spread over the
		/// method's parameters, and a params parameter takes the rest.
		/// </summary>
		private object OBJECT_ANY(params object[] p1)
		{
			var @params = _method.GetParameters();
			var args = new object[@params.Length];
			for (int i = 0; i < @params.Length; i++)
			{
				// For F(a, params object[] rest) called as f(1, 2, 3), args becomes { 1, [2, 3] };
				// called as f(1), rest gets an empty array.
				args[i] = @params[i].IsDefined(typeof(ParamArrayAttribute), false) ? p1.Skip(i).ToArray() : i < p1.Length ? p1[i] : null;
			}
			return CallMethod(_module, _method, args);
		}

		/// <summary>
		/// Each stub below forwards its arguments in order to CallMethod; its name must be exactly
		/// what GetMethod builds for the method's shape.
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

		/// <summary>
		/// The params array goes to CallMethod as a single argument, which CallMethod spreads into
		/// the method's params parameter.
		/// </summary>
		private void VOID_PARAMS_OBJECT(params object[] p1)
		{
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

		/// <summary>
		/// An empty string here is not null, so CallMethod passes it on instead of taking the
		/// method's own default.
		/// </summary>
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
