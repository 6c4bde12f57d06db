/*
 * Owns the root of the scene graph and passes loading, per-frame update and rendering down to it,
 * starting the transform chain from the identity matrix. Next to the tree it keeps a registry of
 * nodes by name and two light lists, split by whether each light casts shadows. It also re-raises
 * the root's load-progress ticks through its own OnLoadTick.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alrotec.XEngine.Rendering;

namespace Alrotec.XEngine.Scene
{
    /// <summary>
    /// Administra la escena 3D
    /// Basicamente organiza jerarquicamente los objetos de la escena
    /// </summary>
    public class SceneManager
    {
        public event Engine.LoadDelegate OnLoadTick;

        private Dictionary<string, SceneNode> nodeList;

        private List<Light> shadowLightList;
        private List<Light> normalLightList;
        
        private SceneNode rootNode;

        public SceneNode RootNode
        {
            get { return rootNode; }
        }

        public SceneManager()
        {
            nodeList = new Dictionary<string, SceneNode>();
            shadowLightList = new List<Light>();
            normalLightList = new List<Light>();

            rootNode = SceneNode.CreateRootSceneNode();
            // Subscribed once here; the handler re-raises a tick only when someone is listening.
            rootNode.OnLoadTick += new Engine.LoadDelegate(rootNode_OnLoadTick);
            
        }

        void rootNode_OnLoadTick()
        {
            if (OnLoadTick != null)
                OnLoadTick();
        }

        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            if (rootNode != null)
            {
                rootNode.LoadGraphicsContent(graphicsDevice, contentManager);
            }
        }

        public void Update()
        {
            if (rootNode != null)
            {
                rootNode.Update(Microsoft.Xna.Framework.Matrix.Identity);
                
            }
        }
        
        internal void Render(GraphicsDevice device, bool isShadowMode)
        {
            if (rootNode != null)
            {
                rootNode.Render(device, isShadowMode);
            }
        }

        internal void RegisterNode(SceneNode node, string nodeName)
        {
            // Dictionary.Add throws on a name that is already registered, so node names must be
            // unique.
            nodeList.Add(nodeName, node);
        }

        public SceneNode GetNodeByName(string nodeName)
        {
            // An unknown name throws KeyNotFoundException rather than returning null.
            return nodeList[nodeName];
        }

        internal Alrotec.XEngine.Rendering.Light GetClosestLight(Microsoft.Xna.Framework.Matrix worldMatrix, bool isShadowCasting)
        {
            Light res = null;
            // -1 marks that no light has been seen yet; with an empty list the loop never runs and
            // null is returned.
            float distance = -1;

            // Only the list matching the flag is searched, so a shadow-casting query never returns
            // a normal light, and the reverse holds too.
            List<Light> lights = normalLightList;
            if (isShadowCasting)
                lights = shadowLightList;
        

            foreach (Light l in lights)
            {
                // Straight-line distance from the light's eye position to the translation of the
                // world matrix. Distances of 5 then 3 end with the second light; on a tie the
                // earlier light is kept because the test is strict.
                float dist = (l.EyePosition - worldMatrix.Translation).Length();
                if (distance == -1)
                {
                    distance = dist;
                    res = l;
                }
                else if (dist < distance)
                {
                    distance = dist;
                    res = l;
                }
            }
            return res;
        }


        public Camera CreateCamera(Viewport viewport, string name)
        {
            Camera camera = new Camera();
            // Aspect ratio is width over height as a float, so 1280x720 gives about 1.78; the cast
            // avoids integer division.
            camera.Perspective(Camera.DEFAULT_FOVX, viewport.Width / (float)viewport.Height, Camera.DEFAULT_ZNEAR, Camera.DEFAULT_ZFAR);
            Engine.Instance.CameraManager.AddCamera(camera, name);
            return camera;
        }

        public Light CreateLight(string name, bool castShadows)
        {
            Light light = new Light();
            // The list chosen here is fixed and decides which GetClosestLight queries can return
            // this light.
            if (castShadows)
                shadowLightList.Add(light);
            else
                normalLightList.Add(light);
            return light;
        }
    }
}
