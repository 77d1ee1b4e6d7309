/*
 * Describes one parser table cell as an action kind plus an integer argument, prints the cell in a
 * compact form and compares cells by value.
 */
using System;

namespace KxParser.Parser.LR0
{
    class TableAction
    {
        /// <summary>
        /// Shift, Reduce and Goto print Data as their argument, while Accept and Error print
        /// without it.
        /// </summary>
        public enum EAction { Shift, Reduce, Goto, Accept, Error };

        private EAction _Action;

        public EAction Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        private int _Data;

        public int Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        public override string ToString()
        {
            switch (Action)
            {
                case EAction.Accept:
                    return "acc";

                // Shift with Data 4 prints s_4, and reduce and goto follow the same pattern with
                // r_ and g_.
                case EAction.Shift:
                    return @"s_" + Data;

                case EAction.Reduce:
                    return @"r_" + Data;

                case EAction.Goto:
                    return @"g_" + Data;

                case EAction.Error:
                    return "err";

                // Only reached for values outside the five named members, such as an integer cast
                // to EAction.
                default:
                    return Global.EmptyCell;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !typeof(TableAction).IsAssignableFrom(obj.GetType()))
                return false;

            return (Action == ((TableAction)obj).Action) && (Data == ((TableAction)obj).Data);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal cells get equal hash
            // codes.
            return HashCode.Combine(Action, Data);
        }
    }
}
