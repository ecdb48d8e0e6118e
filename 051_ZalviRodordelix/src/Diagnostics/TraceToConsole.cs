/*
 * Trace listener that writes to the console, putting IndentLevel × IndentSize spaces before the
 * first text of each line; level 2 with size 4 gives 8 spaces.
 */
using System;

namespace ZalviRo.dordelix.Diagnostics
{
    public class TraceToConsole : System.Diagnostics.TraceListener
    {
        public override void Write(string message)
        {
            if (NeedIndent)
                WriteIndent();
            Console.Write(message);
        }
        public override void WriteLine(string message)
        {
            if (NeedIndent)
                WriteIndent();
            Console.WriteLine(message);
            // Set after each line end so the next Write starts with an indent.
            NeedIndent = true;
        }
        protected override void WriteIndent()
        {
            Console.Write(new string(' ', IndentLevel * IndentSize));
            NeedIndent = false;
        }
    }
}
