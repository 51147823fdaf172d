/*
 * Draws scrolling line graphs of named debug values over the screen. Callers feed values each
 * frame through TrackValue. Update then renders every graph into its own render texture with a
 * hidden orthographic camera, whose UI_GraphDrawer adds one new segment per frame, and shifts each
 * RawImage's uvRect so the texture scrolls. The textures are never fully cleared, so earlier
 * segments stay as history until the scroll position wraps round to them. LateUpdate watches the
 * viewport size and, on a change, resizes the layout and drops all textures so that Update
 * rebuilds them.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_DebugGraphs : MonoBehaviour {
	private static UI_DebugGraphs _Instance;

	/// <summary>
	/// Lazily looks up the first instance in the scene and caches it; returns null if none exists.
	/// </summary>
	public static UI_DebugGraphs Singleton {
		get {
			if ((UnityEngine.Object) UI_DebugGraphs._Instance == (UnityEngine.Object) null) {
				UI_DebugGraphs._Instance = UnityEngine.Object.FindObjectOfType<UI_DebugGraphs>();
			}
			return UI_DebugGraphs._Instance;
		}
	}

	/// <summary>
	/// Keyed by the name passed to TrackValue; each entry keeps its own texture and display image.
	/// </summary>
	private Dictionary<string, UI_DebugGraphs.GraphData> _Graphs = new Dictionary<string, UI_DebugGraphs.GraphData>();

	public int Height;

	public int Padding;

	public int PixelsPerFrame;

	public RectTransform DisplayRoot;

	public Material LineDrawZOff;

	public Material ClearMaterial;

	private UnityEngine.Camera _ViewportCamera;

	private UnityEngine.Camera _GraphCamera;

	private UI_GraphDrawer _DrawingComponent;

	/// <summary>
	/// Fraction of the texture width that one frame's segment spans; used both as the scroll step
	/// and to set the starting scroll.
	/// </summary>
	private float _UVPerFrame;

	private int _PixelWidth;

	private int _PixelHeight;

	public Vector2 Size {
		get;
		private set;
	}

	public Vector2 FrameSize {
		get;
		private set;
	}

	/// <summary>
	/// Setup with a null camera leaves this false, so Update keeps retrying with Camera.main every
	/// frame.
	/// </summary>
	public bool Configured {
		get {
			return this._ViewportCamera != (UnityEngine.Object) null;
		}
	}

	/// <summary>
	/// Graph width is the viewport width minus Padding on each side, e.g. 1920 px with Padding 20
	/// gives 1880. The camera is disabled and rendered by hand, culls every layer and never clears,
	/// so each render only adds the GL drawing from UI_GraphDrawer on top of what the target
	/// texture already holds. Centring it at half width and half height with orthographicSize
	/// Height/2 makes one world unit about one texture pixel, with the origin at the bottom-left.
	/// </summary>
	public void Setup(UnityEngine.Camera camera) {
		this._ViewportCamera = camera;
		if ((UnityEngine.Object) this._ViewportCamera == (UnityEngine.Object) null) {
			return;
		}
		this._PixelWidth = this._ViewportCamera.pixelWidth;
		this._PixelHeight = this._ViewportCamera.pixelHeight;
		int graphWidth = this._PixelWidth - this.Padding * 2;
		this.Size = new Vector2((float) graphWidth, (float) this.Height);
		this.FrameSize = new Vector2(this.Size.x + 2f, this.Size.y + 2f);
		GameObject cameraObject = new GameObject("GraphDrawingCamera");
		cameraObject.transform.parent = this.DisplayRoot;
		this._GraphCamera = cameraObject.AddComponent<UnityEngine.Camera>();
		this._DrawingComponent = cameraObject.AddComponent<UI_GraphDrawer>();
		this._DrawingComponent.GraphDrawerSystem = this;
		this._GraphCamera.enabled = false;
		this._GraphCamera.clearFlags = CameraClearFlags.Nothing;
		this._GraphCamera.cullingMask = 0;
		this._GraphCamera.targetTexture = (RenderTexture) null;
		this._GraphCamera.orthographic = true;
		this._GraphCamera.orthographicSize = (float) (this.Height / 2);
		this._GraphCamera.transform.position = new Vector3((float) (graphWidth / 2), (float) (this.Height / 2), -10f);
		// E.g. PixelsPerFrame 2 over a 1880 px graph gives about 0.00106 per frame.
		this._UVPerFrame = (float) this.PixelsPerFrame / (float) graphWidth;
	}

	/// <summary>
	/// Runs after a viewport size change. Textures are destroyed and nulled rather than resized;
	/// the next Update sees the null and calls SetupGraph, which reuses each existing RawImage.
	/// </summary>
	private void ReConfigureResolution() {
		int graphWidth = this._PixelWidth - this.Padding * 2;
		this.Size = new Vector2((float) graphWidth, (float) this.Height);
		this.FrameSize = new Vector2(this.Size.x + 2f, this.Size.y + 2f);
		this._UVPerFrame = (float) this.PixelsPerFrame / (float) graphWidth;
		this._GraphCamera.transform.position = new Vector3((float) (graphWidth / 2), (float) (this.Height / 2), -10f);
		this._GraphCamera.orthographicSize = (float) (this.Height / 2);
		foreach (var keyValuePair in this._Graphs) {
			UnityEngine.Object.Destroy(keyValuePair.Value.GraphTexture);
			keyValuePair.Value.GraphTexture = null;
		}
	}

	public void TrackValue(string name, float value, float maxValue, Color color) {
		this.TrackValue(name, value, 0f, maxValue, color);
	}

	/// <summary>
	/// Only the first call for a name stores the range and colour; later calls only replace Value,
	/// so the last call before Update in a frame wins and a value left unset is drawn flat.
	/// </summary>
	public void TrackValue(string name, float value, float minValue, float maxValue, Color color) {
		UI_DebugGraphs.GraphData graphData;
		if (this._Graphs.TryGetValue(name, out graphData)) {
			graphData.Value = value;
			return;
		}
		this._Graphs.Add(name, new UI_DebugGraphs.GraphData {
			Value = value,
			LastValue = value,
			MinValue = minValue,
			MaxValue = maxValue,
			Color = color
		});
	}

	private void Update() {
		// Nothing is drawn on the frame in which setup happens.
		if ((UnityEngine.Object) this._ViewportCamera == (UnityEngine.Object) null) {
			this.Setup(UnityEngine.Camera.main);
			return;
		}
		foreach (var keyValuePair in this._Graphs) {
			if ((UnityEngine.Object) keyValuePair.Value.GraphTexture == (UnityEngine.Object) null) {
				this.SetupGraph(keyValuePair.Key, keyValuePair.Value);
			}
			// ActiveGraph must be set before Render, since the drawer reads it in OnPostRender.
			this._DrawingComponent.ActiveGraph = keyValuePair.Value;
			this._GraphCamera.targetTexture = keyValuePair.Value.GraphTexture;
			this._GraphCamera.Render();
			// Copied after rendering so that next frame's segment starts where this one ended.
			keyValuePair.Value.LastValue = keyValuePair.Value.Value;
			keyValuePair.Value.TextureScroll += this._UVPerFrame;
			keyValuePair.Value.TextureScroll %= 1f;
			// With Repeat wrapping, a uvRect starting at the new scroll shows the segment just
			// drawn at the right edge, with older ones further left.
			keyValuePair.Value.DisplayImage.uvRect = new Rect(keyValuePair.Value.TextureScroll, 0f, 1f, 1f);
		}
	}

	private void LateUpdate() {
		if ((UnityEngine.Object) this._ViewportCamera == (UnityEngine.Object) null) {
			return;
		}
		if (this._ViewportCamera.pixelWidth != this._PixelWidth || this._ViewportCamera.pixelHeight != this._PixelHeight) {
			this._PixelWidth = this._ViewportCamera.pixelWidth;
			this._PixelHeight = this._ViewportCamera.pixelHeight;
			this.ReConfigureResolution();
		}
	}

	private void SetupGraph(string name, UI_DebugGraphs.GraphData data) {
		// Sized to FrameSize so the border lines drawn two pixels outside Size fit; Repeat lets
		// the uvRect offset wrap around.
		data.GraphTexture = new RenderTexture((int) this.FrameSize.x, (int) this.FrameSize.y, 0, RenderTextureFormat.ARGB32, 0);
		data.GraphTexture.wrapMode = TextureWrapMode.Repeat;
		if ((UnityEngine.Object) data.DisplayImage == (UnityEngine.Object) null) {
			GameObject displayRootGO = new GameObject("Graph " + name);
			RectTransform displayRootRT = displayRootGO.AddComponent<RectTransform>();
			data.DisplayImage = displayRootGO.AddComponent<RawImage>();
			data.DisplayImage.raycastTarget = false;
		}
		data.DisplayImage.texture = data.GraphTexture;
		data.DisplayImage.rectTransform.parent = this.DisplayRoot;
		data.DisplayImage.rectTransform.sizeDelta = new Vector2((float) ((int) this.FrameSize.x), (float) ((int) this.FrameSize.y));
		// Every graph is anchored at bottom centre and raised by Padding, so all graphs occupy the
		// same spot on screen.
		data.DisplayImage.rectTransform.anchorMin = new Vector2(0.5f, 0f);
		data.DisplayImage.rectTransform.anchorMax = new Vector2(0.5f, 0f);
		data.DisplayImage.rectTransform.pivot = new Vector2(0.5f, 0f);
		data.DisplayImage.rectTransform.anchoredPosition = (Vector2) new Vector3(0f, (float) this.Padding);
		// Starts one step short of 1, so after the first frame's increment and modulo the scroll
		// is back at 0.
		data.TextureScroll = 1f - this._UVPerFrame;
	}

	public class GraphData {
		public float Value;

		public float LastValue;

		public float MinValue;

		public float MaxValue;

		public Color Color;

		public float TextureScroll;

		public RenderTexture GraphTexture;

		public RawImage DisplayImage;
	}
}
