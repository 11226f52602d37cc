using UnityEngine;
using UnityEngine.Events;
using System;
using Chaos;
using Chaos.ArrayExtensions;

public class ShockLace : MonoBehaviour {
    private static GameObject prefab;
    public static GameObject Prefab {
        get { if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockLace.prefab");
            }
            return prefab;
        }
    }

    //Cast Related
    private string skillCategory;
    private string skillID;
    private Vector2 inputVector;

    public GameObject shockNodeObj;
    public int nodeCount = 12; //The amount of shock units involved in this attack.
    //Attack is divided into two parts: Generating shock node positions, and connecting them in randomized order via lightning streams.
    private int minRange; //Used to determine which nodes to connect in the randomized order, [Active Index + VALUE] for minimum
    private int maxRange; //Maximum value (exclusive)
    private int placeStopwatchID; //ID of stopwatch that represents the amount of time that pause before generating node positions.
    private bool placeCompleted; //Used to determine whether lightning node positions are generated / placed.
    private int atkStopwatchID; //ID of stopwatch that represents the amount of time that pause before randomized order attack.
    private bool atkCompleted; //Used to determine whether the lightning beams have finished firing.
    private float placeInterval = 0.025f; //Interval between node position placement.
    public float atkRadius = 4f; //Radius for each node placement.
    public int atkCount = 16; //Count of lightning beam attacks.
    public float atkInterval = 0.2f; //Duration between lightning beam attacks in seconds.
    private ChaosQuickStopwatch destroyStopwatch = new ChaosQuickStopwatch(0.75f); //ChaosQuickStopwatch of how long the effect lasts after attack is completed.

    public int hitCount = 5; //How many times a lightning beam deals damage.
    public float hitInterval = 0.125f; //Time between hits of a lightning beam.
    private int[] indexArr; //Generation of randomized array values
    private int currentIndex; //Current value of the array
    private int nextIndex;
    private int lastIndex; //For tracking which node was hit last set.
    private Vector2 startPosition; //The starting position for this lace.
    private Vector2 spawnPosition; //The spawning position for nodes, relative to start position.
    private Vector2[] vectorArr; //Array of all Vector2 positions generated.
    private LightningStream currentLS; //Currently spawned lightning stream.

    private ParticleSystemOverride lfOverride = new ParticleSystemOverride() {
        radius = 1f,
        startLifetime = 0.35f
    };


    void Start() {
        startPosition = transform.position; //Store the starting position.

        //Calculate placement range and array of nodes.
        minRange = (int)(nodeCount * 0.35f); //35% of the node count, rounded down.
        maxRange = minRange * 2; //Maximum value is exclusive, twice the min range.
        vectorArr = new Vector2[nodeCount];
        indexArr = new int[nodeCount];
        
        for (int i = 0; i < nodeCount; i++) {
            indexArr[i] = i;
        }

        // Shuffling only changes the order in which ring slots are filled. Each node still goes to
        // its own slot, because positions are stored by indexArr value and not by placement step.
        indexArr.Shuffle(); //Randomize the placement order.

        //Start the stopwatch.
        placeStopwatchID = ChaosStopwatch.Begin(0.0f, true, placeInterval, nodeCount, 0);
    }


    void FixedUpdate() {
        //If we aren't activated yet, check stopwatch before we activate.
        if (!placeCompleted) {
            StopwatchState currentState = ChaosStopwatch.CheckInterval(placeStopwatchID, true);
            switch (currentState) {
                case StopwatchState.Running: //Do nothing.
                    break;
                //Instantiate once we hit a ready state.
                case StopwatchState.Ready:
                    //Determine the location to spawn.
                    spawnPosition = Globals.GetLinecastVector(startPosition, startPosition + (Globals.GetRotatedCircleVector(nodeCount, indexArr[currentIndex], inputVector) * atkRadius), ChaosCollisions.layerAllWallAndObst);
                    Instantiate(LightningStrike.Prefab, spawnPosition, Quaternion.identity); //Spawn lightning effect.
                    Instantiate(shockNodeObj, spawnPosition, Quaternion.identity, transform).SetActive(true); //Create the lightning node.

                    // The stored position is raised by positionOffset (0.5 up), while the node
                    // object itself sits at spawnPosition. Streams and particles use the raised
                    // point.
                    vectorArr[indexArr[currentIndex]] = spawnPosition + positionOffset; //Store the spawn position.
                    
                    currentIndex++;
                    break;
                //Once we are done with spawning attacks, set it so we can initialize next step.
                case StopwatchState.Done:
                    placeCompleted = true;

                    // The attack stopwatch starts only once every node position has been stored.
                    // Streams read vectorArr by index, so it must be complete first.
                    atkStopwatchID = ChaosStopwatch.Begin(0.0f, true, atkInterval, atkCount, 0);
                    // After placement, currentIndex equals the number of nodes placed.
                    // indexArr[currentIndex - 1] is therefore the slot of the last node placed,
                    // and the first stream starts there. This assumes at least one Ready tick came
                    // before Done.
                    currentIndex = indexArr[currentIndex - 1]; //Reset the current index.

                    lastIndex = currentIndex; //First round, set last index equal to the current index.
                    break;
            }
        } else { //Activated, so init damages
            //Check stopwatch before we do anything..
            if (!atkCompleted) {
                StopwatchState currentState = ChaosStopwatch.CheckInterval(atkStopwatchID, true);
                switch (currentState) {
                    case StopwatchState.Running: //Do nothing.
                        break;
                    //Process actions once we hit a ready state.
                    case StopwatchState.Ready:
                        // The jump is taken modulo nodeCount so it wraps around the ring. With 12
                        // nodes, going from node 10 with an offset of 5 targets node 3.
                        nextIndex = (currentIndex + UnityEngine.Random.Range(minRange, maxRange)) % nodeCount; //Pick a node for next lightning stream's target.
                        //If connecting to the node we've just recently hit, skip over to the next node.
                        if (lastIndex == nextIndex) {
                            nextIndex = (nextIndex + 1) % nodeCount;
                        }
                        CreateLightStream(vectorArr[currentIndex], vectorArr[nextIndex]);
                        lastIndex = currentIndex;
                        currentIndex = nextIndex;
                        break;
                    //Once we are done with spawning attacks, set it so we can initialize next step.
                    case StopwatchState.Done:
                        atkCompleted = true;
                        destroyStopwatch.IsRunning = true;
                        break;
                }
            } else { //Attack done, destroying this object after stopwatch runs out.
                // Once the linger time set by destroyStopwatch has passed, a final burst marks
                // every node before the object is destroyed.
                if (!destroyStopwatch.IsRunning) {
                    for (int i = 0; i < nodeCount; i++) {
                        CreateParticleEffect(vectorArr[i], 3);
                    }
                    Destroy(gameObject);
                }
            }
        }
    }



    public void SetSkillInfo(string givenCategory, string givenID, Vector2 givenVector) {
        skillCategory = givenCategory;
        skillID = givenID;
        inputVector = givenVector;
    }

    //Used to create lightning streams that deal damage back and forth.
    void CreateLightStream(Vector2 startPos, Vector2 endPos) {
        currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, null, startPos); //Spawn lightning stream.
        currentLS.targetLocation = endPos;
        // Every stream carries this lace's skill category and ID, so SetSkillInfo has to be called
        // before placement finishes.
        currentLS.attack.SetAttackInfo(skillCategory, skillID, 1);
        currentLS.hitCount = hitCount;
        currentLS.hitInterval = hitInterval;
        CreateParticleEffect(startPos); //Create particle effect at start position
        CreateParticleEffect(endPos); //Create particle effect at end position
    }

    //For creating particle effects.
    void CreateParticleEffect(Vector2 givenPosition, int givenCount = 3) {
        PoolManager.GetPoolItem<ParticleEffect>("LightningField").Emit(givenCount, givenPosition, lfOverride, sortYOffset: 0);
    }

    /// <summary>
    /// This is static and shared by all laces, so changing it moves the stream endpoints of every
    /// instance.
    /// </summary>
    private static Vector2 positionOffset = new Vector2(0f, 0.5f); //Position offset for best result.
}
