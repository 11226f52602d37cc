/*
 * Keeps a timed lightning area that follows parentTrans and marks each collider its attack box
 * hits. AddMark is registered on the attack's collision event in Awake and attaches one mark per
 * collider, parented to the target so it moves with it. When the object is destroyed after
 * lifeTime seconds, each mark that still exists spawns a lightning burst carrying this attack's
 * info at level 2, and is then removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoltRush : MonoBehaviour
{
    // Variables
    public float lifeTime = 5f;
    private int lifeTimeStopwatchID;
    private static GameObject markPrefab;
    private static GameObject burstPrefab;
    private Dictionary<int, GameObject> markDict;
    private int currentInstID;
    private int burstSkillLevel = 2;
    [HideInInspector]
    public Transform parentTrans;
    [HideInInspector]
    public Attack attackBox;

    // Prefab getter properties
    private static GameObject MarkPrefab {
        get {
            if (markPrefab == null) {
                markPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoltRushMark.prefab");
            }
            return markPrefab;
        }
    }

    private static GameObject BurstPrefab {
        get {
            if (burstPrefab == null) {
                burstPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningBurst.prefab");
            }
            return burstPrefab;
        }
    }

    private void Awake()
    {
        markDict = new Dictionary<int, GameObject>();
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        attackBox.attackCollisionEventHandlers += AddMark;
    }

    private void Start()
    {
        lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
    }

    private void Update()
    {
        if (ChaosStopwatch.Check(lifeTimeStopwatchID)) {
            if (gameObject != null) {
                Destroy(gameObject);
            }
            return;
        }
        if (parentTrans != null) {
            transform.position = parentTrans.position;
        }
    }
    
    // Add the mark object as a child of the enemy
    private void AddMark(Collider2D col)
    {
        // Marks are keyed by collider instance ID, so repeat hits on the same collider add no
        // second mark during this object's lifetime.
        currentInstID = col.GetInstanceID();
        if (markDict.ContainsKey(currentInstID)) {
            return;
        }
        
        markDict[currentInstID] = Instantiate(MarkPrefab, col.transform.position, Quaternion.identity);
        markDict[currentInstID].transform.SetParent(col.transform);
    }

    private void OnDestroy()
    {
        // Marks destroyed along with their targets compare equal to null under Unity's object
        // comparison and are skipped, so bursts appear only at surviving marks.
        foreach (GameObject mark in markDict.Values) {
            if (mark != null) {
                CreateBurst(mark.transform.position);
                Destroy(mark);
            }
        }
    }

    private void CreateBurst(Vector3 position)
    {
        GameObject burstObj = Instantiate(BurstPrefab, position, Quaternion.identity);
        // The attack info is copied from this attack box first, and then its level is changed to
        // burstSkillLevel.
        burstObj.transform.Find("Attack").GetComponent<Attack>().SetAttackInfo(attackBox.atkInfo, -1);
        burstObj.transform.Find("Attack").GetComponent<Attack>().ChangeAttackInfoLevel(burstSkillLevel);
        // A random horizontal flip and rotation vary the look of each burst.
        if (UnityEngine.Random.value > 0.5f) {
            burstObj.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        burstObj.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
    }
}
