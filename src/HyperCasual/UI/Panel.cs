using UnityEngine.UI;

namespace HyperCasual.UI
{
    /// <summary>
    /// Draws nothing: the mesh is emptied and dirty flags are never raised, so no rebuild is
    /// requested.
    /// </summary>
    public class Panel : Graphic
    {
	    public override void SetMaterialDirty()
	    {
		    //Dirty를 설정하지 않도록 하여 렌더링하지 않도록 합니다.
		    // do not set dirty not to render this object.
	    }

	    public override void SetVerticesDirty()
	    {
		    //Dirty를 설정하지 않도록 하여 렌더링하지 않도록 합니다.
		    // do not set dirty not to render this object.
	    }

	    protected override void OnPopulateMesh(VertexHelper vh)
	    {
		    vh.Clear();
	    }
    }
}
