/*
 * Builds and shows the minimap for the current level. The tile grid is cut into square blocks of
 * revealDistance tiles, and each block becomes one hidden child mesh with a trigger collider and a
 * MinimapSection that later makes it visible. InitStageVars must run once a level exists: it picks
 * the grid, finds or creates the "Minimap" container under the level's "Meshes" object, then calls
 * GenerateMinimapMeshes. The static sectionCount and revealedSectionCount are shared with
 * MinimapSection and feed the reveal percentage, which is redrawn every frame. One instance
 * persists across scenes, and scene loads switch its camera on or off.
 */
using Chaos;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class Minimap : MonoBehaviour
{
    private static Minimap instance;
    private Player player;
    private GameObject level;
    private Transform minimapTrans;

    public Camera minimapCamera;
    /// <summary>
    /// Camera rect captured in Awake; SetSizePercentage scales from this value rather than the
    /// current rect, so repeated resizes do not compound.
    /// </summary>
    public static Rect minimapOriginalRect;
    public static float minimapSizePercentage;

    private TileGrid tileGrid;
    public static float minimapZVal = -40f;
    private MinimapMode mode = MinimapMode.STAGE_ARCHITECT;
    private TileSet tileSet;

    /// <summary>
    /// Number of non-empty blocks built by the last GenerateMinimapMeshes; revealedSectionCount is
    /// raised and lowered by MinimapSection as blocks are shown or hidden.
    /// </summary>
    public static int sectionCount;
    public static int revealedSectionCount;

    private Text revealPercentageText;
    private Text floorIndicatorText;
    private Transform enemyIndicatorTrans;
    private RectTransform enemySkullsTrans;
    private Vector2 enemySkullsAnchoredPos;
    /// <summary>
    /// Side length, in tiles, of each minimap block and of its reveal collider.
    /// </summary>
    private int revealDistance = 4;

    public static Minimap Instance { get { return instance; } }

    private void Awake()
    {
        // A second copy removes itself and returns before touching the shared statics, so only the
        // first instance survives.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        minimapCamera = GetComponent<Camera>();
        minimapOriginalRect = minimapCamera.rect;
        minimapSizePercentage = 1f;
        tileSet = TileSet.Factory("MinimapTileSet");

        revealPercentageText = transform.Find("TransparentBGCanvas/RevealPercentage").GetComponent<Text>();
        floorIndicatorText = transform.Find("TransparentBGCanvas/FloorIndicator").GetComponent<Text>();
        enemyIndicatorTrans = transform.Find("TransparentBGCanvas/EnemyIndicator");
        enemySkullsTrans = (RectTransform)transform.Find("TransparentBGCanvas/EnemyIndicator/Skulls");
        // Baseline position of the skull icons; SetFontSize offsets from this value each time it
        // runs.
        enemySkullsAnchoredPos = enemySkullsTrans.anchoredPosition;

        TextManager.AddUIRef("minimap-enemyIcons", enemyIndicatorTrans.GetComponent<Text>());
        TextManager.AddUIRef(string.Empty, floorIndicatorText);
        TextManager.AddUIRef(string.Empty, revealPercentageText);

        // Keeps the minimap across scene loads; OnLevelWasLoaded then decides whether its camera
        // renders.
        DontDestroyOnLoad(gameObject);
    }

    public static float RevealedVal
    {
        // Returning zero when no sections exist avoids dividing by zero; for example, 3 of 12
        // revealed gives 0.25.
        get { return sectionCount <= 0 ? 0f : Mathf.Clamp01(revealedSectionCount / (float)sectionCount); }
    }

    public static string RevealedPercentage
    {
        // "P0" formats a whole-number percentage, so 0.25 becomes 25 percent in the current
        // culture's format.
        get { return RevealedVal.ToString("P0"); }
    }

    public void GenerateMinimapMeshes()
    {
        // Old sections are destroyed and both counters reset, so calling again rebuilds from
        // scratch.
        minimapTrans.DestroyChildren();
        sectionCount = 0;
        revealedSectionCount = 0;

        // Steps over the grid in blocks of revealDistance; with 4, a 10-row grid yields block rows
        // starting at 0, 4 and 8, and the last lies partly outside the grid.
        for (var outerRow = 0; outerRow < tileGrid.RowCount; outerRow += revealDistance)
        {
            for (var outerCol = 0; outerCol < tileGrid.ColCount; outerCol += revealDistance)
            {
                // Offsets of the current tile inside its block, giving quad coordinates relative
                // to the block's origin.
                var mapRowCount = 0;
                var mapColCount = 0;
                var vertList = new List<Vector3>();
                var triList = new List<int>();
                var uvsList = new List<Vector2>();
                var triListCurIdx = 0;

                // mapRowCount and mapColCount advance in the for iterators, so they stay in step
                // with row and col even when a tile is skipped with continue.
                for (var row = outerRow; row < outerRow + revealDistance; row++, mapRowCount++)
                {
                    for (var col = outerCol; col < outerCol + revealDistance; col++, mapColCount++)
                    {
                        // Skips the cells of an edge block that lie beyond the grid.
                        if (row >= tileGrid.RowCount || col >= tileGrid.ColCount) { continue; }
                        if (tileGrid[row, col] == null) { continue; }

                        Tile tile = tileGrid[row, col];
                        // Keeps floor, wall and pit tiles; any other tile is kept only if it has
                        // an overlay.
                        if (tile.terrain != Tile.TerrainType.Floor && tile.terrain != Tile.TerrainType.Wall && tile.terrain != Tile.TerrainType.Pit && tile.overlay == Tile.OverlayType.None) { continue; }

                        // A non-pit tile is drawn only when one of the four adjacency tests
                        // passes; pits skip this test.
                        if (tile.terrain != Tile.TerrainType.Pit && !AdjTileTest.FloorNorth.Test(tileGrid, row, col) && !AdjTileTest.FloorSouth.Test(tileGrid, row, col) && !AdjTileTest.FloorEast.Test(tileGrid, row, col) && !AdjTileTest.FloorWest.Test(tileGrid, row, col)) { continue; }

                        // Adds one quad per tile, with x growing with column and y falling with
                        // row; for local row 1, column 2, the corners are (3,-1), (3,-2), (2,-1)
                        // and (2,-2).
                        vertList.Add(new Vector3(mapColCount + 1, -mapRowCount, 0));
                        vertList.Add(new Vector3(mapColCount + 1, -mapRowCount - 1, 0));
                        vertList.Add(new Vector3(mapColCount, -mapRowCount, 0));
                        vertList.Add(new Vector3(mapColCount, -mapRowCount - 1, 0));

                        // Two triangles, (0,1,2) and (2,1,3), offset by the quad's first vertex
                        // index, which advances by four per tile.
                        triList.Add(triListCurIdx);
                        triList.Add(triListCurIdx + 1);
                        triList.Add(triListCurIdx + 2);
                        triList.Add(triListCurIdx + 2);
                        triList.Add(triListCurIdx + 1);
                        triList.Add(triListCurIdx + 3);

                        // Chooses the tile-set lookup in priority order: pit, then any overlay,
                        // then wall, otherwise floor, so an overlaid wall uses "Overlay".
                        var searchType = "Floor";
                        if (tile.terrain == Tile.TerrainType.Pit) { searchType = "Pit"; }
                        else if (tile.overlay != Tile.OverlayType.None) { searchType = "Overlay"; }
                        else if (tile.terrain == Tile.TerrainType.Wall) { searchType = "Wall"; }
                        Vector2 tilePosition = tileSet.GetTilePositionInGrid(tileGrid[row, col], searchType, row, col, tileGrid);
                        // Unity requires one UV per vertex, so the entries appended here must
                        // match the four vertices just added.
                        uvsList.AddRange(tileSet.GetUVFromTilePosition(tilePosition));

                        triListCurIdx += 4;
                    }
                    // Resets the column offset for the next row, while the row offset keeps
                    // counting.
                    mapColCount = 0;
                }

                // Blocks with no drawable tiles get no object and are not counted as sections.
                if (vertList.Count > 0)
                {
                    var sectionContainer = new GameObject();
                    sectionContainer.transform.SetParent(minimapTrans);
                    // The name uses the count before it is incremented, so sections are numbered
                    // from 0.
                    sectionContainer.name = "MinimapSection" + sectionCount;
                    sectionContainer.layer = LayerMask.NameToLayer("Minimap");
                    sectionContainer.tag = "Minimap";
                    // Placing the block at its grid origin, with rows on negative y, makes the
                    // local quad coordinates line up with grid positions.
                    sectionContainer.transform.localPosition = new Vector3(outerCol, -outerRow, 0);

                    var sectionBoxCol = sectionContainer.AddComponent<BoxCollider2D>();
                    // The box covers the whole block; because the block extends right and down
                    // from its origin, the offset centers the box, giving (2,-2) for a size of 4.
                    sectionBoxCol.size = new Vector2(revealDistance, revealDistance);
                    sectionBoxCol.offset = new Vector2(revealDistance / 2f, -revealDistance / 2f);
                    // The collider is a trigger, so MinimapSection gets OnTriggerEnter2D without
                    // any physical collision.
                    sectionBoxCol.isTrigger = true;

                    sectionContainer.AddComponent<MinimapSection>();
                    var meshFilter = sectionContainer.AddComponent<MeshFilter>();
                    var curMesh = new Mesh();
                    curMesh.vertices = vertList.ToArray();
                    curMesh.triangles = triList.ToArray();
                    curMesh.normals = InitMeshNormals(vertList.Count);
                    curMesh.uv = uvsList.ToArray();
                    // Every vertex gets white at 0.65 alpha.
                    curMesh.colors = InitMeshColors(vertList.Count, new Color(1f, 1f, 1f, 0.65f));
                    meshFilter.sharedMesh = curMesh;

                    var meshRen = sectionContainer.AddComponent<MeshRenderer>();
                    meshRen.sharedMaterial = tileSet.material;
                    meshRen.sortingLayerName = "Default";
                    // Sections start hidden; MinimapSection.Reveal enables the renderer and counts
                    // the section.
                    meshRen.enabled = false;
                    sectionCount++;
                }
            }
        }
    }

    public Vector3[] InitMeshNormals(int vertCount)
    {
        Vector3[] newNormals = new Vector3[vertCount];

        for (int i = 0; i < newNormals.Length; i++)
        {
            // Every normal points along negative z.
            newNormals[i] = Vector3.back;
        }
        return newNormals;
    }

    public Color[] InitMeshColors(int vertCount, Color newColor)
    {
        Color[] newColors = new Color[vertCount];

        for (int i = 0; i < newColors.Length; i++)
        {
            newColors[i] = newColor;
        }
        return newColors;
    }

    public void InitStageVars(TileGrid newTileGrid = null)
    {
        // The level comes from Level.levelContainer; the grid comes from the argument when one is
        // given, otherwise from Level.tileGrid.
        level = Level.levelContainer.gameObject;
        if (newTileGrid == null) { tileGrid = Level.tileGrid; } else { tileGrid = newTileGrid; }
        if (level == null) { return; }

        Transform meshContainer = level.transform.Find("Meshes");
        // Without the "Meshes" container there is nowhere to attach the minimap, so nothing is
        // generated.
        if (meshContainer == null) { Debug.Log("Minimap: Unable to find mesh container. If custom scene, please reload tileGrid to generate proper mesh containers"); return; }

        minimapTrans = level.transform.Find("Meshes/Minimap");
        // An existing "Minimap" child is reused, and GenerateMinimapMeshes clears its old
        // sections.
        if (minimapTrans == null)
        {
            GameObject go = new GameObject();
            minimapTrans = go.transform;
            minimapTrans.SetParent(meshContainer);
            // The x and y position depends on mode, while every branch puts the container at
            // minimapZVal on z.
            if (mode == MinimapMode.CRAFTED_ROOM_FINAL) { minimapTrans.localPosition = new Vector3(8f, -(8 + WallGenerator.wallHeight), minimapZVal); }
            else if (mode == MinimapMode.CRAFTED_ROOM) { minimapTrans.localPosition = new Vector3(0f, 0f, minimapZVal); }
            else { minimapTrans.localPosition = new Vector3(minimapTrans.localPosition.x, minimapTrans.localPosition.y, minimapZVal); }
            go.name = "Minimap";
        }
        GenerateMinimapMeshes();
    }

    private void Start()
    {
        // Subscribes to level generation, so a compass indicator marks the start room each time a
        // level is built.
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGeneratedEvent;
    }

    private void OnLevelWasLoaded(int level)
    {
        // Outside tier scenes the floor label is cleared and the camera turned off; otherwise the
        // current stage string is shown and the minimap enabled.
        if (!NextLevelLoader.InTierScene())
        {
            floorIndicatorText.text = string.Empty;
            Disable();
            return;
        }

        floorIndicatorText.text = GameController.CurrentStageStr;
        Activate();
    }

    public void OnLevelGeneratedEvent()
    {
        // Only tier scenes get the start-room indicator.
        if (!NextLevelLoader.InTierScene()) { return; }

        // CompassIndicator spawn at start room
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.StartRoom, Level.startPosition, null, 2.75f);
    }

    public void Disable()
    {
        minimapCamera.enabled = false;
    }

    public void Activate()
    {
        // Adjusts the layout for the current language before the camera starts rendering.
        SetFontSize();
        minimapCamera.enabled = true;
    }

    public void SetFontSize()
    {
        // Resetting the scale and skull position first keeps per-language offsets from stacking
        // across calls; languages not listed here keep these defaults.
        enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos;

        floorIndicatorText.transform.localScale = Vector3.one;
        revealPercentageText.transform.localScale = Vector3.one;

        if (TextManager.currentLanguage == ChaosLang.Spanish)
        {
            floorIndicatorText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            revealPercentageText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(24f, 0f);
        }
        else if (TextManager.currentLanguage == ChaosLang.Korean)
        {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            revealPercentageText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-72f, 0f);
        }
        else if (TextManager.currentLanguage == ChaosLang.Japanese)
        {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            revealPercentageText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-72f, 0f);
        }
        else if (TextManager.currentLanguage == ChaosLang.Chinese)
        {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            revealPercentageText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-50f, 0f);
        }
        else if (TextManager.currentLanguage == ChaosLang.French)
        {
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(10f, 0f);
        }
        else if (TextManager.currentLanguage == ChaosLang.Russian)
        {
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-18f, 0f);
        }
    }

    public void SetMinimapRect(Rect givenRect)
    {
        minimapCamera.rect = givenRect;
    }

    public bool IsActive()
    {
        return minimapCamera.enabled;
    }

    private void LateUpdate()
    {
        // Follows the main camera on x and y while keeping its own z; LateUpdate runs after every
        // Update in the frame.
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z);
    }

    private void Update()
    {
        // Redraws the percentage every frame from the shared counters.
        revealPercentageText.text = RevealedPercentage;
    }

    public void SetSizePercentage(float givenValue)
    {
        // givenValue is doubled, so 0.5 keeps the original size, and the lerp factor is givenValue
        // itself, clamped by Mathf.Lerp to 0..1. For example, 0.5 gives y 0.488 with the original
        // width and height, and 1 gives y 0.188 at double size.
        minimapSizePercentage = givenValue * 2f;
        GameController.minimap.SetMinimapRect(new Rect(0.018f, Mathf.Lerp(0.788f, 0.188f, minimapSizePercentage * 0.5f), minimapOriginalRect.width * minimapSizePercentage, minimapOriginalRect.height * minimapSizePercentage));
    }

    public enum MinimapMode
    {
        STAGE_ARCHITECT,
        CRAFTED_ROOM,
        CRAFTED_ROOM_FINAL
    } //These indicate what sort of scene the player has loaded - a stage made by stage architect, or a dungeon crafted level, and whether it's the final area in game.
}
