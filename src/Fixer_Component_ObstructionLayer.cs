/*
 * Checks that objects under the target sit on a layer in obstructionMask. Objects tagged Tree,
 * particle systems and ragdoll parts are skipped. Objects without a Renderer are also skipped when
 * they are interactables, redirects, pickups or water volumes, or when they have no Collider.
 * Every remaining object must be on the mask, and each failing name is logged once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Fixer_Component_ObstructionLayer : Fixer_Component_ABS
{
    public LayerMask obstructionMask;
    public override bool DoCheck(Transform target)
    {

        bool success = true;

        var transforms = new List<Transform>();

        target.GetComponentsInChildrenRecursively<Transform>(ref transforms);

        var alreadyPassedIn = new List<string>();

        foreach (var t in transforms)
        {

            // Plant_Palm.Complete gives grown palm colliders this tag, so grown trees are exempt.
            if (t.tag == "Tree")
                continue;


            //Not a renderer. and doesn't have an interactable
            Renderer r = t.GetComponent<Renderer>();

            //does not have a particle system. particle system layers don't matter
            ParticleSystem p = t.GetComponent<ParticleSystem>();

            if (p != null)
            {
                continue;
            }

            RagdollPart ragdollPart = t.GetComponent<RagdollPart>();
            if (ragdollPart != null)
            {
                continue;
            }


            // Objects with a Renderer always go on to the layer test; the exemptions below apply
            // only to objects without one.
            if (r == null)
            {
                RaycastInteractable interact = t.GetComponent<RaycastInteractable>();
                if (interact != null)
                {
                    continue;
                }

                //Continue if raycast interactable redirect
                RaycastInteractable_Redirect redirect = t.GetComponent<RaycastInteractable_Redirect>();
                if (redirect)
                    continue;

                ///Don't do loosebits
                Pickup pickup = t.GetComponent<Pickup>();
                if (pickup)
                {
                    continue;
                }

                //Don't do water volumes
                UltimateWater.WaterVolumeSubtract waterVolume = t.GetComponent<UltimateWater.WaterVolumeSubtract>();
                if (waterVolume)
                    continue;

                ///
                /// Each object without a renderer has to have a collider
                var c = t.GetComponent<Collider>();
                if (c == null)
                    continue;
            }

            ///
            /// Get the layer of each transform set, and see if it is on the obstructionlayer, if not: false
            /// 
            var layerHit = 1 << t.gameObject.layer;

            if((layerHit & obstructionMask) == 0)
            {
                // Later objects with an already logged name are not logged again; success is
                // already false from the first one.
                if (alreadyPassedIn.Contains(t.name))
                { }
                else
                {
                    Debug.Log(t.name + " is not on obstructionlayer", t.gameObject);
                    alreadyPassedIn.Add(t.name);
                    success = false;
                }


            }
        }

        return success;
    }
    
    public override bool DoFix(Transform target)
    {
        return true;
    }
}
