/*
 * Each frame, moves this object to the target's world position plus an offset, optionally keeping
 * its own height, and copies the target's rotation when enabled. Position writes go through an
 * overridable method so subclasses can change how the move is applied.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour 
{ 	
	[SerializeField] private Transform target;
	[SerializeField] private bool followRotation;
	
	[SerializeField] private Vector3 offsetFromTarget = Vector3.zero;
	[SerializeField] private bool followPosition = true;
	[SerializeField] private bool followPositionY = true;
	
    // Update is called once per frame
    private void Update()
    {
        if(target == null)
        {
        	return;
        }
        
        if(followPosition)
        {        
            Vector3 pos = target.position;
            if(!followPositionY)
            {
                pos.y = transform.position.y;
            }
            
            Vector3 newPos = pos + offsetFromTarget;
        	// Skips the call when already in place, so overrides of SetPosition run only on real
        	// moves.
        	if(transform.position != newPos)
        	{
        		SetPosition(newPos);
        	}
        }
        
        if(followRotation && transform.rotation != target.rotation)
        {
            transform.rotation = target.rotation;
        }
    }
    
    /// <summary>
    /// Receives the final world position with the offset already added.
    /// </summary>
    protected virtual void SetPosition(Vector3 position)
    {        
		transform.position = position;
	}
}
