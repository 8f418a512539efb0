// Stand-in for the TypefaceAnimator uGUI text effect: no glyph animation is drawn here, so Play leaves
// the text in its final look and ModifyMesh leaves the mesh as it is.
using UnityEngine.UI;

public class TypefaceAnimator : BaseMeshEffect
{
    public void Play()
    {
    }

    public override void ModifyMesh(VertexHelper vh)
    {
    }
}
