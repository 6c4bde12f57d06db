/*
 * Holds the head of a chain of post processors and forwards the start and end of each frame to it
 * when one is set. Further processors are linked by attaching them to an existing processor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Rendering
{
    public class PostProcessorManager
    {
        private PostProcessor postProcessor;

        public void PreRender(GraphicsDevice device)
        {
            if (postProcessor != null)
                postProcessor.PreRender(device);
        }

        public void PostRender(GraphicsDevice device)
        {
            if (postProcessor != null)
                postProcessor.PostRender(device, null);
        }

        public void SetPostProcessor(PostProcessor parentProcessor, PostProcessor newProcessor)
        {
            // This only links newProcessor after parentProcessor; the head stays unchanged and is
            // set through the one-argument overload.
            parentProcessor.setNextProcessor(newProcessor);
        }

        public void SetPostProcessor(PostProcessor newProcessor)
        {
            postProcessor = newProcessor;
        }
    }
}
