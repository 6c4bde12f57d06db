/*
 * Exercises the logic manager held by the engine singleton. A test node subclass reads typed
 * values from a template and records each lifecycle callback. The tests check template parsing,
 * prefixed naming, per-frame updates, lookup by name and recursive destruction. The "Engine"
 * collection shares one engine and runs these tests one at a time, so each test destroys the nodes
 * it registers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Alrotec.XEngine;
using Alrotec.XEngine.Logic;
using Microsoft.Xna.Framework;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class LogicTests
    {
        private static LogicManager Logic { get { return Engine.Instance.LogicManager; } }

        /// <summary>
        /// Records each lifecycle callback in Calls so the tests can assert their order.
        /// OnInitialize turns on UpdateRequired so the node is updated on later frames.
        /// </summary>
        class Enemy : LogicNode
        {
            public string Kind;
            public int Health;
            public float Speed;
            public bool Hostile;
            public Vector4 Tint;
            public List<string> Calls = new List<string>();

            /// <summary>
            /// Every value is read from the template's "logicnode" group; for the Enemy template
            /// the first test expects "orc", 30, 1.5, true and (1, 0.5, 0, 1).
            /// </summary>
            protected override void OnParse(XmlDocument xdoc)
            {
                Kind = parseStringParameter(xdoc, "logicnode", "kind");
                Health = parseIntParameter(xdoc, "logicnode", "health");
                Speed = parseFloatParameter(xdoc, "logicnode", "speed");
                Hostile = parseBoolParameter(xdoc, "logicnode", "hostile");
                Tint = parseVector4Parameter(xdoc, "logicnode", "tint");
            }

            protected override void OnInitialize() { Calls.Add("initialize"); UpdateRequired = true; }
            protected override void OnUpdate(float elapsedTime) { Calls.Add("update"); }
            public override void OnDestroy() { Calls.Add("destroy"); }
        }

        [Fact]
        public void NodesAreReadFromTemplatesUpdatedFoundAndDestroyedWithTheirChildren()
        {
            Enemy leader = new Enemy();
            Enemy follower = new Enemy();
            Logic.RegisterLogicObject(leader, @"Content\Logic\Enemy");
            // The follower is registered under the leader with the prefix "squad.", so it is
            // expected to be named "squad.enemy" and to be destroyed along with the leader.
            Logic.RegisterLogicObject(follower, @"Content\Logic\Enemy", leader, "squad.");

            EngineFixture.Frame();
            // Updates are switched off for the follower after one frame, so it records a single
            // "update" while the leader records two.
            follower.UpdateRequired = false;
            EngineFixture.Frame();
            LogicNode found = Logic.GetLogicObject("enemy", "squad.");
            Logic.DestroyLogicNode(leader);

            Assert.Equal(new object[] { "orc", 30, 1.5f, true, new Vector4(1, 0.5f, 0, 1) },
                new object[] { leader.Kind, leader.Health, leader.Speed, leader.Hostile, leader.Tint });
            Assert.Same(follower, found);
            Assert.Equal("squad.enemy", follower.Name);
            Assert.Equal(new[] { "initialize", "update", "update", "destroy" }, leader.Calls);
            Assert.Equal(new[] { "initialize", "update", "destroy" }, follower.Calls);
            // After the recursive destroy, no node named "enemy" can be found.
            Assert.Null(Logic.GetLogicObject("enemy"));
        }

        [Fact]
        public void PrefixIsPutBeforeTheNameOnce()
        {
            Enemy enemy = new Enemy();
            // With the prefix "en" the name is still expected to be "enemy" afterwards.
            Logic.RegisterLogicObject(enemy, @"Content\Logic\Enemy", Logic.RootNode, "en");
            Logic.DestroyLogicNode(enemy);

            Assert.Equal("enemy", enemy.Name);
        }

        /// <summary>
        /// A template with no "logicnode" group and one with two groups both fail with the same
        /// parsing message.
        /// </summary>
        [Theory]
        [InlineData(@"Content\Logic\NoGroup")]
        [InlineData(@"Content\Logic\TwoGroups")]
        public void TemplateWithoutOneLogicnodeGroupIsRefused(string template)
        {
            Exception e = Assert.Throws<Exception>(() => Logic.RegisterLogicObject(new Enemy(), template));
            Assert.Equal("Parsing error: One and only one 'logicnode' group is required!", e.Message);
        }
    }
}
