/*
 * Does the drawing for UI_DebugGraphs: sitting on its hidden graph camera, it runs after each
 * manual Render and draws into that camera's target texture for the graph currently set in
 * ActiveGraph.
 */
using UnityEngine;

public class UI_GraphDrawer : MonoBehaviour {
	public UI_DebugGraphs GraphDrawerSystem;

	public UI_DebugGraphs.GraphData ActiveGraph;

	private void OnPostRender() {
		this.GraphDrawerSystem.ClearMaterial.SetPass(0);
		// Converts the scroll fraction to a pixel column; the band PixelsPerFrame+2 wide from
		// there is reset to transparent with ClearMaterial, wiping old data before the new segment
		// is drawn over it.
		float scrollX = this.ActiveGraph.TextureScroll * this.GraphDrawerSystem.Size.x;
		GL.Begin(7);
		GL.Color(new Color(0f, 0f, 0f, 0f));
		GL.Vertex3(scrollX, 0f, 0f);
		GL.Vertex3(scrollX, this.GraphDrawerSystem.FrameSize.y, 0f);
		GL.Vertex3(scrollX + (float) this.GraphDrawerSystem.PixelsPerFrame + 2f, this.GraphDrawerSystem.FrameSize.y, 0f);
		GL.Vertex3(scrollX + (float) this.GraphDrawerSystem.PixelsPerFrame + 2f, 0f, 0f);
		GL.End();
		this.GraphDrawerSystem.LineDrawZOff.SetPass(0);
		GL.Begin(1);
		// InverseLerp clamps to 0..1, so values outside MinValue..MaxValue are pinned to the
		// bottom or top edge.
		float lastY = Mathf.InverseLerp(this.ActiveGraph.MinValue, this.ActiveGraph.MaxValue, this.ActiveGraph.LastValue) * this.GraphDrawerSystem.Size.y;
		float currentY = Mathf.InverseLerp(this.ActiveGraph.MinValue, this.ActiveGraph.MaxValue, this.ActiveGraph.Value) * this.GraphDrawerSystem.Size.y;
		GL.Color(this.ActiveGraph.Color);
		GL.Vertex3(scrollX, lastY + 1f, 0f);
		GL.Vertex3(scrollX + (float) this.GraphDrawerSystem.PixelsPerFrame, currentY + 1f, 0f);
		GL.End();
		// Two white horizontal lines, along the top and the bottom, framing the graph.
		GL.Begin(1);
		GL.Color(new Color(1f, 1f, 1f, 1f));
		GL.Vertex3(this.GraphDrawerSystem.Size.x + 2f, this.GraphDrawerSystem.Size.y + 2f, 0f);
		GL.Vertex3(0f, this.GraphDrawerSystem.Size.y + 2f, 0f);
		GL.Vertex3(this.GraphDrawerSystem.Size.x + 2f, 0f, 0f);
		GL.Vertex3(0f, 0f, 0f);
		GL.End();
	}
}
