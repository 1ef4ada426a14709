/*
 * Builds yes/no conditions that are evaluated fresh on every IsSatisfied call. They cover
 * constants, random chance, caller-supplied delegates, and play counts and elapsed time read from
 * UserDataManager or Unity's clock. All, Any and Not combinators nest them. ConditionFactory
 * offers shorthand constructors and gives each comparison the default operator
 * Calculator.CompareOperation.LessThanOrEqualTo. Count and interval conditions pass the live
 * value, the operator and the stored threshold to Calculator.Calculate, and ToString renders the
 * tree in brackets for logging.
 */
using HyperCasual.Attributes;
using HyperCasual.Runner;
using HyperCasual.User;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HyperCasual.Conditions
{
    public class AllCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        /// <summary>
        /// Null entries are dropped, so All(a, null) behaves like All(a). With no conditions left,
        /// IsSatisfied is true, because Enumerable.All is true on an empty sequence.
        /// </summary>
        public AllCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }
        public override bool IsSatisfied()
        {
            // Stops at the first unsatisfied member, so later members, including probability
            // rolls, are not evaluated on that call.
            return conditions.All(c => c.IsSatisfied());
        }

        /// <summary>
        /// Renders members recursively. For example, All(Probability(0.5), Not(Satisfied())) prints
        /// [AllCondition([ProbabilityCondition0.5],[NotConditionHyperCasual.Conditions.SatisfiedCondition])],
        /// because members without their own ToString show their full type name.
        /// </summary>
        public override string ToString()
        {
            var cs = new List<string>();
            foreach (var c in conditions)
            {
                cs.Add(c.ToString());
            }
            return $"[{nameof(AllCondition)}({string.Join(",", cs.ToArray())})]";
        }
    }
    public class AnyCondition : Condition
    {
        private List<Condition> conditions = new List<Condition>();

        /// <summary>
        /// Nulls are dropped as in AllCondition; an AnyCondition with no members is never
        /// satisfied.
        /// </summary>
        public AnyCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }
        public override bool IsSatisfied()
        {
            // Stops at the first satisfied member, so later members are not evaluated on that
            // call.
            return conditions.Any(c => c.IsSatisfied());
        }
        public override string ToString()
        {
            var cs = new List<string>();
            foreach (var c in conditions)
            {
                cs.Add(c.ToString());
            }
            return $"[{nameof(AnyCondition)}({string.Join(",", cs.ToArray())})]";
        }
    }
    public abstract class Condition
    {
        public abstract bool IsSatisfied();
    }

    public static class ConditionFactory
    {

        public static Condition Satisfied()
        {
            return new SatisfiedCondition();
        }
        public static Condition NonSatisfied()
        {
            return new NonSatisfiedCondition();
        }

        public static Condition All(params Condition[] conditions)
        {
            return new AllCondition(conditions);
        }
        public static Condition Any(params Condition[] conditions)
        {
            return new AnyCondition(conditions);
        }
        /// <summary>
        /// An extension method, so c.Not() and ConditionFactory.Not(c) both wrap c; a null c gives
        /// a condition that is never satisfied.
        /// </summary>
        public static Condition Not(this Condition condition)
        {
            return new NotCondition(condition);
        }
        /// <summary>
        /// Rates outside 0..1 are clamped, so 1.5 behaves as 1 (always true) and -1 as 0 (never
        /// true).
        /// </summary>
        public static Condition Probability(float rate)
        {
            return new ProbabilityCondition(rate);
        }

        /// <summary>
        /// Passes the user's total game count as the left operand and count as the right one, so
        /// PlayCountFromInstall(3) compares total games against 3.
        /// </summary>
        public static Condition PlayCountFromInstall(int count, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new PlayCountFromInstallCondition(count, compare);
        }

        public static Condition IntervalFromInstall(UnityTimeSpan span, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromInstallCondition(span, compare);
        }
        /// <summary>
        /// The float overloads turn seconds into a span through
        /// UnityTimeSpan.CreateFromTotalSeconds and otherwise match the span overloads;
        /// IntervalFromOpen(60f) compares against 60 seconds.
        /// </summary>
        public static Condition IntervalFromInstall(float seconds, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromInstallCondition(UnityTimeSpan.CreateFromTotalSeconds(seconds), compare);
        }

        public static Condition PlayCountFromOpen(int count, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new PlayCountFromOpenCondition(count, compare);
        }

        public static Condition IntervalFromOpen(UnityTimeSpan span, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromOpenCondition(span, compare);
        }
        public static Condition IntervalFromOpen(float seconds, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(seconds), compare);
        }

        public static Condition Wrapped(Func<bool> e)
        {
            return new WrappedCondition(e);
        }

    }

    /// <summary>
    /// Holds the threshold and operator for both play-count conditions. ToString prints the same
    /// CountCondition label for either subclass: "[CountCondition", then the mark from
    /// Calculator.ToMarkString, then the count, then "]".
    /// </summary>
    public abstract class CountCondition : Condition
    {
        protected int count;
        protected Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo;

        public CountCondition(int count, Calculator.CompareOperation compare)
        {
            this.count = count;
            this.compare = compare;
        }

        public override string ToString()
        {
            var marker = Calculator.ToMarkString(compare);
            return $"[{nameof(CountCondition)}{marker}{count}]";
        }
    }
    public abstract class IntervalCondition : Condition
    {
        /// <summary>
        /// The zero default is overwritten by the only constructor.
        /// </summary>
        protected UnityTimeSpan span = UnityTimeSpan.CreateFromTotalSeconds(0);
        protected Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo;
        public IntervalCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
        {
            this.span = span;
            this.compare = compare;
        }
        public override string ToString()
        {
            var marker = Calculator.ToMarkString(compare);
            return $"[{nameof(IntervalCondition)}{marker}{span}]";
        }
    }
    public class IntervalFromInstallCondition : IntervalCondition
    {
        public IntervalFromInstallCondition(UnityTimeSpan span, Calculator.CompareOperation compare) : base(span, compare)
        {
        }

        /// <summary>
        /// Compares TimeSpan values: the time since install reported by UserDataManager against the
        /// stored span.
        /// </summary>
        public override bool IsSatisfied()
        {
            return Calculator.Calculate(UserDataManager.Instance.GetTimeSpanFromInstall(), compare, span.ToTimeSpan());
        }
    }
    public class IntervalFromOpenCondition : IntervalCondition
    {
        public IntervalFromOpenCondition(UnityTimeSpan span, Calculator.CompareOperation compare) : base(span, compare)
        {
        }

        /// <summary>
        /// Uses Time.time, the scaled seconds since the app started. The interval is therefore
        /// measured from launch in this process, and it slows or stops with Time.timeScale.
        /// </summary>
        public override bool IsSatisfied()
        {
            return Calculator.Calculate(Time.time, compare, span.ToTotalSeconds());
        }
    }
    public class NonSatisfiedCondition : Condition
    {
        public override bool IsSatisfied()
        {
            return false;
        }
    }
    public class NotCondition : Condition
    {
        private Condition condition;

        public NotCondition(Condition condition)
        {
            // A null inner condition is replaced by SatisfiedCondition, so the negation is never
            // satisfied instead of failing at evaluation.
            if (condition == null)
            {
                condition = new SatisfiedCondition();
            }
            this.condition = condition;
        }

        public override bool IsSatisfied()
        {
            return !condition.IsSatisfied();
        }
        public override string ToString()
        {
            return $"[{nameof(NotCondition)}{condition.ToString()}]";
        }
    }
    public class PlayCountFromInstallCondition : CountCondition
    {
        public PlayCountFromInstallCondition(int count, Calculator.CompareOperation compare) : base(count, compare)
        {
        }

        public override bool IsSatisfied()
        {
            // Reads UserDataManager.GetTotalGames; PlayCountFromOpenCondition differs only in
            // reading GetCurrentGames.
            return Calculator.Calculate(UserDataManager.Instance.GetTotalGames(), compare, count);
        }
    }
    public class PlayCountFromOpenCondition : CountCondition
    {
        public PlayCountFromOpenCondition(int count, Calculator.CompareOperation compare) : base(count, compare)
        {
        }

        public override bool IsSatisfied()
        {
            return Calculator.Calculate(UserDataManager.Instance.GetCurrentGames(), compare, count);
        }
    }
    public class ProbabilityCondition : Condition
    {
        protected float rate;

        public ProbabilityCondition(float rate)
        {
            this.rate = Mathf.Clamp01(rate);
        }

        public override bool IsSatisfied()
        {
            // Unity's Random.value can return exactly 0, so without this check a zero rate would
            // still pass on that roll.
            if (rate == 0f)
            {
                return false;
            }
            // Each call makes a new roll: rate 0.25 passes about one call in four, and rate 1
            // always passes because Random.value never exceeds 1.
            return UnityEngine.Random.value <= rate;
        }
        public override string ToString()
        {
            return $"[{nameof(ProbabilityCondition)}{rate}]";
        }
    }
    public class SatisfiedCondition : Condition
    {
        public override bool IsSatisfied()
        {
            return true;
        }
    }
    public class WrappedCondition : Condition
    {
        private Func<bool> func;

        public WrappedCondition(Func<bool> func)
        {
            this.func = func;
        }
        /// <summary>
        /// Calls the delegate on every evaluation, so the result can change between calls.
        /// </summary>
        public override bool IsSatisfied()
        {
            return func();
        }
    }
}
