/*
 * UI mesh effect that recolours each vertex of a graphic along a vertical or horizontal gradient.
 * It first scans a copy of the vertex stream for the extent along the chosen axis. It then sets
 * each vertex's colour by lerping from EndColor at the low edge to StartColor at the high edge,
 * shifted by Offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextGradient")]
public class TextGradient : BaseMeshEffect
{
    [SerializeField]
	public Type GradientType;
    [SerializeField]
    [Range(-1.5f, 1.5f)]
    public float Offset;

    [SerializeField]
    private Color32 StartColor = Color.white;
    [SerializeField]
    private Color32 EndColor = Color.black;

	public enum Type
	{
		Vertical,
		Horizontal
	}

	public override void ModifyMesh(VertexHelper helper)
	{
	    if (!IsActive() || helper.currentVertCount == 0)
	    {
	        return;
	    }

	    var vertices = new List<UIVertex>();
	    helper.GetUIVertexStream(vertices);

	    var count = vertices.Count;
		switch(GradientType)
		{
		case Type.Vertical:
			
		    // Both bounds start at the first vertex and the loop covers the rest. Since bottomY
		    // never exceeds topY, a value above the top cannot also be below the bottom, so the
		    // else-if still finds both extremes.
		    float bottomY = vertices[0].position.y;
		    float topY = vertices[0].position.y;
		    float y = 0f;

		    for (int i = count - 1; i >= 1; --i)
		    {
		        y = vertices[i].position.y;

		        if (y > topY)
		        {
		            topY = y;
		        }
		        else if (y < bottomY)
		        {
		            bottomY = y;
		        }
		    }

		    // Reciprocal of the height, so multiplying by it maps the bottom to 0 and the top to
		    // 1.
		    float uiElementHeight = 1f / (topY - bottomY);

		    var vertex = new UIVertex();
		    for (int i = 0; i < helper.currentVertCount; i++)
		    {
		        helper.PopulateUIVertex(ref vertex, i);
		        // Color32.Lerp clamps t to 0..1. With Offset 0.5, the lower half stays EndColor
		        // and the top gets halfway; a vertex 3/4 of the way up gets t = 0.25.
		        vertex.color = Color32.Lerp(EndColor, StartColor, ((vertex.position.y - bottomY) * uiElementHeight) - Offset);
		        helper.SetUIVertex(vertex, i);
		    }
		    break;
		case Type.Horizontal:
			
		    float leftX = vertices[0].position.x;
		    float rightX = vertices[0].position.x;
		    float X = 0f;
			
		    for (int i = count - 1; i >= 1; --i)
		    {
		        X = vertices[i].position.x;
			
		        if (X > rightX)
		        {
		            rightX = X;
		        }
		        else if (X < leftX)
		        {
		            leftX = X;
		        }
		    }
			
		    float uiElementWidth = 1f / (rightX - leftX);
			
		    var vertex2 = new UIVertex();
		    for (int i = 0; i < helper.currentVertCount; i++)
		    {
		        helper.PopulateUIVertex(ref vertex2, i);
		        // Same mapping along x: the left edge gets t = -Offset and the right edge gets t =
		        // 1 - Offset.
		        vertex2.color = Color32.Lerp(EndColor, StartColor, ((vertex2.position.x - leftX) * uiElementWidth) - Offset);
		        helper.SetUIVertex(vertex2, i);
		    }
		    break;
		}
	}
}
