/*
 * Groups connected pipes and tracks which of them are sockets. Adding a pipe sets its
 * back-reference to the group and, for a new socket, raises OnAddSocket, which TankTracker uses to
 * extend its socket lists. Removing or disbanding clears back-references, and DestroyGroup removes
 * each pipe's block over the network before PipeGroupManager drops the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PipeGroup
{
    private List<Pipe> pipes;
    public List<PipeSocket> pipeSockets;

    /// <summary>
    /// Raised after a socket enters pipeSockets.
    /// </summary>
    public Action<PipeSocket> OnAddSocket;

    /// <summary>
    /// Returns true for any non-null pipe, even one already in the group, and false only for null;
    /// both lists are created lazily on first use.
    /// </summary>
    public bool AddPipe(Pipe pipeToAdd)
    {
        if (pipes == null)
            pipes = new List<Pipe>();

        if (pipeToAdd != null)
        {
            pipeToAdd.pipeGroup = this;
            if (!pipes.Contains(pipeToAdd))
            {
                pipes.Add(pipeToAdd);
                TryAddPipeSocket(pipeToAdd);
            }
            return true;
        }

        return false;
    }

    public void AddPipes(List<Pipe> pipesToAdd)
    {
        if (!pipesToAdd.ContainsItems())
            return;

        for (int i = 0; i < pipesToAdd.Count; i++)
        {
            AddPipe(pipesToAdd[i]);
        }
    }

    public bool RemovePipe(Pipe pipeToRemove)
    {
        bool removed = false;
        if (pipes.ContainsItems())
        {
            pipeToRemove.pipeGroup = null;
            removed = pipes.Remove(pipeToRemove);
        }

        // A socket pipe is also dropped from the socket list, whether or not it was in pipes.
        if (pipeSockets.ContainsItems() && pipeToRemove is PipeSocket)
        {
            pipeSockets.Remove(pipeToRemove as PipeSocket);
        }

        return removed;
    }

    public void DisbandGroup()
    {
        for (int i = 0; i < pipes.Count; i++)
        {
            pipes[i].pipeGroup = null;
        }

        pipes.Clear();

        if (pipeSockets != null)
        {
            pipeSockets.Clear();
        }
    }

    /// <summary>
    /// Returns the live list; GetPipesCopy gives a separate list that later changes to the group
    /// don't affect.
    /// </summary>
    public List<Pipe> GetPipes()
    {
        return pipes;
    }

    public List<Pipe> GetPipesCopy()
    {
        Pipe[] destinationArray = new Pipe[pipes.Count];
        pipes.CopyTo(destinationArray);
        return destinationArray.ToList();
    }

    public bool ContainsPipe(Pipe pipe)
    {
        return pipes.ContainsItems() && pipes.Contains(pipe);
    }

    /// <summary>
    /// A group counts as stable when at least one pipe's block is stable; an empty group is not
    /// stable.
    /// </summary>
    public bool IsStable()
    {
        for (int i = 0; i < pipes.Count; i++)
        {
            if (pipes[i].block_Pipe.IsPipeStable())
            {
                return true;
            }
        }

        return false;
    }

    public void DestroyGroup()
    {
        for (int i = 0; i < pipes.Count; i++)
        {
            Pipe pipe = pipes[i];

            // Each pipe is flagged and untracked by position before its block is removed, and the
            // group itself is removed after the loop.
            pipe.isAboutToBeDestroyed = true;
            PipeGroupManager.UntrackPipe(pipe.snappedBuildingPosition);
            BlockCreator.RemoveBlockNetwork(pipe.block_Pipe, null, true);
        }

        PipeGroupManager.RemovePipeGroup(this);
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no sockets or none of the requested
    /// type.
    /// </summary>
    public List<T> GetSocketsFromType<T>(PipeSocketType pipeType) where T : PipeSocket
    {
        List<T> returnList = null;

        if (pipeSockets == null)
            return null;

        foreach (var item in pipeSockets)
        {
            if (item == null)
                continue;

            if (item.socketType == pipeType)
            {
                T convertedSocket = (T)item;

                if (convertedSocket != null)
                {
                    if (returnList == null)
                        returnList = new List<T>();

                    returnList.AddUniqueOnly(convertedSocket);
                }
            }
        }

        return returnList;
    }

    private void TryAddPipeSocket(Pipe pipeToAdd)
    {
        if (pipeSockets == null)
            pipeSockets = new List<PipeSocket>();

        PipeSocket pipeSocket = pipeToAdd as PipeSocket;
        if (pipeSocket != null)
        {
            pipeSockets.AddUniqueOnly(pipeSocket);
            OnAddSocket?.Invoke(pipeSocket);
        }
    }

    private void TryRemovePipeSocket(Pipe pipeToAdd)
    {
        if (pipeSockets == null)
            return;

        PipeSocket pipeSocket = pipeToAdd as PipeSocket;

        if (pipeSocket != null)
        {
            pipeSockets.Remove(pipeSocket);
        }
    }
}
