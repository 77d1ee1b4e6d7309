/*
 * Builds the LR(0) states for the grammar in Global.Grammars, starting from the closure of the S'
 * production and adding states breadth first until no new item set appears. Each item that moves
 * over a symbol is linked to its target state through NextState and OverItem, which ParserTable
 * reads to fill in shift and goto actions. State ids count from 1 in order of creation, and every
 * state is printed to the console once construction ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KxParser.Parser.LR0
{
    internal class DFA
    {
        private List<State> _dfaStates = new List<State>();

        public DFA()
        {
            // Only the first S' production is used. The end marker is appended to its values
            // unless they already end with it, and this changes the shared grammar entry itself.
            foreach (ProductionItem productionItem in Global.Grammars)
            {
                if (productionItem.Name.Equals(Global.Starter))
                {
                    string lastValue = productionItem.Values.LastOrDefault();
                    if (!lastValue.Equals(Global.Ender)) productionItem.Values.Add(Global.Ender);

                    // Ids start at 1, so the start state is 1. ParsingProcedure pushes this state
                    // first, and ParserTable keeps it out of reductions.
                    var firstState = new State(_dfaStates.Count + 1);
                    ProductionItem[] productionItems = firstState.GetItemsPlusDependants(productionItem);
                    firstState.AddProductionItems(productionItems);
                    _dfaStates.Add(firstState);
                    break;
                }
            }

            CreateAllStates(_dfaStates[0]);

            PrintAll();
        }

        private void PrintAll()
        {
            foreach (State dfaState in _dfaStates)
            {
                Console.WriteLine(dfaState);
            }
        }

        private void CreateAllStates(State state)
        {
            var productionItems = new List<ProductionItem>();

            if (state == null) return;

            // Each state is expanded once, when it is dequeued, and only new states are enqueued,
            // so the loop ends once the set of states stops growing.
            var states = new Queue<State>();
            states.Enqueue(state);

            while (states.Count > 0)
            {
                State currentState = states.Dequeue();
                foreach (string nextPath in currentState.GetNextPaths())
                {
                    productionItems.Clear();
                    // This is a lazy query over the current state's own items, so setting
                    // NextState below marks the items that the current state holds.
                    IEnumerable<ProductionItem> movingProductionItems = currentState.GetProductionItems().Where(productionItem => productionItem.CanConsume(nextPath));
                    productionItems.AddRange(
                        currentState.GetProductionItems()
                            .Where(productionItem => productionItem.CanConsume(nextPath))
                            .Select(productionItem => productionItem.Consume(nextPath))
                        );

                    bool exists = false;
                    foreach (State dfaState in _dfaStates)
                    {
                        // The closure is rebuilt per candidate state; a match means that state
                        // holds the same items as the closure.
                        ProductionItem[] items = dfaState.GetItemsPlusDependants(productionItems.ToArray());
                        if (dfaState.CompatibleStateExists(items))
                        {
                            foreach (ProductionItem productionItem in movingProductionItems)
                            {
                                productionItem.NextState = dfaState;
                                productionItem.OverItem = nextPath;
                            }
                            exists = true;
                            break;
                        }
                    }

                    // Example: if state 1 holds two items with id next, both advance together into
                    // one new state, say state 3, and both get NextState 3 and OverItem id.
                    if (!exists)
                    {
                        var newState = new State(_dfaStates.Count + 1);
                        ProductionItem[] items = newState.GetItemsPlusDependants(productionItems.ToArray());
                        newState.AddProductionItems(items);

                        foreach (ProductionItem productionItem in movingProductionItems)
                        {
                            productionItem.NextState = newState;
                            productionItem.OverItem = nextPath;
                        }

                        _dfaStates.Add(newState);
                        states.Enqueue(newState);
                    }
                }
            }
        }

        public State[] GetStates()
        {
            return _dfaStates.ToArray();
        }
    }
}
