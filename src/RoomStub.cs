using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The few facts the layout generator needs about a room without loading its prefab: its name
/// (the prefab's name under Room.prefabPath), its type and the sides it connects on. Each tile of
/// a placed room or hallway points at its stub.
/// </summary>
[Serializable]
public class RoomStub
{
    /// <summary>
    /// The list of every room's stub, kept beside the room data under Room.JSONPath.
    /// </summary>
    public static string stubListPath = Room.JSONPath + "RoomStubs.json";

    public string name = string.Empty;
    public RoomType type;
    public MapDirections optionalConnections;
    public MapDirections requiredConnections;

    public RoomStub()
    {
    }

    /// <summary>
    /// A stub with no name and no connections, such as the shared filler hallway.
    /// </summary>
    public RoomStub(RoomType newType)
    {
        type = newType;
    }

    /// <summary>
    /// Reads every stub from the list file into givenList, then waits one frame. A missing or
    /// empty file leaves the list as it was.
    /// </summary>
    public static IEnumerator LoadAll(List<RoomStub> givenList)
    {
        TextAsset stubAsset = ChaosBundle.Get<TextAsset>(stubListPath);
        if (stubAsset == null)
        {
            Debug.LogError("Room stub list not found: " + stubListPath);
        }
        else
        {
            RoomStubContainer container = JsonUtility.FromJson<RoomStubContainer>(stubAsset.text);
            if (container != null && container.stubs != null)
            {
                for (int i = 0; i < container.stubs.Length; i++)
                {
                    if (container.stubs[i] == null) { continue; }
                    givenList.Add(container.stubs[i]);
                }
            }
        }
        yield return null;
    }

    [Serializable]
    public class RoomStubContainer
    {
        public RoomStub[] stubs;
    }
}
