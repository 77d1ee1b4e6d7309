/*
 * Holds one grammar rule as a left-hand name and a right-hand string of space-separated symbols.
 */
namespace KxParser.Parser.LR0
{
    public class Grammar
    {
        public string Name { get; set; }
        public string Rule { get; set; }

        public Grammar(string name, string rule)
        {
            Name = name;
            Rule = rule;
        }
    }
}
