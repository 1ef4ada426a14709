// Stand-in for Unity's UnityEngine.LayerMask with a fixed layer table (engine not rebuilt; see README "Stand-ins").
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The project's layer table (Unity's built-in layers plus the ones the game names).
        static readonly string[] layers = new string[32];
        static LayerMask()
        {
            layers[0] = "Default"; layers[1] = "TransparentFX"; layers[2] = "Ignore Raycast";
            layers[4] = "Water"; layers[5] = "UI";
            layers[8] = "FieldCollider"; layers[9] = "BreakingField";
        }

        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
