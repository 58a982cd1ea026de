/*
 * Registers SCPI command handlers under every header text they can be written as, and finds the
 * registered command for an incoming request. AddCommand parses the header format into head nodes
 * and expands them through SCPICommandHeader.Extract into all accepted header texts. It then files
 * that text-to-header map under each text the command may start with. Match looks up the request's
 * root text and then its full preprocessed header; on success it writes the suffix map and the
 * matched header back into the request's HeaderInfo. Lookups are exact dictionary hits, so the
 * request side must use the same lowercase, ':'-joined form.
 */
using System.Collections.Generic;

namespace Obdalio.Protocols.Scpi.Command
{
    /// <summary>
    /// protocol deal with
    /// multi-level search
    /// base on keyword (command header)
    /// not case-sensitive
    /// </summary>
    public class SCPICommandCollection
    {
        /// <summary>
        /// Subscribe Command
        /// </summary>
        public void AddCommand(SCPICommand command)
        {
            bool isQuery = false;
            List<SCPICommandHeadNode> commandHeadNodes = SCPICommandHeader.ParseHeadNodes(command.HeaderFormat, out isQuery);
            // A format with no usable nodes registers nothing.
            if(commandHeadNodes.Count > 0)
            {
                SCPICommandHeader commandHeader = new SCPICommandHeader(command, commandHeadNodes, isQuery);
                Dictionary<string, SCPICommandHeader> tempCommandSuffixDic = new Dictionary<string, SCPICommandHeader>();
                commandHeader.Extract();
                foreach (string commandHeaderSuffixWithQuery in commandHeader.HeaderSuffixDoubleDic.Keys)
                {
                    // Keys from HeaderSuffixDoubleDic are already unique, so each expanded header
                    // text maps to this one command.
                    tempCommandSuffixDic.TryAdd(commandHeaderSuffixWithQuery, commandHeader);
                }

                HashSet<string> allValidRootNodes = new HashSet<string>();
                // Every text of every possible root node becomes a lookup key: for example "sour"
                // and "source", plus the empty text for an optional root.
                List<SCPICommandHeadNode> rootNodes = commandHeader.GetAllRootNodes();
                foreach (SCPICommandHeadNode rootNode in rootNodes)
                {
                    foreach (KeyValuePair<string, int> suffixPair in rootNode.MatchingDic)
                    {
                        allValidRootNodes.Add(suffixPair.Key);
                    }
                }
                // With more than one mandatory node, DefaultRootNode's text is removed from the
                // keys, so only commands with one mandatory node are reachable through the default
                // root.
                if (commandHeader.GetMandatoryNodeCount() > 1)
                {
                    allValidRootNodes.Remove(SCPICommandHeadNode.DefaultRootNode.LongFormText);
                }

                foreach (string rootNodeText in allValidRootNodes)
                {
                    // The same tempCommandSuffixDic instance is stored under every root text not
                    // yet present. A later command merged in through one of those keys is
                    // therefore visible through the others too.
                    if (!_Commands.ContainsKey(rootNodeText)) _Commands.TryAdd(rootNodeText, tempCommandSuffixDic); //不存在，新增
                    else
                    {
                        Dictionary<string, SCPICommandHeader> keyValuePairs = _Commands[rootNodeText];
                        foreach (KeyValuePair<string, SCPICommandHeader> kvpPair in tempCommandSuffixDic)
                        {
                            // TryAdd keeps the first command registered for a header text; a later
                            // duplicate is ignored without error.
                            keyValuePairs.TryAdd(kvpPair.Key, kvpPair.Value);
                        }
                    }
                }
            }
        }

        public void AddCommand(string header, OnCommandExecuteHandler handler)
        {
            AddCommand(new SCPICommand(header, handler));
        }

        public void AddCommands(params SCPICommand[] commands)
        {
            if (commands != null)
            {
                foreach(SCPICommand command in commands)
                {
                    AddCommand(command);
                }
            }
        }

        /// <summary>
        /// A null array is ignored. This overload behaves like AddCommands, and a single
        /// SCPICommand argument binds to the non-params overload instead.
        /// </summary>
        public void AddCommand(params SCPICommand[] commands)
        {
            if(commands != null)
            {
                foreach(SCPICommand command in commands)
                {
                    AddCommand(command);
                }
            }
        }

        /// <summary>
        /// Match the header of cmdReq and Command of this command collection and return matched command
        /// Case-insensitive
        /// </summary>
        /// <param name="cmdReq"></param>
        /// <returns>matched command</returns>
        internal SCPICommandHeader Match(CommandRequest cmdReq)
        {
            // Stays null when HeaderInfo is missing or no key matches.
            SCPICommandHeader matchedCommand = null;
            if (cmdReq.HeaderInfo == null) return matchedCommand;
            if (_Commands.TryGetValue(cmdReq.HeaderInfo.RootNodeText, out Dictionary<string, SCPICommandHeader>? headerSuffixAndCommand)
                && headerSuffixAndCommand != null)
            {
                if (headerSuffixAndCommand.TryGetValue(cmdReq.HeaderInfo.PreporcessedHeaderWithQueryFlag, out matchedCommand))
                {
                }
            }
            // The second try runs only when the request has no root text. It uses the header
            // without the query flag as the root key, but still matches the full header with the
            // flag.
            if (matchedCommand == null && string.IsNullOrEmpty(cmdReq.HeaderInfo.RootNodeText))
            {
                if (_Commands.TryGetValue(cmdReq.HeaderInfo.PreporcessedHeaderWithoutQueryFlag, out headerSuffixAndCommand)
                && headerSuffixAndCommand != null)
                {
                    if (headerSuffixAndCommand.TryGetValue(cmdReq.HeaderInfo.PreporcessedHeaderWithQueryFlag, out matchedCommand))
                    {
                    }
                }
            }
            if(matchedCommand != null)
            {
                // The suffix map is null when no node in the matched text took a suffix above 1,
                // and it is passed on as is.
                matchedCommand.HeaderSuffixDoubleDic.TryGetValue(cmdReq.HeaderInfo.PreporcessedHeaderWithQueryFlag, out Dictionary<string, int>? headerSuffixPairs);
                cmdReq.HeaderInfo.SetNumericSuffixDic(headerSuffixPairs);
                cmdReq.HeaderInfo.SetCommandHeader(matchedCommand);
            }
            return matchedCommand;
        }

        /// <summary>
        /// This function is dependent on its first work ( Subscribe Command )
        /// </summary>
        /// <param name="cmdReq"></param>
        /// <returns></returns>
        public bool IsMatch(CommandRequest cmdReq)
        {
            // Goes through Match, so a successful check also updates cmdReq.HeaderInfo.
            SCPICommandHeader? commandHeader = Match(cmdReq);
            return commandHeader != null;
        }

        /// <summary>
        /// Key: Root Node name + ":" + [Suffix]
        /// Value: All kinds of commands beginning with this root node
        /// </summary>
        public Dictionary<string, Dictionary<string, SCPICommandHeader>> Commands
        {
            get { return _Commands; }
        }

        public void Clear()
        {
            // Removes every root entry; commands must be added again before anything can match.
            Commands.Clear();
        }

        private Dictionary<string, Dictionary<string, SCPICommandHeader>> _Commands = new Dictionary<string, Dictionary<string, SCPICommandHeader>>();
    }
}
