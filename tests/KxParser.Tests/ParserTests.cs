/*
 * Checks the LR(0) parser end to end. Each parsing test lexes a string, builds a parser whose
 * terminals are the definitions' names plus the end marker, and asserts acceptance or the error
 * token. Other tests read the constructor's console message or use small grammars that need states
 * to be joined only when their items match, and reductions made by the completed item's own rule.
 */
using System;
using System.IO;
using System.Linq;
using KxParser.Lexer.Pm;
using KxParser.Parser.LR0;
using Xunit;

namespace KxParser.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Kept from the last Parse call so a test can read its error token afterwards.
        /// </summary>
        private Lr0Parser _parser;

        /// <summary>
        /// Lexes the text with the definitions and blanks ignored, then parses the non-ignored
        /// tokens with the definitions' names and the end marker as terminals.
        /// </summary>
        private bool Parse(string text, TokenDefinition[] tokenDefinitions, Grammar[] grammars)
        {
            PmLexer lexer = new PmLexer(new StringReader(text), tokenDefinitions.Concat(new[] { new TokenDefinition(" +", "ws") }).ToArray(), new[] { " " }, new[] { "ws" });
            Assert.Equal(PmLexer.ELexerState.OK, lexer.GetState());

            // ws is left out of the terminals; its tokens are ignored and never reach the parser.
            _parser = new Lr0Parser(grammars, tokenDefinitions.Select(tokenDefinition => tokenDefinition.Token.ToString()).Concat(new[] { Global.Ender }).ToArray());
            return _parser.Parse(lexer.GetNonIgnoredTokens());
        }

        private static TokenDefinition[] Literals(params string[] names)
        {
            // Each name serves as both pattern and token name, so this suits only names without
            // regex metacharacters.
            return names.Select(name => new TokenDefinition(name, name)).ToArray();
        }

        [Fact]
        public void ParseAcceptsSumsAndStopsAtTheFirstWrongToken()
        {
            TokenDefinition[] tokenDefinitions = new[] { new TokenDefinition("[0-9]+", "num"), new TokenDefinition("\\+", "plus"), new TokenDefinition("\\(", "lp"), new TokenDefinition("\\)", "rp") };
            Grammar[] grammars = new[] { new Grammar("S'", "E"), new Grammar("E", "E plus T"), new Grammar("E", "T"), new Grammar("T", "num"), new Grammar("T", "lp E rp") };

            Assert.True(Parse("1 + (2 + 3)", tokenDefinitions, grammars));
            Assert.False(Parse("(1 + 2)) + 3", tokenDefinitions, grammars));
            // After "(1 + 2)" the second ) at offset 7 has no action, and parsing stops there
            // without reading the later tokens.
            Assert.Equal("rp=')',[7-7][7-7] ", _parser.GetErrorToken().ToString());
        }

        [Fact]
        public void ConstructorReportsATerminalSpelledLikeARuleName()
        {
            // The constructor reports to Console.Out, so output is captured and restored in
            // finally even if the constructor throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new Lr0Parser(new[] { new Grammar("S'", "E"), new Grammar("E", "num") }, new[] { "E", Global.Ender });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Duplicate items in terminals and non-terminals are not allowed!", output.ToString());
        }

        [Fact]
        public void ParseJoinsOnlyStatesWithTheSameItems()
        {
            // Shifting a after x gives only the item A → a . B, but after y it also gives D → a .
            // e; parsing "y a e" needs that second state, so the two may not be merged.
            Grammar[] grammars = new[] { new Grammar("S'", "S"), new Grammar("S", "x A"), new Grammar("S", "y A"), new Grammar("S", "y D"), new Grammar("A", "a B"), new Grammar("D", "a e"), new Grammar("B", "c") };

            Assert.True(Parse("y a e", Literals("x", "y", "a", "c", "e"), grammars));
        }

        [Fact]
        public void ParseReducesByTheRuleOfTheItemsOwnName()
        {
            // M and N both derive a, so after "y a" the reduction must use N → a to let S → y N
            // complete.
            Grammar[] grammars = new[] { new Grammar("S'", "S"), new Grammar("S", "x M"), new Grammar("S", "y N"), new Grammar("M", "a"), new Grammar("N", "a") };

            Assert.True(Parse("y a", Literals("x", "y", "a"), grammars));
        }
    }
}
