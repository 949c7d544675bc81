// Stand-in for the IngameDebugConsole asset: commands registered on an instance and run by name with their arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IngameDebugConsole
{
    public static class DebugLogConsole
    {
        static readonly Dictionary<string, (MethodInfo method, object instance)> commands = new Dictionary<string, (MethodInfo, object)>();

        public static void AddCommandInstance(string command, string description, string methodName, object instance)
        {
            var method = instance.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            commands[command] = (method, instance);
        }

        /// <summary>Runs a command line such as "SetScore 10", converting each argument to the parameter's type.</summary>
        public static void ExecuteCommand(string commandLine)
        {
            var parts = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !commands.TryGetValue(parts[0], out var c))
            {
                UnityEngine.Debug.LogWarning("Command not found: " + commandLine);
                return;
            }
            var parameters = c.method.GetParameters();
            var args = parameters.Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, parts[i + 1])
                : Convert.ChangeType(parts[i + 1], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            c.method.Invoke(c.instance, args);
        }
    }
}
