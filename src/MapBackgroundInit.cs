/*
 * Builds a horizontally dragged level map out of numbered background slices and level icons, and
 * keeps only the textures near the view in memory. Start registers the component with
 * GameController and starts Init, which waits for a screen height and then runs
 * InitPositionsToScreen. That step fits one slice to the screen below the top panel, creates a
 * UITexture per slice and starts InitLevelIcons to place icons from the levels JSON. Afterwards
 * Update, on each frame the map has moved, enables slices near the view, loads their images
 * through GetMapBackground, blocks dragging into slices whose files are absent and frees distant
 * textures.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MapBackgroundInit : MonoBehaviour
{
    public UIPanel panel;
    public GameObject mapBackgroundHolder;
    /// <summary>
    /// Level icons keyed by level number; AddLevel fills it, InitLevelIcons replaces it and
    /// UpdateMap recycles its icons.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, LevelIconManager> iconsManagers;
    public UIDragObject mapBackgroundUIDrag;
    public Transform levelsHolder;
    public LevelIconManager levelIconPrefab;
    /// <summary>
    /// Parents for level icons, one per slice and 20 levels each; index is the slice number minus
    /// 1.
    /// </summary>
    public GameObject[] levelsAreas;
    public BoxCollider mapCollider;
    public UISprite moreLevels;

    /// <summary>
    /// Set one frame after Init starts slice setup, so it can be true before inited is.
    /// </summary>
    [HideInInspector]
    public bool mapSceneLoaded;
    [HideInInspector]
    public Transform tr;
    /// <summary>
    /// Set by InitPositionsToScreen once the first slices exist; Update does nothing until then.
    /// </summary>
    [HideInInspector]
    public bool inited;
    string device;
    /// <summary>
    /// Height of the top bar, 70 times dialogsMulty; the map and the icon holder shift by half of
    /// it.
    /// </summary>
    [HideInInspector]
    public float topPanelHeight;

    int[] backgroundZones;
    /// <summary>
    /// Total slice count; slices are numbered 1 through this value.
    /// </summary>
    int _background_parts_quantity = 90;
    /// <summary>
    /// Slices numbered up to this value load from Resources, higher ones from files in persistent
    /// data.
    /// </summary>
    int _background_parts_inresourses = 1;
    /// <summary>
    /// When true, AddMapBackground keeps the given slice number and InitPositionsToScreen creates
    /// every slice.
    /// </summary>
    bool fullMode;
    /// <summary>
    /// Scale from stored level coordinates to map units: fitted slice height over pixelSize over
    /// 1050, halved on the listed retina device names.
    /// </summary>
    float mapMulty;
    int currentZone;
    bool allowSlide;
    float slideLastX = 0f;
    /// <summary>
    /// Halves slice size on the device names checked in InitPositionsToScreen, otherwise 1.
    /// </summary>
    float corrector;
    float _last_pic_multy = 1f;
    /// <summary>
    /// Width and height of one slice in map units after screen fitting, truncated to whole numbers.
    /// </summary>
    [HideInInspector]
    public float map_tex_width;
    [HideInInspector]
    public float map_tex_height;
    [HideInInspector]
    public float mapWidth;
    [HideInInspector]
    public float mapWidthReal;
    float mapNotLoadedWidth;
    /// <summary>
    /// First slice built in the initial pass, derived from the active zone at two zones per slice,
    /// never below 1.
    /// </summary>
    int start_slices_loaded_index;
    /// <summary>
    /// Widens the GetMapBackground window on both sides; raised by one when a level was just
    /// finished.
    /// </summary>
    int max_slices_loaded_delta = 0;

    int textureSize;
    bool onDragAllowed;
    /// <summary>
    /// Slice widgets keyed by slice number; a null mainTexture marks a slice whose image is not
    /// loaded.
    /// </summary>
    Dictionary<int, UITexture> _map_backgrounds;
    List<Transform> _map_backgrounds_tr;
    Shader mapShader;
    /// <summary>
    /// Map position seen on the previous moving frame; Update compares against it to detect
    /// movement.
    /// </summary>
    Vector3 _oldMapPosition;
    bool _levelsInited;
    int mapPartsAdded;

    /// <summary>
    /// Drag stops at these x positions while a needed slice file is absent; 0 means no limit on
    /// that side.
    /// </summary>
    float map_x_left_limit = 0;
    float map_x_right_limit = 0;

    [HideInInspector]
    public bool leveFinishedMode = false;

    void Start()
    {
        // A finished level widens the slice loading window by one on each side.
        if (GameController.Instance.levelFinished > 0)
        {
            UserController.Instance.finishedLevel = GameController.Instance.levelFinished;
            leveFinishedMode = true;
            max_slices_loaded_delta++;
        }
        mapBackgroundUIDrag.panelRegion = panel;
        iconsManagers = new Dictionary<int, LevelIconManager>();
        tr = transform;
        GameController.Instance.InitZoneNum();
        // (activeZone + 1) / 2 is integer division before rounding, so zone 4 gives 2.
        currentZone = Mathf.RoundToInt((GameController.Instance.activeZone + 1) / 2);
        levelIconPrefab.CreatePool(30);
        StartCoroutine(Init());
        GameController.Instance.mapBackground = this;
        // Init yields a frame before any slice is built, so this is assigned before
        // AddMapBackground reads it.
        mapShader = Shader.Find("Unlit/Texture");
    }

    public void Clean()
    {
        // Drops the slice dictionary and list without destroying the widgets they point to.
        _map_backgrounds = null;
        _map_backgrounds_tr = null;
    }

    /// <summary>
    /// Polls each frame until GameController reports a nonzero screen height, builds the slice
    /// containers only on the first run, and flags the scene loaded one frame later while slice
    /// setup may still be running.
    /// </summary>
    IEnumerator Init()
    {
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (GameController.Instance.screenHeight == 0);

        if (!inited)
        {
            _map_backgrounds = new Dictionary<int, UITexture>();
            _map_backgrounds_tr = new List<Transform>();
            StartCoroutine(InitPositionsToScreen());
        }
        yield return new WaitForEndOfFrame();
        mapSceneLoaded = true;
    }

    float texturesLastTest = 0;
    float texturesTestDelta = 1f;

    void Update()
    {
        // Work happens only after inited is set, and only on frames where the map was dragged or
        // repositioned.
        if (inited && _oldMapPosition != tr.localPosition)
        {
            GameController.Instance.UserActive();

            Vector3 pos = tr.localPosition;
            // Past the left limit the drag is cancelled and the map pulled back 50 scaled units; a
            // positive PlayerPrefs ready flag clears both limits, otherwise the loading dialog
            // opens when no dialog is open and the frame ends.
            if (map_x_left_limit != 0 && pos.x >= map_x_left_limit)
            {
                mapBackgroundUIDrag.CancelMovement();
                pos.x = map_x_left_limit;
                pos.x -= 50 * GameController.Instance.dialogsMulty;
                tr.localPosition = pos;
                _oldMapPosition = pos;
                if (PlayerPrefs.HasKey("map_backgrounds_ready") && PlayerPrefs.GetInt("map_backgrounds_ready") > 0)
                {
                    map_x_left_limit = 0;
                    map_x_right_limit = 0;
                }
                else
                {
                    if (DialogsController.Instance.openedDialogs.Count == 0)
                    {
                        MapLoadingDialog loadingDialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                        DialogsController.Instance.Show(loadingDialog.gameObject, false, true);
                    }
                    return;
                }
            }
            // Same handling as the left limit, for movement toward lower x.
            if (map_x_right_limit != 0 && pos.x <= map_x_right_limit)
            {
                mapBackgroundUIDrag.CancelMovement();
                pos.x = map_x_right_limit;
                pos.x += 50 * GameController.Instance.dialogsMulty;
                tr.localPosition = pos;
                _oldMapPosition = pos;
                if (PlayerPrefs.HasKey("map_backgrounds_ready") && PlayerPrefs.GetInt("map_backgrounds_ready") > 0)
                {
                    map_x_left_limit = 0;
                    map_x_right_limit = 0;
                }
                else
                {
                    if (DialogsController.Instance.openedDialogs.Count == 0)
                    {
                        MapLoadingDialog loadingDialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                        DialogsController.Instance.Show(loadingDialog.gameObject, false, true);
                    }
                    return;
                }
            }

            // Positive when the map moved toward lower x; its sign decides which side gets the
            // drag limit.
            float deltaX = _oldMapPosition.x - pos.x;
            int texturesAdded = 0;
            int start = -1;
            foreach (KeyValuePair<int, UITexture> pair in _map_backgrounds)
            {
                // A slice counts as near the view when its scaled x lies within 1.5 slice widths
                // of -tr.localPosition.x. Example: width 1000 and map x -5000 keep slices whose
                // scaled x is between 3500 and 6500.
                if (pair.Value.transform.localPosition.x * tr.localScale.x < 1.5 * map_tex_width - tr.localPosition.x && pair.Value.transform.localPosition.x * tr.localScale.x > -1.5 * map_tex_width - tr.localPosition.x)
                {
                    if (!pair.Value.enabled)
                    {
                        if (pair.Value.mainTexture == null)
                        {
                            pair.Value.mainTexture = GetMapBackground(pair.Key);
                        }
                        // A null texture means the file is not on disk yet, so the loading dialog
                        // opens and limits are set three slice widths apart, starting at the
                        // current position.
                        if (pair.Value.mainTexture == null)
                        {
                            MapLoadingDialog loadingDialog = DialogsController.Instance.GetDialog("MapLoadingDialog") as MapLoadingDialog;
                            DialogsController.Instance.Show(loadingDialog.gameObject, false, true);

                            mapBackgroundUIDrag.CancelMovement();
                            if (deltaX < 0)
                            {
                                map_x_left_limit = tr.localPosition.x;
                                map_x_right_limit = tr.localPosition.x - map_tex_width * 3;
                            }
                            else
                            {
                                map_x_right_limit = tr.localPosition.x;
                                map_x_left_limit = tr.localPosition.x + map_tex_width * 3;
                            }
                        }
                        pair.Value.enabled = true;
                    }

                    if (pair.Value.mainTexture == null)
                    {
                        pair.Value.mainTexture = GetMapBackground(pair.Key);
                    }

                    // The slice number minus 1 indexes levelsAreas, so that array needs an entry
                    // for every slice number.
                    if (!levelsAreas[pair.Key - 1].activeInHierarchy)
                    {
                        levelsAreas[pair.Key - 1].SetActive(true);
                    }
                    // Ends as the key of the last near slice enumerated; the release step below
                    // keeps slices within 3 of it.
                    start = pair.Key;
                }
                else
                {
                    if (pair.Value.enabled)
                    {
                        pair.Value.enabled = false;
                    }
                    // Areas are hidden only once _levelsInited is set, one second after
                    // InitLevelIcons starts.
                    if (_levelsInited && levelsAreas[pair.Key - 1].activeInHierarchy)
                    {
                        levelsAreas[pair.Key - 1].SetActive(false);
                    }
                }
                // Counts every slice holding a texture, near or far.
                if (pair.Value.mainTexture != null)
                {
                    texturesAdded++;
                }
            }
            _oldMapPosition = pos;
            // At most once per texturesTestDelta seconds, and only with more than 9 textures
            // loaded, textures of slices 3 and up lying 3 or more slices from start are released.
            if (Time.realtimeSinceStartup - texturesLastTest > texturesTestDelta)
            {
                texturesLastTest = Time.realtimeSinceStartup;
                if (texturesAdded > 9)
                {
                    List<Texture> removeTextures = new List<Texture>();
                    int textureIndex = 0;
                    foreach (KeyValuePair<int, UITexture> pair in _map_backgrounds)
                    {
                        if (pair.Key >= 3)
                        {
                            if (pair.Value.mainTexture != null)
                            {
                                textureIndex++;
                                if (pair.Key <= start - 3 || pair.Key >= start + 3)
                                {
                                    // Moving toward lower x releases the earliest far slices while
                                    // more than 9 would remain; otherwise textured slices past the
                                    // eighth go. Example: 12 textured with deltaX > 0 releases
                                    // those with textureIndex 1 and 2.
                                    if (deltaX > 0)
                                    {
                                        if (texturesAdded - textureIndex > 9)
                                        {
                                            removeTextures.Add(_map_backgrounds[pair.Key].mainTexture);
                                            _map_backgrounds[pair.Key].mainTexture = null;
                                        }
                                    }
                                    else if (textureIndex > 8)
                                    {
                                        removeTextures.Add(_map_backgrounds[pair.Key].mainTexture);
                                        _map_backgrounds[pair.Key].mainTexture = null;
                                    }
                                }
                            }
                        }
                    }
                    for (int i = 0; i < removeTextures.Count; i++)
                    {
                        // Passing true lets DestroyImmediate destroy the texture asset itself; its
                        // widget reference was cleared first.
                        DestroyImmediate(removeTextures[i], true);
                    }
                    removeTextures = new List<Texture>();
                }
            }
        }
    }

    IEnumerator InitPositionsToScreen()
    {
        device = retinaProAtlasController.realDeviceName;

        corrector = 1f;
        if (device == "iPhone@2x" || device == "iPad@2x")
        {
            corrector = 0.5f;
        }
        if (device == "android1200")
        {
            corrector = 0.5f;
        }

        fullMode = true;
        // Slice 1 must exist under map_backgrounds in Resources for this device, because its pixel
        // size sets every slice size.
        Texture2D[] assetPics = new Texture2D[_background_parts_inresourses];
        for (int i = 1; i <= _background_parts_inresourses; i++)
        {
            assetPics[i - 1] = GetMapBackground(i);
        }
        map_tex_width = assetPics[0].width * GameController.Instance.pixelSize;
        map_tex_height = assetPics[0].height * GameController.Instance.pixelSize;
        
        // Example: activeZone 7 gives 8 / 2 = 4, minus 1, so slice 3 is built first.
        start_slices_loaded_index = Mathf.RoundToInt((GameController.Instance.activeZone + 1) / 2) - 1;
        if (start_slices_loaded_index < 1)
            start_slices_loaded_index = 1;
        int lastSlice = start_slices_loaded_index + 4;
        if (fullMode) lastSlice = _background_parts_quantity;
        if (lastSlice > _background_parts_quantity) lastSlice = _background_parts_quantity;

        topPanelHeight = 70 * GameController.Instance.dialogsMulty;
        levelsHolder.localPosition = new Vector3(0f, topPanelHeight * 0.5f, 0f);

        // Scales the slice so its height fills the screen below the top panel. Example: height
        // 1050, Screen.height 768, panel 70 gives 698 / 1050, about 0.665.
        float secondCorrector = 1f;
        float fixedScreenHeight = Screen.height - topPanelHeight;
        if (map_tex_height != fixedScreenHeight)
        {
            secondCorrector = fixedScreenHeight / map_tex_height;
        }

        // Both factors multiply, so the halving devices end at half the fitted height; the casts
        // drop fractions.
        map_tex_width = (int)(map_tex_width * corrector * secondCorrector);
        map_tex_height = (int)(map_tex_height * corrector * secondCorrector);
        // One unit is subtracted per slice, in step with the per-slice shift in AddMapBackground.
        // Example: width 1000 gives 89910.
        mapWidth = _background_parts_quantity * map_tex_width - _background_parts_quantity;
        mapWidthReal = mapWidth;
        mapCollider.size = new Vector3(mapWidth, map_tex_height, 0f);
        // Centring at half the width makes the collider span x 0 to mapWidth.
        mapCollider.center = new Vector3(mapWidth * 0.5f, 0f, 0f);
        mapMulty = map_tex_height / GameController.Instance.pixelSize / 1050f;

        if (device == "iPhone@2x" || device == "iPad@2x")
        {
            mapMulty *= 0.5f;
        }
        if (device == "android1200")
        {
            mapMulty *= 0.5f;
        }

        Vector3 pos = transform.localPosition;
        pos.y = Mathf.Round(topPanelHeight * -0.5f);
        transform.localPosition = pos;

        // Runs alongside slice creation; it reads map_tex_width and mapMulty, which are already
        // set here.
        StartCoroutine(InitLevelIcons());

        // Slices outside the GetMapBackground window still get a widget with no texture, for
        // Update or LoadNextSlices to fill later.
        for (int i = start_slices_loaded_index; i <= lastSlice; i++)
        {
            if (i <= _background_parts_inresourses)
            {
                AddMapBackground(assetPics[i - 1], i);
            }
            else
            {
                AddMapBackground(GetMapBackground(i, start_slices_loaded_index), i);
            }
        }
        yield return new WaitForEndOfFrame();
        // Set one frame after the widgets exist, which lets Update begin tracking movement.
        inited = true;
        DialogsController.Instance.HideLoadingSmooth();
        if (fullMode)
        {
            yield return new WaitForEndOfFrame();
            // Slices before the start index are added one frame later, after the loading overlay
            // starts hiding.
            if (start_slices_loaded_index > 1)
            {
                for (int i = 1; i < start_slices_loaded_index; i++)
                {
                    if (i <= _background_parts_inresourses)
                    {
                        AddMapBackground(assetPics[i - 1], i);
                    }
                    else
                    {
                        AddMapBackground(GetMapBackground(i, start_slices_loaded_index), i);
                    }
                }
            }
        }
        // Asks the server component for background files unless a download is already running.
        if (!ServerController.Instance.mapBackgroundDownloadInProcess)
        {
            ServerController.Instance.GetBackgroundIfNeeded();
        }
        yield return new WaitForEndOfFrame();
        StartCoroutine(DialogsController.Instance.ShowMapStartDialogs());
    }

    void AddMapBackground(Texture2D asset, int num)
    {
        // Outside fullMode, slices are numbered in creation order instead of by the given number.
        if (!fullMode)
        {
            mapPartsAdded++;
            num = mapPartsAdded;
        }

        float tex_width = map_tex_width;
        float tex_height = map_tex_height;
        // No widget is made while the slice height is still 0.
        if (tex_height != 0)
        {
            float picsOverlappingCorrector = 1f;
            Vector3 pos = new Vector3(0f, 0f, 0);
            // Each slice after the first shifts left by its own number. Example: width 1000, slice
            // 3 goes to 2000 - 3 = 1997.
            pos.x = (num - 1) * map_tex_width;
            if (num > 1)
            {
                pos.x -= (num) * picsOverlappingCorrector;
            }

            // Integer division drops the tenths, so x becomes a whole number; 1997.46 becomes
            // 19975 tenths, then 1997.
            int xTenths = Mathf.RoundToInt(pos.x * 10);
            int xWhole = Mathf.RoundToInt(xTenths / 10);
            int xTenthsRemainder = xTenths % 10;

            pos.x = xWhole;

            UITexture slice = NGUITools.AddWidget<UITexture>(mapBackgroundHolder);
            // Each slice gets its own material using the unlit shader found in Start.
            slice.material = new Material(mapShader);
            slice.material.mainTexture = asset;
            // Depth cycles from 1 to 10: slice 9 gets 10, slice 10 gets 1.
            slice.depth = (num % 10) + 1;
            // With a left pivot, localPosition.x is the slice's left edge.
            slice.pivot = UIWidget.Pivot.Left;
            slice.transform.localScale = new Vector3(1f, 1f, 0f);
            slice.transform.localPosition = pos;
            slice.width = Mathf.RoundToInt(tex_width);
            slice.height = Mathf.RoundToInt(tex_height);
            slice.name = "Background" + num;
            // Add throws on a repeated slice number, so each number is added once until UpdateMap
            // clears the dictionary.
            _map_backgrounds.Add(num, slice);
            _map_backgrounds_tr.Add(slice.transform);
        }
    }

    public IEnumerator InitLevelIcons()
    {
        // Starts two zones back and is made odd and at least 1. Example: activeZone 6 gives 4,
        // then 3, so levels 21 to 40 form the active range.
        int startZone = GameController.Instance.activeZone - 2;
        if (startZone % 2 == 0)
            startZone--;
        if (startZone < 1)
        {
            startZone = 1;
        }

        int startZoneLevel = (startZone - 1) * 10 + 1;
        int endActiveZoneLevel = (startZone + 1) * 10;
        // maxLevel rounded up to a multiple of 10, for example 47 becomes 50.
        int endZoneLevel = Mathf.RoundToInt(Mathf.Ceil(UserController.Instance.maxLevel / 10f) * 10);
        iconsManagers = new Dictionary<int, LevelIconManager>();
        Vector3 positionStart = Vector3.zero;
        Vector3 positionAdd = new Vector3(map_tex_width, 0f, 0f);
        int positionMulty = 0;
        if (fullMode)
        {
            // Offsets icons by one slice width per slice skipped before startZone; startZone 3
            // gives one width.
            positionStart = positionAdd * (Mathf.RoundToInt((startZone + 1) / 2) - 1);
        }

        for (int i = startZoneLevel; i <= endZoneLevel; i++)
        {
            // Each further 20 levels past the active range moves icons one more slice width to the
            // right.
            if (i > endActiveZoneLevel && i % 20 == 1)
            {
                positionMulty++;
            }

            AddLevel(i, positionStart, positionAdd, positionMulty, endActiveZoneLevel);
        }

        int currentLevel = UserController.Instance.maxLevel;
        if (UserController.Instance.currentLevel > 0)
        {
            currentLevel = UserController.Instance.currentLevel;
        }
        // A backMapPosition of 1 means no saved position; RepositionBackgroundToPosition resets it
        // to 1 after use.
        if (GameController.Instance.backMapPosition != 1f)
        {
            StartCoroutine(RepositionBackgroundToPosition(GameController.Instance.backMapPosition));
        }
        else if (currentLevel >= startZoneLevel && currentLevel <= endZoneLevel)
        {
            StartCoroutine(RepositionBackgroundTocurrentLevelIcon(currentLevel));
        }
        else
        {
            // With nothing to centre on, dragging is allowed at once.
            onDragAllowed = true;
        }

        if (fullMode)
        {
            StartCoroutine(InitLeftLevelsInBackground(startZoneLevel, positionAdd));
        }
        // _levelsInited waits one second so Update does not hide level areas while icons are still
        // being placed.
        yield return new WaitForSeconds(1f);
        _levelsInited = true;
    }

    IEnumerator InitLeftLevelsInBackground(int startZoneLevel, Vector3 positionAdd)
    {
        yield return new WaitForSeconds(0.5f);
        int positionMulty = 0;
        Vector3 positionStart = Vector3.zero;
        // Adds levels below startZoneLevel; levels 1 to 20 get no offset, 21 to 40 one slice
        // width, and so on, yielding a frame at each boundary.
        if (startZoneLevel > 1)
        {
            for (int i = 1; i < startZoneLevel; i++)
            {
                if (i > 10 && i % 20 == 1)
                {
                    positionMulty++;
                    yield return new WaitForEndOfFrame();
                }

                AddLevel(i, positionStart, positionAdd, positionMulty, 10);
            }
        }
        yield return new WaitForSeconds(0.1f);
        // Hides the areas of slices before the start index, one per frame.
        for (int i = 0; i < start_slices_loaded_index - 1; i++)
        {
            NGUITools.SetActive(levelsAreas[i], false);
            yield return new WaitForEndOfFrame();
        }
    }

    void AddLevel(int i, Vector3 positionStart, Vector3 positionAdd, int positionMulty, int endActiveZoneLevel)
    {
        // Level i is read from index i - 1; a missing or shorter levels list leaves the level
        // without an icon.
        if (GameController.Instance.levelsPositions["levels"] == null || GameController.Instance.levelsPositions["levels"].list.Count <= i - 1)
        {
            return;
        }
        JSONObject level = GameController.Instance.levelsPositions["levels"].list[i - 1];
        int num = (int)level["num"].n;
        float x = (float)level["x"].n;
        float y = (float)level["y"].n;
        string avatarPosition = "b";
        if (level.HasField("a") && level["a"].type == JSONObject.Type.STRING)
        {
            avatarPosition = level["a"].str;
        }
        Vector3 position = Vector3.zero;
        // Only levels up to maxLevel get an icon.
        if (num <= UserController.Instance.maxLevel)
        {
            LevelIconManager iconManager = levelIconPrefab.Spawn();
            Transform levelIcon = iconManager.transform;
            // Zero-based slice index at 20 levels per slice; level 41 gives ceil(2.05) - 1 = 2.
            int roundZone = Mathf.RoundToInt(Mathf.Ceil(num / 20f)) - 1;
            levelIcon.parent = levelsAreas[roundZone].transform;
            levelIcon.localScale = Vector3.one;

            // Coordinates of levels 461 to 800 are scaled to 0.7.
            float rightmul = (num >= 461 && num <= 800) ? 0.7f : 1f;
            position = new Vector3(x, y, 0f) * mapMulty * rightmul;
            position.y -= topPanelHeight * 0.5f * GameController.Instance.pixelSize;
            if (Screen.width >= 1000)
                position.y -= 20 * GameController.Instance.dialogsMulty;
            if (retinaProAtlasController.realDeviceName == "iPhone@2x")
            {
                position.x -= roundZone * 0.61f;
                position.y -= 8f;
            }
            levelIcon.localPosition = position;

            if (num > endActiveZoneLevel)
            {
                levelIcon.localPosition += positionAdd * positionMulty;
            }

            if (num > 620 && num <= 800)
            {
                levelIcon.localPosition += (new Vector3(-15f, 35f, 0f) * GameController.Instance.dialogsMulty);
            }

            levelIcon.localPosition += positionStart;
            // Ten levels per location, so level 41 has locationID 5.
            iconManager.locationID = Mathf.RoundToInt(Mathf.Ceil(num / 10f));
            iconManager.levelID = num;
            iconManager.avatarPosition = avatarPosition;
            iconManager.StartNow();
            // Add throws on a repeated level; InitLeftLevelsInBackground adds only levels below
            // startZoneLevel, so its range does not overlap InitLevelIcons.
            iconsManagers.Add(num, iconManager);

            // Shows the moreLevels sprite above the icon of level 1800 or higher.
            if (num >= 1800)
            {
                moreLevels.transform.localPosition = levelIcon.localPosition + new Vector3(10f, 210f, 0f) * GameController.Instance.dialogsMulty;
                moreLevels.enabled = true;
            }
        }
    }

    public void UpdateMap()
    {
        // Icons are recycled, and the next InitLevelIcons call replaces the dictionary.
        if (iconsManagers.Count > 0)
        {
            foreach (KeyValuePair<int, LevelIconManager> pair in iconsManagers)
            {
                pair.Value.Recycle();
            }
        }
        foreach (UITexture slice in _map_backgrounds.Values)
        {
            Destroy(slice.gameObject);
        }
        _map_backgrounds.Clear();
        _map_backgrounds_tr.Clear();
        // Rebuilds slices and icons from scratch with the current user data.
        StartCoroutine(InitPositionsToScreen());
    }

    IEnumerator RepositionBackgroundTocurrentLevelIcon(int id)
    {
        // Clamps the id to the range 1 to 1800 before the icon is looked up.
        if (id < 1)
        {
            id = 1;
        }
        if (id > 1800)//max level
        {
            id = 1800;
        }
        Vector3 background = GameController.Instance.mapBackground.transform.localPosition;
        LevelIconManager levelIcon = GameController.Instance.GetLevelIcon(id);
        if (levelIcon == null)
        {
            Debug.LogError("Cannot find level by ID = " + id);
            yield break;
        }
        yield return new WaitForSeconds(0.2f);
        Vector3 icon = levelIcon.transform.localPosition;
        // Centres the map horizontally on the icon.
        float deltaX = icon.x - GameController.Instance.screenWidth * GameController.Instance.pixelSize * 0.5f;
        float deltaY = GameController.Instance.screenHeight * GameController.Instance.pixelSize * 0.5f - icon.y;
        Vector3 map_pos = tr.localPosition;
        // Example: icon x 5200, screenWidth 1024 and pixelSize 1 put the map at x -4688; y is left
        // as it was.
        map_pos.x = -deltaX;
        tr.localPosition = map_pos;

        mapBackgroundUIDrag.CheckBounds();
        yield return new WaitForSeconds(0.5f);
        // Dragging is enabled 0.5 seconds after the map is placed.
        onDragAllowed = true;
    }

    IEnumerator RepositionBackgroundToPosition(float x)
    {
        Vector3 background = GameController.Instance.mapBackground.transform.localPosition;
        yield return new WaitForSeconds(0.2f);
        float deltaX = x;
        float deltaY = 0f;
        // Restores a saved x with y 0, then clears the saved value so the next return centres on
        // an icon.
        tr.localPosition = new Vector3(deltaX, deltaY, 0f);
        GameController.Instance.backMapPosition = 1f;
        mapBackgroundUIDrag.CheckBounds();
        yield return new WaitForSeconds(0.5f);
        onDragAllowed = true;
    }

    /// <summary>
    /// With ignored limits, fills at most one missing slice scanning down from the start index,
    /// then keeps scanning up from start + delta + 2 until two are filled in total. Every slice in
    /// both ranges must already be in _map_backgrounds.
    /// </summary>
    public void LoadNextSlices()
    {
        int slicesAdded = 0;
        for (int i = start_slices_loaded_index - max_slices_loaded_delta; i >= 1; i--)
        {
            if (_map_backgrounds[i].mainTexture == null)
            {
                Texture backTexture = GetMapBackground(i, start_slices_loaded_index, true);
                if (backTexture != null)
                {
                    _map_backgrounds[i].mainTexture = backTexture;
                    slicesAdded++;
                    if (slicesAdded >= 1)
                    {
                        break;
                    }
                }
            }
        }
        for (int i = start_slices_loaded_index + max_slices_loaded_delta + 2; i <= _background_parts_quantity; i++)
        {
            if (_map_backgrounds[i].mainTexture == null)
            {
                Texture backTexture = GetMapBackground(i, start_slices_loaded_index, true);
                if (backTexture != null)
                {
                    _map_backgrounds[i].mainTexture = backTexture;
                    slicesAdded++;
                    if (slicesAdded >= 2)
                    {
                        break;
                    }
                }
            }
        }
        if (slicesAdded >= 4)
        {
            start_slices_loaded_index = start_slices_loaded_index + 2;
        }
    }

    Texture2D GetMapBackground(int pic_id, int start = 0, bool ignore_limits = false)
    {
        Texture2D pic = null;

        // Without ignore_limits, only slices from start - delta to start + 2 + delta load; start 5
        // and delta 1 allow 4 to 8. A start of 0 skips the check.
        int subStartIndex = 0;
        int subEndIndex = 2;

        if (max_slices_loaded_delta > 0)
        {
            subStartIndex += max_slices_loaded_delta;
            subEndIndex += max_slices_loaded_delta;
        }

        if (start != 0)
        {
            if (pic_id < start - subStartIndex || pic_id > start + subEndIndex)
            {
                if (!ignore_limits)
                {
                    return pic;
                }
            }
        }

        if (pic_id <= _background_parts_inresourses)
        {
            // device is set at the top of InitPositionsToScreen, before the first call here.
            pic = Resources.Load("map_backgrounds/" + device + "/map_" + pic_id) as Texture2D;
            return pic;
        }

        string devName = retinaProAtlasController.realDeviceName;
        string dataPath = Application.persistentDataPath;//path to persistentDataDirectory data
        string filePath = Path.Combine(dataPath, "MapBackgrounds");
        filePath = Path.Combine(filePath, devName);
        // Example path: persistentDataPath/MapBackgrounds/<device name>/map_7.jpg.
        filePath = Path.Combine(filePath, "map_" + pic_id + ".jpg");

        if (!File.Exists(filePath))
        {
            UDebug.LogWarning("Warning. Cannot load map background from persistent data by link [" + filePath + "]");
            return pic;
        }
        else
        {
            pic = new Texture2D(256, 256, TextureFormat.DXT1, false);
            WWW www = new WWW("file://" + filePath);
            // Busy-waits on the calling thread until the file read finishes, so the texture is
            // ready when returned.
            while (!www.isDone) { }
            // The placeholder 256x256 texture is replaced by the loaded, non-readable texture.
            pic = www.textureNonReadable;
        }
        return pic;
    }
}
