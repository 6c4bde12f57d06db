/*
 * Checks the scene graph, mesh drawing, cameras and lights through the shared engine's
 * SceneManager. EngineFixture.Frame runs one engine frame and returns the DrawnItem records for
 * that frame. The drawing tests filter those records by kind and by the effect of a model's first
 * mesh part, to count or order one mesh's draws. Tests place their nodes at distinct offsets and
 * destroy them at the end. The first test also shows that a destroyed parent keeps its child,
 * which can still be found by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrotec.XEngine;
using Alrotec.XEngine.Rendering;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class SceneTests
    {
        private static SceneManager Scene { get { return Engine.Instance.SceneManager; } }

        /// <summary>
        /// Compares vectors by the length of their difference, within 1e-4, to allow for float
        /// rounding in matrix products.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 1e-4f);
        }

        /// <summary>
        /// Keeps only the "Mesh" draws that use the effect on the model's first mesh part. This
        /// picks out one model's draws among everything in the frame.
        /// </summary>
        private static List<DrawnItem> MeshesDrawn(List<DrawnItem> frame, Model model)
        {
            return frame.Where(d => d.Kind == "Mesh" && model.Meshes[0].MeshParts[0].Effect == d.Effect).ToList();
        }

        [Fact]
        public void NodesComposeTheirWorldMatrixThroughTheirParentsEachFrame()
        {
            SceneNode parent = Scene.RootNode.CreateChildSceneNode("parent");
            SceneNode child = parent.CreateChildSceneNode("child");
            parent.Position = new Vector3(10, 0, 0);
            parent.Scale = new Vector3(2, 2, 2);
            // Parent: translate 10 on X, scale 2, quarter turn about Y. The child's local (1, 0,
            // 0) is scaled to (2, 0, 0), rotated to (0, 0, -2) and then moved to (10, 0, -2).
            parent.Rotation = new Quaternion(0, (float)Math.Sin(Math.PI / 4), 0, (float)Math.Cos(Math.PI / 4));
            child.Position = new Vector3(1, 0, 0);

            EngineFixture.Frame();
            Vector3 first = child.WorldMatrix.Translation;
            // Only the parent moves here, yet the child's world translation must become (20, 0,
            // -2) on the next frame, so world matrices are rebuilt every frame.
            parent.Position = new Vector3(20, 0, 0);
            EngineFixture.Frame();

            parent.Destroy();
            Assert.Same(child, Scene.GetNodeByName("child"));
            Assert.Same(parent, child.Parent);
            AssertNear(new Vector3(10, 0, -2), first);
            AssertNear(new Vector3(20, 0, -2), child.WorldMatrix.Translation);
        }

        [Fact]
        public void HiddenOrDestroyedNodesDrawNothingNorDoTheirChildren()
        {
            SceneNode parent = Scene.RootNode.CreateChildSceneNode();
            SceneNode child = parent.CreateChildSceneNode();
            NormalMappedMesh mesh = new NormalMappedMesh(@"Content\Models\Box");
            child.Attach(mesh);
            // Loads content for the attached mesh so it has a model and effect to draw.
            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));

            // Two draws per visible frame are expected, one into the shadow map and one in the
            // normal pass, as the next test shows.
            int shown = MeshesDrawn(EngineFixture.Frame(), mesh.Model).Count;
            // Hiding the parent must also hide its child's mesh. Visibility is restored before
            // destroying, so the last count reflects destruction alone.
            parent.Visible = false;
            int hidden = MeshesDrawn(EngineFixture.Frame(), mesh.Model).Count;
            parent.Visible = true;
            parent.Destroy();
            int destroyed = MeshesDrawn(EngineFixture.Frame(), mesh.Model).Count;

            Assert.Same(child, mesh.ParentSceneNode);
            Assert.Equal(2, shown);
            Assert.Equal(0, hidden);
            Assert.Equal(0, destroyed);
        }

        [Fact]
        public void MeshesAreDrawnInBothPassesWithTheEngineParametersAndTheirOwn()
        {
            SceneNode node = Scene.RootNode.CreateChildSceneNode();
            node.Position = new Vector3(1000, 0, 0);
            // Three renderables at x = 1000: a quad on the node itself, and two meshes on child
            // nodes. One mesh uses normal mapping and the other a custom shader whose material
            // values are set below.
            TexturedQuad quad = new TexturedQuad(@"Content\Textures\Blank", @"Content\Shaders\Blank");
            NormalMappedMesh normalMapped = new NormalMappedMesh(@"Content\Models\Box");
            CustomShaderMesh custom = new CustomShaderMesh(@"Content\Models\Crate", @"Content\Shaders\Custom");
            node.Attach(quad);
            node.CreateChildSceneNode().Attach(normalMapped);
            node.CreateChildSceneNode().Attach(custom);
            custom.DiffuseColor = new Vector4(1, 0, 0, 1);
            custom.Shininess = 0.7f;
            custom.SpecularPower = 8;
            // "near" at x = 1002 is the closest non-shadow light to the meshes and "far" is at
            // -1000. "sun" is a shadow-casting light that looks down on the node. The custom mesh
            // must receive near's position and color.
            Light near = Scene.CreateLight("near", false);
            near.EyePosition = new Vector3(1002, 0, 0);
            near.DiffuseColor = new Vector4(0, 1, 0, 1);
            Scene.CreateLight("far", false).EyePosition = new Vector3(-1000, 0, 0);
            Scene.CreateLight("sun", true).LookAt(new Vector3(1000, 50, 0), new Vector3(1000, 0, 0), Vector3.UnitZ);
            List<Effect> quadParameters = new List<Effect>();
            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));
            // The handler is attached after loading, so quad.Shader is only used once content is
            // loaded. It records each effect handed to it while parameters are set.
            quad.Shader.OnSetShaderParameters += delegate(Effect e) { quadParameters.Add(e); };

            List<DrawnItem> frame = EngineFixture.Frame();

            node.Destroy();
            // Labels each draw by pass: draws with no render target belong to the normal pass, and
            // the rest went into the shadow map.
            Func<DrawnItem, string> pass = d => (d.Target == null ? "normal " : "shadow ") + d.Technique;
            Assert.Equal(new[] { "shadow ShadowMap", "normal NormalMapping" }, MeshesDrawn(frame, normalMapped.Model).Select(pass));
            Assert.Equal(new[] { "shadow ShadowMap", "normal Default" }, MeshesDrawn(frame, custom.Model).Select(pass));
            // The quad is drawn as primitives exactly once, onto the back buffer, with no
            // shadow-map draw.
            Assert.Equal(new RenderTarget2D[] { null }, frame.Where(d => d.Kind == "Primitives").Select(d => d.Target));
            Assert.Equal(new[] { quad.Shader.Effect }, quadParameters);

            EffectParameterCollection p = custom.Shader.Effect.Parameters;
            Camera camera = Engine.Instance.CameraManager.ActiveCamera;
            Assert.Equal(node.WorldMatrix, p["World"].GetValueMatrix());
            Assert.Equal(camera.ViewMatrix, p["View"].GetValueMatrix());
            Assert.Equal(camera.ProjectionMatrix, p["Projection"].GetValueMatrix());
            Assert.Equal(camera.EyePosition, p["EyePosition"].GetValueVector3());
            Assert.Equal(near.EyePosition, p["LightPosition"].GetValueVector3());
            Assert.Equal(near.DiffuseColor, p["LightDiffuseColor"].GetValueVector4());
            // This matrix is only checked to be set, not checked against a particular value.
            Assert.NotEqual(default(Matrix), p["LightWorldViewProjection"].GetValueMatrix());
            // The expected MaxDepth is 200, and the shadow map parameter must be the engine's own
            // shadow map texture.
            Assert.Equal(200f, p["MaxDepth"].GetValueSingle());
            Assert.Same(Engine.Instance.ShadowMapTexture, p["ShadowMap"].GetValueTexture2D());
            Assert.Equal(Engine.Instance.ShaderManager.AmbientColor, p["AmbientLightColor"].GetValueVector4());
            Assert.Equal(new Vector4(1, 0, 0, 1), p["DiffuseColor"].GetValueVector4());
            Assert.Equal(0.7f, p["Shininess"].GetValueSingle());
            Assert.Equal(8f, p["SpecularPower"].GetValueSingle());
            // The normal-mapped mesh, which is given no material values, keeps a shininess of 0.4.
            Assert.Equal(0.4f, normalMapped.Model.Meshes[0].Effects[0].Parameters["Shininess"].GetValueSingle());
        }

        [Fact]
        public void CamerasAndLightsLookAtAndMoveFromAPad()
        {
            Camera camera = Scene.CreateCamera(EngineFixture.Device.Viewport, "test");
            Viewport square = new Viewport();
            square.Width = square.Height = 600;
            Matrix squareProjection = Scene.CreateCamera(square, "square").ProjectionMatrix;
            Engine.Instance.CameraManager.SetActiveCamera("test");
            // An unknown name leaves "test" as the active camera. The default camera is then
            // restored so that later tests render through it.
            Engine.Instance.CameraManager.SetActiveCamera("unknown");
            Camera active = Engine.Instance.CameraManager.ActiveCamera;
            Engine.Instance.CameraManager.SetActiveCamera("default");
            // The asserts expect 1 in M11 and the aspect ratio 16/9 in M22. The square 600 by 600
            // camera gets an M22 of 1 in the same way.
            camera.Perspective(90, 16 / 9f, 1, 1000);
            camera.LookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.UnitY);
            Matrix lookAt = camera.ViewMatrix;
            Light light = Scene.CreateLight("moving", false);
            light.LookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.UnitY);
            // Right stick up with the D-pad up held. One DebugFPSUpdate moves both the camera and
            // the light from (0, 0, 10) to (0, 4, 6), and their view translations become (0, -4,
            // -6).
            GamePadState pad = new GamePadState();
            pad.ThumbSticks.Right = new Vector2(0, 1);
            pad.DPad.Up = ButtonState.Pressed;

            camera.DebugFPSUpdate(pad);
            light.DebugFPSUpdate(pad);

            Assert.Same(camera, active);
            Assert.Same(camera, Engine.Instance.CameraManager.GetCamera("test"));
            Assert.Equal(1f, camera.ProjectionMatrix.M11, 4);
            Assert.Equal(16 / 9f, camera.ProjectionMatrix.M22, 4);
            Assert.Equal(-1f, camera.ProjectionMatrix.M34);
            Assert.Equal(2 * 1000f / (1 - 1000f), camera.ProjectionMatrix.M43);
            Assert.Equal(1f, squareProjection.M22, 4);
            Assert.Equal(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.UnitY), lookAt);
            AssertNear(new Vector3(0, 4, 6), camera.EyePosition);
            AssertNear(new Vector3(0, -4, -6), camera.ViewMatrix.Translation);
            AssertNear(new Vector3(0, 4, 6), light.EyePosition);
            AssertNear(new Vector3(0, -4, -6), light.ViewMatrix.Translation);
        }

        [Fact]
        public void ClosestLightIsTakenFromTheShadowCastingOrTheOtherList()
        {
            // One non-shadow light is 3 units from the world position and another is 10000 away.
            // The shadow light is 10 units away. The flag picks the list that is searched, so each
            // call returns the nearest light of its own kind.
            Light near = Scene.CreateLight("near normal", false);
            near.EyePosition = new Vector3(5003, 0, 0);
            Scene.CreateLight("opposite normal", false).EyePosition = new Vector3(-5000, 0, 0);
            Light shadow = Scene.CreateLight("shadow", true);
            shadow.EyePosition = new Vector3(5010, 0, 0);
            Matrix world = Matrix.CreateTranslation(new Vector3(5000, 0, 0));

            Assert.Same(near, Scene.GetClosestLight(world, false));
            Assert.Same(shadow, Scene.GetClosestLight(world, true));
        }
    }
}
