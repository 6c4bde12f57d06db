/*
 * Describes and detects gamepad input sequences entered one step at a time. A GamePadPattern holds
 * an ordered list of PGamePadState steps, which are read from an XML content asset by Load or
 * added through AddState. The caller passes one GamePadState per update to Match, together with a
 * running total time. Match keeps its progress in stateIndex and firstState between calls, moves
 * forward one step whenever the current step equals the incoming state, and raises
 * OnPatternMatched when the last step is reached. An optional time limit, counted from the first
 * matched step, drops partial progress that takes too long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using Microsoft.Xna.Framework.Content;
using System.Globalization;
 
namespace Alrotec.XEngine.Input.Pattern
{
    /// <summary>
    /// Representa un analogo al system.nullable para los floats
    /// del xnaGamePadTriggers
    /// </summary>
    public struct PGamePadTriggers
    {
        /// <summary>
        /// Nullable, so an unset trigger (null) stays distinct from a value of 0.
        /// </summary>
        public float? Left;
        public float? Right;

        /// <summary>
        /// Devuelve el hashcode del trigger
        /// </summary>
        public override int GetHashCode()
        {
            // A null side hashes to 0, so only the side that is set contributes. Because XOR is
            // symmetric, swapping the values gives the same hash: (0.2, 0.8) and (0.8, 0.2)
            // collide.
            return (Left.GetHashCode() ^ Right.GetHashCode());
        }
    }

    /// <summary>
    /// Representa un patron de movimientos de un gamepad
    /// </summary>
    public class GamePadPattern
    {
        #region fields
        /// <summary>
        /// Limit for completing the whole pattern, counted from the first matched step; 0 turns the
        /// limit off.
        /// </summary>
        protected float time;
        /// <summary>
        /// Steps in the order they must be matched; Match reads states[stateIndex], so the list
        /// must hold at least one step.
        /// </summary>
        protected List<PGamePadState> states = new List<PGamePadState>();
        private string name;
        #endregion
        
        #region constructors
        /// <summary>
        /// Leaves name null and time 0, so there is no limit unless Load finds a time element.
        /// </summary>
        internal GamePadPattern()
        {
        }

        /// <summary>
        /// Crea un patron 
        /// </summary>
        internal GamePadPattern(string name)
        {
            this.name = name;
            this.time = 0;
        }

        /// <summary>
        /// Crea el patron con un tiempo maximo para completarlo
        /// 0 indica que no hay tiempo maximo
        /// </summary>
        internal GamePadPattern(string name, float time)
        {
            this.name = name;
            this.time = time;
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes made through either
        /// reference are shared.
        /// </summary>
        internal GamePadPattern(string name, float time, List<PGamePadState> states)
        {
            this.name = name;
            this.time = time;
            this.states = states;
        } 
        #endregion
       
        #region properties
        /// <summary>
        /// Devuelve o establece el tiempo maximo en milisegundos
        /// de separcion entre movimientos.
        /// 0 indica que no existe tal tiempo
        /// </summary>

        public float Time
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// Devuelve o establece una lista de PGamePadState con las posiciones
        /// de un gamepad
        /// </summary>
        public List<Alrotec.XEngine.Input.Pattern.PGamePadState> States
        {
            get { return states; }
            set { states = value; }
        }

        public string Name
        {
            get { return name; }
        }

        #endregion

        #region events
        /// <summary>
        /// Raised by Match each time the final step is reached.
        /// </summary>
        public event PatternMatchedMethod OnPatternMatched;
        #endregion

        internal void AddState(PGamePadState state)
        {
            states.Add(state);
        }

        internal void RemoveState(PGamePadState state)
        {
            states.Remove(state);
        }

        internal void RemoveStateAt(int index)
        {
            states.RemoveAt(index);
        }
        /// <summary>
        /// Progress of the current attempt: the index of the next step to match, and the total time
        /// at which step 0 matched. Both go back to 0 on a timeout and after a full match.
        /// </summary>
        int stateIndex = 0;
        float firstState = 0;

        /// <summary>
        ///  Analiza si los gamepadstate corresponden a este patron devolviendo true
        ///  en caso afirmativo
        /// </summary>
        /// <param name="state"></param>
        internal bool Match(GamePadState state, float elapsedTotalTime)
        {
            // A state that does not equal the expected step is ignored rather than resetting
            // progress, so for a pattern [A, B] the inputs A, idle, idle, B still match; only the
            // time limit abandons a partial attempt.
            bool res = false;

            if (this.time != 0) // hay un tiempo limite entre movimientos
            {
                if (stateIndex > 0)
                {
                    // Example: time 500 and step 0 matched at 1000; a call at 1600 gives 600 >
                    // 500, so progress is dropped and this same call then tests the state against
                    // step 0 again.
                    if ((elapsedTotalTime - firstState) > this.time)
                    {
                        stateIndex = 0;
                        firstState = 0;
                    }
                }
            }

            if (stateIndex == 0)
            {
                // Only the first step records firstState, so the limit covers the whole pattern
                // rather than the gap between two steps.
                if (states[stateIndex].Equals(state))
                {
                    firstState = elapsedTotalTime;
                    stateIndex++;
                }
            }
            else if (states[stateIndex].Equals(state))
            {
                stateIndex++;
            }

            // After the last step stateIndex equals Count; resetting here lets the pattern match
            // again from step 0 on the next call.
            if (stateIndex >= states.Count)
            {
                res = true;
                stateIndex = 0;
                firstState = 0;
            }

            if (res)
            {
                // Handlers run synchronously, before Match returns true.
                if (OnPatternMatched != null)
                    OnPatternMatched();
            }

            return res;
        }

        /// <summary>
        /// Cargar un patron
        /// </summary>
        /// <param name="TemplateName">path relativo del archivo xml</param>
        internal void Load(string TemplateName, ContentManager contentManager)
        {
            XmlDocument xdoc;
            // The asset is read through the ContentManager as an XmlDocument. Elements are found
            // by tag anywhere in the document and the first one found is used. name and states are
            // required, and readXmlField throws if either is absent; time is optional and keeps
            // its current value when missing.
            xdoc = contentManager.Load<XmlDocument>(TemplateName);

            this.name = readXmlField(xdoc, "name").InnerText;
            if(xdoc.GetElementsByTagName("time").Count != 0)
                this.time = float.Parse(readXmlField(xdoc, "time").InnerText, System.Globalization.CultureInfo.InvariantCulture);
            
            XmlNode gamePadStatesNode = readXmlField(xdoc, "states");

            // Each child of states becomes one step, in document order, appended after any steps
            // already in the list.
            for (int i = 0; i < gamePadStatesNode.ChildNodes.Count; i++)
            {
                XmlNode xmlState = gamePadStatesNode.ChildNodes[i];
                PGamePadState gamePadState = readXmlState(xmlState);
                this.states.Add(gamePadState);
            }
        }

        private PGamePadState readXmlState(XmlNode xmlState)
        {
            // Field names are matched case-insensitively through ToUpper and unknown elements are
            // skipped, so a step sets only what its XML lists.
            PGamePadState state = new PGamePadState();
            for (int i = 0; i < xmlState.ChildNodes.Count; i++)
            {
                XmlNode xmlStateField = xmlState.ChildNodes[i];
                switch (xmlStateField.Name.ToUpper())
                {
                    case "ISCONNECTED":
                        // Any text other than true, in any letter case, yields false, including a
                        // misspelling.
                        if (xmlStateField.InnerText.ToUpper().Equals("TRUE"))
                            state.IsConnected = true;
                        else
                            state.IsConnected = false;
                        break;
                    case "BUTTONS":
                        readXmlButtonsState(xmlStateField, state);
                        break;
                    case "DPAD":
                        readXmlDPadState(xmlStateField, state);
                        break;
                    case "THUMBSTICKS":
                        readXmlThumbsticksState(xmlStateField, state);
                        break;
                    case "TRIGGERS":
                        readXmlTriggersState(xmlStateField, state);
                        break;
                }
            }
            return state;
        }

        private void readXmlButtonsState(XmlNode xmlButtons, PGamePadState state)
        {
            for (int i = 0; i < xmlButtons.ChildNodes.Count; i++)
            {
                XmlNode buttonNode = xmlButtons.ChildNodes[i];
                // Buttons not listed in the XML are left untouched.
                switch (buttonNode.Name.ToUpper())
                {
                    case "A":
                        state.Buttons.A = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "B":
                        state.Buttons.B = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "BACK":
                        state.Buttons.Back = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "LEFTSHOULDER":
                        state.Buttons.LeftShoulder = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "LEFTSTICK":
                        state.Buttons.LeftStick = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "RIGHTSHOULDER":
                        state.Buttons.RightShoulder = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "RIGHTSTICK":
                        state.Buttons.RightStick = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "START":
                        state.Buttons.Start = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "X":
                        state.Buttons.X = readXmlButtonState(buttonNode.InnerText);
                        break;
                    case "Y":
                        state.Buttons.Y = readXmlButtonState(buttonNode.InnerText);
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts pressed or released in any letter case. Any other text, including text padded
        /// with spaces, throws an exception that names the value.
        /// </summary>
        private PButtonState readXmlButtonState(string buttonState)
        {
            if (buttonState.ToUpper().Equals("PRESSED"))
                return PButtonState.Pressed;
            else if (buttonState.ToUpper().Equals("RELEASED"))
                return PButtonState.Released;
            else
                throw new Exception("The button state '" + buttonState + "' found in the pattern xml template is not defined");
        }

        private void readXmlDPadState(XmlNode xmlDPad, PGamePadState state)
        {
            for (int i = 0; i < xmlDPad.ChildNodes.Count; i++)
            {
                XmlNode dpadNode = xmlDPad.ChildNodes[i];
                switch (dpadNode.Name.ToUpper())
                {
                    case "DOWN":
                        state.DPad.Down = readXmlButtonState(dpadNode.InnerText);
                        break;
                    case "LEFT":
                        state.DPad.Left = readXmlButtonState(dpadNode.InnerText);
                        break;
                    case "RIGHT":
                        state.DPad.Right = readXmlButtonState(dpadNode.InnerText);
                        break;
                    case "UP":
                        state.DPad.Up = readXmlButtonState(dpadNode.InnerText);
                        break;
                }
            }
        }

        private void readXmlThumbsticksState(XmlNode xmlThumbSticks, PGamePadState state)
        {
            for (int i = 0; i < xmlThumbSticks.ChildNodes.Count; i++)
            {
                XmlNode thumbstickNode = xmlThumbSticks.ChildNodes[i];
                PGamePadVector vector;

                // Each stick element holds X and Y children, and their values are copied into the
                // matching stick one component at a time.
                switch (thumbstickNode.Name.ToUpper())
                {
                    case "LEFT":
                        vector = readXmlVector(thumbstickNode);
                        state.ThumbSticks.Left.X = vector.X;
                        state.ThumbSticks.Left.Y = vector.Y;
                        break;
                    case "RIGHT":
                        vector = readXmlVector(thumbstickNode);
                        state.ThumbSticks.Right.X = vector.X;
                        state.ThumbSticks.Right.Y = vector.Y;
                        break;
                }
            }
        }

        private PGamePadVector readXmlVector(XmlNode vector)
        {
            // A component missing from the XML keeps the new PGamePadVector's default value.
            PGamePadVector state = new PGamePadVector();

            for (int i = 0; i < vector.ChildNodes.Count; i++)
            {
                XmlNode thumbstickNode = vector.ChildNodes[i];
                switch (thumbstickNode.Name.ToUpper())
                {
                    case "X":
                        state.X = float.Parse(thumbstickNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Y":
                        state.Y = float.Parse(thumbstickNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }

            return state;
        }

        private void readXmlTriggersState(XmlNode xmlState, PGamePadState state)
        {
            for (int i = 0; i < xmlState.ChildNodes.Count; i++)
            {
                XmlNode gamepadTriggerField = xmlState.ChildNodes[i];
                switch (gamepadTriggerField.Name.ToUpper())
                {
                    case "LEFT":
                        // Unlike buttons, trigger text is parsed as a float, so non-numeric text
                        // makes float.Parse throw FormatException.
                        state.Triggers.Left = float.Parse(gamepadTriggerField.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "RIGHT":
                        state.Triggers.Right = float.Parse(gamepadTriggerField.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        private XmlNode readXmlField(XmlDocument xdoc, string fieldName)
        {
            // Searches the whole document, not only direct children, and returns the first element
            // with that tag; a missing tag throws an Exception that names the field.
            XmlNodeList nodeList = xdoc.GetElementsByTagName(fieldName);

            if (nodeList.Count == 0)
                throw new Exception("The " + fieldName + " field from pattern xml template doesn't exist");
            else
                return nodeList[0];
        }

        internal void Destroy()
        {
            // Once the list is null, the pattern cannot be matched or extended again.
            this.states.Clear();
            this.states = null;
        }
    }
}
