// Stands in for the XACT tool (Windows-only): writes the settings, wave bank and sound bank that
// MonoGame's AudioEngine, WaveBank and SoundBank read. Every cue is a simple sound playing one
// shared wave of 0.1 s of silence; the variables the game sets are public cue-instance ones.
using System.IO;
using System.Text;

namespace ContentStandIn
{
    public static class XactWriter
    {
        static readonly string[] s_aCues =
        {
            "BilLjudet", "SuspensionLeft", "SuspensionRight", "Titel1", "Crouch", "GasaTill",
            "Jump", "OK3", "back", "brake", "val2L", "val2R"
        };

        static readonly string[] s_aVariables =
        {
            "EnginePitch", "SuspLeftForce", "SuspLeftPitch", "SuspRightForce", "SuspRightPitch"
        };

        const int SampleRate = 22050;
        const int Samples = SampleRate / 10;

        public static void WriteAll(string sOutputDir)
        {
            File.WriteAllBytes(Path.Combine(sOutputDir, "Sound.xgs"), Settings());
            File.WriteAllBytes(Path.Combine(sOutputDir, "Sound.xwb"), WaveBank());
            File.WriteAllBytes(Path.Combine(sOutputDir, "Sound.xsb"), SoundBank());
        }

        // One category, the variables, no RPC curves, no DSP presets.
        static byte[] Settings()
        {
            const string sCategory = "Global\0";
            int iCategories = 77;
            int iVariables = iCategories + 10;
            int iCategoryNames = iVariables + 13 * s_aVariables.Length;
            int iVariableNames = iCategoryNames + sCategory.Length;

            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("XGSF"));
                w.Write((ushort)46);                    // tool version
                w.Write((ushort)42);                    // format version
                w.Write((ushort)0);                     // crc
                w.Write(0L);                            // last modified
                w.Write((byte)1);                       // platform
                w.Write((ushort)1);                     // categories
                w.Write((ushort)s_aVariables.Length);   // variables
                w.Write(0u);                            // two unused counts
                w.Write((ushort)0);                     // RPC curves
                w.Write((ushort)0);                     // DSP presets
                w.Write((ushort)0);                     // DSP parameters
                w.Write(iCategories);
                w.Write(iVariables);
                w.Write(new byte[16]);                  // four unused offsets
                w.Write(iCategoryNames);
                w.Write(iVariableNames);
                w.Write(new byte[12]);                  // RPC, unused, DSP offsets

                // Category: no instance limit, no fades, 0 dB, public
                w.Write((byte)255);
                w.Write(0u);
                w.Write((byte)0);
                w.Write((ushort)0);
                w.Write((byte)180);
                w.Write((byte)2);

                // Variables: public (1) | cue instance (4), 0..100 starting at 0
                foreach (string sName in s_aVariables)
                {
                    w.Write((byte)5);
                    w.Write(0f);
                    w.Write(0f);
                    w.Write(100f);
                }

                w.Write(Encoding.ASCII.GetBytes(sCategory));
                foreach (string sName in s_aVariables)
                {
                    w.Write(Encoding.ASCII.GetBytes(sName + "\0"));
                }
            });
        }

        // One in-memory wave: 16-bit mono PCM silence.
        static byte[] WaveBank()
        {
            int iLength = Samples * 2;
            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                w.Write(46);                            // version
                w.Write(44);                            // header version
                w.Write(52); w.Write(84);               // bank data
                w.Write(136); w.Write(24);              // entry metadata
                w.Write(0L);                            // seek tables
                w.Write(0L);                            // entry names
                w.Write(160); w.Write(iLength);         // wave data

                w.Write(0);                             // flags
                w.Write(1);                             // entries
                w.Write(Name64("Sound"));
                w.Write(24);                            // metadata size
                w.Write(64);                            // name size
                w.Write(4);                             // alignment

                w.Write(Samples << 4);                  // duration
                w.Write((2 << 23) | (SampleRate << 5) | (1 << 2));  // align 2, rate, mono, PCM
                w.Write(0);                             // offset
                w.Write(iLength);
                w.Write(0L);                            // no loop region
                w.Write(new byte[iLength]);
            });
        }

        // Simple cues, all pointing at one simple sound that plays wave 0 of bank 0.
        static byte[] SoundBank()
        {
            byte[] aNames = Encoding.ASCII.GetBytes(string.Join("\0", s_aCues) + "\0");
            int iWaveBankNames = 74;
            int iCueNames = iWaveBankNames + 64;
            int iCues = iCueNames + aNames.Length;
            int iSound = iCues + 5 * s_aCues.Length;

            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("SDBK"));
                w.Write((ushort)46);                    // tool version
                w.Write((ushort)43);                    // format version
                w.Write((ushort)0);                     // crc
                w.Write(0L);                            // last modified
                w.Write((byte)1);                       // platform
                w.Write((ushort)s_aCues.Length);        // simple cues
                w.Write((ushort)0);                     // complex cues
                w.Write((ushort)0);
                w.Write((ushort)s_aCues.Length);        // total cues
                w.Write((byte)1);                       // wave banks
                w.Write((ushort)1);                     // sounds
                w.Write((ushort)aNames.Length);         // cue name table length
                w.Write((ushort)0);
                w.Write(iCues);
                w.Write(0);                             // complex cues
                w.Write(iCueNames);
                w.Write(new byte[12]);
                w.Write(iWaveBankNames);
                w.Write(new byte[12]);

                w.Write(Name64("Sound"));
                w.Write(aNames);
                foreach (string sCue in s_aCues)
                {
                    w.Write((byte)0);
                    w.Write(iSound);
                }

                // Sound: simple, category 0, 0 dB, no pitch, priority 0, 11 bytes, track 0, bank 0
                w.Write((byte)0);
                w.Write((ushort)0);
                w.Write((byte)180);
                w.Write((short)0);
                w.Write((byte)0);
                w.Write((ushort)11);
                w.Write((ushort)0);
                w.Write((byte)0);
            });
        }

        static byte[] Name64(string sName)
        {
            byte[] aName = new byte[64];
            Encoding.ASCII.GetBytes(sName).CopyTo(aName, 0);
            return aName;
        }

        static byte[] Build(System.Action<BinaryWriter> xWrite)
        {
            using MemoryStream xStream = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(xStream))
            {
                xWrite(w);
            }
            return xStream.ToArray();
        }
    }
}
