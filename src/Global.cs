/*
 * Holds fixed strings shared by the lexer, grammar items and parser table, plus static grammar and
 * input data that other code assigns and the LR(0) classes read. The arrays stay null until they
 * are set.
 */
using KxParser.Lexer.Common;
using KxParser.Parser.LR0;

namespace KxParser
{
    public static class Global
    {
        public static string Equalator { get { return " -> "; } }
        public static string Demarkator { get { return "@"; } }
        public static string Starter { get { return "S'"; } }
        public static string Ender { get { return "$"; } }
        public static string TokenNameSeparator { get { return "\t"; } }
        public static string EmptyCell { get { return ""; } }
        public static string ErrorCell { get { return "e"; } }
        public static string ErrorTokenName { get { return "ERR"; } }

        /// <summary>
        /// Token definitions may not use any of these names, and PmLexer checks this before it
        /// lexes.
        /// </summary>
        public static string[] LexerReservedWords { get { return new[] { ErrorTokenName, Ender, Demarkator, TokenNameSeparator }; } }

        public static string[] Terminals { get; set; }
        public static string[] NonTerminals { get; set; }
        public static ProductionItem[] Grammars { get; set; }
        public static Token[] InputTokens { get; set; }
    }
}
