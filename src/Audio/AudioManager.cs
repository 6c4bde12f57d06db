/*
 * Loads XACT audio packages and keeps each one under a caller-chosen id so it can be fetched or
 * unloaded later. Each package is built from three files in the base folder, named by appending
 * .xgs, .xwb and .xsb to the given names.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace Alrotec.XEngine.Audio
{
    public class AudioManager
    {
        Dictionary<string, AudioPackage> audioPackages;
        public AudioManager()
        {
            this.audioPackages = new Dictionary<string, AudioPackage>();
        }

        public AudioPackage LoadAudioPackage(string packageId, string baseFolder, string engineFileName, string waveBank, string soundBank)
        {
            AudioPackage ap = new AudioPackage();
            ap.Load(Path.Combine(baseFolder, engineFileName + ".xgs"),
                    Path.Combine(baseFolder, waveBank + ".xwb"),
                    Path.Combine(baseFolder, soundBank + ".xsb"));
            // Dictionary.Add throws on an id already present, and it does so after the package has
            // been loaded; unload an id before reusing it.
            audioPackages.Add(packageId, ap);

            return ap;
        }

        public AudioPackage GetAudioPackage(string packageId)
        {
            // Any lookup failure, including an unknown or null id, is caught and yields null.
            AudioPackage audioPackage = null;
            try
            {
                audioPackage = this.audioPackages[packageId];
            }
            catch (Exception)
            {
            }
            return audioPackage;
        }

        public void UnloadAudioPackage(string packageId)
        {
            AudioPackage ap = GetAudioPackage(packageId);
            if (ap != null)
            {
                // An unknown id does nothing; the entry leaves the map before the package itself
                // is unloaded.
                this.audioPackages.Remove(packageId);
                ap.Unload();
            }
        }
    }
}
