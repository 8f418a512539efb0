// Stand-in for Unity's UnityEngine.UI mesh effects (engine absent): BaseMeshEffect, VertexHelper and
// UIVertex. No text mesh is built here, so ModifyMesh is only called by whoever builds a VertexHelper.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	/// <summary>A list of vertices and the triangles (index triples) over them.</summary>
	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public int currentVertCount { get { return vertices.Count; } }

		public void Clear() { vertices.Clear(); indices.Clear(); }

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }

		public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }

		/// <summary>One vertex per triangle corner.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices) stream.Add(vertices[i]);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (UIVertex v in verts)
			{
				indices.Add(vertices.Count);
				vertices.Add(v);
			}
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		Graphic m_Graphic;

		protected BaseMeshEffect() { }

		protected Graphic graphic
		{
			get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; }
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
