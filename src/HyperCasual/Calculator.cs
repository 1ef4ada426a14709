/*
 * Compares two values with one of six operations and gives each operation its operator sign;
 * Calculate and ToMarkString switch over the same six members, so a member added to the enum needs
 * a case in both.
 */
using System;

namespace HyperCasual
{
    public static class Calculator
    {
        public enum CompareOperation
        {
            Equal,
            NotEqual,
            Greater,
            Less,
            GreaterThanOrEqualTo,
            LessThanOrEqualTo,
        }

        /// <summary>
        /// Reads as "a op b", e.g. Calculate(3, Less, 5) is true.
        /// </summary>
        public static bool Calculate<T>(T a, CompareOperation op, T b) where T : IComparable<T>
        {
            // Only the sign of CompareTo is used, since an implementation may return any negative
            // or positive number, not just -1 and 1.
            int c = a.CompareTo(b);
            switch (op)
            {
                case CompareOperation.Equal:
                    return c == 0;
                case CompareOperation.NotEqual:
                    return c != 0;
                case CompareOperation.Greater:
                    return c > 0;
                case CompareOperation.Less:
                    return c < 0;
                case CompareOperation.GreaterThanOrEqualTo:
                    return c >= 0;
                case CompareOperation.LessThanOrEqualTo:
                    return c <= 0;
            }
            // Reached only for a value cast into the enum outside its six names, e.g.
            // (CompareOperation)6.
            throw new ArgumentOutOfRangeException(nameof(op));
        }

        public static string ToMarkString(CompareOperation op)
        {
            switch (op)
            {
                case CompareOperation.Equal:
                    return "==";
                case CompareOperation.NotEqual:
                    return "!=";
                case CompareOperation.Greater:
                    return ">";
                case CompareOperation.Less:
                    return "<";
                case CompareOperation.GreaterThanOrEqualTo:
                    return ">=";
                case CompareOperation.LessThanOrEqualTo:
                    return "<=";
            }
            // Unlike Calculate, an unnamed value does not throw here; ToString then gives its
            // number, e.g. "6".
            return op.ToString();
        }
    }
}
