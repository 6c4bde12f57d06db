/*
 * Base for the nodes of a logic tree, which take their name and settings from an XML template and
 * run per-frame logic on demand. parseLogicData loads the template through a ContentManager, reads
 * the node name from the logicnode group and hands the document to OnParse, where subclasses use
 * the typed parse helpers. Update forwards to OnUpdate only while UpdateRequired is set. Destroy
 * asks the engine's LogicManager to destroy each child before calling the node's own OnDestroy.
 * setParent keeps child lists and parent links in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using System.Globalization;

namespace Alrotec.XEngine.Logic
{
    public abstract class LogicNode
    {
        #region Data
        protected LogicNode parentLogicNode = null;
        protected Collection<LogicNode> childLogicNodes = null;
        /// <summary>
        /// Off by default, so a subclass's OnUpdate never runs until UpdateRequired is set.
        /// </summary>
        bool updateRequired = false;
        #endregion

        #region Constructor and Initialize

        public LogicNode()
        {
            childLogicNodes = new Collection<LogicNode>();
        }

        protected abstract void OnInitialize();
        internal void Initialize()
        {
            OnInitialize();
        }

        public abstract void OnDestroy();
        
        protected string nodeName = "";
        
        #endregion

        #region Parsing Helpers
        protected XmlNode getChildNode(XmlNode node, string childName)
        {
            // The XPath child axis searches only direct children with that tag, and a missing
            // child yields null.
            return node.SelectSingleNode("child::" + childName);
        }

        protected string parseStringParameter(XmlDocument xdoc, string groupName, string parameterName)
        {
            // The group tag is searched anywhere in the document; zero or several matches throw,
            // so each group must appear exactly once per template.
            XmlNodeList elements = xdoc.GetElementsByTagName(groupName);
            if (elements.Count != 1)
                throw new Exception("Parsing error: One and only one '" + groupName + "' group is required!");

            XmlNode subnode = getChildNode(elements[0], parameterName);
            // A missing parameter element leaves subnode null, so this throws a
            // NullReferenceException rather than returning a default.
            return subnode.InnerText;
        }

        protected int parseIntParameter(XmlDocument xdoc, string groupName, string parameterName)
        {
            XmlNodeList elements = xdoc.GetElementsByTagName(groupName);
            if (elements.Count != 1)
                throw new Exception("Parsing error: One and only one '" + groupName + "' group is required!");

            XmlNode subnode = getChildNode(elements[0], parameterName);
            return int.Parse(subnode.InnerText);
        }

        protected float parseFloatParameter(XmlDocument xdoc, string groupName, string parameterName)
        {
            XmlNodeList elements = xdoc.GetElementsByTagName(groupName);
            if (elements.Count != 1)
                throw new Exception("Parsing error: One and only one '" + groupName + "' group is required!");

            XmlNode subnode = getChildNode(elements[0], parameterName);
            // The invariant culture makes "0.5" parse the same under every locale.
            return float.Parse(subnode.InnerText, CultureInfo.InvariantCulture);
        }

        protected bool parseBoolParameter(XmlDocument xdoc, string groupName, string parameterName)
        {
            XmlNodeList elements = xdoc.GetElementsByTagName(groupName);
            if (elements.Count != 1)
                throw new Exception("Parsing error: One and only one '" + groupName + "' group is required!");

            XmlNode subnode = getChildNode(elements[0], parameterName);
            // Case-insensitive match on "true"; any other text, such as "1" or "yes", gives false.
            return subnode.InnerText.ToUpper() == "TRUE";
        }

        protected Vector4 parseVector4Parameter(XmlDocument xdoc, string groupName, string parameterName)
        {
            XmlNodeList elements = xdoc.GetElementsByTagName(groupName);
            if (elements.Count != 1)
                throw new Exception("Parsing error: One and only one '" + groupName + "' group is required!");

            XmlNode subnode = getChildNode(elements[0], parameterName);
            // The values come from the r, g, b and a attributes of the element, not from its text.
            float r = float.Parse(subnode.Attributes["r"].Value, CultureInfo.InvariantCulture);
            float g = float.Parse(subnode.Attributes["g"].Value, CultureInfo.InvariantCulture);
            float b = float.Parse(subnode.Attributes["b"].Value, CultureInfo.InvariantCulture);
            float a = float.Parse(subnode.Attributes["a"].Value, CultureInfo.InvariantCulture);

            return new Vector4(r, g, b, a);
        }
        #endregion

        #region Parenting

        internal void setParent(LogicNode node)
        {
            if (this.parentLogicNode != null)
            {
                // Detaching from the old parent first means a node is listed under one parent at a
                // time; reparenting to the same parent moves the node to the end of its list.
                parentLogicNode.childLogicNodes.Remove(this);
            }
            node.childLogicNodes.Add(this);
            this.parentLogicNode = node;
        }
        #endregion

        #region Parse

        internal void parseLogicData(string TemplateName, ContentManager contentManager)
        {
            XmlDocument xdoc = contentManager.Load<XmlDocument>(TemplateName);
            // The name is set before OnParse, so subclasses can already read it there.
            nodeName = parseStringParameter(xdoc, "logicnode", "name");
            OnParse(xdoc);
        }

        protected virtual void OnParse(XmlDocument xdoc)
        {
        }
        #endregion

        #region UpdateRequired
        public string Name
        {
            get { return nodeName; }
        }

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set { updateRequired = value; }
        }

        internal void Update(float elapsedTime)
        {
            if (updateRequired)
                OnUpdate(elapsedTime);
        }
        #endregion

        #region Virtual Methods

        protected virtual void OnUpdate(float elapsedTime)
        {
        }
        #endregion

        #region Prefix

        internal void setPrefix(string namePrefix)
        {
            // Skipped when the name already starts with the prefix, so repeated calls add it once;
            // e.g. prefix "a_" on "door" gives "a_door", and a second call leaves it unchanged.
            if (!nodeName.StartsWith(namePrefix))
                nodeName = namePrefix + nodeName;
        }
        #endregion

        #region Destroy
        internal void Destroy()
        {
            foreach (LogicNode child in childLogicNodes)
            {
                // Children are destroyed through the manager before this node's OnDestroy runs.
                Engine.Instance.LogicManager.DestroyLogicNode(child);
            }

            this.OnDestroy();
        }
        #endregion
    }
}
