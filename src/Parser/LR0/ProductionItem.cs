/*
 * Represents an LR(0) item: a production's name and right-hand symbols plus ConsumeLevel, the
 * number of symbols already read. Items are built from Grammar rules by splitting on single
 * spaces. Consume advances an item by copying it one step further. Equality compares name, symbols
 * and read position, and ignores state links and OverItem. Several members read the shared Global
 * grammars, terminals, non-terminals, starter and ender, so Global must be filled before they are
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KxParser.Parser.LR0
{
    public class ProductionItem
    {
        public string Name { get; set; }

        public List<string> Values = new List<string>();

        /// <summary>
        /// Ranges from 0 to Values.Count, and a value equal to Values.Count means the item is fully
        /// read.
        /// </summary>
        public int ConsumeLevel { get; set; }

        public State CurrentState { get; set; }

        public State NextState { get; set; }

        /// <summary>
        /// Both constructors set this to Global.Ender, and IsEnder compares it against
        /// Global.Ender.
        /// </summary>
        public string OverItem { get; set; }

        /// <summary>
        /// <para>Returns whether this item equals the first grammar</para>
        /// <para>that carries the name of the starter grammar.</para>
        /// </summary>
        public bool IsStarter
        {
            get
            {
                // Global.Grammars entries are built with ConsumeLevel 0, and Equals compares read
                // position, so only an unread item of that rule matches.
                var starterGrammar = (from grammar in Global.Grammars
                                      where grammar.Name.Equals(Global.Starter)
                                      select grammar).FirstOrDefault();

                return this.Equals(starterGrammar);

            }
        }

        public bool IsEnder
        {
            get
            {
                // Needs a rule named Global.Starter; without one, starterGrammar is null and the
                // count check below throws. The item's name is never compared, only its symbols.
                var starterGrammar = (from grammar in Global.Grammars
                                      where grammar.Name.Equals(Global.Starter)
                                      select grammar).FirstOrDefault();

                if (Values.Count != starterGrammar.Values.Count)
                    return false;


                for (int i = 0; i < Values.Count; i++)
                {
                    if (!starterGrammar.Values[i].Equals(Values[i]))
                        return false;
                }

                // A fully read starter item is not the ender: with two symbols, the item qualifies
                // at ConsumeLevel 0 or 1 but not at 2.
                if (ConsumeLevel == Values.Count)
                    return false;

                return OverItem.Equals(Global.Ender);

            }
        }

        private bool IsConsumeLevelOnEnd()
        {
            return ConsumeLevel == Values.Count;
        }

        /// <summary>
        /// Index of the grammar whose name and symbols equal this item's, or -1; only a fully read
        /// item can match, so this names the rule to reduce by.
        /// </summary>
        public int ContainsRule
        {
            get
            {
                bool equalCountOfValues, equalItemsInValues;

                for (int i = 0; i < Global.Grammars.Length; i++)
                {
                    equalCountOfValues = true;
                    equalItemsInValues = true;

                    // A partly read item fails for every rule, so the loop falls through to -1.
                    if (!this.IsConsumeLevelOnEnd())
                        equalCountOfValues = false;

                    // Rules with another name or another symbol count are skipped, which also
                    // keeps j within the rule's list below.
                    if (this.Values.Count != Global.Grammars[i].Values.Count || !Name.Equals(Global.Grammars[i].Name))
                        equalCountOfValues = false;

                    if (!equalCountOfValues)
                        continue;

                    for (int j = 0; j < Values.Count; j++)
                        if (Values[j] != Global.Grammars[i].Values[j])
                            equalItemsInValues = false;


                    // The first matching index wins, so duplicate rules resolve to the earlier
                    // one.
                    if (equalItemsInValues)
                        return i;
                }

                return -1;
            }
        }

        public ProductionItem(Grammar grammar)
        {
            Name = grammar.Name;
            // Splitting on single spaces means "a  b" with two spaces yields an empty symbol
            // between a and b.
            var values = grammar.Rule.Split(' ');
            Values.AddRange(values);

            ConsumeLevel = 0;

            NextState = null;

            OverItem = Global.Ender;
        }

        /// <summary>
        /// Copies the name, symbols and read position; NextState and OverItem are reset rather than
        /// copied, and CurrentState is left unset.
        /// </summary>
        public ProductionItem(ProductionItem productionItem)
        {
            Name = productionItem.Name;
            Values.AddRange(productionItem.Values);
            ConsumeLevel = productionItem.ConsumeLevel;

            NextState = null;

            OverItem = Global.Ender;
        }

        public override string ToString()
        {
            var demarkatorSet = false;

            var strResult = Name + Global.Equalator;

            for (int i = 0; i < Values.Count; i++)
            {
                // Puts the marker before the symbol at the read position, e.g. "A -> x @ y" when
                // ConsumeLevel is 1.
                if (i == ConsumeLevel)
                {
                    strResult += " " + Global.Demarkator;
                    demarkatorSet = true;
                }

                strResult += " " + Values[i];
            }

            if (!demarkatorSet)
            {
                //If demarkator is not set, then it's last.
                strResult += " " + Global.Demarkator;
            }

            // OverItem goes in brackets, followed by the next state's Id or -1 when no state is
            // linked, e.g. "[x]->3 Starter".
            strResult += string.Format(" [{1}]->{0} {2}{3}",
                NextState != null ? NextState.Id : -1, OverItem,
                IsStarter ? "Starter" : string.Empty,
                IsEnder ? "Ender" : string.Empty);

            return strResult;
        }

        public string GetRightValue()
        {
            // Symbols a b at ConsumeLevel 1 give b, and at ConsumeLevel 2 they give null.
            return Values.Count > ConsumeLevel ? Values[ConsumeLevel] : null;
        }

        /// <summary>
        /// Looks value up in Global.NonTerminals and uses none of this item's fields.
        /// </summary>
        public bool IsNonTerminal(string value)
        {
            var result = (from nonTerminal in Global.NonTerminals where nonTerminal.Equals(value) select nonTerminal).FirstOrDefault();

            return result != null;
        }

        public bool CanConsume(string value)
        {
            var rightValue = GetRightValue();
            return rightValue != null && rightValue.Equals(value);
        }

        /// <summary>
        /// Returns null unless value is the next symbol; otherwise it returns a new item one step
        /// further and leaves this one unchanged, e.g. "A -&gt; @ a b" consuming a gives "A -&gt; a
        /// @ b".
        /// </summary>
        public ProductionItem Consume(string value)
        {
            if (!CanConsume(value))
                return null;


            var newProductionItem = new ProductionItem(this);
            newProductionItem.ConsumeLevel += 1;
            newProductionItem.NextState = null;

            return newProductionItem;
        }

        public override bool Equals(object obj)
        {
            // Accepts ProductionItem and any subclass; state links and OverItem play no part in
            // equality.
            if (obj == null || !typeof(ProductionItem).IsAssignableFrom(obj.GetType()))
                return false;

            var pi2 = (ProductionItem)obj;

            if (!Name.Equals(pi2.Name))
                return false;

            if (!ConsumeLevel.Equals(pi2.ConsumeLevel))
                return false;

            if (Values.Count != pi2.Values.Count)
                return false;

            return !Values.Where((t, i) => !t.Equals(pi2.Values[i])).Any();
        }

        public int GetTerminalsCount()
        {
            // Counts occurrences, so a terminal appearing twice in the rule counts twice.
            return Values.Count(value => Global.Terminals.Contains(value));
        }
    }
}
