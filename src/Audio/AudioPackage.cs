/*
 * Wraps one XACT audio engine with its wave bank and sound bank, which Load creates together and
 * Unload disposes; cues are fetched or played through the sound bank.
 */
using Microsoft.Xna.Framework.Audio;

namespace Alrotec.XEngine.Audio
{
    public class AudioPackage
    {
        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;

        public void Load(string audioProject, string waveBank, string soundBank)
        {
            audioEngine = new AudioEngine(audioProject);
            this.waveBank = new WaveBank(audioEngine,waveBank);
            this.soundBank = new SoundBank(audioEngine, soundBank);
        }

        /// <summary>
        /// Disposes the two banks before the engine they were created from; every member here
        /// except Load needs Load to have run first, or it hits a null field.
        /// </summary>
        internal void Unload()
        {
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
        }

        public Cue GetCue(string name)
        {
            return soundBank.GetCue(name);
        }

        public void PlayCue(string name)
        {
            soundBank.PlayCue(name);
        }
    }
}
