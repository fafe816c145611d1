using CustomException;
using ICPSCMDUtil.Common;
using ICPSCMDUtil.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UIUtils;

namespace ICPSCMDUtil
{
    /// <summary>
    /// The utility's start: "ICPSCMDUtil command [arguments]". The command is the name of a method
    /// of IServiceHelper in any case, the arguments are its parameters in order (a missing trailing
    /// nullable one is null), and the result is printed before any out values.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// ExitUsage is returned before the service is contacted.
        /// </summary>
        public const int ExitSuccess = 0;
        public const int ExitCommandFailure = 1;
        public const int ExitNoService = 2;
        public const int ExitUsage = 64;

        public static int Main(string[] args)
        {
            // With no arguments the command is null, and the usage text then lists every command.
            MethodInfo command = args.Length == 0 ? null : typeof(IServiceHelper).GetMethods()
                .FirstOrDefault(m => m.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
            object[] values = command == null ? null : ParseArguments(command.GetParameters(), args.Skip(1).ToArray());

            if (values == null)
            {
                Console.Error.WriteLine(Usage(command));
                return ExitUsage;
            }

            // This is created outside the try block so that finally can shut it down even when the
            // ServiceHelper constructor throws.
            global::UIUtils.ServiceHelper networkService = new global::UIUtils.ServiceHelper();

            try
            {
                IServiceHelper serviceHelper = new ServiceHelper(new KAPSHelper(), networkService);
                // DoNotWrapExceptions lets command exceptions reach the catches below directly
                // instead of arriving wrapped in TargetInvocationException.
                object result = command.Invoke(serviceHelper, BindingFlags.DoNotWrapExceptions, null, values, null);

                if (command.ReturnType != typeof(void))
                {
                    Print(result);
                }

                // Invoke writes out results back into values, at each parameter's position.
                foreach (ParameterInfo parameter in command.GetParameters().Where(p => p.IsOut))
                {
                    Console.WriteLine(Describe(values[parameter.Position], parameter.Name, 0));
                }

                return ExitSuccess;
            }
            catch (NoServiceException e)
            {
                Console.Error.WriteLine(e.Message);
                return ExitNoService;
            }
            catch (CommandFailureException e)
            {
                // Several commands throw a bare Exception() only to reach their catch; its
                // default text adds nothing to the message.
                string detail = e.InnerException?.Message;
                // For example, message "X" with inner message "Y" prints "X - Y".
                Console.Error.WriteLine(detail == null || detail == new Exception().Message ? e.Message : $"{e.Message} - {detail}");
                return ExitCommandFailure;
            }
            finally
            {
                // This runs after success and after both handled failures.
                networkService.Shutdown();
            }
        }

        private static string Usage(MethodInfo command)
        {
            if (command == null)
            {
                return "usage: ICPSCMDUtil command [arguments]; commands: " +
                    string.Join(", ", typeof(IServiceHelper).GetMethods().Select(m => m.Name));
            }

            // For example, a method taking (bool isEnable) prints " <isEnable: on|off>" after its
            // name.
            return "usage: ICPSCMDUtil " + command.Name + string.Concat(command.GetParameters().Where(p => !p.IsOut)
                .Select(p => $" <{p.Name}: {ArgumentForm(p.ParameterType)}>"));
        }

        private static string ArgumentForm(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // For example, bool? is shown as "on|off|all, optional".
                return ArgumentForm(underlying) + (underlying == typeof(bool) ? "|all" : "") + ", optional";
            }

            // Any other type shows its lower-case type name, for example "decimal".
            return type == typeof(bool) ? "on|off" :
                type.IsEnum ? string.Join("|", Enum.GetNames(type)) :
                type == typeof(string[]) ? "value,value,..." :
                type == typeof(List<InterfacePriority>) ? "priority=mac,priority=mac,..." : type.Name.ToLowerInvariant();
        }

        /// <summary>
        /// Returns null when an argument is missing, extra or not of its parameter's form.
        /// </summary>
        private static object[] ParseArguments(ParameterInfo[] parameters, string[] args)
        {
            // The array is sized for all parameters. out slots stay null until Invoke fills them.
            object[] values = new object[parameters.Length];
            int next = 0;

            try
            {
                foreach (ParameterInfo parameter in parameters.Where(p => !p.IsOut))
                {
                    Type underlying = Nullable.GetUnderlyingType(parameter.ParameterType);

                    // Only a non-nullable parameter makes a missing argument an error. Because
                    // arguments are positional, only trailing nullable parameters can be left off.
                    if (next == args.Length && underlying == null)
                    {
                        return null;
                    }

                    values[parameter.Position] = next == args.Length ? null : Parse(args[next], underlying ?? parameter.ParameterType, underlying != null);
                    next++;
                }
            }
            catch (Exception)
            {
                // Format, overflow and conversion errors all become a usage error.
                return null;
            }

            // The check is >= because next also counts omitted trailing optionals. Any arguments
            // left over make it a usage error.
            return next >= args.Length ? values : null;
        }

        private static object Parse(string arg, Type type, bool nullable)
        {
            // Lower-casing only affects the bool words. Enums are matched ignoring case, and other
            // types use arg as given.
            string word = arg.ToLowerInvariant();

            if (type == typeof(bool))
            {
                if (nullable && word == "all")
                {
                    return null;
                }

                return word == "on" || word == "true" || word == "1" ? true :
                    word == "off" || word == "false" || word == "0" ? false : throw new FormatException(arg);
            }

            if (type.IsEnum)
            {
                // Names are checked first, because Enum.Parse alone would also accept a number
                // such as "5" that names no member.
                return Enum.GetNames(type).Contains(arg, StringComparer.OrdinalIgnoreCase) ? Enum.Parse(type, arg, true) : throw new FormatException(arg);
            }

            if (type == typeof(string[]))
            {
                // Nothing is trimmed, so "a, b" gives "a" and " b".
                return arg.Split(',');
            }

            if (type == typeof(List<InterfacePriority>))
            {
                // "1=a,2=b" gives priorities 1 and 2. "1=a=x" splits into three parts and is
                // rejected.
                return arg.Split(',').Select(pair => pair.Split('=')).Select(pair => pair.Length == 2 ?
                    new InterfacePriority { priority = int.Parse(pair[0], CultureInfo.InvariantCulture), MacAddress = pair[1] } :
                    throw new FormatException(arg)).ToList();
            }

            // Invariant culture makes 1.5 mean one and a half whatever the machine's locale.
            return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A map prints one "key: values" line per entry, a list one line per item, anything else
        /// one line.
        /// </summary>
        private static void Print(object result)
        {
            // Dictionaries are checked before IEnumerable, which they also implement. Strings are
            // excluded from the list case so they print whole instead of one char per line.
            if (result is IDictionary map)
            {
                foreach (DictionaryEntry entry in map)
                {
                    Console.WriteLine($"{entry.Key}: {Describe(entry.Value, "", 0)}");
                }
            }
            else if (result is IEnumerable list && !(result is string))
            {
                foreach (object item in list)
                {
                    Console.WriteLine(Describe(item, "", 0));
                }
            }
            else
            {
                Console.WriteLine(Describe(result, "", 0));
            }
        }

        /// <summary>
        /// Plain values print as they are (after "name=" when named); objects print their public
        /// properties and fields as name=value pairs, two levels deep.
        /// </summary>
        private static string Describe(object value, string name, int depth)
        {
            string prefix = name.Length == 0 ? "" : name + "=";

            if (value == null)
            {
                return prefix + "null";
            }

            Type type = value.GetType();
            // At depth 2 an object prints through ToString instead of recursing, which also stops
            // self-referencing objects from looping.
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || depth == 2)
            {
                return prefix + Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            string dot = name.Length == 0 ? "" : name + ".";
            // Indexers are skipped, because GetValue without index arguments throws on them.
            IEnumerable<string> members = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => Describe(p.GetValue(value), dot + p.Name, depth + 1))
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => Describe(f.GetValue(value), dot + f.Name, depth + 1)));

            // For example, out parameter x with Name "a" and Score 3 prints x.Name=a and
            // x.Score=3, separated by a space. Properties come before fields.
            return string.Join(" ", members);
        }
    }
}
