/*
 * Pins down the pattern-matching lexer through the text form of its tokens: name, content, a
 * column range within the line, an absolute offset range, and a trailing star on ws and error
 * tokens. Each test lexes a string with ws ignored and checks the state, all tokens, non-ignored
 * tokens or error tokens. The tests cover alternative names for equal matches, the single end
 * marker, error tokens for unmatched text, refused token names, anchoring of alternatives and the
 * line of an error.
 */
using System.IO;
using System.Linq;
using KxParser.Lexer.Common;
using KxParser.Lexer.Pm;
using Xunit;

// Global keeps the grammar in static properties, so tests that parse must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KxParser.Tests
{
    public class LexerTests
    {
        private static PmLexer Lex(string text, TokenDefinition[] tokenDefinitions, params string[] errorDelimiters)
        {
            return new PmLexer(new StringReader(text), tokenDefinitions, errorDelimiters, new[] { "ws" });
        }

        [Fact]
        public void LexGivesTokensWithPositionsAlternativeNamesAndOneEndMarker()
        {
            TokenDefinition[] tokenDefinitions = new[] { new TokenDefinition("[a-z]+", "id"), new TokenDefinition("if", "kw"), new TokenDefinition(" +", "ws") };

            PmLexer lexer = Lex("if x\ny", tokenDefinitions, " ");

            Assert.Equal(PmLexer.ELexerState.OK, lexer.GetState());
            // Both id and kw match "if" with the same length, so the earlier definition names the
            // token and the other follows after a tab; the end marker sits one past the last
            // character, at offset 5.
            Assert.Equal(new[] { "id\tkw='if',[0-1][0-1] ", "ws=' ',[2-2][2-2] *", "id='x',[3-3][3-3] ", "id='y',[0-0][4-4] ", "$='$',[1-1][5-5] " },
                         lexer.GetAllTokens().Select(token => token.ToString()));
            Assert.Equal(2, lexer.GetAllTokens()[3].LineNumber);
            Assert.Equal(new[] { "id", "id", "id", "$" }, lexer.GetNonIgnoredTokens().Select(token => token.Name));

            // An end marker in the text is the only one.
            Assert.Equal(new[] { "id", "$" }, Lex("x $", tokenDefinitions, " ").GetNonIgnoredTokens().Select(token => token.Name));
        }

        [Fact]
        public void LexTurnsUnmatchedTextIntoErrorTokensAndFails()
        {
            // Neither # nor % matches a definition, and no delimiter lies between them, so they
            // form one error token.
            PmLexer lexer = Lex("a #% b", new[] { new TokenDefinition("[a-z]", "id"), new TokenDefinition(" +", "ws") }, " ");

            Assert.Equal(PmLexer.ELexerState.LexicalAnalysisFail, lexer.GetState());
            Assert.Equal("ERR='#%',[2-3][2-3] *", lexer.GetErrorTokens().Single().ToString());
            // These are the offsets of the unmatched characters.
            Assert.Equal(new[] { 2, 3 }, lexer.GetErrorIndexes());
            Assert.DoesNotContain(lexer.GetAllTokens(), token => token.Name == Global.Ender);
        }

        [Theory]
        [InlineData("ERR", PmLexer.ELexerState.TokenUsedReservedWordError)]
        [InlineData("", PmLexer.ELexerState.TokenNameEmpty)]
        public void LexRefusesReservedAndEmptyTokenNames(string name, PmLexer.ELexerState state)
        {
            // ERR names error tokens, so a definition may not use it; either refused name leaves
            // the lexer with no tokens at all.
            PmLexer lexer = Lex("a", new[] { new TokenDefinition("a", name) }, " ");

            Assert.Equal(state, lexer.GetState());
            Assert.Empty(lexer.GetAllTokens());
        }

        [Fact]
        public void LexAnchorsEveryAlternativeOfAPattern()
        {
            // The minus right after 12 and the spaced one must both lex as op, with 12 kept whole
            // as one num.
            PmLexer lexer = Lex("12-3 - 4", new[] { new TokenDefinition("\\+|-", "op"), new TokenDefinition("[0-9]+", "num"), new TokenDefinition(" +", "ws") }, " ");

            Assert.Equal(new[] { "num 12", "op -", "num 3", "op -", "num 4", "$ $" },
                         lexer.GetNonIgnoredTokens().Select(token => token.Name + " " + token.Content));
        }

        [Fact]
        public void LexPlacesAnErrorBeforeTheLastTokenOfALineOnThatLine()
        {
            PmLexer lexer = Lex("1 #+\n2", new[] { new TokenDefinition("\\+", "plus"), new TokenDefinition("[0-9]+", "num"), new TokenDefinition(" +", "ws") }, " ", "+");

            Token errorToken = lexer.GetErrorTokens().Single();
            Assert.Equal(1, errorToken.LineNumber);
            Assert.Equal("ERR='#',[2-2][2-2] *", errorToken.ToString());
        }
    }
}
