/*
 * Stand-in for the launcher named lanteTor, not the launcher itself: a process named lanteTor that
 * starts the service runner as its child, so that the runner takes its demo path, and waits for it.
 * Start: mono lanteTor.exe PATH/ZalnoTo.lanteTor.SiLAServiceRunner.exe
 */
using System.Diagnostics;

namespace lanteTor
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Process runner = Process.Start(new ProcessStartInfo("mono", "\"" + args[0] + "\"") { UseShellExecute = false });
            runner.WaitForExit();
            return runner.ExitCode;
        }
    }
}
