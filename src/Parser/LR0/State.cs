/*
 * Holds one LR(0) state: a numbered set of ProductionItem objects that DFA builds, compares and
 * links. GetItemsPlusDependants forms the closure of a set of items by adding every production of
 * each non-terminal that appears as an item's right value. CompatibleStateExists tells DFA whether
 * such a closure equals an existing state. Items in a closure are tied to the state it was
 * computed on through CurrentState.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KxParser.Parser.LR0
{
    public class State
    {
        public int Id { get; set; }

        public State(int id)
        {
            Id = id;
            if (ProductionItemList == null) ProductionItemList = new List<ProductionItem>();
        }

        public string[] GetNextPaths()
        {
            // Gives each distinct symbol that some item can move over, leaving out empty values
            // and the end marker, so DFA never builds a state over "$".
            return ProductionItemList.Select(productionItem => productionItem.GetRightValue()).Where(rightValue => !string.IsNullOrEmpty(rightValue) && !rightValue.Equals(Global.Ender)).Distinct().ToArray();
        }

        public ProductionItem[] GetProductionItems()
        {
            return ProductionItemList.ToArray();
        }

        private List<ProductionItem> ProductionItemList;

        /// <summary>
        /// True when this state and the given set hold the same items: every item of each is equal
        /// to some item of the other.
        /// </summary>
        public bool CompatibleStateExists(ProductionItem[] productionItems)
        {
            // Matching uses ProductionItem equality in both directions, so duplicates do not
            // matter, and two empty sets count as the same.
            foreach (ProductionItem itemExisted in GetProductionItems())
            {
                bool exists = false;
                foreach (ProductionItem item in productionItems)
                {
                    if (itemExisted.Equals(item))
                        exists = true;
                }
                if (!exists) return false;
            }
            return productionItems.All(item => ProductionItemList.Contains(item));
        }

        public void AddProductionItems(ProductionItem[] items)
        {
            ProductionItemList.AddRange(items);
        }

        public ProductionItem[] GetItemsPlusDependants(ProductionItem item)
        {
            return GetItemsPlusDependants(new[] { item });
        }

        public ProductionItem[] GetItemsPlusDependants(ProductionItem[] items)
        {
            var productionItems = new List<ProductionItem>();
            // Records the non-terminals already expanded, so each one is expanded once even when a
            // rule refers to itself, as in E -> E + T, which keeps the loop finite.
            var added = new List<string>();

            var queue = new Queue<ProductionItem>();
            foreach (ProductionItem item in items)
            {
                // The given items are wrapped in new objects, so setting CurrentState below leaves
                // the caller's items untouched.
                var productionItem = new ProductionItem(item);
                productionItems.Add(productionItem);
                queue.Enqueue(productionItem);
            }

            while (queue.Count > 0)
            {
                ProductionItem productionItem = queue.Dequeue();
                var item = productionItem.GetRightValue();
                if (item != null && productionItem.IsNonTerminal(item) && !added.Contains(item))
                {
                    added.Add(item);
                    ProductionItem[] dependPiList = GetProductionItemsByName(item);
                    foreach (ProductionItem currentItemDep in dependPiList)
                    {
                        var piDep = new ProductionItem(currentItemDep);
                        productionItems.Add(piDep);
                        queue.Enqueue(piDep);
                    }
                }
            }

            // Every resulting item is bound to this state, even when the closure is built only to
            // compare against it.
            foreach (ProductionItem pi in productionItems)
            {
                pi.CurrentState = this;
            }
            return productionItems.ToArray();
        }

        private ProductionItem[] GetProductionItemsByName(string name)
        {
            return Global.Grammars.Where(productionItem => productionItem.Name.Equals(name)).ToArray();
        }

        public override string ToString()
        {
            return GetProductionItems().Aggregate(Environment.NewLine + string.Format("State Id={0} - ", Id), (current, productionItem) => current + (Environment.NewLine + productionItem));
        }
    }
}
