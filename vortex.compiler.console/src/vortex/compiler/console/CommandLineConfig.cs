/*
 * Turns an argument array into a map from option name to value: each argument starting with "-"
 * becomes a key with the dash removed, and the argument after it becomes the value.
 */
using System;
using System.Collections.Generic;
using BuilderArgs = vortex.compiler.Config.BuilderArgs;

namespace vortex.compiler.console
{
    public static class CommandLineConfig
    {
        public static Dictionary<string, string> ParseArgs(string[] args)
        {
            var result = new Dictionary<string, string>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    var arg = args[i];
                    try
                    {
                        // The loop does not skip the value. For example, {"-c", "-d", "v"} yields
                        // c → "-d" and d → "v", while a lone "x" is ignored.
                        if (arg.StartsWith("-"))
                        {
                            result.Add(arg.Remove(0, 1), args[i + 1]);
                        }
                    }
                    catch (Exception e)
                    {
                        // A dash argument in last position makes args[i + 1] go out of range, and
                        // a repeated name makes Add throw; both cases are reported and then
                        // rethrown.
                        Reporter.Instance.Error(e, $"Error parsing argument {arg}." + e.ToString());
                        throw e;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
    }
}
