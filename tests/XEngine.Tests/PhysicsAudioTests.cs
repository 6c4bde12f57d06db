/*
 * Drives the Bullet-based physics manager and the audio manager through the shared engine. Helper
 * methods create positioned scene nodes and advance whole engine frames. Each physics test builds
 * bodies on nodes at its own x offset (2000, 3000, 4000 or 5000) so they stay apart from other
 * tests' objects. The tests then read node or body positions after a set number of frames. Tests
 * destroy their bodies before their nodes and put gravity back, because one engine is shared
 * across the "Engine" collection.
 */
using System;
using Alrotec.XEngine;
using Alrotec.XEngine.Audio;
using Alrotec.XEngine.Physics;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using XnaDevRu.Bullet;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class PhysicsAudioTests
    {
        private static PhysicsManager Physics { get { return Engine.Instance.PhysicsManager; } }

        /// <summary>
        /// Calls SceneManager.Update right after setting the position so the node's transforms are
        /// refreshed before a body is built from it.
        /// </summary>
        private static SceneNode Node(SceneNode parent, Vector3 position)
        {
            SceneNode node = parent.CreateChildSceneNode();
            node.Position = position;
            Engine.Instance.SceneManager.Update();
            return node;
        }

        /// <summary>
        /// Each step is a full engine frame, so physics, scene and drawing all advance together.
        /// </summary>
        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineFixture.Frame();
        }

        [Fact]
        public void BoxFallsOntoAStaticBoxItsNodeFollowingAndNodeDrivenBodiesFollowTheirNodes()
        {
            SceneNode root = Engine.Instance.SceneManager.RootNode;
            SceneNode groundNode = Node(root, new Vector3(2000, 0, 0));
            // Mass 0 with TransformType.None gives a static ground slab with half extents 5 x 0.5
            // x 5, so its top face is at y = 0.5.
            CollisionObject ground = Physics.CreateCollisionObject(groundNode, 0, new BoxShape(new Vector3(5, 0.5f, 5)), CollisionNode.TransformType.None);
            SceneNode boxNode = Node(root, new Vector3(2000, 5, 0));
            NormalMappedMesh mesh = new NormalMappedMesh(@"Content\Models\Box");
            boxNode.Attach(mesh);
            // Loads content for the attached mesh before CreateShapeFromModel builds a collision
            // shape from its model.
            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));
            CollisionObject box = Physics.CreateCollisionObject(boxNode, 1, Physics.CreateShapeFromModel(mesh, Vector3.One), CollisionNode.TransformType.PhysicsDriven);
            SceneNode platformNode = Node(root, new Vector3(2010, 0, 0));
            // The kinematic platform sits at x = 2010, clear of the falling box, and is later
            // moved through its node to check that the body follows.
            CollisionObject platform = Physics.CreateKinematicObject(platformNode, 1, new BoxShape(Vector3.One));

            Frames(10);
            float falling = boxNode.Position.Y;
            // While paused, ten more frames must leave the box at exactly the same height.
            Physics.Paused = true;
            Frames(10);
            float paused = boxNode.Position.Y;
            Physics.Paused = false;
            platformNode.Position = new Vector3(2010, 3, 0);
            // Over these 120 frames the box is expected to settle on the ground, with its node's y
            // between 0.95 and 1.05 and x kept at 2000.
            Frames(120);
            float resting = boxNode.Position.Y;
            Vector3 platformAt = platform.WorldTransform.Translation;
            // With the ground gone, ten more frames let the box fall below y = 0.9.
            Physics.DestroyObject(ground);
            Frames(10);
            float afterGroundGone = boxNode.Position.Y;
            Physics.DestroyObject(box);
            Physics.DestroyObject(platform);
            groundNode.Destroy();
            boxNode.Destroy();
            platformNode.Destroy();

            // The box starts at y = 5. After ten frames it must be falling but not yet landed, so
            // its y must lie between 1.1 and 4.9.
            Assert.InRange(falling, 1.1f, 4.9f);
            Assert.Equal(falling, paused);
            Assert.InRange(resting, 0.95f, 1.05f);
            Assert.Equal(2000, boxNode.Position.X, 2);
            Assert.True((platformAt - new Vector3(2010, 3, 0)).Length() < 1e-3f);
            Assert.True(afterGroundGone < 0.9f);
        }

        [Fact]
        public void NewAndLiveWorldsTakeTheGravitySetAndRemovedObjectsStandStill()
        {
            // Gravity is set before CreatePhysicsWorld so the new world starts with it. Later it
            // is changed on the running world to (0, 50, 0).
            Physics.Gravity = new Vector3(0, -10, 0);
            Physics.CreatePhysicsWorld();
            SceneNode node = Node(Engine.Instance.SceneManager.RootNode, new Vector3(4000, 0, 0));
            CollisionObject body = Physics.CreateCollisionObject(node, 1, new BoxShape(Vector3.One), CollisionNode.TransformType.PhysicsDriven);

            // Sixty frames under gravity 10 are expected to drop the body by about 5 units, which
            // gives the asserted range of -5.2 to -4.8.
            Frames(60);
            float fallen = node.Position.Y;
            // While the body is removed it is not stepped, so its node keeps the same height.
            // Re-adding the body makes it fall again.
            Physics.RemoveCollisionObject(body);
            Frames(10);
            float removed = node.Position.Y;
            Physics.AddCollisionObject(body);
            Frames(10);
            float readded = node.Position.Y;
            // Upward gravity set on the live world must lift the node above the height it had
            // after being re-added.
            Physics.Gravity = new Vector3(0, 50, 0);
            Frames(30);

            Physics.DestroyObject(body);
            node.Destroy();
            // Leaves gravity at (0, -50, 0) in a fresh world, so later tests in the shared engine
            // do not inherit the upward setting.
            Physics.Gravity = new Vector3(0, -50, 0);
            Physics.CreatePhysicsWorld();
            Assert.InRange(fallen, -5.2f, -4.8f);
            Assert.Equal(fallen, removed);
            Assert.True(readded < removed);
            Assert.True(node.Position.Y > readded);
        }

        [Fact]
        public void BodiesOfARotatedNodeStartWhereTheNodeIs()
        {
            // A quarter turn about Y: the components (0, sin 45°, 0, cos 45°) form a 90 degree
            // rotation quaternion.
            Quaternion quarterTurn = new Quaternion(0, (float)Math.Sin(Math.PI / 4), 0, (float)Math.Cos(Math.PI / 4));
            SceneNode kinematicNode = Engine.Instance.SceneManager.RootNode.CreateChildSceneNode();
            SceneNode staticNode = Engine.Instance.SceneManager.RootNode.CreateChildSceneNode();
            kinematicNode.Rotation = staticNode.Rotation = quarterTurn;
            kinematicNode.Position = new Vector3(5000, 0, 0);
            staticNode.Position = new Vector3(5000, 0, 10);
            Engine.Instance.SceneManager.Update();

            // The translation is read straight after creation and must equal the node position
            // despite the rotation.
            CollisionObject kinematic = Physics.CreateKinematicObject(kinematicNode, 1, new BoxShape(Vector3.One));
            Vector3 kinematicAt = kinematic.WorldTransform.Translation;
            // A static physics-driven body on a rotated node. After one frame its node must still
            // be at (5000, 0, 10).
            CollisionObject fixedBody = Physics.CreateCollisionObject(staticNode, 0, new BoxShape(Vector3.One), CollisionNode.TransformType.PhysicsDriven);
            Frames(1);

            Physics.DestroyObject(kinematic);
            Physics.DestroyObject(fixedBody);
            kinematicNode.Destroy();
            staticNode.Destroy();
            Assert.True((kinematicAt - new Vector3(5000, 0, 0)).Length() < 1e-3f);
            Assert.True((staticNode.Position - new Vector3(5000, 0, 10)).Length() < 1e-3f);
        }

        [Fact]
        public void PhysicsDrivenNodeWhoseParentIsNotTheRootIsRefused()
        {
            // The child's parent is not the root, so creating a physics-driven body for it must
            // throw the exception whose message is checked.
            SceneNode parent = Engine.Instance.SceneManager.RootNode.CreateChildSceneNode();
            SceneNode child = Node(parent, new Vector3(3000, 0, 0));

            Exception e = Assert.Throws<Exception>(() => Physics.CreateCollisionObject(child, 0, new BoxShape(Vector3.One), CollisionNode.TransformType.PhysicsDriven));

            parent.Destroy();
            Assert.Equal("A 'PhysicsDriven' object must be associated with a SceneNode which parent is RootNode", e.Message);
        }

        [Fact]
        public void AudioPackageIsLoadedFoundPlayedAndUnloaded()
        {
            AudioManager audio = Engine.Instance.AudioManager;
            // Loads a package under the name "effects"; the same name is then used to look it up
            // and to unload it.
            AudioPackage package = audio.LoadAudioPackage("effects", @"Content\Audio", "engine", "waves", "sounds");
            AudioPackage found = audio.GetAudioPackage("effects");
            package.PlayCue("shot");
            string cue = package.GetCue("shot").Name;
            audio.UnloadAudioPackage("effects");

            Assert.Same(package, found);
            Assert.Equal("shot", cue);
            // After unloading, the name no longer resolves, just like a name that was never
            // loaded.
            Assert.Null(audio.GetAudioPackage("effects"));
            Assert.Null(audio.GetAudioPackage("unknown"));
            // Replacing "engine" with "none" makes loading throw an IOException.
            Assert.ThrowsAny<System.IO.IOException>(() => audio.LoadAudioPackage("missing", @"Content\Audio", "none", "waves", "sounds"));
        }
    }
}
