/*
 * Rebuilds trigger colliders from the grid's connection tiles. Each run of adjacent tiles that
 * share one non-None connection type becomes one Checkpoint object with a BoxCollider2D. Top and
 * bottom connections are grouped along a row, and all others down a column. Old checkpoints are
 * cleared first, and tiles already used by a run go into alreadyChecked so they never start
 * another.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class CheckpointGenerator
{
    public static void GenerateCheckpoints(TileGrid tileGrid, Transform parentTrans = null)
    {
        GameObject collidersObj = Globals.FindOrCreateGameObject("Colliders", parentTrans);

        GameObject checkpointsObj = Globals.FindOrCreateGameObject("Checkpoints", parentTrans);

        
        // Checkpoints is parented to Colliders before the old children are cleared and new ones
        // are added.
        checkpointsObj.transform.SetParent(collidersObj.transform);
        // destroy old ones
        DestroyOldCheckpoints(checkpointsObj);

        List<Tile> alreadyChecked = new List<Tile>();

        for (int row = 0; row < tileGrid.RowCount; row++)
        {
            for (int col = 0; col < tileGrid.ColCount; col++)
            {
                if (tileGrid[row, col] != null && !alreadyChecked.Contains(tileGrid[row, col]) && tileGrid[row, col].connection != Tile.ConnectionType.None)
                {
                    Tile tile = tileGrid[row, col];
                    // Grid columns map to x and rows to negative y, so row 3, column 2 starts at
                    // (2, -3).
                    Vector2 position = new Vector2(col, -row);
                    Vector2 endPosition = position;
                    alreadyChecked.Add(tile);

                    int nextCol = -1;
                    float width = 1.0f;
                    float height = 1.0f;
                    
                    if (tile.connection == Tile.ConnectionType.TopOptional || tile.connection == Tile.ConnectionType.TopRequired || tile.connection == Tile.ConnectionType.BottomOptional || tile.connection == Tile.ConnectionType.BottomRequired)
                    {
                        nextCol = col + 1;
                        // The run stops at the grid edge, at a null tile or at the first different
                        // connection.
                        while (nextCol < tileGrid.ColCount && tileGrid[row, nextCol] != null && tileGrid[row, nextCol].connection == tile.connection)
                        {
                            endPosition = new Vector2(nextCol, -row);
                            alreadyChecked.Add(tileGrid[row, nextCol]);
                            nextCol++;
                        }
                        Vector2 offset = Vector2.zero;
                        if (tile.connection == Tile.ConnectionType.TopOptional || tile.connection== Tile.ConnectionType.TopRequired)
                        {
                            // A top run on row 3, columns 2 to 4, gives start (2.5, -2.5) and end
                            // (4.5, -2.5). Its width is 2 + 1 = 3, so the collider is centred at
                            // (3.5, -2.5) with size 3 by 1. A bottom run uses the y offset -1.5,
                            // giving y -4.5.
                            offset = new Vector2(0.5f, 0.5f);
                        }
                        else
                        {
                            offset = new Vector2(0.5f, -1.5f);
                        }
                        position += offset;
                        endPosition += offset;

                        width = Vector2.Distance(position, endPosition) + 1.0f;
                    }
                    else
                    {
                        // Here nextCol is reused as a row index. This branch takes left, right and
                        // any other connection type not matched above.
                        nextCol = row + 1;
                        while (nextCol < tileGrid.RowCount && tileGrid[nextCol, col] != null && tileGrid[nextCol, col].connection == tile.connection)
                        {
                            endPosition = new Vector2(col, -nextCol);
                            alreadyChecked.Add(tileGrid[nextCol, col]);
                            nextCol++;
                        }
                        Vector2 offset = Vector2.zero;
                        if (tile.connection == Tile.ConnectionType.LeftOptional || tile.connection == Tile.ConnectionType.LeftRequired)
                        {
                            // A left run on rows 1 and 2 of column 0 gives (-0.5, -1.5) to (-0.5,
                            // -2.5), height 2 and centre (-0.5, -2). A right run uses the x offset
                            // 1.5 instead.
                            offset = new Vector2(-0.5f, -0.5f);
                        }
                        else
                        {
                            offset = new Vector2(1.5f, -0.5f);
                        }
                        position += offset;
                        endPosition += offset;

                        height = Vector2.Distance(position, endPosition) + 1.0f;
                    }

                    GameObject collider = new GameObject();
                    collider.name = "Checkpoint";
                    collider.transform.SetParent(checkpointsObj.transform);
                    // The world position is set after parenting, so the midpoint holds wherever
                    // Checkpoints sits.
                    collider.transform.position = (position + endPosition)/2.0f;
                    collider.layer = ChaosCollisions.layerPlayerDetector;
                    BoxCollider2D boxCollider2D = collider.AddComponent<BoxCollider2D>();
                    boxCollider2D.size = new Vector2(width, height);
                    boxCollider2D.isTrigger = true;
                    collider.AddComponent<Checkpoint>();
                }
            }
        }
    }

    /// <summary>
    /// Removes a Checkpoint component on the container itself, every descendant object and every
    /// BoxCollider2D on the container, so the container can be refilled.
    /// </summary>
    public static void DestroyOldCheckpoints(GameObject checkpoints)
    {
        // destroy old ones
        Checkpoint checkpoint = checkpoints.GetComponent<Checkpoint>();
        if (checkpoint != null)
        {
            MonoBehaviour.DestroyImmediate(checkpoint);
        }

        List<GameObject> deleteThese = new List<GameObject>();
        foreach (var child in checkpoints.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren also returns the container's own Transform, which is skipped
            // so the container survives.
            if (child != checkpoints.transform)
            {
                deleteThese.Add(child.gameObject);
            }
        }

        deleteThese.ForEach(child => UnityEngine.Object.DestroyImmediate(child)); //cleanup for regeneration

        List<BoxCollider2D> degleteThese = new List<BoxCollider2D>();
        foreach (var child in checkpoints.GetComponents<BoxCollider2D>())
        {
            degleteThese.Add(child);
        }

        degleteThese.ForEach(child => UnityEngine.Object.DestroyImmediate(child)); //cleanup for regeneration
    }

}
