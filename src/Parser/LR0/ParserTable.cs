/*
 * Lays the LR(0) states out as a grid. Row 0 names the columns, column 0 holds each state's id,
 * and every other cell holds the TableAction for one state and one grammar symbol. The constructor
 * fills the cells from each item's OverItem and NextState, as set while the states were built.
 * ParsingProcedure then looks actions up by state id and symbol name, and cells without an action
 * stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KxParser.Lexer.Common;

namespace KxParser.Parser.LR0
{
    /// <summary>
    /// Holds several actions for a single cell. ToString prints such a cell with its actions
    /// separated by spaces.
    /// </summary>
    internal class TableActionz
    {
        public void Add(TableAction tableAction)
        {
            actionzList.Add(tableAction);
        }

        public TableAction[] GetActions()
        {
            return actionzList.ToArray();
        }

        private List<TableAction> actionzList = new List<TableAction>();
    }
    
    internal class ParserTable
    {
        private readonly State[] _states;

        private object[,] _table;

        public ParserTable(State[] states)
        {
            _states = states;
            InitParserTable();
            FillParserTable();
        }

        private void InitParserTable()
        {
            // There is one extra row for the header and one extra column for state ids. Example: 4
            // states, 3 terminals and 2 non-terminals give a 5 by 6 grid.
            _table = new object[_states.Length + 1, 1 + Global.Terminals.Length + Global.NonTerminals.Length];

            _table[0, 0] = "S_ID";

            int i = 1;
            foreach (string terminal in Global.Terminals)
            {
                _table[0, i++] = terminal;
            }
            i = 1 + Global.Terminals.Length;
            foreach (string nonTerminal in Global.NonTerminals)
            {
                _table[0, i++] = nonTerminal;
            }

            int j = 1;
            // Rows follow the order of the states array, so row i+1 holds the state at index i,
            // and GetRow depends on this.
            foreach (State state in _states)
            {
                _table[j++, 0] = state.Id.ToString();
            }
        }

        private void FillParserTable()
        {
            foreach (State state in _states)
            {
                // Each item writes to its OverItem's column, so when two items in one state share
                // a column, the later item's action replaces the earlier one.
                foreach (ProductionItem productionItem in state.GetProductionItems())
                {
                    TableAction tableAction = GetAction(productionItem);
                    _table[GetRow(state.Id), GetCol(productionItem.OverItem)] = tableAction;
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: accept for an end item; reduce when ContainsRule holds a
        /// rule and the item is not in state 1; error without a target state; then shift over a
        /// terminal or goto over a non-terminal. Data is the rule's index in Global.Grammars for a
        /// reduce, and the target state id for shift and goto.
        /// </summary>
        private TableAction GetAction(ProductionItem productionItem)
        {
            if (productionItem.IsEnder)
            {
                return new TableAction { Action = TableAction.EAction.Accept };
            }

            if (productionItem.CurrentState.Id > 1 && productionItem.ContainsRule != -1)
            {
                return new TableAction { Action = TableAction.EAction.Reduce, Data = productionItem.ContainsRule };
            }

            if (productionItem.NextState == null)
            {
                return new TableAction { Action = TableAction.EAction.Error };
            }

            if (Global.Terminals.Contains(productionItem.OverItem))
            {
                return new TableAction { Action = TableAction.EAction.Shift, Data = productionItem.NextState.Id };
            }

            if (Global.NonTerminals.Contains(productionItem.OverItem))
            {
                return new TableAction { Action = TableAction.EAction.Goto, Data = productionItem.NextState.Id };
            }

            return new TableAction { Action = TableAction.EAction.Error };
        }

        /// <summary>
        /// Returns null for empty cells and for cells that hold header text, for example when the
        /// name matches no column and GetCol falls back to column 0.
        /// </summary>
        public TableAction GetAction(int stateId, string terminal)
        {
            var obj = _table[GetRow(stateId), GetCol(terminal)];
            if (obj == null) return null;
            if (typeof(TableAction).IsAssignableFrom(obj.GetType())) return (TableAction) obj;
            else return null;
        }

        /// <summary>
        /// Searches in order and returns 0, the header row, when no state has the id.
        /// </summary>
        private int GetRow(int stateId)
        {
            for (int i = 0; i < _states.Length; i++)
            {
                if (_states[i].Id == stateId)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 0, the state-id column, when no header equals the name. The match is exact and
        /// case-sensitive.
        /// </summary>
        private int GetCol(string columnName)
        {
            for (int i = 1; i < _table.GetLength(1); i++)
            {
                if (_table[0, i].Equals(columnName))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each cell is left-aligned in a 5-character field, and longer entries push later columns
        /// to the right.
        /// </summary>
        public override string ToString()
        {
            string returnValue = Environment.NewLine;
            for (int i = 0; i < _table.GetLength(0); i++)
            {
                returnValue += Environment.NewLine;
                for (int j = 0; j < _table.GetLength(1); j++)
                {
                    if (_table[i, j] != null && typeof(TableActionz).IsAssignableFrom(_table[i, j].GetType()))
                    {
                        TableActionz ta = (TableActionz)_table[i, j];

                        string temp = null;
                        foreach (TableAction tableAction in ta.GetActions())
                        {
                            if (!string.IsNullOrEmpty(temp))
                                temp += " ";
                            temp += tableAction;
                        }
                        returnValue += string.Format("{0,-5}", temp);
                    }
                    else
                        returnValue += string.Format("{0,-5}", _table[i, j]);
                }
            }

            return returnValue;
        }
    }
}
