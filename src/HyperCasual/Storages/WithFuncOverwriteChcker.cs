/*
 * OverwriteChecker that hands the decision to the supplied function, called with the stored value
 * first and the passed value second.
 */
using System;
namespace HyperCasual.Storages
{
    public class WithFuncOverwriteChcker<T>: OverwriteChecker<T>
    {
        private Func<T, T, bool> func;

        public WithFuncOverwriteChcker(Func<T, T, bool> func)
        {
            this.func = func;
        }

        public bool NeedOverwrite(T onStorage, T passed)
        {
            return func.Invoke(onStorage, passed);
        }
    }
}
