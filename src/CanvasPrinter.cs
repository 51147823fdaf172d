using UnityEngine;

/*
 * Renders a UI canvas once into a texture and puts it on a material (the recipe cards of the
 * cooking pot show a printed canvas instead of a live one).
 */
public static class CanvasPrinter
{
	public static void RenderCanvasToMaterial(Canvas canvas, Material material)
	{
		RectTransform rect = canvas.GetComponent<RectTransform>();
		int width = Mathf.Max(1, Mathf.RoundToInt(rect.rect.width));
		int height = Mathf.Max(1, Mathf.RoundToInt(rect.rect.height));
		RenderTexture texture = new RenderTexture(width, height, 24);

		GameObject cameraObject = new GameObject("CanvasPrinterCamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.targetTexture = texture;

		RenderMode renderMode = canvas.renderMode;
		Camera worldCamera = canvas.worldCamera;
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = camera;
		camera.Render();
		canvas.renderMode = renderMode;
		canvas.worldCamera = worldCamera;

		material.mainTexture = texture;
		camera.targetTexture = null;
		Object.Destroy(cameraObject);
	}
}
