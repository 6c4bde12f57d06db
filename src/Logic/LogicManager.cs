/*
 * Keeps a registry of logic nodes keyed by name, and seeds it at construction with a root node
 * stored under that node's own name. Registering a node attaches it to a parent, which is the root
 * by default. The node then parses its template through a content manager built from the engine's
 * services, receives its name prefix, is stored under its Name and is finally initialized. Update
 * ticks every registered node. Destruction takes a node out of the registry before calling its
 * Destroy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Logic
{
    public class LogicManager
    {
        #region Variables

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every registered node needs a distinct Name,
        /// and that includes the root's.
        /// </summary>
        private Dictionary<string, LogicNode> nodeList;
        private LogicNode rootNode;
        private ContentManager xmlContentManager;

        #endregion

        #region Properties

        public LogicNode RootNode
        {
            get { return rootNode; }
        }

        #endregion

        #region Constructor

        public LogicManager()
        {
            nodeList = new Dictionary<string, LogicNode>();
            // Every template parsed through RegisterLogicObject is loaded with this one content
            // manager.
            xmlContentManager = new ContentManager(Engine.Instance.Services);

            //create root node
            rootNode = new RootLogicNode();
            nodeList.Add(rootNode.Name, rootNode);
        }
        #endregion

        #region Methods

        public void RegisterLogicObject(LogicNode node, string Template)
        {
            RegisterLogicObject(node, Template, rootNode);
        }

        public void RegisterLogicObject(LogicNode node, string Template, LogicNode parentNode)
        {
            RegisterLogicObject(node, Template, parentNode, "");
        }

        public void RegisterLogicObject(LogicNode node, string Template, LogicNode parentNode, string namePrefix)
        {
            // The parent, the template data and the prefix are all set before the node is stored,
            // so the key is whatever Name returns after those steps.
            node.setParent(parentNode);
            node.parseLogicData(Template, xmlContentManager);
            node.setPrefix(namePrefix);

            // A duplicate Name throws here, and Initialize is then never called for that node.
            nodeList.Add(node.Name, node);
            node.Initialize();
        }

        public LogicNode GetLogicObject(string name)
        {
            LogicNode node = null;

            // An unknown name yields null rather than an exception; DestroyLogicNode relies on
            // this.
            if (nodeList.ContainsKey(name))
                node = nodeList[name];

            return node;
        }

        public LogicNode GetLogicObject(string name, string prefix)
        {
            // Unlike the one-argument lookup, this indexes directly and throws
            // KeyNotFoundException when the key is absent; for example, prefix "A" and name "Door"
            // look up "ADoor".
            return nodeList[prefix + name];
        }

        internal void Update(float elapsedTime)
        {
            //update controls
            try
            {
                // If a node's Update adds or removes a registry entry, the enumeration throws
                // InvalidOperationException; the catch writes a debug line and the remaining nodes
                // are skipped for this call.
                foreach (LogicNode myNode in nodeList.Values)
                    myNode.Update(elapsedTime);
            }
            catch (InvalidOperationException)
            {
                Engine.Instance.DebugWriter.WriteLine("EXCEPTION: LogicManager.Update()");
            }
        }

        public void DestroyLogicNode(LogicNode logicNode)
        {
            // A null node is ignored, as is a name that is not registered.
            if (logicNode == null)
                return;

            DestroyLogicNode(logicNode.Name);
        }

        public void DestroyLogicNode(string nodeName)
        {
            LogicNode node = GetLogicObject(nodeName);
            if (node != null)
            {
                // The node leaves the registry before Destroy runs, so lookups made during its
                // destruction no longer find it.
                nodeList.Remove(nodeName);
                node.Destroy();
            }
        }

        #endregion
    }
}
