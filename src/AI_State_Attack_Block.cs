/*
 * Picks one placed block for an AI to attack. It takes the candidates from GetAttackableBlocks,
 * keeps only blocks whose item index is in a fixed set, and skips any block closer than 5 units on
 * the ground plane. Of the rest it returns the nearest one. Subclasses override
 * GetAttackableBlocks to narrow the candidates, and they share the damage, timing and progress
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_State_Attack_Block : AI_State
{
    [SerializeField]
    protected int attackBlockDamage = 5;

    protected float attackRate = 0.4f;

    protected bool bitingBlock = false;

    protected Animator animator;

    protected float attackProgress = 0;

    protected virtual Block FindBlockToAttack()
    {
        //Find the closest block
        float closestBlockDistance = float.MaxValue;
        Block closestBlock = null;

        List<Block> blocks = GetAttackableBlocks();
        for (int i = 0; i < blocks.Count; i++)
        {
            Block block = blocks[i];
            if (block == null)
            {
                continue;
            }

            // Only blocks whose item index is one of the listed values can be chosen; every other
            // block is skipped.
            int uniqueIndex = block.buildableItem.UniqueIndex;
            if (uniqueIndex != 2 && uniqueIndex != 8 && uniqueIndex != 189 && uniqueIndex != 382 && uniqueIndex != 383 && uniqueIndex != 387)
            {
                continue;
            }

            Vector3 closestBlockPos = block.transform.position;
            // Setting the block's height to this object's height makes the distance purely
            // horizontal.
            closestBlockPos.y = transform.position.y;

            float dist = Vector3.Distance(closestBlockPos, transform.position);
            // Blocks nearer than 5 units are skipped, so blocks at 3 and 7 units yield the one at
            // 7.
            if (dist < 5)
            {
                continue;
            }
            if (dist < closestBlockDistance || closestBlock == null)
            {
                closestBlockDistance = dist;
                closestBlock = block;
            }
        }

        // Reinforcement is checked only on the nearest candidate, so a reinforced nearest block
        // gives null even if a farther candidate is unreinforced.
        if (closestBlock == null || closestBlock.Reinforced)
        {
            return null;
        }

        return closestBlock;
    }

    protected virtual List<Block> GetAttackableBlocks()
    {
        return BlockCreator.GetPlacedBlocks();
    }
}
