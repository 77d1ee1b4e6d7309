/*
 * Holds one lexed token: the name of the definition that matched, the names of later definitions
 * that also match its text, the text itself, and its line and offset positions.
 */
using System.Collections.Generic;

namespace KxParser.Lexer.Common {
    public class Token
    {
        public string Name { get; set; }
        public List<string> AdditionalNames { get; set; }
        public string FullName
        {
            get
            {
                // For example, Name "id" with AdditionalNames ["kw"] gives "id", a tab, then "kw".
                // The parser splits on that tab to try each name.
                string name = Name;
                foreach (string additionalName in AdditionalNames)
                {
                    name += Global.TokenNameSeparator + additionalName;
                }
                return name;
            }
        }
        public string Content { get; set; }
        public bool IsIgnored { get; set; }
        public int LineNumber { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public int TotalIndex { get; set; }

        public Token()
        {
            AdditionalNames = new List<string>();
        }

        public override string ToString()
        {
            // The sixth number is the end offset in the whole input, worked out as the start
            // offset plus the length minus one. A trailing star marks an ignored token.
            return string.Format("{0}='{1}',[{2}-{3}][{4}-{5}] {6}", FullName, Content, StartIndex, EndIndex, TotalIndex, TotalIndex + (EndIndex - StartIndex),
                                 IsIgnored ? "*" : "");
        }
    }
}
