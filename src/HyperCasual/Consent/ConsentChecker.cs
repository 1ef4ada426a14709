/*
 * Base class whose virtual defaults describe no consent flow: no indicator, always decided, Init
 * and Reset do nothing, and both getters return "abstract".
 */
using System;

namespace HyperCasual.Consent
{
    public class ConsentChecker
    {
        public virtual bool ShouldShowIndicator() { return false; }
        public virtual bool IsDecided() { return true; }
        public virtual void Init(Action<bool> finished) { }
        public virtual void Reset() { }

        public virtual string GetSensitivity() { return "abstract"; }
        public virtual string GetConsent() { return "abstract"; }
    }
}
