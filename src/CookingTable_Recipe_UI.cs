/*
 * Fills a recipe card with the recipe's type label, result name, cost list and result icon, and
 * picks the paper material from the recipe's buff flag. It can then render the UI canvas into a
 * copy of the display renderer's material and put that copy on the renderer. Rendered copies are
 * cached per result item in a static dictionary, so each result item is rendered at most once and
 * every card showing it reuses the same material. ShowRecipe runs from Start when
 * showRecipeInStart is set, and callers may also invoke it directly; a null recipe leaves the card
 * unchanged.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CookingTable_Recipe_UI : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance for the lifetime of the type, so two cards with the same result
    /// item end up with one material instance.
    /// </summary>
    private static Dictionary<Item_Base, Material> generatedMaterials = new Dictionary<Item_Base, Material>();
    [SerializeField]
    private bool showRecipeInStart;
    [SerializeField]
    private SO_CookingTable_Recipe recipe;
    [SerializeField]
    private CostCollection costCollection;
    [SerializeField]
    private TextMeshProUGUI recipeTypeLabel;
    [SerializeField]
    private TextMeshProUGUI recipeLabel;
    [SerializeField]
    private Image recipeImage;
    [SerializeField]
    private MeshRenderer paperRenderer;
    [SerializeField]
    private Material normalMaterial;
    [SerializeField]
    private Material buffMaterial;

    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Renderer renderedTexture;
    [SerializeField]
    private Material[] materialsAllowedToRender;
    private Material uiMaterialInstance;
    private Material sourceMaterial;

    public SO_CookingTable_Recipe Recipe { get => recipe; }

    private void Start()
    {
        if (showRecipeInStart)
        {
            ShowRecipe(recipe);
        }
    }

    public void ShowRecipe(SO_CookingTable_Recipe recipe)
    {

        if (recipe != null)
        {
            recipeTypeLabel.text = recipe.GetRecipeTypeLabel();
            recipeLabel.text = recipe.Result.settings_Inventory.DisplayName;
            costCollection.ShowCost(recipe.RecipeCost);
            recipeImage.sprite = recipe.Result.settings_Inventory.Sprite;
            if (paperRenderer != null)
            {
                if (normalMaterial == null)
                {
                    Debug.Log("Recipe has a paperRenderer assigned but normalMaterial is null");
                }
                if (buffMaterial == null)
                {
                    Debug.Log("Recipe has a paperRenderer assigned but buffMaterial is null");
                }
                paperRenderer.sharedMaterial = recipe.IsBuff ? buffMaterial : normalMaterial;
            }

            bool canRenderToCanvas = false;

            // The current shared material is taken as the template only when it is not the copy
            // this card applied earlier; on a repeat call the renderer already holds that copy,
            // which is not in the allow-list, so the earlier template is kept.
            if (renderedTexture != null && renderedTexture.sharedMaterial != uiMaterialInstance)
            {
                sourceMaterial = renderedTexture.sharedMaterial;
            }

            // Canvas rendering happens only when the template is one of materialsAllowedToRender;
            // an empty array turns it off.
            for (int i = 0; i < materialsAllowedToRender.Length; i++)
            {
                if (renderedTexture != null && materialsAllowedToRender[i] == sourceMaterial)
                {
                    canRenderToCanvas = true;
                    break;
                }
            }

            if (canRenderToCanvas && canvas != null && renderedTexture != null)
            {
                // On a cache hit nothing is rendered and the cached copy is applied; the canvas is
                // switched on only for the render call.
                if (!generatedMaterials.TryGetValue(recipe.Result, out uiMaterialInstance))
                {
                    uiMaterialInstance = Instantiate(sourceMaterial);
                    canvas.gameObject.SetActive(true);
                    CanvasPrinter.RenderCanvasToMaterial(canvas, uiMaterialInstance);
                    generatedMaterials.Add(recipe.Result, uiMaterialInstance);
                }
                // Hidden in both the cached and freshly rendered cases, so the live canvas never
                // shows next to its rendered copy.
                canvas.gameObject.SetActive(false);
                renderedTexture.material = uiMaterialInstance;
            }
        }
    }
}
