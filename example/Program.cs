// XEngine example: the start of a game on the engine. Its game state builds a small scene (a light, a textured
// quad, a box that falls by physics, a form with a tile) and registers a logic node that stops the engine after
// the seconds its template gives; then the engine runs and the program prints what the run did.
using System;
using System.Xml;
using Alrotec.XEngine;
using Alrotec.XEngine.Logic;
using Alrotec.XEngine.Physics;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Scene;
using Alrotec.XEngine.Screen.Controls;
using Microsoft.Xna.Framework;

namespace XEngineExample
{
    /// <summary>
    /// Counts its update calls and adds up the elapsed time it is given; once the total reaches the
    /// template's seconds it asks the engine to stop, and it calls Stop again on each later update
    /// until the run ends.
    /// </summary>
    class Timer : LogicNode
    {
        /// <summary>
        /// seconds is filled only by OnParse, from the template passed at registration; elapsed
        /// starts at 0 and is never reset.
        /// </summary>
        private float seconds, elapsed;
        /// <summary>
        /// Public so that Main can print it after Run has returned.
        /// </summary>
        public int Frames;

        protected override void OnParse(XmlDocument xdoc)
        {
            seconds = parseFloatParameter(xdoc, "logicnode", "seconds");
        }

        protected override void OnInitialize() { UpdateRequired = true; }
        public override void OnDestroy() { }

        protected override void OnUpdate(float elapsedTime)
        {
            Frames++;
            // Worked case: if each call gets 1/60 s and the template gives 2 seconds, elapsed
            // reaches 2 near the 120th call; float rounding can move this by one call.
            elapsed += elapsedTime;
            if (elapsed >= seconds)
                Engine.Instance.Stop();
        }
    }

    class DemoState : GameState
    {
        public SceneNode Box;
        public Timer Timer = new Timer();

        protected override void OnInitialize()
        {
            Engine.Instance.CameraManager.SetActiveCamera("default");
            // The camera sits 5 up and 20 back from the origin and faces it, so the box starting
            // at height 10 is in view.
            Engine.Instance.CameraManager.ActiveCamera.LookAt(new Vector3(0, 5, 20), Vector3.Zero, Vector3.UnitY);
            Engine.Instance.SceneManager.CreateLight("sun", true).LookAt(new Vector3(10, 30, 10), Vector3.Zero, Vector3.UnitY);
        }

        protected override void OnLoad()
        {
            SceneManager scene = Engine.Instance.SceneManager;
            scene.RootNode.CreateChildSceneNode("quad").Attach(new TexturedQuad(@"Content\Textures\Blank", @"Content\Shaders\Blank"));
            NormalMappedMesh boxMesh = new NormalMappedMesh(@"Content\Models\Box");
            Box = scene.RootNode.CreateChildSceneNode("box");
            Box.Attach(boxMesh);
            // The height set here is the one Main records as the start height, before any physics
            // step runs.
            Box.Position = new Vector3(0, 10, 0);

            Form form = new Form();
            form.AddChildControl(new TexturedTile(@"Content\Textures\Blank", @"Content\Shaders\Blank"));
            Engine.Instance.ScreenManager.AddForm(form);

            // Registering the Timer and its template path comes before LoadManagers, which is
            // handed this state's ContentManager.
            Engine.Instance.LogicManager.RegisterLogicObject(Timer, @"Content\Logic\Timer");
            Engine.Instance.LoadManagers(ContentManager);

            scene.Update();
            // The box gets mass 1 and a shape made from its own mesh at unit scale; in the physics
            // stub a non-zero mass with no kinematic flag gives a dynamic body, which gravity
            // pulls down.
            Engine.Instance.PhysicsManager.CreateCollisionObject(Box, 1, Engine.Instance.PhysicsManager.CreateShapeFromModel(boxMesh, Vector3.One),
                CollisionNode.TransformType.PhysicsDriven);
        }

        protected override void OnUnload() { }
        protected override void OnDestroy() { }
    }

    static class Program
    {
        static void Main()
        {
            // Both locals are set inside the handler, which runs during Run, and are read only
            // after Run returns.
            DemoState state = null;
            float startHeight = 0;
            Engine.Instance.OnAfterInitialize += delegate
            {
                state = new DemoState();
                state.Load();
                // Read right after Load, so it is the 10 set in OnLoad and not a simulated height.
                startHeight = state.Box.Position.Y;
            };
            // Blocks until the engine's loop ends; only after that are the frame count and the two
            // heights printed.
            Engine.Instance.Run();
            Console.WriteLine("frames run: " + state.Timer.Frames);
            // If the box fell during the run, the second height is below the first.
            Console.WriteLine("box height: " + startHeight + " at the start, " + state.Box.Position.Y + " at the end");
        }
    }
}
