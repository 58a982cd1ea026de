/*
 * Holds one registered SCPI command together with its parsed head nodes and every concrete header
 * text that selects it. ParseHeadNodes turns a format such as "MEASure:VOLTage[:DC]?" into head
 * nodes with optional flags, plus a query flag, and the constructor stores them. Extract must then
 * be called to fill HeaderSuffixDoubleDic, which SCPICommandCollection reads when registering.
 * GetAllRootNodes and GetMandatoryNodeCount tell the collection which first words the command may
 * begin with.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdalio.Protocols.Scpi.Command
{
    /// <summary>
    /// SCPI command header
    /// </summary>
    public class SCPICommandHeader
    { 
        public SCPICommand Command { get; private set; }

        public List<SCPICommandHeadNode> CommandHeadNodes { get; private set; }

        public Dictionary<string, Dictionary<string, int>> HeaderSuffixDoubleDic
        {
            get { return _HeaderSuffixDoubleDic; }
        }

        public bool IsRootNodeOptional
        {
            get { return CommandHeadNodes.Count > 0 && CommandHeadNodes[0].IsOptional; }
        }

        public bool IsQuery { get; private set; }

        /// <summary>
        /// Key1 = headNodeRawText (no Query Flag '?' )
        /// Value1 = HeaderSuffixDic = { < headNodeRawText, Numeric Suffix > , < headNodeRawText + Numeric Suffix, Numeric Suffix > }
        /// Use value for further analysis
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> _HeaderSuffixDoubleDic = new Dictionary<string, Dictionary<string, int>>();

        public SCPICommandHeader(SCPICommand command, List<SCPICommandHeadNode> commandHeadNodes, bool isQuery)
        {
            this.Command = command;
            this.CommandHeadNodes = commandHeadNodes;
            this.IsQuery = isQuery;
        }

        /// <summary>
        /// Get all possible root nodes
        /// </summary>
        /// <returns></returns>
        public List<SCPICommandHeadNode> GetAllRootNodes()
        {
            List<SCPICommandHeadNode> rootNodes = new List<SCPICommandHeadNode>();
            // A one-word command is filed under DefaultRootNode rather than under its own word.
            if (CommandHeadNodes.Count == 1) //only instrument function
            {
                rootNodes.Add(SCPICommandHeadNode.DefaultRootNode);
            }
            else
            {
                // Leading optional nodes and the first mandatory one can each begin the text: for
                // [SOURce]:VOLTage, both SOURce and VOLTage are roots.
                foreach (SCPICommandHeadNode headNode in CommandHeadNodes)
                {
                    rootNodes.Add(headNode);
                    if (!headNode.IsOptional)
                    {
                        break;
                    }
                }
            }
            return rootNodes;
        }

        public int GetMandatoryNodeCount()
        {
            int count = 0;
            foreach (SCPICommandHeadNode headNode in CommandHeadNodes)
            {
                if (!headNode.IsOptional)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Parse Header Format text, store and words with ":"
        /// </summary>
        /// <param name="header"></param>
        /// <param name="isQuery"></param>
        /// <returns></returns>
        public static List<SCPICommandHeadNode> ParseHeadNodes(string header, out bool isQuery)
        {
            isQuery = false;
            List<SCPICommandHeadNode> headNodeList = new List<SCPICommandHeadNode>();
            header = header.Trim();
            // The query flag is recognised only at the very end, after trimming.
            if (header.EndsWith('?'))
            {
                isQuery = true;
                header = header.Remove(header.Length - 1);
            }

            bool isLeftBracket = false;
            // Example: "MEASure:VOLTage[:DC]" splits into "MEASure", "VOLTage[" and "DC]". The '['
            // closing the second piece marks the third as optional, and its ']' is then stripped.
            string[] nodeTexts = header.Split(':');
            if (nodeTexts == null || nodeTexts.Length == 0) return headNodeList;
            int nodeTextsLength = nodeTexts.Length;
            for (int i = 0; i < nodeTextsLength; i++)
            {
                string tempNodeText = nodeTexts[i];
                // Empty pieces, from a leading ':' or from "::", are skipped.
                if (string.IsNullOrEmpty(tempNodeText)) continue;
                bool nextIsOptional = false;
                bool curIsOptional = false;
                string curNodeText = tempNodeText;

                if (!isLeftBracket)
                {
                    // isLeftBracket may already be set by a previous piece that ended in '['; a
                    // piece starting with '[' sets it itself.
                    if (tempNodeText.StartsWith('[')) //optional flag at begin
                    {
                        isLeftBracket = true;
                        curNodeText = tempNodeText.TrimStart('[');
                    }
                }
                if (tempNodeText.EndsWith('[')) //optional flag at end
                {
                    nextIsOptional = true;
                    curNodeText = curNodeText.TrimEnd('[');
                }


                if (!string.IsNullOrEmpty(curNodeText))
                {
                    if (isLeftBracket)
                    {
                        if (curNodeText.EndsWith(']'))
                        {
                            curIsOptional = true;
                            curNodeText = curNodeText.Substring(0, curNodeText.Length - 1);
                        }
                        else
                        {
                            // In the form "[SOURce:]VOLTage", the ']' sits at the start of the
                            // next piece, so it is removed there before that piece is processed.
                            if (i + 1 < nodeTextsLength && nodeTexts[i + 1].StartsWith(']'))
                            {
                                curIsOptional = true;
                                nodeTexts[i + 1] = nodeTexts[i + 1].TrimStart(']');
                            }
                        }
                    }

                    SCPICommandHeadNode? headNode = SCPICommandHeadNode.Parse(curNodeText, curIsOptional);
                    if (headNode != null) headNodeList.Add(headNode);
                }
                // The bracket state carries over only to the next piece, so each optional node
                // needs its own brackets.
                isLeftBracket = nextIsOptional;
            }
            return headNodeList;
        }


        /// <summary>
        /// Folds Expand over the nodes in order, so the texts grow word by word; with no nodes the
        /// dictionary stays empty. Query commands get '?' appended to every text. Values are null
        /// for texts that carry no suffix above 1.
        /// </summary>
        public void Extract()
        {
            List<HeadNodeListExpandHelper.ExpandNode>? headerExpandNodeList = null;
            foreach (SCPICommandHeadNode commandHeadNode in CommandHeadNodes)
            {
                headerExpandNodeList = HeadNodeListExpandHelper.Expand(headerExpandNodeList, commandHeadNode);
            }
            if (headerExpandNodeList != null)
            {
                //Generate text and hang in Command Head Base Dictionary
                foreach (HeadNodeListExpandHelper.ExpandNode headerExpandNode in headerExpandNodeList)
                {
                    if (IsQuery) headerExpandNode.TextBuilder.Append('?');
                    // Assigning by key means that when two expansions give the same text, the last
                    // suffix map is kept.
                    _HeaderSuffixDoubleDic[headerExpandNode.TextBuilder.ToString()] = headerExpandNode.SuffixDic;
                }
            }
        }

    }

}
