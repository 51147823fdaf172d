/*
 * A block that, once its placement finishes, fetches the TextWriterObject on the same object and
 * initializes it with this block.
 */
using UnityEngine;
using Steamworks;

public class SignWriter : Block
{
    private TextWriterObject textWriter;
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();
        if(this.ObjectIndex != base.ObjectIndex)
        {
            return;
        }
        this.textWriter = base.GetComponent<TextWriterObject>();
        this.textWriter.Initialize(this);
    }
}
