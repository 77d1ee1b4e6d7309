/*
 * Reads standard input, lexes it with five regular-expression token definitions and prints every
 * token. If lexing fails it prints the lexer state and the error tokens and stops. Otherwise it
 * parses the non-ignored tokens with an LR(0) parser over a grammar of bracketed sums and prints
 * whether the input was accepted.
 */
using System;
using KxParser.Lexer.Common;
using KxParser.Lexer.Pm;
using KxParser.Parser.LR0;

namespace KxParser.Example
{
    /// <summary>
    /// Lexes standard input into sums of numbers with brackets and parses the tokens.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            TokenDefinition[] tokenDefinitions = new TokenDefinition[]
            {
                new TokenDefinition("[0-9]+", "num"),
                new TokenDefinition("\\+", "plus"),
                new TokenDefinition("\\(", "lp"),
                new TokenDefinition("\\)", "rp"),
                new TokenDefinition(" +", "ws"),
            };

            // The third array lists error delimiters and the fourth the names of tokens to ignore,
            // so ws tokens are printed but never reach the parser.
            using (PmLexer lexer = new PmLexer(Console.In, tokenDefinitions, new[] { " " }, new[] { "ws" }))
            {
                foreach (Token token in lexer.GetAllTokens())
                    Console.WriteLine(token);

                // The parser is skipped after a lexing failure, because a failed lex appends no
                // end marker for it to accept on.
                if (lexer.GetState() != PmLexer.ELexerState.OK)
                {
                    Console.WriteLine(lexer.GetState());
                    foreach (Token token in lexer.GetErrorTokens())
                        Console.WriteLine(token);
                    return;
                }

                // S' is the start rule, and the terminal names used in the right-hand sides must
                // match the lexer's token names, since the parser reads those tokens.
                Grammar[] grammars = new Grammar[]
                {
                    new Grammar("S'", "E"),
                    new Grammar("E", "E plus T"),
                    new Grammar("E", "T"),
                    new Grammar("T", "num"),
                    new Grammar("T", "lp E rp"),
                };

                // The end marker is a terminal too: the table keeps reduce and accept actions in its
                // column.
                Lr0Parser parser = new Lr0Parser(grammars, new[] { "num", "plus", "lp", "rp", Global.Ender });
                // GetErrorToken gives the first token for which the parser found no action.
                if (parser.Parse(lexer.GetNonIgnoredTokens()))
                    Console.WriteLine("Accepted");
                else
                    Console.WriteLine("Not accepted at " + parser.GetErrorToken());
            }
        }
    }
}
