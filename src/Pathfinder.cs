using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Nodes are ordered by total estimated cost, so sorting a list puts the cheapest node first. A
/// null node sorts before any node.
/// </summary>
public class Node : IComparable<Node>
{
	public Vector2 coordinate;
	public List<Node> connectedNodes;
	/// <summary>
	/// Despite the name, this is the cost accumulated from the search origin, and GetPath starts
	/// that origin at the end point.
	/// </summary>
	public float distToTargetNode;
	public float heuristicDist;
	public Node previousNode;	 //used for A*
	
	public Node(int x, int y)
	{
		coordinate = new Vector2(x,y);
		connectedNodes = new List<Node>();
		distToTargetNode = 0;
		heuristicDist = 0;
		previousNode = null;
	}
	
	public Node(Vector2 coord)
	{
		coordinate = coord;
		connectedNodes = new List<Node>();
		distToTargetNode = 0;
		heuristicDist=0;
		previousNode = null;
	}

	// (used for A*) to represent F(x) = g(x) + h(x);
	public float GetTotalDist()
	{
		return distToTargetNode + heuristicDist;
	}
	
	public int CompareTo(Node otherNode)
	{
		if(otherNode == null)
			return 1;
		
		return GetTotalDist().CompareTo(otherNode.GetTotalDist());
	}
}

public class Pathfinder : MonoBehaviour
{
	public class PathObject
	{
		public List<Vector2> pathVecList;
		public float totalDistance;
		
		public PathObject(List<Vector2> vecList, float distance)
		{
			pathVecList = vecList;
			totalDistance = distance;
		}	
	}

	public static float minDistanceStartPoint = 4.5f;
	public static float heuristicModifier = 2.5f;
	public static int maxScalingValue = 2;
	public static float maxDistBetweenNodes = 8.5f;
	public static bool nodeMapGenerated = false;

	/// <summary>
	/// Static state is shared by every Pathfinder, and GetPath is not reentrant because its working
	/// sets and temporaries are static.
	/// </summary>
	public static Dictionary<Vector2,Node> nodeMap = new Dictionary<Vector2,Node>();
	public static Dictionary<Vector2,Node> connectedNodeMap = new Dictionary<Vector2, Node>();
	static List<Node> openSet = new List<Node>();
	static List<Node> closedSet = new List<Node>();
	static List<Vector2> currentPath = new List<Vector2>();
	static bool pathFound = false;
	
	static float currentDist;
	static float minDist;
	static Vector2 intPosition;
	static Vector2 closestVector;
	static Node closestNode;
	static float startToCurrentDist;
	static Node tempNode;
	static float pathDist;

	public static IEnumerator GenerateNodeMap(TileGrid tileGrid)
	{	
		nodeMapGenerated = false;
		//base unit
		float spacing = 1f;
		
		//used to preset any for-loops that use this to iterate a specific amount of times.
		int loopCount = 1;
		
		Vector2 addedNodeCoord = Vector2.zero;
		nodeMap.Clear();
		// Row and column 0 are skipped. Tile (y, x) becomes the node centre (x+0.5, -(y+0.5)); for
		// example, tile (2, 3) becomes (3.5, -2.5).
		for(int y = 1; y < tileGrid.RowCount; y++)
		{
			for(int x = 1; x < tileGrid.ColCount; x++)
			{
				if(tileGrid[y,x] != null)
				if(tileGrid[y,x].terrain == Tile.TerrainType.Floor && !tileGrid[y,x].obstacle)
				{
					addedNodeCoord.x = x + .5f;
					addedNodeCoord.y = -(y + .5f);
					
					//a dictionary is used instead of a multi-dimensional array due to the
					//number of null spaces a multi-dimensional array would inherently have to
					//contain.
					if(!nodeMap.ContainsKey(addedNodeCoord))
						nodeMap.Add(addedNodeCoord, new Node(addedNodeCoord));
				}
			}
		}

		Vector2 checkNodeCoord = Vector2.zero;
		//list containing nodes with confirmed line of sights to be removed.
		List<Node> removalList = new List<Node>();
		foreach(KeyValuePair<Vector2,Node> node in nodeMap)
		{
			//link nodes on far cardinal sides
			checkNodeCoord = node.Key;
			checkNodeCoord.y = checkNodeCoord.y + spacing;
			
			bool above = false;
			bool below = false;
			bool left = false;
			bool right = false;
			
			// Diagonal links below are only added when both adjacent cardinal neighbours exist, so
			// paths never cut across a missing corner.
			if(nodeMap.ContainsKey(checkNodeCoord))
			{
				above = true;
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);
			}
			
			checkNodeCoord.y = checkNodeCoord.y - (spacing*2f);
			if(nodeMap.ContainsKey(checkNodeCoord))
			{
				below = true;
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);
			}
			
			checkNodeCoord.y = checkNodeCoord.y+spacing;
			checkNodeCoord.x = checkNodeCoord.x-spacing;
			
			if(nodeMap.ContainsKey(checkNodeCoord))
			{
				left = true;
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);
			}
			
			
			checkNodeCoord.x = checkNodeCoord.x + (spacing*2f);
			if(nodeMap.ContainsKey(checkNodeCoord))
			{				
				right = true;
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);
			}
			
			//link nodes on far corners.			
			checkNodeCoord = node.Key;
			
			checkNodeCoord.x = checkNodeCoord.x - spacing;
			checkNodeCoord.y = checkNodeCoord.y + spacing;
			if(above && left && nodeMap.ContainsKey(checkNodeCoord))
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);

			checkNodeCoord.x = checkNodeCoord.x + (spacing*2f);
			if(above && right && nodeMap.ContainsKey(checkNodeCoord))
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);

			checkNodeCoord.y = checkNodeCoord.y - (spacing*2f);
			if(below && right && nodeMap.ContainsKey(checkNodeCoord))
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);

			checkNodeCoord.x = checkNodeCoord.x - (spacing*2f);
			if(below && left && nodeMap.ContainsKey(checkNodeCoord))	
				node.Value.connectedNodes.Add(nodeMap[checkNodeCoord]);
		}
		
		//Adding a limit on how far walls should be expected to have an effect on other nodes.
		//This has to be applied since it's not being checked over an actively bounded distance
		//like pixel checking is.
		foreach(KeyValuePair<Vector2,Node> node in nodeMap)
		{
			foreach(Node con_node in node.Value.connectedNodes)
			{
				if(!Entity.HasLineOfSight(node.Key, con_node.coordinate, 
					20f, ChaosCollisions.layerAllWallAndObst, false))
				{
					// Links are cut from both sides. The node's own side is cut after the loop,
					// because its list cannot change while it is being iterated.
					con_node.connectedNodes.Remove(node.Value);
					removalList.Add(con_node);
				}
			}

			foreach(Node node_removal in removalList)
				node.Value.connectedNodes.Remove(node_removal);
			removalList.Clear ();
		}
		
		//reduce node list density
		//200% is the theoretical node removal limit.
		//This is done to make a node removal limiter (to encourage generation
		//over several frames) algorithmically easier to implement.
		bool flagForContinue;
		// Runs for i = 2, then i = 1. Each pass looks at a (2i+1) by (2i+1) block of nodes, for
		// example 5x5 when i is 2.
		for(int i = maxScalingValue; i > 0; i--)
		{
			foreach(KeyValuePair<Vector2, Node> node in nodeMap)
			{
				//Cancels to the next node iteration if this node is listed for removal
				if(removalList.Contains(node.Value))
					continue;
				
				flagForContinue = false;
				
				//checks for no nodes in grid as well as checking for existing connections
				//between surrounding node.
				for(int a = -i; a < i+1; a++)
				{
					checkNodeCoord.x = node.Key.x + a;
					for(int b = -i; b < i+1; b++)
					{
						checkNodeCoord.y = node.Key.y + b;
						if(!nodeMap.ContainsKey(checkNodeCoord))
						{
							flagForContinue = true;
							continue;
						}
					}
				}
				//Immediately breakout if any surrounding node is missing.
				if(flagForContinue)
					continue;
				
				for(int a = -i; a < i+1; a++)
				{
					checkNodeCoord.x = node.Key.x + a;
					for(int b = -i; b < i+1; b++)
					{
						checkNodeCoord.y = node.Key.y + b;
						if(checkNodeCoord == node.Key)
							continue;
						
						//checks for lack of lines of sight.
						foreach(Node connectedNode in nodeMap[checkNodeCoord].connectedNodes)
						{
							if(!Entity.HasLineOfSight(connectedNode.coordinate, node.Key, 
							   Pathfinder.maxDistBetweenNodes, ChaosCollisions.layerAll, false))
							{
								flagForContinue = true;
								continue;	
							}
						}

						//Skip this node if no lines of sight were found.
						if(flagForContinue)
							continue;
						
						//Also checks for it's own connected nodes.
						foreach(Node connectedNode in nodeMap[checkNodeCoord].connectedNodes)
						{
							//is this connected with itself?
							if(connectedNode.coordinate == node.Key ||
							   connectedNode.coordinate == nodeMap[checkNodeCoord].coordinate)
							   continue;
							
							if(!node.Value.connectedNodes.Contains(connectedNode))
								node.Value.connectedNodes.Add(connectedNode);
							if(!connectedNode.connectedNodes.Contains(node.Value))
								connectedNode.connectedNodes.Add(node.Value);
						}
						
						// A neighbour whose links were all taken over by the centre node is queued
						// for removal, which merges dense open areas into fewer nodes.
						removalList.Add(nodeMap[checkNodeCoord]);
					}
				}
			}
			
			//remove all from the node map.
			foreach(Node n in removalList)
				RemoveNode(n, Pathfinder.nodeMap);

			//Clear list at the end of each pixel distance iteration 
			//so that I don't have to account for it being changed or anything similar
			//in the for-loops earlier (despite not seeing a reason to).
			removalList.Clear();
		}
		
		int secondaryMax = maxScalingValue;
		List<Vector2> nodeMapKeys = new List<Vector2>(nodeMap.Keys);
		loopCount = 0;
		// Index 0 is never processed because loopCount is incremented before use. The loop gives
		// up the frame every 8 nodes.
		while(loopCount < nodeMapKeys.Count)
		{
			loopCount++;
			if(loopCount == nodeMapKeys.Count)
				break;
			
			Vector2 nodeCoordinate = nodeMapKeys[loopCount];
			Node node = nodeMap[nodeMapKeys[loopCount]];
			flagForContinue = false;

			if(removalList.Contains(node))
				continue;

			//checks for no nodes in grid as well as checking for existing connections
			//between surrounding node.
			for(int a = -secondaryMax; a < secondaryMax+1; a++)
			{
				checkNodeCoord.x = nodeCoordinate.x + a;
				for(int b = -secondaryMax; b < secondaryMax+1; b++)
				{
					checkNodeCoord.y = nodeCoordinate.y + b;
					if(checkNodeCoord == node.coordinate)
						continue;

					if(!nodeMap.ContainsKey(checkNodeCoord))	
						continue;
					
					flagForContinue = false;
					
					//Don't break in the middle of adding a connected node. This is made so that
					//a continue at the end of this segment to break out of both for-loops is
					//a failsafe from unneeded node removal.
					foreach(Node connectedNode in nodeMap[checkNodeCoord].connectedNodes)
					{
						if(!Entity.HasLineOfSight(connectedNode.coordinate, nodeCoordinate, 
							Pathfinder.maxDistBetweenNodes, ChaosCollisions.layerAll, false))
						{
							flagForContinue = true;	
						}
					}

					if(flagForContinue)
					{
						//Early break if a line of sight is missing. I don't need to check
						//unneeded nodes.
						break;
					}
					
					//Also checks for it's own connected nodes. This is done in a separate segment
					//for convenience.
					foreach(Node connectedNode in nodeMap[checkNodeCoord].connectedNodes)
					{
						//is this connected with itself?
						if(connectedNode.coordinate == node.coordinate ||
						   connectedNode.coordinate == nodeMap[checkNodeCoord].coordinate)
						   continue;
						
						if(!node.connectedNodes.Contains(connectedNode))
							node.connectedNodes.Add(connectedNode);
						if(!connectedNode.connectedNodes.Contains(node))
							connectedNode.connectedNodes.Add(node);
					}
					
					removalList.Add(nodeMap[checkNodeCoord]);
				}
				
				//immediately breakout if we found a line of sight missing
				if(flagForContinue)
					break;
			}
			
			//NOTE TO SELF: this became the wait yield for this specific set.
			if(loopCount%8 == 0)
				yield return null;
		}
		
		// Queued nodes are removed only after the scan, because removing them during it would
		// change the key list being walked.
		foreach(Node node in removalList)
		RemoveNode(node, Pathfinder.nodeMap);
		
		removalList.Clear();
		yield return null;
		
		//Find if any nodes' connected nodes are not in the main node dictionary
		//cleanup in the case any of the two previous codeblocks failed to segment
		//all their needed nodes.
		foreach(KeyValuePair<Vector2, Node> node in nodeMap)
		{
			foreach(Node connectedNode in node.Value.connectedNodes)
			{
				if(!nodeMap.ContainsKey(connectedNode.coordinate))
				{
					removalList.Add(connectedNode);
				}
			}
			
			foreach(Node removalNode in removalList)
				node.Value.connectedNodes.Remove(removalNode);
			
			removalList.Clear();
		}
		yield return null;

		// The rebuilt map holds fresh Node objects that link only to each other, so search state
		// in it is separate from nodeMap.
		connectedNodeMap.Clear();
		//copies all node vectors into a new node map that only includes valid nodes
		//and copies all valid connected node pointers to it.
		foreach(KeyValuePair<Vector2,Node> node in nodeMap)
			connectedNodeMap.Add(node.Key, new Node(node.Key));
		foreach(KeyValuePair<Vector2,Node> node in nodeMap)
			foreach(Node connectedNode in node.Value.connectedNodes)
				connectedNodeMap[node.Key].connectedNodes.Add(connectedNodeMap[connectedNode.coordinate]);
		yield return null;
		

		//deep nodes are nodes within hallways (such as at corners) and in large rooms.
		nodeMapKeys.Clear();
		nodeMapKeys = new List<Vector2>(connectedNodeMap.Keys);
		loopCount = 0;
		while(loopCount < nodeMapKeys.Count)
		{
			loopCount++;
			if(loopCount == nodeMapKeys.Count)
				break;
			
			Vector2 nodeCoordinate = nodeMapKeys[loopCount];
			Node node = connectedNodeMap[nodeMapKeys[loopCount]];			
			foreach(KeyValuePair<Vector2, Node> innerNode in connectedNodeMap)
			{
				//don't connect nodes to themselves
				if(nodeCoordinate == innerNode.Key)
					continue;
				//don't readd to nodes that have already been connected
				if((node.connectedNodes.Contains(innerNode.Value) && innerNode.Value.connectedNodes.Contains(node)))
					continue;
				//only connect if there is sight between the nodes, and between the node's vector and
				//a vector between the two nodes (prefectly indicates that there isn't a wall between
				//the two nodes)
				if(!Entity.HasLineOfSight(nodeCoordinate, innerNode.Key, Pathfinder.maxDistBetweenNodes,
						ChaosCollisions.layerAllWall, false))
					continue;
				
				//since I'm actively checking the center, I need to change the
				//vector for this check since the pit does start half a block away.
				if(Vector2.Distance(nodeCoordinate, innerNode.Key) < maxDistBetweenNodes &&
					!Entity.HasLineOfSight(nodeCoordinate, innerNode.Key, Pathfinder.maxDistBetweenNodes,
						ChaosCollisions.layerPit, false))
				{
					node.connectedNodes.Add(innerNode.Value);
					innerNode.Value.connectedNodes.Add(node);
				}
				
			}
			if(loopCount%128 == 0)
				yield return null;
		}
		
		foreach(KeyValuePair<Vector2, Node> node in nodeMap)
			if(node.Value.connectedNodes.Count == 0)
				removalList.Add(node.Value);
		
		foreach(Node node in removalList)
			RemoveNode(node, nodeMap);
		removalList.Clear();
		
		foreach(KeyValuePair<Vector2, Node> node in connectedNodeMap)
			if(node.Value.connectedNodes.Count == 0)
				removalList.Add(node.Value);
		
		foreach(Node node in removalList)
			RemoveNode(node, connectedNodeMap);
		removalList.Clear();
			
		// Readers should wait for this flag, because the maps are incomplete while the coroutine
		// is still yielding.
		nodeMapGenerated = true;
		yield break;
	}
	
	//used to clamp the coordinates being fed into the dictionary grid to closest valid grid space.
	public static Node GetClosestNode(Vector2 position, Dictionary<Vector2, Node> givenMap, int layerMask)
	{
		intPosition = position;
		// Node keys sit on half-unit centres, so this rounded lookup only hits when a key happens
		// to be a whole number. Otherwise the linear scan below is used.
		intPosition.x = Mathf.RoundToInt(position.x);
		intPosition.y = Mathf.RoundToInt(position.y);

		if(givenMap.ContainsKey(intPosition))	
			return givenMap[intPosition];
		else
		{
			currentDist = 0;
			minDist = 9999;
			closestVector = -Vector2.one;
			
			//Get the closest node, and be sure that there is line of sight to the closest node.
			
			foreach(KeyValuePair<Vector2, Node> node in givenMap)
			{
				if(!Entity.HasLineOfSight(position, node.Key, Pathfinder.maxDistBetweenNodes,
										layerMask, false))
					continue;
				
				currentDist = Vector2.Distance(node.Key, position);
				
				if(currentDist < minDist)
				{
					minDist = currentDist;
					closestVector = node.Key;
					
					// The scan stops at the first visible node closer than 4.5 units, so the
					// result is a nearby node and not always the nearest one.
					if(minDist < minDistanceStartPoint)
						break;
				}
					
			}
			
			
			// If no node is visible, closestVector stays at (-1,-1), and null is returned unless a
			// node exists at that key.
			if(givenMap.ContainsKey(closestVector))
				return givenMap[closestVector];
		}
		
		return null;
	}
	
	//this one is done this way since it has information of node removals that affect
	//nodes connected to the one that's being removed, rather than the other way around.
	public static void RemoveNode(Node node, Dictionary<Vector2, Node> givenMap)
	{
		if(!givenMap.ContainsKey(node.coordinate))
			return;
		
		// Only back-links are removed; the node keeps its own list.
		for(int i = node.connectedNodes.Count-1; i >= 0; i--)
			node.connectedNodes[i].connectedNodes.Remove(node);
			
		givenMap.Remove(node.coordinate);
	}

	public static PathObject GetPath(Dictionary<Vector2, Node> givenMap, Vector2 start, Vector2 end,
		int layerMask)
	{
		currentPath.Clear();
		openSet.Clear();
		closedSet.Clear();
		pathFound = false;
		
		//get vectors in the closest position to start and end
		closestNode = GetClosestNode(end, givenMap, layerMask);
		if(closestNode == null)
			return null;

		//explore connected neighbor nodes and create a node path from the door to 
		//the start point.
		
		closestNode.previousNode = null;
		closedSet.Add(closestNode);
		
		// The search state on the shared nodes is overwritten on every call rather than reset, so
		// concurrent or reentrant searches would corrupt each other.
		for(int i = closestNode.connectedNodes.Count-1; i >= 0; i--)
		{
			tempNode = closestNode.connectedNodes[i]; //create a temporary instance of the next node.
			//calculate the distance of the new node to the target
			tempNode.distToTargetNode = Vector2.Distance(closestNode.coordinate, tempNode.coordinate);

			//calculaate the distance of the new node to the start			
			tempNode.heuristicDist = Vector2.Distance(tempNode.coordinate, start) * heuristicModifier;
			tempNode.previousNode = closestNode; //set the temp node's previous node to the current one
			
			openSet.Add(tempNode);
		}

		
		while(openSet.Count > 0)
		{
			//return if the current node has a line of sight to the end node
			if(Entity.HasLineOfSight(closestNode.coordinate, start, maxDistBetweenNodes, layerMask, false))
			{
				pathFound = true;
				break;
			}
			
			// The whole open list is re-sorted on every step, which costs O(n log n) per
			// expansion.
			openSet.Sort();
			closestNode = openSet[0];
			openSet.RemoveAt(0);
			closedSet.Add(closestNode);
			
			//do the same process again for the new closestnode
			for(int i = closestNode.connectedNodes.Count-1; i >= 0; i--)
			{
				tempNode = closestNode.connectedNodes[i];
				
				//continue through to next iterated node if the the current node has been
				//previously moved to the closedset, or if it doesn't have a "line of sight".
				//The "line of sight" check is done out of convenience, since, in theory,
				//all the nodes are connected already
				if(closedSet.Contains(tempNode) ||
					!Entity.HasLineOfSight(closestNode.coordinate, 
						tempNode.coordinate, 100, layerMask, false))
					continue;
				
				if(openSet.Contains(tempNode))
				{
					//check if path to current isn't more effecient. Path then replaces initial
					//node pointers of tempNode, which I'm seeing as a way to remove recycled
					//data of no use.
					
					startToCurrentDist = closestNode.distToTargetNode + 
										Vector2.Distance(closestNode.coordinate, tempNode.coordinate);

					if(startToCurrentDist < tempNode.distToTargetNode)
					{
						tempNode.distToTargetNode = startToCurrentDist;
						tempNode.previousNode = closestNode;
					}
				}
				else
				{
					//if not in the open set already, then add to it
					tempNode.distToTargetNode = closestNode.distToTargetNode + 
												Vector2.Distance(closestNode.coordinate, tempNode.coordinate);

					tempNode.heuristicDist = Vector2.Distance(tempNode.coordinate, start) * heuristicModifier;
					tempNode.previousNode = closestNode;
					openSet.Add(tempNode);
				}
			}
		}

		//draw the path from the door's node to the commander
		if(pathFound)
		{
			// The reported distance excludes the final straight leg to start.
			pathDist = closestNode.distToTargetNode;
			while(closestNode != null)
			{
				currentPath.Add(closestNode.coordinate);
				closestNode = closestNode.previousNode;
			}
			currentPath.Insert(0, start);
			// The returned list is a copy of the shared static list, which the next GetPath call clears.
			return new PathObject(new List<Vector2>(currentPath), pathDist);
		}
		
		return null;
	}
}
