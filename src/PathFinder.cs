/*
 * Holds a graph of 3D node positions with symmetric, undirected edges and finds routes through it
 * with A*. The constructor accepts connections, costs or both. When only one is given the other is
 * derived: a cost of -1 marks a missing edge, and derived costs are straight-line node distances.
 * FindPathAStar stores its result, which GetPathBuiltCopy hands out as a fresh array and ShowPath
 * draws, while ShowGraph draws the edges. Each search replaces the previous result, with null when
 * no path exists.
 */
using UnityEngine;


public class PathFinder
{
    /// <summary>
    /// mRawCosts[i][j] is the edge cost or -1 for no edge; mHeuristicCosts caches straight-line
    /// distances to the current target, -1 until computed.
    /// </summary>
    Vector3[] mNodes;
    bool[][] mConnections;
    float[][] mRawCosts;
    float[] mHeuristicCosts;
    int mStartIndex;
    int mTargetIndex;
    /// <summary>
    /// Node indexes from start to target inclusive, or null before a search or when none was found.
    /// </summary>
    int[] mPathBuilt;

    /// <summary>
    /// When both arrays are given they are used as they are; with null graphNodes neither is kept.
    /// </summary>
    public PathFinder(Vector3[] graphNodes, bool[][] connections = null, float[][] costs = null)
    {
        mNodes = null;
        mConnections = null;
        mRawCosts = null;
        mHeuristicCosts = null;
        mStartIndex = -1;
        mTargetIndex = -1;
        mPathBuilt = null;

        mNodes = graphNodes;

        if(mNodes != null)
        {
            mConnections = connections;
            mRawCosts = costs;

            if(mConnections != null && mRawCosts == null)
            {
                DeriveCostsFromConnections();
            }

            if(mRawCosts != null && mConnections == null)
            {
                DeriveConnectionsFromCosts();
            }
        }
    }


    /// <summary>
    /// Builds an n by n cost matrix from the connection flags, filling every cell with -1 first.
    /// Only the upper triangle is read: a connected pair gets the distance between its nodes, and
    /// each lower cell copies its mirror, which is already final because rows are processed in
    /// ascending order. The passed-in connection arrays are changed in place, with the diagonal
    /// cleared and the lower triangle overwritten.
    /// </summary>
    void DeriveCostsFromConnections()
    {
        Vector3 originNode = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 nodeJ = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 delta = new Vector3(0.0f, 0.0f, 0.0f);
        int numGraphNodes = 0;
        float [] zeroTemp = null;

        if(mNodes != null && mConnections != null && mRawCosts == null)
        {
            numGraphNodes = mNodes.Length;
            mRawCosts = new float [numGraphNodes][];

            for(int i = 0; i < numGraphNodes; i++)
            {
                zeroTemp = new float [numGraphNodes];

                for(int k = 0; k < numGraphNodes; k++)
                {
                    zeroTemp[k] = -1.0f;
                }

                mRawCosts[i] = zeroTemp;
            }
            

            for(int i = 0; i < numGraphNodes; i++)
            {
                for(int j = 0; j < numGraphNodes; j++)
                {
                    if(mConnections.Length > i && mConnections[i] != null)
                    {
                        originNode = mNodes[i];

                        if(mConnections[i].Length > j)
                        {
                            if(j == i)
                            {
                                mConnections[i][j] = false;
                                mRawCosts[i][j] = -1.0f;    // already set above.
                            }
                            else if(j > i)
                            {
                                if(mConnections[i][j])
                                {
                                    nodeJ = mNodes[j];
                                    delta = nodeJ - originNode;
                                    mRawCosts[i][j] = Vector3.Magnitude(delta);
                                }
                                else
                                {
                                    mRawCosts[i][j] = -1.0f;
                                }
                            }
                            else if(j < i)
                            {
                                mConnections[i][j] = mConnections[j][i];
                                mRawCosts[i][j] = mRawCosts[j][i];
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Builds connection flags from the costs, treating any upper-triangle cost of zero or less as
    /// no edge. The caller's cost arrays are changed in place: the diagonal is set to -1 and the
    /// lower triangle is copied from the upper one.
    /// </summary>
    void DeriveConnectionsFromCosts()
    {
        int numGraphNodes = 0;
        bool [] falseTemp = null;

        if(mNodes != null && mRawCosts != null && mConnections == null)
        {
            numGraphNodes = mNodes.Length;
            mConnections = new bool [numGraphNodes][];

            for(int i = 0; i < numGraphNodes; i++)
            {
                falseTemp = new bool [numGraphNodes];

                for(int k = 0; k < numGraphNodes; k++)
                {
                    falseTemp[k] = false;
                }

                mConnections[i] = falseTemp;
            }


            for(int i = 0; i < numGraphNodes; i++)
            {
                for(int j = 0; j < numGraphNodes; j++)
                {
                    if(    mRawCosts.Length > i  &&  mRawCosts[i] != null  && mRawCosts[i].Length > j    )
                    {
                        if(j == i)
                        {
                            mRawCosts[i][j] = -1.0f;
                            mConnections[i][j] = false;
                        }

                        if(j > i)
                        {
                            if(mRawCosts[i][j] <= 0.0f)
                            {
                                mConnections[i][j] = false;
                            }
                            else
                            {
                                mConnections[i][j] = true;
                            }
                        }

                        if(j < i)
                        {
                            mRawCosts[i][j] = mRawCosts[j][i];
                            mConnections[i][j] = mConnections[j][i];
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Searches from startIndex to targetIndex and leaves mPathBuilt null when inputs are invalid,
    /// when start equals target, or when the target cannot be reached. costSoFar holds the best
    /// known cost per node and comingFrom its predecessor, both -1 until reached; discoveredNodes
    /// marks nodes already expanded.
    /// </summary>
    public void FindPathAStar(int startIndex, int targetIndex)
    {
        float[] costSoFar = null;
        float[] nodeCosts = null;
        float backtrackCost = 0.0f;
        float nodeTotalCost = 0.0f;
        float cheapestNodeCost = 0.0f;
        bool[] discoveredNodes = null;
        int[] comingFrom = null;
        int[] tempPathReverse = null;
        int numGraphNodes = 0;
        int currentNodeIndex = -1;
        int neighborCount = 0;
        int continuingNodeIndex = -1;
        int cheapestFrontierIndex = -1;
        int backtrackIndex = -1;
        int pathLength = 0;

        

        mPathBuilt = null;
        mHeuristicCosts = null;
        mStartIndex = -1;
        mTargetIndex = -1;

        
        if(mNodes == null || mRawCosts == null)
        {
            return;
        }
        
        numGraphNodes = mNodes.Length;

        if(mRawCosts.Length < numGraphNodes)
        {
            return;
        }

        if(startIndex < 0 || targetIndex < 0)
        {
            return;
        }

        if(startIndex >= numGraphNodes || targetIndex >= numGraphNodes)
        {
            return;
        }

        if(startIndex == targetIndex)
        {
            return;
        }


        
        mStartIndex = startIndex;
        mTargetIndex = targetIndex;



        nodeCosts = null;
        cheapestNodeCost = 0.0f;
        discoveredNodes = new bool [numGraphNodes];
        comingFrom = new int [numGraphNodes];
        costSoFar = new float [numGraphNodes];
        mHeuristicCosts = new float [numGraphNodes];

        for(int i = 0; i < numGraphNodes; i++)
        {
            comingFrom[i] = -1;
            costSoFar[i] = -1.0f;
            mHeuristicCosts[i] = -1.0f;
            discoveredNodes[i] = false;
        }
        

        costSoFar[mStartIndex] = 0.0f;
        currentNodeIndex = mStartIndex;
        

        while(currentNodeIndex != -1)
        {
            nodeCosts = mRawCosts[currentNodeIndex];

            if(nodeCosts != null)
            {
                neighborCount = nodeCosts.Length;

                // Relaxes each edge from the expanded node to nodes not yet expanded, keeping the
                // cheaper total and recording where it came from.
                for(int i = 0; i < neighborCount; i++)
                {
                    if(!discoveredNodes[i] && nodeCosts[i] >= 0.0f)
                    {
                        if(costSoFar[currentNodeIndex] == -1.0f)
                        {
                            costSoFar[currentNodeIndex] = 0.0f;
                        }

                        backtrackCost = costSoFar[currentNodeIndex] + nodeCosts[i];

                        if(backtrackCost < costSoFar[i] || costSoFar[i] == -1.0f)
                        {
                            costSoFar[i] = backtrackCost;
                            comingFrom[i] = currentNodeIndex;
                        }
                    }
                }
            }

            discoveredNodes[currentNodeIndex] = true;
            cheapestNodeCost = -1.0f;
            continuingNodeIndex = -1;

            // The next node is the unexpanded, reached node with the smallest cost so far plus
            // straight-line distance to the target, found by scanning all nodes, so each step is
            // linear in node count. If none is left, continuingNodeIndex stays -1 and the outer
            // loop ends with no path.
            for(int i = 0; i < discoveredNodes.Length; i++)
            {
                if(!discoveredNodes[i] && costSoFar[i] > 0.0f)
                {
                    if(mHeuristicCosts[i] == -1.0f)
                    {
                        mHeuristicCosts[i] = CalculateHeuristicCost(i);
                    }

                    nodeTotalCost = costSoFar[i] + mHeuristicCosts[i];

                    if(continuingNodeIndex == -1 || nodeTotalCost < cheapestNodeCost)
                    {
                        cheapestNodeCost = nodeTotalCost;
                        continuingNodeIndex = i;
                    }
                }
            }
            

            // The search stops when the target becomes the cheapest frontier node. With costs
            // derived from node distances the straight-line estimate never overestimates, so the
            // path found is then a shortest one.
            if(continuingNodeIndex == mTargetIndex)
            {
                // Walks predecessors back to the start, filling tempPathReverse from its end, then
                // copies the filled tail in order. Example: with start 0, comingFrom[3] = 1 and
                // comingFrom[1] = 0 give the tail 0, 1, 3 and mPathBuilt [0, 1, 3].
                tempPathReverse = new int [numGraphNodes];
                tempPathReverse[numGraphNodes - 1] = continuingNodeIndex;
                pathLength = 1;
                cheapestFrontierIndex = continuingNodeIndex;

                while(cheapestFrontierIndex != mStartIndex)
                {
                    cheapestFrontierIndex = comingFrom[cheapestFrontierIndex];
                    pathLength++;
                    tempPathReverse[numGraphNodes - pathLength] = cheapestFrontierIndex;
                }
                
                mPathBuilt = new int [pathLength];

                for(int i = 0; i < pathLength; i++)
                {
                    mPathBuilt[i] = tempPathReverse[numGraphNodes - pathLength + i];
                }
                
                break;
            }

            currentNodeIndex = continuingNodeIndex;
        }
    }


    /// <summary>
    /// Returns the straight-line distance from the node to the search target, or -1 when there are
    /// no nodes or no active search.
    /// </summary>
    float CalculateHeuristicCost(int nodeIndex)
    {
        Vector3 nodeVec = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 targetVec = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 delta = new Vector3(0.0f, 0.0f, 0.0f);

        if(mNodes == null)
        {
            return -1.0f;
        }

        if(mTargetIndex == -1)
        {
            return -1.0f;
        }


        nodeVec = mNodes[nodeIndex];
        targetVec = mNodes[mTargetIndex];
        delta = targetVec - nodeVec;

        return Vector3.Magnitude(delta);
    }


    /// <summary>
    /// Draws every edge once, from the lower to the higher index, shifted by displacement; rows
    /// whose length differs from the node count are skipped. Debug.DrawLine without a duration
    /// lasts one frame, so this must be called every frame to stay visible.
    /// </summary>
    public void ShowGraph(Vector3 displacement = new Vector3())
    {
        bool[] eachNodeConns = null;
        Vector3 eachNodeVec = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 eachConnected = new Vector3(0.0f, 0.0f, 0.0f);

        if(mNodes == null || mConnections == null)
        {
            return;
        }

        if(mConnections.Length != mNodes.Length)
        {
            Debug.Log("Debug : PathFinder : different lengths. " + mNodes.Length + " != " + mConnections.Length);
            return;
        }


        for(int i = 0; i < mNodes.Length; i++)
        {
            eachNodeVec = mNodes[i];
            eachNodeVec += displacement;

            eachNodeConns = mConnections[i];

            if(eachNodeConns != null && eachNodeConns.Length == mNodes.Length)
            {
                for(int j = i + 1; j < eachNodeConns.Length; j++)
                {
                    if(eachNodeConns[j])
                    {
                        eachConnected = mNodes[j];
                        eachConnected += displacement;
                        Debug.DrawLine(eachNodeVec, eachConnected, Color.cyan);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Draws the last built path as joined red segments, each end shifted by displacement plus 0.1
    /// on every axis, so the path lies apart from graph lines drawn with the same displacement.
    /// </summary>
    public void ShowPath(Vector3 displacement = new Vector3())
    {
        Vector3 giverSocketVec = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 takerSocketVec = new Vector3(0.0f, 0.0f, 0.0f);

        if(mNodes == null || mPathBuilt == null)
        {
            return;
        }


        giverSocketVec = mNodes[mPathBuilt[0]];
        giverSocketVec += displacement;
        giverSocketVec.x += 1e-1f;
        giverSocketVec.y += 1e-1f;
        giverSocketVec.z += 1e-1f;


        for(int i = 1; i < mPathBuilt.Length; i++)
        {
            takerSocketVec = mNodes[mPathBuilt[i]];
            takerSocketVec += displacement;
            takerSocketVec.x += 1e-1f;
            takerSocketVec.y += 1e-1f;
            takerSocketVec.z += 1e-1f;
            
            Debug.DrawLine(giverSocketVec, takerSocketVec, Color.red);

            giverSocketVec = takerSocketVec;
        }
    }


    /// <summary>
    /// Returns a new array on each call, so changes made by the caller do not reach the stored
    /// path; null when no path was built.
    /// </summary>
    public int[] GetPathBuiltCopy()
    {
        int[] copyOut = null;

        if(mPathBuilt != null)
        {
            copyOut = new int[mPathBuilt.Length];

            for(int i = 0; i < mPathBuilt.Length; i++)
            {
                copyOut[i] = mPathBuilt[i];
            }
        }

        return(copyOut);
    }
}
