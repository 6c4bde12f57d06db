// Stand-in for XNA Game Studio 1.0's XACT audio (Microsoft.Xna.Framework.Audio), written from XEngine's calls.
// No sound is made: each object opens its file (relative to the program's folder, `\` read as `/`) and fails
// as a missing file does.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { Open(settingsFile); }
        public void Dispose() { }

        internal static void Open(string file)
        {
            File.OpenRead(Path.Combine(AppContext.BaseDirectory, file.Replace('\\', '/'))).Dispose();
        }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string waveBankFile) { AudioEngine.Open(waveBankFile); }
        public void Dispose() { }
    }

    public class Cue
    {
        private string name;
        internal Cue(string name) { this.name = name; }
        public string Name { get { return name; } }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string soundBankFile) { AudioEngine.Open(soundBankFile); }

        public Cue GetCue(string name) { return new Cue(name); }
        public void PlayCue(string name) { }
        public void Dispose() { }
    }
}
