// Stand-in for the effect compiler and the XACT tool: writes the game's effects (GLSL packed as
// MGFX inside XNB files) and its XACT settings, wave bank and sound bank into the folder given.
using System.IO;

namespace ContentStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string sOutput = args[0];
            Directory.CreateDirectory(sOutput);
            EffectWriter.WriteAll(sOutput);
            XactWriter.WriteAll(sOutput);
        }
    }
}
