/*
 * Runs one command line through a hidden cmd.exe and returns what it wrote to standard output.
 */
using System.Diagnostics;

namespace AlneZo.SetupUI.Helpers
{
    class Cmd
    {
        public static string Run(string str)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            // Appending &exit makes cmd quit after the command, so standard output closes and
            // ReadToEnd can return; turning AutoFlush on next also flushes this line.
            p.StandardInput.WriteLine(str + "&exit");
            p.StandardInput.AutoFlush = true;

            string output = p.StandardOutput.ReadToEnd();

            p.WaitForExit();
            p.Close();
            return output;
        }
    }
}
