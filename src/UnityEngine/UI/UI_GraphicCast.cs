/*
 * A Graphic that clears its mesh, so it draws nothing but can still be a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class UI_GraphicCast : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			base.OnPopulateMesh(vh);
			vh.Clear();
		}
	}
}
