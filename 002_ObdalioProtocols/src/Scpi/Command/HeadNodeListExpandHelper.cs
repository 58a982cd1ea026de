/*
 * Expands a command header format into every concrete header text it accepts. Expand is applied
 * once per head node and crosses each partial text built so far with every text in the node's
 * MatchingDic. ExpandNode.Create joins the two with ':' and records any numeric suffix. Each
 * result gets its own copy of the suffix dictionary, so sibling expansions never share one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obdalio.Protocols.Scpi.Command
{
    internal class HeadNodeListExpandHelper
    {
        internal class ExpandNode
        {
            public StringBuilder TextBuilder;

            /// <summary>
            /// Maps the lowercase short and long forms of each node that took a numeric suffix
            /// above 1 to that suffix; it stays null while no node has.
            /// </summary>
            public Dictionary<string, int>? SuffixDic;

            public ExpandNode()
            {
                TextBuilder = new StringBuilder();
                SuffixDic = null;
            }

            public static ExpandNode Create(ExpandNode? expNode, SCPICommandHeadNode node, string nodeText, int suffix)
            {
                ExpandNode expN = new ExpandNode();
                if (expNode == null)
                {
                    expN.TextBuilder.Append(nodeText);
                    // Suffix 1 is the default and is not recorded.
                    if (suffix > 1)
                    {
                        expN.SuffixDic = new();
                        expN.SuffixDic[node.ShortFormTextWithLowercase] = suffix;
                        expN.SuffixDic[node.LongFormTextWithLowercase] = suffix;
                    }
                }
                else
                {
                    // An empty text comes from an optional node that was left out, so the parent
                    // text is kept unchanged instead of gaining an empty ':' segment.
                    if (!string.IsNullOrEmpty(nodeText))
                    {
                        if (expNode.TextBuilder.Length == 0) expN.TextBuilder.Append(nodeText);
                        else expN.TextBuilder.Append(expNode.TextBuilder).Append(':').Append(nodeText);
                    }
                    else expN.TextBuilder.Append(expNode.TextBuilder);

                    if ((expNode.SuffixDic != null || suffix > 1) && expN.SuffixDic == null)
                    {
                        // Copying the parent's dictionary keeps this branch's suffixes from
                        // leaking into siblings built from the same parent.
                        expN.SuffixDic = expNode.SuffixDic != null ? new(expNode.SuffixDic) : new();
                    }
                    if (suffix > 1)
                    {
                        // Example: parent text "meas" with node CHANnel[1-4] and text "chan2"
                        // gives "meas:chan2" with suffixes {chan: 2, channel: 2}.
                        expN.SuffixDic[node.ShortFormTextWithLowercase] = suffix;
                        expN.SuffixDic[node.LongFormTextWithLowercase] = suffix;
                    }
                }
                return expN;
            }

        }


        /// <summary>
        /// According headNode gernarated new ExpandNode List from origin input ExpandNode
        /// </summary>
        /// <param name="expNodeList"></param>
        /// <param name="headNode"></param>
        /// <returns></returns>
        public static List<ExpandNode> Expand(List<ExpandNode>? expNodeList, SCPICommandHeadNode headNode)
        {
            Dictionary<string, int>.KeyCollection headerTexts = headNode.MatchingDic.Keys;
            List<ExpandNode> headerExpandNodeList;

            if (expNodeList == null)
            {
                headerExpandNodeList = new List<ExpandNode>(headerTexts.Count);
                foreach (string headerText in headerTexts)
                {
                    if (!headNode.MatchingDic.TryGetValue(headerText, out int hs)) hs = 1;
                    headerExpandNodeList.Add(ExpandNode.Create(null, headNode, headerText, hs));
                }
            }
            else
            {
                // The result count is parents times node texts. For example, 2 parent texts and a
                // node with 3 texts (short, long, and empty for an optional node) give 6.
                headerExpandNodeList = new List<ExpandNode>(expNodeList.Count * headerTexts.Count);
                foreach (ExpandNode expNode in expNodeList)
                {
                    foreach (string headerText in headerTexts)
                    {
                        if (!headNode.MatchingDic.TryGetValue(headerText, out int hs)) hs = 1;
                        headerExpandNodeList.Add(ExpandNode.Create(expNode, headNode, headerText, hs));
                    }
                }
            }
            return headerExpandNodeList;
        }
    }
}
