#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alrotec.XEngine.Screen.Controls;

#endregion

namespace Alrotec.XEngine.Screen
{
	/// <summary>
    /// Screen Manager
    /// </summary>
    public class ScreenManager
    {
        #region Variables

        private Engine.LoadDelegate onLoadTick;
        private SpriteBatch spriteBatch;
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;
        private List<Form> forms;
        #endregion

        #region Event

        /// <summary>
        /// Delegate that receives control when all textures have loaded
        /// This is useful when the game is loading graphics content and needs
        /// to show a progress bar for example.
        /// </summary>
        public event Engine.LoadDelegate OnLoadTick
        {
            add
            {
                onLoadTick += value;
            }
            remove
            {
                onLoadTick -= value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Class Constructor
        /// </summary>
        public ScreenManager()
        {
            forms = new List<Form>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load Graphics in form
        /// </summary>
        /// <param name="graphicsDevice">GraphicsDevice</param>
        /// <param name="contentManager">ContentManager</param>
        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {

            // Forms added after this call are not loaded here.
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;

            //create shared sprite batch
            spriteBatch = new SpriteBatch(graphicsDevice);
        
            //load graphics in forms
            foreach (Form myForm in forms)
            {
                myForm.LoadGraphicsContent(graphicsDevice, contentManager);
                // Fires once per form rather than once overall, so with 4 forms a listener sees 4
                // ticks and can show progress as ticks / 4.
                if (onLoadTick != null)
                    onLoadTick();
            }
        }

        /// <summary>
        /// Render Forms
        /// </summary>
        /// <param name="device">Graphics Device</param>
        internal void Render(GraphicsDevice device)
        {
            //draw forms
            foreach (Form myForm in forms)
                myForm.Render(device, spriteBatch);
        }

        /// <summary>
        /// Update Forms
        /// </summary>
        /// <param name="elapsedTime">Elapsed Time</param>
        internal void Update(float elapsedTime)
        {
            //update controls
            try
            {
                // A form that adds or removes forms during Update makes the enumerator throw; the
                // remaining forms skip this frame and only a log line is written.
                foreach (Form myForm in forms)
                    myForm.Update(elapsedTime);
            }
            catch (InvalidOperationException)
            {
                Engine.Instance.DebugWriter.WriteLine("EXCEPTION: ScreenManager.Update()");
            }
        }

        /// <summary>
        /// Add a form to the list
        /// </summary>
        /// <param name="frm"></param>
        public void AddForm(Form frm)
        {
            // Null is ignored. Duplicates are kept and then updated and rendered twice.
            if (frm != null)
                forms.Add(frm);
        }

        /// <summary>
        /// Remove a form from the list
        /// </summary>
        /// <param name="frm"></param>
        public void RemoveForm(Form frm)
        {
            // Only the first matching entry is removed.
            if (frm != null)
                forms.Remove(frm);
        }

        #endregion
    }
}
