/*
 * Tints a renderer's materials to show whether placement is valid or invalid, and can put back the
 * materials it had before. Slots that use the block paint shader keep their material and get only
 * an emission color instead.
 */
using UnityEngine;

public struct MaterialRendConnection {
	public Renderer renderer;
	public Material[] originalMaterials;
	private MaterialPropertyBlock matPropBlock;

	public void SetMaterial(Material mat) {
		GameManager gameManager = GameManager.Singleton;
		// sharedMaterials returns a copy of the array, so the edited array is assigned back at the
		// end.
		Material[] rendererMaterials = renderer.sharedMaterials;

		for(int i = 0; i < rendererMaterials.Length; i++) {
			Material rendererMat = rendererMaterials[i];

			if(rendererMat == null) {
				continue;
			}

			if(gameManager != null && rendererMat.shader == gameManager.blockPaintShader) {
				if(matPropBlock == null) {
					matPropBlock = new MaterialPropertyBlock();
				}

				renderer.GetPropertyBlock(matPropBlock, i);
				// Any material other than the green ghost material gives the red emission, so this
				// check has only two outcomes.
				matPropBlock.SetColor("_BuildingEmission", mat == gameManager.ghostMaterialGreen ? gameManager.shaderGreen : gameManager.shaderRed);
				renderer.SetPropertyBlock(matPropBlock, i);
			} else {
				rendererMaterials[i] = mat;
			}
		}

		renderer.sharedMaterials = rendererMaterials;
	}

	public void RestoreMaterials() {
		Material[] arr = renderer.sharedMaterials;

		for(int i = 0; i < arr.Length; i++) {
			// originalMaterials must have at least as many entries as the renderer has slots;
			// otherwise this indexing goes out of range.
			arr[i] = this.originalMaterials[i];
		}

		renderer.sharedMaterials = arr;
	}
}
