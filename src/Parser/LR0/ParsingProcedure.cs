/*
 * Runs the shift-reduce loop over the lexed tokens using the LR(0) table. It keeps a stack of
 * state ids that starts at state 1, a queue of token names, and a stack of the rule indexes
 * applied. Each reduction pops one state per symbol of the rule and then follows the goto for the
 * rule's name from the state left on top. GetErrorToken reports only after Parse has failed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using KxParser.Lexer.Common;

namespace KxParser.Parser.LR0
{
    internal class ParsingProcedure
    {
        private string _next;
        private State[] _states;
        private ParserTable _parserTable;
        private readonly Token[] _inputTokens;
        private bool IsError;
        private string _terminal;

        public ParsingProcedure(ParserTable parserTable, State[] states, Token[] inputTokens)
        {
            _parserTable = parserTable;
            _states = states;
            _inputTokens = inputTokens;

            for (int i = 0; i < inputTokens.Length; i++)
            {
                // FullName is queued so that every name a token matched, joined by tabs, can be
                // tried against the table.
                _input.Enqueue(inputTokens[i].FullName);
            }

            // Only state ids are pushed, and grammar symbols are never kept on the stack.
            _stack.Push("1");
        }

        private Queue<string> _input = new Queue<string>();
        private Stack<int> _output = new Stack<int>();
        private Stack<string> _stack = new Stack<string>();

        public bool Parse()
        {
            TableAction tableAction;
            do
            {
                bool reduce;

                int stateId = GetLastStateFromStack();
                // Reductions are read from the end-marker column and done before any input is
                // taken, so a state whose "$" cell holds a reduce always reduces, whatever the
                // next token is.
                tableAction = _parserTable.GetAction(stateId, Global.Ender);
                if (tableAction != null && tableAction.Action == TableAction.EAction.Reduce)
                {
                    reduce = true;
                }
                else
                {
                    reduce = false;

                    // The token leaves the queue before its action is known. Its names are tried
                    // in order, and the first that has any action in this state wins: "id\tkw"
                    // tries id first, then kw.
                    string token = _input.Dequeue();
                    foreach (string tok in Regex.Split(token, Global.TokenNameSeparator))
                    {
                        _terminal = tok;
                        tableAction = _parserTable.GetAction(stateId, tok);
                        if (tableAction != null)
                        {
                            break;
                        }
                    }
                }

                // If none of the token's names has an action, parsing stops at once as an error.
                if (tableAction == null)
                {
                    IsError = true;
                    return false;
                }

                Console.WriteLine("Action = " + tableAction.Action + ", data = " + tableAction.Data);

                switch (tableAction.Action)
                {
                    case TableAction.EAction.Accept:
                        break;
                    case TableAction.EAction.Shift:
                        _stack.Push(tableAction.Data.ToString());
                        break;
                    case TableAction.EAction.Reduce:
                        // Rule indexes are kept in the order the reductions happen.
                        _output.Push(tableAction.Data);
                        ProductionItem productionItem = Global.Grammars[tableAction.Data];

                        // Example: a rule with three values pops three state ids, uncovering the
                        // state that was on top before its first symbol was shifted.
                        int count = productionItem.Values.Count;
                        for (int k = 0; k < count; k++)
                        {
                            _stack.Pop();
                        }

                        // When no goto exists for the rule's name, nothing is pushed, and the next
                        // step works from the uncovered state.
                        TableAction actionNext = _parserTable.GetAction(GetLastStateFromStack(), productionItem.Name);
                        if (actionNext != null)
                            _stack.Push(actionNext.Data.ToString());
                        break;
                }
            } while (tableAction.Action != TableAction.EAction.Accept && tableAction.Action != TableAction.EAction.Error);

            IsError = tableAction.Action != TableAction.EAction.Accept;
            return !IsError;
        }

        /// <summary>
        /// Returns the topmost entry that parses as an integer, setting any others aside and
        /// putting them back, so the stack ends unchanged. If the stack runs out, the exception
        /// from Peek is wrapped with its message and stack trace.
        /// </summary>
        private int GetLastStateFromStack()
        {
            int number;
            var tempStack = new Stack<string>();
            try
            {
                while (!int.TryParse(_stack.Peek(), out number))
                {
                    tempStack.Push(_stack.Pop());
                }

                while (tempStack.Count > 0)
                {
                    _stack.Push(tempStack.Pop());
                }

                return number;
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot get last state! " + ex.Message + ". " + ex.StackTrace);
            }
        }

        /// <summary>
        /// After a failed Parse, the failing token is the last one dequeued. With 5 tokens and 2
        /// still queued, that is index 5 - 3 = 2.
        /// </summary>
        public Token GetErrorToken()
        {
            if (!IsError) return null;
            return _inputTokens[_inputTokens.Length - (_input.Count + 1)];
        }
    }
}
