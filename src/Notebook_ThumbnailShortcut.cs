/*
 * Flips the parent notebook to the target page over the network when the thumbnail is pressed,
 * unless a note is enhanced.
 */
using UnityEngine;

public class Notebook_ThumbnailShortcut : MonoBehaviour
{
	public NoteBookPage targetPage;

	private NoteBookUI notebookUI;

	private void Awake()
	{
		notebookUI = GetComponentInParent<NoteBookUI>();
	}

	public void OnThumbnailButtonPress()
	{
		if (!NoteBookNote_Enhancer.IsEnhacedOnNote)
		{
			notebookUI.FlipToPageNetwork(targetPage.pageIndex);
		}
	}
}
