/*
 * Text mesh effect that spreads characters apart horizontally by a spacing scaled to the font
 * size. ModifyMesh copies the mesh into a triangle vertex list, and ModifyVertices shifts each
 * character's six vertices right according to its position in its line. The list is then written
 * back as the new mesh. For centre and right alignment each line is also moved left by half or all
 * of its added width, so the line keeps its alignment.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    // Adjusts the spacing between characters of a Text component.
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)] // Match Text Component
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField]
        private float m_spacing;

        protected LetterSpacing()
        {}

        // spacing property
        // the number of pixels between each character
        public float spacing
        { get { return m_spacing; } set { if (m_spacing == value) return; m_spacing = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!this.IsActive())
                return;

            var text = GetComponent<Text>();

            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }
            // Character j of each line is mapped to quad glyphIdx, six stream vertices per
            // character.
            string[] lines = text.text.Split('\n');

            Vector3 pos;  
            // spacing is in hundredths of the font size; e.g. spacing 10 at size 40 gives 4 units
            // per character.
            float letterOffset = ((spacing * text.fontSize)/100);
            float alignmentFactor = 0;
            int glyphIdx = 0;

            switch( text.alignment )
            {
            case TextAnchor.LowerLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.UpperLeft:
                alignmentFactor = 0;
                break;

            case TextAnchor.LowerCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.UpperCenter:
                alignmentFactor = 0.5f;                
                break;

            case TextAnchor.LowerRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.UpperRight:
                alignmentFactor = 1f;                
                break;
            }

            // After each line one more glyph index is skipped, to step past the quad counted for
            // the newline.
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // For a centred 5-character line with offset 4, the last character moves 16 units,
                // so the whole line is moved back 8 to stay centred.
                float lineOffset = ((line.Length-1) * letterOffset) * alignmentFactor;

                for(int j = 0; j < line.Length; ++j)
                {
                    int vertIdx1 = glyphIdx * 6;
                    int vertIdx2 = glyphIdx * 6 + 1;
                    int vertIdx3 = glyphIdx * 6 + 2;

                    int vertIdx4 = glyphIdx * 6 + 3;
                    int vertIdx5 = glyphIdx * 6 + 4;
                    int vertIdx6 = glyphIdx * 6 + 5;

					// Stops as soon as the quad for this character is not in the stream.
					if (vertIdx4 > verts.Count - 1)
					{
						// the not set vertex data access error measures of a line break
						return;
					}
				
                    UIVertex char1TL = verts[vertIdx1];
                    UIVertex char1TR = verts[vertIdx2];
                    UIVertex char1BR = verts[vertIdx3];

                    UIVertex char2BR = verts[vertIdx4];
                    UIVertex char2BL = verts[vertIdx5];
                    UIVertex char2TL = verts[vertIdx6];

                    // Character j moves right by j offsets minus the line's shift; e.g. with
                    // offset 4 and shift 8, j = 0 moves -8 and j = 4 moves +8.
                    pos = Vector3.right * (letterOffset * (j) - lineOffset);

                    char1TL.position += pos;
                    char1TR.position += pos;
                    char1BR.position += pos;
                    char2BL.position += pos;
                    char2TL.position += pos;
                    char2BR.position += pos;

                    // UIVertex is a struct, so the shifted copies must be written back into the
                    // list for the change to take effect.
                    verts[vertIdx1] = char1TL;
                    verts[vertIdx2] = char1TR;
                    verts[vertIdx3] = char1BR;
                    verts[vertIdx4] = char2BR;
                    verts[vertIdx5] = char2BL;
                    verts[vertIdx6] = char2TL;

                    glyphIdx++;
                }
                // carriage return
                glyphIdx++;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            ModifyVertices(verts);

            // The mesh is rebuilt from the changed triangle list, replacing the helper's earlier
            // vertices and indices.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
