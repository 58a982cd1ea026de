/*
 * Models one ':'-separated word of a SCPI header format and precomputes every text that can stand
 * for it. Parse turns a word such as "CHANnel[1-4]" into a long form, a short form taken from its
 * leading capitals, an optional flag and a numeric suffix range. The constructor then builds
 * MatchingDic from those, mapping each accepted lowercase text to its suffix number. Setters are
 * protected, and instances are created through Parse or DefaultRootNode.
 */
using System;
using System.Collections.Generic;

namespace Obdalio.Protocols.Scpi.Command
{
    public class SCPICommandHeadNode
    {
        public bool IsOptional
        {
            get => _IsOptional;
            protected set
            {
                _IsOptional = value;
            }
        }
        private bool _IsOptional = false;

        public bool IsNumericSuffix 
        {
            get => _IsNumericSuffix;
            protected set
            {
                _IsNumericSuffix = value;
            }
        }
        private bool _IsNumericSuffix = false;

        /// <summary>
        /// Serves as the suffix for a word written without a number, and as both range bounds when
        /// no valid [lo-hi] is given.
        /// </summary>
        private const int DefaultNumericSuffix = 1;

        public int NumericSuffixLower { get; protected set; }

        public int NumericSuffixUpper { get; protected set; }


        /// <summary>
        /// Key = Matched text
        /// Value = Suffix Number
        /// </summary>
        public Dictionary<string, int> MatchingDic
        {
            get => _MatchingDic;
        }
        private Dictionary<string, int> _MatchingDic = null;

        /// <summary>
        /// Raw Text after parse Header Format
        /// </summary>
        public string RawText { get; protected set; }
               
        public string LongFormTextWithLowercase
        {
            get
            {
                return LongFormText.ToLower();
            }
        }

        public string LongFormText { get; protected set; }

        public string ShortFormTextWithLowercase
        {
            get
            {
                return ShortFormText.ToLower();
            }
        }

        public string ShortFormText { get; protected set; }
        /// <summary>
        /// Instrument function root node
        /// Use a default constructor
        /// </summary>
        public static readonly SCPICommandHeadNode DefaultRootNode = new SCPICommandHeadNode("", "", false, false, DefaultNumericSuffix, DefaultNumericSuffix);



        /// <summary>
        /// Constructor Function
        /// </summary>
        /// <param name="rawText"></param>
        /// <param name="validText"></param>
        /// <param name="isOptional"></param>
        /// <param name="isNumericSuffix"></param>
        /// <param name="numLower"></param>
        /// <param name="numUpper"></param>
        protected SCPICommandHeadNode(string rawText, string validText, bool isOptional, bool isNumericSuffix, int numLower, int numUpper)
        {
            this.RawText = rawText;
            this.ShortFormText = GetShortFormText(validText);
            this.LongFormText = validText;
            this.IsOptional = isOptional;
            this.IsNumericSuffix = isNumericSuffix;
            this.NumericSuffixLower = numLower;
            this.NumericSuffixUpper = numUpper;
            // Must stay last, because GenerateExpansionMatchingDic reads the forms, flags and
            // bounds assigned above.
            this._MatchingDic = GenerateExpansionMatchingDic();
        }



        private Dictionary<string,int> GenerateExpansionMatchingDic()
        {
            Dictionary<string, int> expansion = new Dictionary<string, int>();
            // An empty short form is skipped, but the long form is added in every case, so even
            // DefaultRootNode gets one entry.
            if(!string.IsNullOrEmpty(ShortFormTextWithLowercase)) expansion[ShortFormTextWithLowercase] = DefaultNumericSuffix;
            expansion[LongFormTextWithLowercase] = DefaultNumericSuffix;
            if (IsOptional)
            {
                // An optional word may be left out, and the empty text stands for that.
                expansion[string.Empty] = DefaultNumericSuffix;
            }
            if(IsNumericSuffix)
            {
                // Example: CHANnel[1-4] adds channel1..channel4 and chan1..chan4 with values 1 to
                // 4, besides chan and channel with value 1. If the lower bound is above the upper,
                // no numbered entries are added.
                for(int i = NumericSuffixLower; i <= NumericSuffixUpper; i++)
                {
                    expansion[$"{LongFormTextWithLowercase}{i}"] = i;
                    expansion[$"{ShortFormTextWithLowercase}{i}"] = i;
                }
            }
            return expansion;
        }


        /// <summary>
        /// check valid or falid for header format
        /// </summary>
        /// <param name="headNodeText"></param>
        /// <param name="isOptional"></param>
        /// <returns></returns>
        public static SCPICommandHeadNode? Parse(string headNodeText, bool isOptional)
        {
            if (string.IsNullOrEmpty(headNodeText)) return null;

            // Only leading ':' is stripped here; RawText keeps the untrimmed input.
            string rawText = headNodeText.Trim().TrimStart(':');
            int validTextLength = rawText.Length;
            bool isNumericSuffix = false;
            int numLower = DefaultNumericSuffix;
            int numUpper = DefaultNumericSuffix;

            // The last '[' starts the suffix range, and the text before it becomes the word even
            // if the range fails to parse.
            int index1 = rawText.LastIndexOf("[");
            if(index1 != -1)
            {
                validTextLength = index1;
                index1++;
                int index2 = -1;
                index2 = rawText.IndexOf(']', index1);

                if(index2 > index1)
                {
                    int indexDash = -1;
                    // Example: in "CHANnel[1-4]" the '[' is at 7, so the word is "CHANnel", num1
                    // is "1" and num2 is "4".
                    indexDash = rawText.IndexOf('-', index1, index2 - index1);
                    if(indexDash != -1)
                    {
                        string num1 = rawText.Substring(index1, indexDash - index1);
                        string num2 = rawText.Substring(indexDash + 1, index2 - indexDash - 1);

                        // Both bounds must parse for the node to take numeric suffixes; otherwise
                        // it stays a plain word.
                        if(int.TryParse(num1, out numLower) && int.TryParse(num2, out numUpper))
                        {
                            isNumericSuffix = true;
                        }
                    }
                }
            }
            return new SCPICommandHeadNode(headNodeText, rawText.Substring(0, validTextLength), isOptional, isNumericSuffix, numLower, numUpper);
        }

        private static string GetShortFormText(string text)
        {
            // Counts leading ASCII capitals starting from -1, so -1 afterwards means there were
            // none. "CHANnel" gives "CHAN", while "channel" and "*IDN" have no leading capital and
            // are returned whole.
            int shortFormTextLength = -1;
            foreach (char c in text)
            {
                if (c < 'A' || c > 'Z')
                {
                    break;
                }
                shortFormTextLength++;
            }
            if (shortFormTextLength == -1) return text;
            else return text.Substring(0, shortFormTextLength + 1);
        }


    }
}
