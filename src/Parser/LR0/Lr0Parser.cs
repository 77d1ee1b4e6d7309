/*
 * Builds an LR(0) parser from grammar rules and terminal names, then parses a token array. The
 * constructor turns each rule into a production item and publishes the items, the terminals and
 * the non-terminal names through the shared static Global fields, which production items read.
 * Parse builds the DFA, derives the parser table from its states, prints the table and runs a
 * parsing procedure over the tokens. GetErrorToken relies on the procedure that Parse creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KxParser.Lexer.Common;


namespace KxParser.Parser.LR0
{
    public class Lr0Parser
    {
        private ParsingProcedure parsingProcedure;

        public Lr0Parser(Grammar[] grammars, string[] tokenNames)
        {
            var productionItems = grammars.Select(p => new ProductionItem(p)).ToList();

            var nonTerminals = new List<string>();

            // Each rule name is kept once, in first-seen order, so a name with several alternative
            // rules becomes a single non-terminal.
            foreach (var g in grammars)
                if (!nonTerminals.Contains(g.Name))
                    nonTerminals.Add(g.Name);

            Global.Grammars = productionItems.ToArray();
            Global.Terminals = tokenNames;
            Global.NonTerminals = nonTerminals.ToArray();

            // On overlap the constructor only prints a message and returns, and the globals above
            // stay set.
            if (HasDuplicates())
            {
                Console.WriteLine("Duplicate items in terminals and non-terminals are not allowed!");
                return;
            }
        }

        private bool HasDuplicates()
        {
            // Pairs every terminal with every non-terminal and keeps the pairs whose texts are
            // equal; any such pair makes the result true.
            var result = (from terminal in Global.Terminals
                          from nonTerminal in Global.NonTerminals
                          select new
                          {
                              terminal = terminal,
                              nonTerminal = nonTerminal
                          }).Where(i => i.terminal.Equals(i.nonTerminal)).Select(i => i.terminal);

            return result.Any();
        }

        public bool Parse(Token[] inputTokens)
        {
            try
            {
                Global.InputTokens = inputTokens;

                var dfa = new DFA();

                var table = new ParserTable(dfa.GetStates());

                Console.WriteLine(table);

                parsingProcedure = new ParsingProcedure(table, dfa.GetStates(), Global.InputTokens);
                return parsingProcedure.Parse();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Needs Parse to have run first, because parsingProcedure is only assigned inside Parse.
        /// </summary>
        public Token GetErrorToken()
        {
            return parsingProcedure.GetErrorToken();
        }
    }
}
