/*
 * UI Graphic that builds an empty mesh and ignores dirty marks, drawing nothing.
 */
using UnityEngine.UI;

public class NonRenderedGraphic : Graphic
{
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }
    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
