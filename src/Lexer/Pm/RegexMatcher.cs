using System.Text.RegularExpressions;

namespace KxParser.Lexer.Pm {
    /// <summary>
    /// Matches a pattern only at the start of the text.
    /// </summary>
    internal sealed class RegexMatcher : IMatcher
    {
        private readonly Regex _regex;

        public RegexMatcher(string regex)
        {
            // The leading caret anchors the whole pattern, every alternative included, so a match
            // can never skip leading characters.
            _regex = new Regex(string.Format("^(?:{0})", regex));
        }

        public int Match(string text)
        {
            Match match = _regex.Match(text);
            // Zero means no match; an empty match also returns zero, and the lexer treats zero as
            // no match.
            return match.Success ? match.Length : 0;
        }

        public override string ToString()
        {
            return _regex.ToString();
        }
    }
}
