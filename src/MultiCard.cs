/*
 * Plays a four-card effect in timed stages driven from Update. One card is spawned around objPos
 * every 0.1 seconds, and the script then waits until each card's spawn animation has played. The
 * cards are then flipped one at a time on a second 0.1-second stopwatch, and finally every card is
 * released to summon at normal speed. The boolean flags carry the stage between frames, and both
 * the spawn and flip stages walk cardIndex. Spawn copies the fields set through InitCardSettings
 * into each card, so those fields must be set before the first card spawns.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MultiCard : MonoBehaviour, ICard
{
    public static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab==null)
            {
                _prefab = ChaosBundle.Get($"Assets/Prefabs/Effects/Cards/MultiCard.prefab");
            }
            return _prefab;
        }
    }
    Card[] cards;
    /// <summary>
    /// Sizes the card array and both stopwatch interval counts; it must not exceed the four entries
    /// of spawnPositions, since Spawn indexes that array with cardIndex.
    /// </summary>
    int cardCount = 4;
    int cardIndex;
    int spawnStopwatchID = -1;
    bool cardsSpawned;
    bool sheenStarted;
    bool flipStarted;
    bool summonStarted;

    Entity entityScript;
    public ElementType element;
    public GameObject objRef;
    Vector3? objPos;
    SpriteRenderer objSpriteRenderer;
    int paletteIndexOverride = -1;
    /// <summary>
    /// Offsets added to the base position in spawn order: cards 0 and 2 sit 3 units above cards 1
    /// and 3, forming a two-by-two grid 1.75 units wide.
    /// </summary>
    Vector3[] spawnPositions = new Vector3[]
    {
        new Vector3(-0.875f, 3f, 0),
        new Vector3(0.875f, 0f, 0),
        new Vector3(0.875f, 3f, 0),
        new Vector3(-0.875f, 0f, 0)
    };

    //Init
    public void Awake()
    {
        cards = new Card[cardCount];
        // Four intervals of 0.1 seconds, one per card; Update spawns a card on each Ready result
        // and moves to the next stage at Done.
        spawnStopwatchID = ChaosStopwatch.Begin(0, useInterval: true, intervalTime: 0.1f, totalIntervals: cardCount);
    }
    //Main
    public void Update()
    {
        //Spawn cards
        if (!cardsSpawned)
        {
            switch (ChaosStopwatch.CheckInterval(spawnStopwatchID))
            {
                case StopwatchState.Ready:
                    // Without a position from InitCardSettings the grid is built around the world
                    // origin.
                    Vector3 spawnPosition = objPos==null?Vector3.zero:(Vector3)objPos;
                    Spawn(spawnPosition);
                    break;
                case StopwatchState.Done:
                    cardsSpawned = true;
                    break;
            }
            return;
        }

        if (cardsSpawned)
        {
            //Check for the special return animation being complete
            if (!flipStarted)
            {
                int animsPlayed = 0;
                for (int i = 0; i < cards.Length; i++)
                {
                    // Destroyed cards compare equal to null in Unity and count as finished, so a
                    // missing card does not hold the sequence back.
                    if (cards[i] == null || cards[i].anim.AnimPlayed())
                    {
                        animsPlayed += 1;
                    }
                }

                if (animsPlayed == cardCount)
                {
                    flipStarted = true;
                    cardIndex = 0;
                    // cardIndex is reset because the flip stage walks the array again in spawn
                    // order, one card per 0.1-second interval.
                    spawnStopwatchID = ChaosStopwatch.Begin(0, useInterval: true, intervalTime: 0.1f, totalIntervals: cardCount);
                }
                return;
            }
            else
            {
                switch (ChaosStopwatch.CheckInterval(spawnStopwatchID))
                {
                    case StopwatchState.Ready:
                        cards[cardIndex].autoPlayFlip = true;
                        cardIndex += 1;
                        break;
                    case StopwatchState.Done:
                        int finishedCardFlips = 0;
                        for (int i = 0; i < cards.Length; i++)
                        {
                            if (cards[i] == null || cards[i].anim.AnimPlayed())
                            {
                                finishedCardFlips += 1;
                            }
                        }
                        // Summon is released only once every card counts as finished, and the
                        // animator speed drops from the 1.33 used while spawning back to 1.
                        if (finishedCardFlips == cardCount)
                        {
                            summonStarted = true;
                            for (int i = 0; i < cards.Length; i++)
                            {
                                if (cards[i] == null) { continue; }
                                cards[i].autoPlaySummon = true;
                                cards[i].anim.speed = 1f;
                            }
                        }
                        break;
                }
            }
        }
    }

    public static string[] validEnemies = new string[]
    {
        "Coffin",
        "MovingStatue",
        "GhoulLarge",

        "SuperArcher",
        "SuperBlob",
        "SuperLancer",
        "SuperKnight",
        "SuperMage",
        "SuperRogue",
        "SuperSummoner",
        "SuperCoffin",
    };

    //Functions
    public void Spawn(Vector3 position)
    {
        // The card lands at the base position plus the offset for its spawn order; for example,
        // the first card from a base of (2,1,0) lands at (1.125,4,0).
        Card spawnedCard = Instantiate(Card.Prefab, position + spawnPositions[cardIndex], Quaternion.identity).GetComponent<Card>();
        spawnedCard.objRef = objRef;

        spawnedCard.anim.speed = 1.33f;
        spawnedCard.playAltSpawn = true;
        spawnedCard.autoPlaySheen = false;
        spawnedCard.autoPlayFlip = false;
        spawnedCard.autoPlaySummon = false;

        cards[cardIndex] = spawnedCard;
        spawnedCard.InitCardSettings(
            entityScript,
            objRef,
            objSpriteRenderer,
            element);

        // Only the first card gets the object's sprite, with the offset (0.875,-1.25,0); the other
        // three have their entity sprite cleared.
        if (cardIndex==0)
        {
            spawnedCard.InitSpriteRenderer(objSpriteRenderer, new Vector3(0.875f, -1.25f, 0), entityScript, paletteIndexOverride);
        }

        if (cardIndex > 0)
        {
            spawnedCard.entitySpriteRenderer.sprite = null;
        }

        //Adjust sprite sorters to fit with the spawned animation (troll)
        if (cardIndex == 0 || cardIndex == 2)
        {
            // Cards 0 and 2 form the upper row, so their sorters shift down by 3.25 and their
            // shadows are turned off; a card with no sorters keeps its shadow.
            if (spawnedCard.spriteSorters.Length > 0)
            {
                for (int i = 0; i < spawnedCard.spriteSorters.Length; i++)
                {
                    spawnedCard.spriteSorters[i].yValueOffset += -3.25f;
                }
                spawnedCard.disableShadow = true;
            }
        }

        cardIndex += 1;
    }

    public void InitCardSettings(Entity entityScript=null, GameObject objRef=null, SpriteRenderer objSpriteRenderer=null, ElementType element=ElementType.Neutral, Vector3? objPos=null, int paletteIndexOverride=-1)
    {
        this.entityScript = entityScript;
        this.objRef = objRef;
        this.objSpriteRenderer = objSpriteRenderer;
        this.objPos = objPos;
        this.element = element;
        this.paletteIndexOverride = paletteIndexOverride;
    }
}
