/*
 * Scans every transform under the target that has a Renderer and logs material slots that are
 * empty or have GPU instancing off, with the object as log context. Particle systems and
 * TextMeshPro objects are skipped unless their include flags are set. Findings are only logged:
 * success never changes, so DoCheck returns true.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Fixer_Component_GPUInstancing : Fixer_Component_ABS
{
    public bool includeParticleSystems;
    public bool includeTextMeshPro;
    public override bool DoCheck(Transform target)
    {

        bool success = true;

        var treeInstances = new List<Transform>();

        target.GetComponentsInChildrenRecursively<Transform>(ref treeInstances);

        foreach (var instance in treeInstances)
        {
            Renderer r = instance.GetComponent<Renderer>();
            if (r != null)
            {
                if(includeParticleSystems == false)
                {
                    if(instance.GetComponent<ParticleSystem>() != null)
                    {
                        continue;
                    }
                }

                if (includeTextMeshPro == false)
                    if (instance.GetComponent<TMPro.TextMeshPro>() != null)
                        continue;

                
                // sharedMaterials reads the assigned assets without creating per-renderer
                // instances the way materials would.
                var sm = r.sharedMaterials;

                for (int i = 0; i < sm.Length; i++)
                {
                    if(sm[i] == null) //if there is an empty slot in the material. also bad for some reason
                    {
                        Debug.Log(r.transform.name + " contains a NULL material", instance.gameObject);
                        // continue only moves on to the next slot, so every bad slot on a renderer
                        // gets its own log line.
                        continue;

                    }

                    if (!sm[i].enableInstancing) //bad for optimization
                    {
                        Debug.Log(r.transform.name + " contains non instanced materials", instance.gameObject);
                        continue;
                    }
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
