// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Text, Image, RawImage, VertexHelper) and Canvas, CanvasGroup, CanvasScaler (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    /// <summary>Fades and locks a UI subtree: Selectable.IsInteractable honours interactable up the hierarchy.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Mesh data a Graphic fills in OnPopulateMesh (none is built here).</summary>
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        // Marked for the next canvas rebuild (there is no renderer here to do one).
        protected bool verticesDirty, materialDirty;
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() => verticesDirty = true;
        public virtual void SetMaterialDirty() => materialDirty = true;

        /// <summary>Mesh building: there is no renderer here to ask for a mesh, so none is built.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        Sprite m_Sprite;
        float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        public Type type;
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        public Texture texture { get => m_Texture; set { m_Texture = value; SetMaterialDirty(); } }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
