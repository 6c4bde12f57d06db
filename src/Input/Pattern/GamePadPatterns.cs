using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Alrotec.XEngine.Input.Pattern
{
    public delegate void PatternsMatchedMethod(string patternName);
    public class GamePadPatterns
    {
        #region Events
        public event PatternsMatchedMethod OnPatternsMatched;

        #endregion

        #region Members
        // The GamePad pattern collection
        Dictionary<string, GamePadPattern> patterns = new Dictionary<string, GamePadPattern>();
        #endregion

        #region Methods
        /// <summary>
        /// Adds a pattern definition
        /// </summary>
        /// <param name="pattern">The pattern</param>
        internal void AddPattern(GamePadPattern pattern)
        {
            // The pattern Name is the key, so a duplicate name makes Add throw, and so does a null
            // name.
            patterns.Add(pattern.Name, pattern);
        }

        /// <summary>
        /// Gets a pattern
        /// </summary>
        /// <param name="patternName">The pattern name</param>
        /// <returns>The pattern</returns>
        internal GamePadPattern GetPattern(string patternName)
        {
            GamePadPattern pattern;
            if (!patterns.TryGetValue(patternName, out pattern))
            {
                throw new System.Collections.Generic.KeyNotFoundException("Cannot get the '" + patternName + "' pattern");
            }
            return pattern;
        }

        /// <summary>
        /// Tries to macth patterns
        /// </summary>
        /// <param name="state">The GamePad state</param> 
        /// <param name="elapsedTotalTime">States the total time that has elapsed since the last call</param>
        internal void Match(GamePadState state, float elapsedTotalTime)
        {
            bool matched = false;
            foreach (KeyValuePair<string, GamePadPattern> pair in patterns)
            {
                // Match a pattern
                matched = pair.Value.Match(state, elapsedTotalTime);
                if (matched && OnPatternsMatched != null)
                {
                    // Handlers must not add or remove patterns here: changing the dictionary while
                    // it is being enumerated throws InvalidOperationException.
                    OnPatternsMatched(pair.Key);
                }
            }
        }

        public GamePadPattern Load(string patternTemplate)
        {
            GamePadPattern pattern = new GamePadPattern();
            pattern.Load(patternTemplate, Engine.Instance.InputManger.Pads.XmlContentManager);
            AddPattern(pattern);

            return pattern;
        }

        public void Destroy(GamePadPattern pattern)
        {
            // The pattern is removed from the map before Destroy nulls its states, so Match never
            // reaches a destroyed pattern through this collection.
            patterns.Remove(pattern.Name);
            pattern.Destroy();
        }

        #endregion
    }
}
