/*
 * Finds the process that started this one.
 */
using System.Diagnostics;
using System.IO;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public static class ParentProcessUtilities
    {
        /// <summary>
        /// Returns the parent of the current process, read from /proc/self/stat.
        /// </summary>
        public static Process GetParentProcess()
        {
            // the fields after the command name in parentheses are: state, parent id, ...
            string stat = File.ReadAllText("/proc/self/stat");
            string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
            return Process.GetProcessById(int.Parse(fields[1]));
        }
    }
}
