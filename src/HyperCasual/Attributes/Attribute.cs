/*
 * Declares inspector property attributes: a marker Disable, a Label carrying display text, and Max
 * and Min carrying a float bound that defaults to 0 when no value is given.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Disable : PropertyAttribute { }
    public class Label : PropertyAttribute
    {
        public string label;
        public Label(string label)
        {
            this.label = label;
        }
    }
    public class Max : PropertyAttribute
    {
        public float max;
        public Max()
        {
            this.max = 0;
        }
        public Max(float max)
        {
            this.max = max;
        }
    }
    public class Min : PropertyAttribute
    {
        public float min;
        public Min()
        {
            this.min = 0;
        }
        public Min(float min)
        {
            this.min = min;
        }
    }

}
