/*
 * Builds the game world from islands and then serves as the hub the rest of the game calls into.
 * Start lays out island objects for a custom map, a saved game or a new game. Update waits until
 * every island has its mesh, merges their hex maps into one world grid with neighbours linked
 * across islands, and builds the fog mesh, the shore-foam texture and the camera bounds; the
 * progress bar completing then calls StartGame. A saved game loads in two steps that share
 * _savedGame: LoadIslands runs during Start and LoadPlayers once the grid exists. The rest looks
 * up hexes, converts them to plane positions, places, moves and removes units and cities, saves
 * games, settles diplomacy and trade gold, drives UI panels and reports the first exception
 * logged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DalreLor.MyCiv;
using System.Linq;
using System.IO;
using System.Xml;
using System.Security;
using System.Globalization;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using DalreLor.Shared.Camera;
using UnityEngine.UI;

namespace DalreLor.Shared.Hex {
	public partial class HexWorld : MonoBehaviour {

		/// <summary>
		/// The running world. Global clears it when a game ends.
		/// </summary>
		public static HexWorld instance;

		// Settings of this world and the islands that make it
		public HexWorldParam worldParam;
		/// <summary>
		/// Filled by Update from each island's hexMap, in the order of _islands; SaveGame writes
		/// the islands in this order and LoadIslands recreates them in it.
		/// </summary>
		public List<HexMap> maps = new List<HexMap>();
		/// <summary>
		/// Radius of one hex, from its center to a corner; Awake derives all the tile geometry from
		/// it and every island is handed the same value.
		/// </summary>
		public float hexSize;
		public bool generateBeach;
		/// <summary>
		/// Handed to every island of a new or custom game as its randiomBiome; a loaded island
		/// takes the saved value instead.
		/// </summary>
		public bool randomBiome;
		/// <summary>
		/// When set, AddIsland gives every island the fixed seeds 1 and the Radial shape, so each
		/// debug world is generated the same way.
		/// </summary>
		public bool isDebug;
		public bool hackGold;
		public bool hackTechnologies;

		// Prefabs and art the islands are built from (set in the Inspector)
		public GameObject islandPrefab;
		/// <summary>
		/// AddIsland and AddCustomIsland instantiate this prefab in place of islandPrefab when
		/// worldParam.bumpMapping is set.
		/// </summary>
		public GameObject islandBumpPrefab;
		/// <summary>
		/// ResizeCoast replaces this prefab reference with the instance it creates, so after Start
		/// it names the object in the scene.
		/// </summary>
		public GameObject coast;
		public GameObject mountainObject;
		public GameObject mountainBumpObject;
		public Texture2D mountainHeight;
		public Texture2D hillHeight;
		public int tessellationLevel;
		public int numVerticesPerMountain;
		public GameObject forestObject;
		public Texture2D[] forests;
		public Rect[] forestRects;
		public Texture2D forestTexture;
		public GameObject jungleObject;
		public Texture2D[] jungles;
		public Rect[] jungleRects;
		public Texture2D jungleTexture;
		/// <summary>
		/// The basic fog uses this material asset as it is, while Advanced fog gets a new Material
		/// built from simpleFogShader.
		/// </summary>
		public Material fogMaterial;
		public Shader simpleFogShader;

		// User interface
		public GameObject progressLoading;
		public GameObject messageBoxObject;
		public GameObject diplomacyObject;
		/// <summary>
		/// The five parts of the unit action panel and the panels hidden when a turn ends.
		/// </summary>
		public GameObject[] unitActionParts = new GameObject[5];
		public GameObject uiCities;
		public GameObject uiPlayers;
		public GameObject uiTroops;
		public GameObject uiCommBoard;
		public GameObject uiResourcePanel;
		public GameObject miniMapObject;
		public GameObject miniMapButtonObject;
		/// <summary>
		/// DoEndOfTurn uses it to switch back from the big map before the turn ends.
		/// </summary>
		public UIMiniMapHelper miniMapHelper;
		public UITradeHelper uiTrade;
		public GameObject uiTradeObject;
		/// <summary>
		/// Shared by the player-name box and the crash question; each use hooks its own handlers to
		/// the buttons, so a handler that stays hooked also fires on later uses.
		/// </summary>
		public UIInputBoxHelper inputBoxHelper;
		public InCityUIHelper _inCityUIHelper;
		public UINotificationHelper notificationHelper;
		public UITechnologyHelper technologyUIHelper;
		public UIScoreHelper uiScoreHelper;
		public UITooltip2DHelper uiTooltip2D;
		public UITooltip3DHelper uiTooltip3D;
		public TranslationManager translationManager;
		public CameraHelper cameraTutorial;
		/// <summary>
		/// The gold text reads as gold followed by the gain per turn in brackets, as written by
		/// UpdateResources.
		/// </summary>
		public Button unitsNoActionButton;
		public Button noSearchNotificationButton;
		public Text txtGold;
		public Text txtTurnNumber;

		/// <summary>
		/// Shown for an opponent not met yet, in place of its leader's name and colour.
		/// </summary>
		public string strUnknown;
		/// <summary>
		/// LoadPlayers applies this colour and strUnknown to the score entry of each computer
		/// player whose diplomacy with the user is still Unknown.
		/// </summary>
		public Color colorUnknown;

		/// <summary>
		/// Handlers hooked to the input box's buttons: the OK of the player-name box, and the Yes
		/// and No of the question whether to send the error log after a crash.
		/// </summary>
		public UnityEngine.Events.UnityAction usernameentered;
		/// <summary>
		/// Bound in OnEnable; usernameentered is bound in Awake. The same delegate object must be
		/// used when a listener is added and when it is removed, or RemoveListener finds nothing.
		/// </summary>
		public UnityEngine.Events.UnityAction sendErrorLogConfirmed;
		public UnityEngine.Events.UnityAction sendErrorLogCanceled;

		// Game state
		public Player barbarianPlayer;
		/// <summary>
		/// DeleteUnit clears this when the selected unit is removed; SelectUnitAndSeeIt sets it
		/// together with the UnitSelected game state.
		/// </summary>
		public Unit unitSelected;
		/// <summary>
		/// While this or unitIsMoving is true, DoEndOfTurn does nothing, so a turn cannot end twice
		/// or while a unit is still gliding.
		/// </summary>
		public bool isEndOfTurn;
		/// <summary>
		/// Set by MoveUnitToHex when it starts a glide and cleared when Glide finishes.
		/// </summary>
		public bool unitIsMoving;
		/// <summary>
		/// Only the first exception is reported: CheckCrash sets this and ignores every later one.
		/// </summary>
		public bool bGameCrashed;
		public float onlyAIStartTime;
		/// <summary>
		/// DeleteUnit removes a deleted unit from this list so it is never offered again.
		/// </summary>
		public List<Unit> lstUnitsNoAction = new List<Unit>();
		public List<AdvisorEventType> advisorEvents = new List<AdvisorEventType>();
		private bool _isShowingAdvisorEvents;

		/// <summary>
		/// The weapon animations still playing; a fight waits until it is empty.
		/// </summary>
		public List<GameObject> weaponsPlayed = new List<GameObject>();

		private List<Unit> _attackedUnits = new List<Unit>();

		/// <summary>
		/// The world grid: every island's hexes at their world positions.
		/// </summary>
		private HexData[,] _hexes;
		/// <summary>
		/// The grid's width is the furthest right edge of any island, hexOffset.x plus width; the
		/// height is computed the same way from hexOffset.y plus height.
		/// </summary>
		private int _worldHexWidth;
		private int _worldHexHeight;

		/// <summary>
		/// Read-only outside the class; the value is set only once, by Update, when the grid is
		/// built.
		/// </summary>
		public int worldHexWidth
		{
			get { return _worldHexWidth; }
		}

		public int worldHexHeight
		{
			get { return _worldHexHeight; }
		}

		/// <summary>
		/// Tile geometry derived from hexSize: _tile_s is the radius (center to corner), _tile_h
		/// the height, _tile_w the width and _tile_h_75 the distance between two rows, the same
		/// as the islands' (HexMap) so that the fog and the camera bounds fit them.
		/// </summary>
		private float _tile_s;
		/// <summary>
		/// Half the radius: the height of the upper and lower corners of a hex above and below its
		/// center.
		/// </summary>
		private float _tile_s_med;
		private float _tile_w;
		/// <summary>
		/// Half the width. Worked example with hexSize 1: _tile_h is 2, _tile_w is about 1.732,
		/// _tile_w_med about 0.866 and _tile_h_75 is 1.5.
		/// </summary>
		private float _tile_w_med;
		private float _tile_h;
		private float _tile_h_75;

		/// <summary>
		/// Seeded in Start and drawn on for the seeds and shapes of new islands, so one seed
		/// decides a whole new world.
		/// </summary>
		private DalreLor.Shared.Utils.Random _random;
		private ProgressLoading _progress;
		private CameraHelper _camHelper;
		private UIWaitingHelper _waitingHelper;
		/// <summary>
		/// Found by name in Start; GenerateMapFoam sets the foam texture on this object's material.
		/// </summary>
		private GameObject _waterObj;
		private GameObject _fogObj;
		/// <summary>
		/// Stays null when fog of war is off; SetMapVisibility checks for that before it touches
		/// the fog mesh.
		/// </summary>
		private MeshFilter _fogFilter;
		/// <summary>
		/// The islands in creation order; Update counts them to decide when loading is finished.
		/// </summary>
		private List<HexIsland> _islands = new List<HexIsland>();

		void Awake () {
			// Set before Start instantiates any island, so anything the islands run can already
			// reach HexWorld.instance.
			instance = this;
			worldParam = Global.worldParam;
			// Pointy-top hexes: the height is twice the radius and the width is √3/2 of the
			// height. With hexSize 2 that gives a height of 4, a width of about 3.464 and rows 3
			// apart.
			_tile_s = hexSize;
			_tile_s_med = _tile_s * 0.5f;
			_tile_h = _tile_s * 2;
			_tile_w = Mathf.Sqrt(3) / 2 * _tile_h;
			_tile_w_med = _tile_w * 0.5f;
			_tile_h_75 = _tile_h * 0.75f;
			// Bound once here so that UserNameEntered can remove exactly this delegate from the OK
			// button.
			usernameentered = UserNameEntered;
		}

		/// <summary>
		/// Lays out the islands: the custom map chosen, or one island slot per player on a square.
		/// They generate in their own start; Update joins them into the world.
		/// </summary>
		void Start () {
			_random = new DalreLor.Shared.Utils.Random();
			// UnityEngine.Random.Range with ints excludes its upper bound, so the seed lies
			// between 1 and int.MaxValue - 1 and is never zero.
			_random.seed = (uint)UnityEngine.Random.Range(1, int.MaxValue);
			_camHelper = CameraHelper.instance;
			_waterObj = GameObject.Find("Water");
			InitProgressLoading();
			// A custom map takes precedence over a saved game; an empty savedGameToLoad means a
			// new random world.
			if (Global.customMapSelected != null) {
				// Each line of the map file is handed to the island as one row of tiles.
				string[] tiles = System.IO.File.ReadAllLines(Global.mapsFolder + Global.customMapSelected);
				_islands.Add(AddCustomIsland(tiles, _random.NextInt(), _random.NextInt()).GetComponent<HexIsland>());
				// A custom island builds the map it is handed.
				_islands[0].hexMap = new HexMap();
			} else if (Global.savedGameToLoad != string.Empty) {
				// The saved islands are recreated here with their saved seeds; the players wait
				// for LoadPlayers, because they need the world grid.
				LoadIslands();
			} else {
				// The islands form a square grid with enough slots for the user and every computer
				// player. With 4 computer players, √5 ≈ 2.24 rounds up to 3, giving 9 islands;
				// with 3, √4 gives 4 islands.
				int side = Mathf.CeilToInt(Mathf.Sqrt(worldParam.nbAI + 1));
				// The side of a Medium island in hexes, taken as the square root of its number of
				// points.
				int size = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(HexMapSizeEnum.Medium));
				for (int y = 0; y < side; y++)
					for (int x = 0; x < side; x++)
						_islands.Add(AddIsland(x * size * _tile_w, y * size * _tile_h_75, x * size, y * size, HexMapSizeEnum.Medium).GetComponent<HexIsland>());
			}
			// Runs in all three cases, after the islands have been created.
			ResizeCoast();
		}

		/// <summary>
		/// While loading: once every island has its mesh, builds the world grid from their maps,
		/// the fog, the shore foam and the camera bounds, then completes the progress (StartGame).
		/// </summary>
		void Update () {
			// Once the grid exists loading is over, and every later frame returns here at once.
			if (_hexes != null)
				return;
			// An island counts as ready once its mesh filter holds a generated mesh.
			int ready = _islands.FindAll(i => i._filter != null && i._filter.sharedMesh != null).Count;
			if (ready == _islands.Count) {
				maps = _islands.ConvertAll(i => i.hexMap);
				foreach (HexMap map in maps) {
					// Example: two maps 40 hexes wide at offsets 0 and 40 give a world 80 hexes
					// wide.
					_worldHexWidth = Math.Max(_worldHexWidth, map.hexOffset.x + map.width);
					_worldHexHeight = Math.Max(_worldHexHeight, map.hexOffset.y + map.height);
				}
				_hexes = new HexData[_worldHexWidth, _worldHexHeight];
				foreach (HexMap map in maps) {
					// The coast loops take the island's own hexes in place of their copies, so they move with them.
					foreach (List<HexData> border in map.lstBorders)
						for (int k = 0; k < border.Count; k++)
							(border[k] = map.ptHexes[border[k].worldPosition.x, border[k].worldPosition.y]).hasCoast = true;
					foreach (HexData hd in map.lstHexes) {
						// Shifts each hex from island coordinates to world coordinates by adding
						// the island's hexOffset: local (3, 5) on an island offset by (40, 0)
						// becomes (43, 5).
						hd.worldPosition = new HexPoint(hd.worldPosition.x + map.hexOffset.x, hd.worldPosition.y + map.hexOffset.y);
						_hexes[hd.worldPosition.x, hd.worldPosition.y] = hd;
					}
				}
				// Each hex is linked to its six neighbours, across islands.
				foreach (HexData hd in _hexes) {
					// Odd rows are shifted half a hex right (see HexToPixel), so the six neighbour
					// coordinates depend on the row's parity.
					List<HexPoint> around = new Generator.Center() { x = hd.worldPosition.x, y = hd.worldPosition.y, isOdd = hd.worldPosition.y % 2 == 1 }.GetNeighborsHex();
					for (int k = 0; k < 6; k++)
						hd.neighbors[k] = GetHexData(around[k]);
				}
				if (worldParam.useFogOfWar)
					CreateFogOfWar();
				// The foam and the camera bounds need the world size and the shifted positions, so
				// they come only after the grid is built.
				GenerateMapFoam();
				SetMinMaxCamera();
				// PlaceCity and PlaceUnit look hexes up in the grid, so a saved game's players can
				// load only at this point.
				if (Global.savedGameToLoad != string.Empty)
					LoadPlayers();
			}
			// The multiplication comes first so that integer division keeps the progress: 1 ready
			// of 3 gives 33, not 0. On the frame the grid is built it reaches 100; when the
			// progress completes, the handler hooked in InitProgressLoading starts the game.
			_progress.SetPercent(100 * ready / _islands.Count, null);
		}

		/// <summary>
		/// The OK of the name box: the name typed, or the placeholder's when none was.
		/// </summary>
		void UserNameEntered () {
			// Unhooked first, so a later use of the OK button does not rename the player again.
			inputBoxHelper.btnOk.onClick.RemoveListener(usernameentered);
			inputBoxHelper.gameObject.SetActive(false);
			// An empty field keeps the placeholder's text as the name.
			Global.userPlayer.name = inputBoxHelper.txtInput.text != string.Empty ? inputBoxHelper.txtInput.text : inputBoxHelper.txtPlaceholder.text;
		}

		/// <summary>
		/// Draws the shore foam as a mask: on a 1024×1024 alpha texture, a white Bézier curve joins
		/// each pair of consecutive hexes of every coast loop, and the texture becomes the water
		/// material's _ShoreGray.
		/// </summary>
		void GenerateMapFoam () {
			// Whole pixels per hex, by integer division: a world 80 hexes wide gives 12.
			int 			width = 1024 / _worldHexWidth;
			int 			height = 1024 / _worldHexHeight;
			float 			coef = 0;
			float 			coef2y = 0;

			// Adds 0.66 pixel for each hex column: at width 96, where 1024 / 96 is 10, column 95
			// starts at 95*10 + 4 + 62 = 1016 instead of 954.
			if(_worldHexWidth == 96)
				coef = 0.66f;
			if(_worldHexHeight == 96)
				coef2y = 0.66f;
			
			MeshRenderer 	mRenderer = _waterObj.GetComponent<MeshRenderer>();
			// Alpha8, with no mipmaps and linear data, holds only the mask value of each pixel.
			Texture2D 		_wallTex = new Texture2D(1024, 1024, TextureFormat.Alpha8, false, true);
			UnityEngine.Color 		_noWall = new UnityEngine.Color(0f,0f,0f,0f);

			// clear all
			for(int y=0;y<1024;y++)
				for(int x=0;x<1024;x++)
					_wallTex.SetPixel(x,y, _noWall);

			// contour
			for (int i = 0; i < maps.Count; i++) {
				HexMap 			map = maps[i];

				foreach(List<HexData> lstHexBorder in map.lstBorders) {
			 		for (int j = 0; j < lstHexBorder.Count; j++) {
						HexData		hex = lstHexBorder[j];
						// Each hex maps to a pixel offset by 4 from the corner of its cell.
						int 		pixelStartX = hex.worldPosition.x * width + 4 + (int)(hex.worldPosition.x * coef);
						int 		pixelStartY = hex.worldPosition.y * height + 4 + (int) (hex.worldPosition.y * coef2y);
						HexData		hex2;
						// The last hex joins back to the first, closing the loop.
						if(j < lstHexBorder.Count - 1)
							hex2 = lstHexBorder[j+1];
						else
							hex2 = lstHexBorder[ 0];
						int 		pixelEndX = hex2.worldPosition.x * width + 4 + (int)(hex2.worldPosition.x * coef);
						int 		pixelEndY = hex2.worldPosition.y * height + 4 + (int) (hex2.worldPosition.y * coef2y);
						Vector2 	control1 = new Vector2();
						Vector2 	control2 = new Vector2();

						// Both control points lie near the end point's row, 2 pixels off: the
						// first beside the start's column and the second beside the end's, with
						// signs following the direction of the step. Start (10,10) to end (20,20)
						// gives (12,22) and (18,18).
						if (pixelEndX < pixelStartX) {
							if (pixelEndY <= pixelStartY) {
								control1 = new Vector2(pixelStartX-2, pixelEndY-2);
								control2 = new Vector2(pixelEndX+2, pixelEndY+2);
							} else if (pixelEndY > pixelStartY) {
								control1 = new Vector2(pixelStartX-2, pixelEndY+2);
								control2 = new Vector2(pixelEndX+2, pixelEndY-2);
							}} 
						else if (pixelEndX > pixelStartX) {
							if (pixelEndY <= pixelStartY) {
								control1 = new Vector2(pixelStartX+2, pixelEndY-2);
								control2 = new Vector2(pixelEndX-2, pixelEndY+2);
							} else if (pixelEndY > pixelStartY) {
								control1 = new Vector2(pixelStartX+2, pixelEndY+2);
								control2 = new Vector2(pixelEndX-2, pixelEndY-2);
							}} 
						else if (pixelEndY <= pixelStartY) {
							control1 = new Vector2(pixelStartX-2, pixelEndY-2);
							control2 = new Vector2(pixelEndX+2, pixelEndY+2);
						} else if (pixelEndY > pixelStartY) {
							control1 = new Vector2(pixelStartX-2, pixelEndY+2);
							control2 = new Vector2(pixelEndX+2, pixelEndY-2);
						}

						Vector2 		startPoint = new Vector2(pixelStartX, pixelStartY);
						Vector2 		endPoint = new Vector2(pixelEndX, pixelEndY);

						Geom.Bezier.DrawBezier(3, _wallTex, startPoint, control1, control2, endPoint, UnityEngine.Color.white, 16);
			 		}
				}
			}
			// Apply uploads the pixels set above; without it the material would sample the texture
			// unchanged.
			_wallTex.Apply();
		 	// Setting it on sharedMaterial changes the material for every renderer that shares it.
		 	mRenderer.sharedMaterial.SetTexture("_ShoreGray",_wallTex);
		}

		/// <summary>
		/// Builds a 2048×2048 mask at 16 pixels per hex from the grid. A coast hex is half alpha
		/// except for the corner pixel of its 16×16 cell, which is full; any other land is full and
		/// sea or lake is transparent. Pixel (33, 17) falls on hex (2, 1) at cell position (1, 1).
		/// </summary>
		void GenerateMapFoam_old () {
			MeshRenderer 	mRenderer = _waterObj.GetComponent<MeshRenderer>();
		 	Texture2D 		_wallTex = new Texture2D(2048, 2048, TextureFormat.Alpha8, false, true);
		 	UnityEngine.Color		_wallEven = new UnityEngine.Color(0f,0f,0f,0.5f);
		 	UnityEngine.Color		_wallHalf = new UnityEngine.Color(0f,0f,0f,1f);
		 	UnityEngine.Color		_noWall = new UnityEngine.Color(0f,0f,0f,0f);

		 	for(int y=0;y<2048;y++) {
		 		for(int x=0;x<2048;x++) {

		 			int 	hX = x %16 ;
		 			int 	hY = y %16 ;
		 			int 	hexmX = x / 16;
		 			int 	hexmY = y / 16;

		 			if(hX != 0 || hY != 0) {
		 				if(_hexes[hexmX, hexmY].hasCoast) {
		 					_wallTex.SetPixel(x,y, _wallEven);
		 				} else if(_hexes[hexmX, hexmY].biome != Shared.Hex.Generator.BiomeEnum.Lake &&
		 						  _hexes[hexmX, hexmY].biome != Shared.Hex.Generator.BiomeEnum.Sea) {
		 					_wallTex.SetPixel(x,y, _wallHalf);
		 				} else {
		 					_wallTex.SetPixel(x,y, _noWall);				 				
		 				}
		 			} else {
		 				if(_hexes[hexmX, hexmY].hasCoast) {
		 					_wallTex.SetPixel(x,y, _wallHalf);
		 				} else if(_hexes[hexmX, hexmY].biome != Shared.Hex.Generator.BiomeEnum.Lake &&
		 						  _hexes[hexmX, hexmY].biome != Shared.Hex.Generator.BiomeEnum.Sea) {
		 					_wallTex.SetPixel(x,y, _wallHalf);
		 				} else {
		 					_wallTex.SetPixel(x,y, _noWall);				 				
		 				}
		 			}
		 		}
		 	}		 	
		 	_wallTex.Apply();
		 	mRenderer.sharedMaterial.SetTexture("_ShoreGray",_wallTex);
		 }

		 /// <summary>
		 /// The camera may range over the grid's width, and over its height with overlapping rows:
		 /// every row adds _tile_h_75 and the last adds a full hex height. With hexSize 1 and 10
		 /// rows, maxZ is 1.5*9 + 2 = 15.5.
		 /// </summary>
		 void SetMinMaxCamera() {
		 	CameraHelper	camera = (CameraHelper)GameObject.FindObjectOfType(typeof(CameraHelper));

		 	camera.maxX = _tile_w  * _worldHexWidth;
		 	camera.maxZ = _tile_h_75 * (worldHexHeight - 1) + _tile_h;
		 }

		 /// <summary>
		 /// The same bounds, for the tutorial camera.
		 /// </summary>
		 void SetMinMaxCameraTutorial() {
		 	cameraTutorial.maxX = _tile_w  * _worldHexWidth;
		 	cameraTutorial.maxZ = _tile_h_75 * (worldHexHeight - 1) + _tile_h;
		 }

		/// <summary>
		/// Builds one flat mesh over every cell of the grid: each hex is a hexagon of four
		/// triangles, and corners shared with hexes built earlier are reused rather than added
		/// again. Corners are numbered 1 to 6 clockwise from the top: top, upper right, lower
		/// right, bottom, lower left, upper left.
		/// </summary>
		void CreateFogOfWar () {
			_fogObj = new GameObject("FogOfWar", typeof(MeshRenderer), typeof(MeshFilter));
			_fogObj.layer = 8; // Fog

			_fogObj.transform.parent = transform;
			MeshRenderer mRenderer = _fogObj.GetComponent<MeshRenderer>();
			_fogFilter = _fogObj.GetComponent<MeshFilter>();
			if(worldParam.fogOfWar == HexWorldParam.FogOfWarEnum.Advanced)
				mRenderer.sharedMaterial = new Material(simpleFogShader);
			else
				mRenderer.sharedMaterial = fogMaterial;
			mRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mRenderer.receiveShadows = false;


		    var verts = new List<Vector3>();
		    var normals = new List<Vector3>();
		    var colors = new List<Color>();
		    var faces = new List<int>();
		    var _uvs = new List<Vector2>();
		    int			indexVertex = -1;
		    // For the row below the one being built: entry 2x+1 is the top corner of hex x, 2x+2
		    // its upper-right corner, and 0 the upper-left of hex 0, which gives 2W+1 entries.
		    // rightVerticesIndex holds the same layout for an even row while it is being built.
		    int[]		previousVerticesIndex = new int[(this._worldHexWidth * 2) + 1];
		    int[]		rightVerticesIndex = new int[(this._worldHexWidth * 2) + 1];

		    // UVs divide each vertex by the position of the last hex's center, so that center maps
		    // to (1, 1) and the corners beyond it go slightly above 1.
		    Vector2		lastcoords = HexToPixel(_worldHexWidth - 1, worldHexHeight - 1);

		    for(int y = 0; y < _worldHexHeight; y++) {
				for(int x = 0; x < _worldHexWidth; x++) {
					// The same center as HexToPixel gives for hex (x, y).
					float px = x * _tile_w + y % 2 * _tile_w_med  + _tile_w_med;
					float py = y * hexSize * 1.5f + hexSize;

					// The first hex of the first row has nothing to share with, so all six corners
					// are new, with vertex indices 0 to 5.
					if(y == 0) {
						if(x == 0) {
							Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
							verts.Add(v3_1);
							indexVertex++;
							int index1 = indexVertex;
							_uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

							Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
							verts.Add(v3_2);
							indexVertex++;
							int index2 = indexVertex;
							_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

							Vector3 		v3_3 = new Vector3(v3_2.x ,0f, py - _tile_s_med);
							verts.Add(v3_3);
							indexVertex++;
							int index3 = indexVertex;
							_uvs.Add(new Vector2(v3_3.x / lastcoords.x, v3_3.z / lastcoords.y));
					        	
							Vector3 		v3_4 = new Vector3(px ,0f, py - hexSize);
							verts.Add(v3_4);
							indexVertex++;
							int index4 = indexVertex;
							_uvs.Add(new Vector2(v3_4.x / lastcoords.x, v3_4.z / lastcoords.y));

					    	Vector3 		v3_5 = new Vector3(px - _tile_w_med, 0f, v3_3.z);
							verts.Add(v3_5);
							indexVertex++;
							int index5 = indexVertex;
							_uvs.Add(new Vector2(v3_5.x / lastcoords.x, v3_5.z / lastcoords.y));

							Vector3 		v3_6 = new Vector3(v3_5.x, 0f, v3_2.z);
							verts.Add(v3_6);
							indexVertex++;
							int index6 = indexVertex;
							_uvs.Add(new Vector2(v3_6.x / lastcoords.x, v3_6.z / lastcoords.y));

							// The four triangles fan out over the corners (1,2,3), (1,3,6),
							// (6,3,4) and (6,4,5), clockwise seen from above, which is the side
							// Unity draws.
							faces.Add(index1);
					        faces.Add(index2);
					        faces.Add(index3);
					        faces.Add(index1);
					        faces.Add(index3);
					        faces.Add(index6);
					        faces.Add(index6);
					        faces.Add(index3);
					        faces.Add(index4);
					        faces.Add(index6);
					        faces.Add(index4);
					        faces.Add(index5);

					        // Hex 0's upper-left, top and upper-right corners have indices 5, 0
					        // and 1.
					        previousVerticesIndex[0] = 5;
					        previousVerticesIndex[1] = 0;
					        previousVerticesIndex[2] = 1;
					     
						} else {
							Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
							verts.Add(v3_1);
							indexVertex++;
							int index1 = indexVertex;
							_uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

							Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
							verts.Add(v3_2);
							indexVertex++;
							int index2 = indexVertex;
							_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

							Vector3 		v3_3 = new Vector3(v3_2.x ,0f, py - _tile_s_med);
							verts.Add(v3_3);
							indexVertex++;
							int index3 = indexVertex;
							_uvs.Add(new Vector2(v3_3.x / lastcoords.x, v3_3.z / lastcoords.y));
					        	
							Vector3 		v3_4 = new Vector3(px ,0f, py - hexSize);
							verts.Add(v3_4);
							indexVertex++;
							int index4 = indexVertex;
							_uvs.Add(new Vector2(v3_4.x / lastcoords.x, v3_4.z / lastcoords.y));

							// The left neighbour's lower-right and upper-right corners become this
							// hex's lower-left and upper-left. For x = 1, after four new vertices
							// indexVertex is 9, and 9-7 = 2 is hex 0's lower right; from x = 2 on,
							// the left hex added only four, so -5 reaches its third.
							int 	tmpindex;
							if(x == 1)
								tmpindex = indexVertex - 7;
							else
								tmpindex = indexVertex - 5;

							Vector3 		v3_5 = verts[tmpindex];
							int index5 = tmpindex;
							Vector3 		v3_6 = verts[tmpindex - 1];
							int index6 = tmpindex - 1;

							faces.Add(index1);
					        faces.Add(index2);
					        faces.Add(index3);
					        faces.Add(index1);
					        faces.Add(index3);
					        faces.Add(index6);
					        faces.Add(index6);
					        faces.Add(index3);
					        faces.Add(index4);
					        faces.Add(index6);
					        faces.Add(index4);
					        faces.Add(index5);

					        // Records this hex's top and upper-right corners for the row above.
					        previousVerticesIndex[((x + 1) * 2) - 1] = index1;
					        previousVerticesIndex[((x + 1) * 2) ] = index2;
						}
					} else {
						if(x == 0) {
							// An odd row sits half a hex to the right, so its first hex's
							// lower-right, bottom and lower-left corners are the top of hex 1, the
							// upper right of hex 0 and the top of hex 0 in the row below; only its
							// top, upper-right and upper-left corners are new.
							if(y % 2 > 0) {
								Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
								verts.Add(v3_1);
								indexVertex++;
								int index1 = indexVertex;
								_uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

								Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
								verts.Add(v3_2);
								indexVertex++;
								int index2 = indexVertex;
								_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

								int 		tmpindex = previousVerticesIndex[3];
								Vector3 	v3_3 = verts[tmpindex];
								int			index3 = tmpindex;

								tmpindex = previousVerticesIndex[2];
								Vector3 		v3_4 = verts[tmpindex];
								int index4 = tmpindex;

								tmpindex = previousVerticesIndex[1];
								Vector3 		v3_5 = verts[tmpindex];
								int index5 = tmpindex;

						    	Vector3 		v3_6 = new Vector3(v3_5.x, 0f, v3_2.z);
								verts.Add(v3_6);
								indexVertex++;
								int index6 = indexVertex;
								_uvs.Add(new Vector2(v3_6.x / lastcoords.x, v3_6.z / lastcoords.y));

								faces.Add(index1);
						        faces.Add(index2);
						        faces.Add(index3);
						        faces.Add(index1);
						        faces.Add(index3);
						        faces.Add(index6);
						        faces.Add(index6);
						        faces.Add(index3);
						        faces.Add(index4);
						        faces.Add(index6);
						        faces.Add(index4);
						        faces.Add(index5);

						        // An odd row writes straight into previousVerticesIndex: its hex x
						        // later reads only entries 2x+2 and above, which nothing has
						        // overwritten yet.
						        previousVerticesIndex[0] = index6;
						        previousVerticesIndex[1] = index1;
						        previousVerticesIndex[2] = index2;

							} else {
								// The first hex of an even row takes its lower-right and bottom
								// corners from the odd row's hex 0, its top and upper left; its
								// lower-left corner has nothing below it and is new.
								Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
								verts.Add(v3_1);
								indexVertex++;
								int index1 = indexVertex;
								_uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

								Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
								verts.Add(v3_2);
								indexVertex++;
								int index2 = indexVertex;
								_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

								int tmpindex = previousVerticesIndex[1];
								Vector3 		v3_3 = verts[tmpindex];
								int			index3 = tmpindex;

								tmpindex = previousVerticesIndex[0];
								Vector3 		v3_4 = verts[tmpindex];
								int index4 = tmpindex;


					    		Vector3 		v3_5 = new Vector3(px - _tile_w_med, 0f, v3_3.z);
								verts.Add(v3_5);
								indexVertex++;
								int index5 = indexVertex;
								_uvs.Add(new Vector2(v3_5.x / lastcoords.x, v3_5.z / lastcoords.y));

								Vector3 		v3_6 = new Vector3(v3_5.x, 0f, v3_2.z);
								verts.Add(v3_6);
								indexVertex++;
								int index6 = indexVertex;
								_uvs.Add(new Vector2(v3_6.x / lastcoords.x, v3_6.z / lastcoords.y));

								faces.Add(index1);
							    faces.Add(index2);
							    faces.Add(index3);
							    faces.Add(index1);
							    faces.Add(index3);
							    faces.Add(index6);
							    faces.Add(index6);
							    faces.Add(index3);
							    faces.Add(index4);
							    faces.Add(index6);
							    faces.Add(index4);
							    faces.Add(index5);

							    // An even row writes to rightVerticesIndex, because its hex x
							    // reads entries 2x and 2x+1, and writing 2x+2 straight into
							    // previousVerticesIndex would spoil what hex x+1 reads next.
							    rightVerticesIndex[0] = index6;
					        	rightVerticesIndex[1] = index1;
					        	rightVerticesIndex[2] = index2;
							}
						} else if(x == _worldHexWidth - 1 && y % 2 == 1) {
							// The last hex of an odd row sticks out half a hex past the row below,
							// so its lower-right corner is new; its bottom is the upper-right of
							// the last hex below, and its lower-left is the vertex just before
							// that.
							Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
							verts.Add(v3_1);
							indexVertex++;
							int index1 = indexVertex;
							_uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

							Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
							verts.Add(v3_2);
							indexVertex++;
							int index2 = indexVertex;
							_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

							Vector3 		v3_3 = new Vector3(v3_2.x ,0f, py - _tile_s_med);
							verts.Add(v3_3);
							indexVertex++;
							int index3 = indexVertex;
							_uvs.Add(new Vector2(v3_3.x / lastcoords.x, v3_3.z / lastcoords.y));

							int tmpindex = previousVerticesIndex[previousVerticesIndex.Length - 1];
							Vector3 		v3_4 = verts[tmpindex];
							int index4 = tmpindex;

							int tmpindex2 = tmpindex - 1;
							Vector3 		v3_5 = verts[tmpindex2];
							int index5 = tmpindex2;

							// The upper left is the left neighbour's upper right, the last vertex
							// that neighbour added.
							int tmpindex3 = index1 - 1;
							Vector3 		v3_6 = verts[tmpindex3];
							int index6 = tmpindex3;

							faces.Add(index1);
					        faces.Add(index2);
					        faces.Add(index3);
					        faces.Add(index1);
					        faces.Add(index3);
					        faces.Add(index6);
					        faces.Add(index6);
					        faces.Add(index3);
					        faces.Add(index4);
					        faces.Add(index6);
					        faces.Add(index4);
					        faces.Add(index5);

					        previousVerticesIndex[((x + 1) * 2) - 1] = index1;
					        previousVerticesIndex[((x + 1) * 2) ] = index2;
						} else {
							Vector3 		v3_1 = new Vector3(px ,0f, py + hexSize);
							verts.Add(v3_1);
							indexVertex++;
							int index1 = indexVertex;
							 _uvs.Add(new Vector2(v3_1.x / lastcoords.x, v3_1.z / lastcoords.y));

							Vector3 		v3_2 = new Vector3(px + _tile_w_med ,0f, py + _tile_s_med);
							verts.Add(v3_2);
							indexVertex++;
							int index2 = indexVertex;
							_uvs.Add(new Vector2(v3_2.x / lastcoords.x, v3_2.z / lastcoords.y));

							// An odd row reads entries 2x+3 and 2x+2 as the lower-right and bottom
							// corners, an even row reads 2x+1 and 2x. With y = 2 and x = 3, entry
							// 7 is the top of odd hex 3 and entry 6 the upper right of odd hex 2.
							int 		tmpindex = (x * 2 + 1) + (y % 2) * 2;
							int index3 = previousVerticesIndex[tmpindex];
							Vector3 	v3_3 = verts[index3];

							tmpindex--;
							int index4 = previousVerticesIndex[tmpindex];
							Vector3 		v3_4 = verts[index4];

							// The bottom is always an upper-right corner, and each hex adds its
							// top just before its upper right, so the vertex before it is the top
							// that this hex uses as its lower left.
							int tmpindex2 = index4 - 1;
							int index5 =  tmpindex2;
							Vector3 		v3_5 = verts[index5];

							// The upper left is the left neighbour's upper right. Most hexes add
							// two vertices, so it is the last one; but hex 0 also added its upper
							// left in an odd row (−2), or its lower left and upper left in an even
							// row (−3).
							if(x == 1)
								tmpindex2 = index1 - 3 + y % 2;
							else
								tmpindex2 = index1 - 1;
							int index6 = tmpindex2;
							Vector3 		v3_6 = verts[tmpindex2];

							faces.Add(index1);
					        faces.Add(index2);
					        faces.Add(index3);
					        faces.Add(index1);
					        faces.Add(index3);
					        faces.Add(index6);
					        faces.Add(index6);
					        faces.Add(index3);
					        faces.Add(index4);
					        faces.Add(index6);
					        faces.Add(index4);
					        faces.Add(index5);

					        // Even rows store their upper corners apart until the row is done; odd
					        // rows store them for the row above at once.
					        if(y % 2 == 0) {
								rightVerticesIndex[((x + 1) * 2) - 1] = index1;
				        		rightVerticesIndex[((x + 1) * 2)] = index2;
					        } else {
					        	previousVerticesIndex[((x + 1) * 2) - 1] = index1;
					        	previousVerticesIndex[((x + 1) * 2)] = index2;
					        }

						}
					}
				}

				// After each even row from row 2 on, its upper corners move into
				// previousVerticesIndex for the odd row above; row 0 and the odd rows already
				// wrote there directly.
				if(y % 2 == 0 && y > 1) {
		        	Array.Copy(rightVerticesIndex, previousVerticesIndex , rightVerticesIndex.Length);
		        }

		      
			}


			for(int u = 0; u < verts.Count; u++)
				normals.Add(Vector3.up);


			// Advanced fog starts black and basic fog white, both opaque; SetMapVisibility clears
			// the alpha where hexes are seen.
			if(worldParam.fogOfWar == HexWorldParam.FogOfWarEnum.Advanced) {
				for(int u = 0; u < verts.Count; u++)
					 colors.Add(new Color(0,0,0, 1));
			} else {
				for(int u = 0; u < verts.Count; u++)
					colors.Add(new Color(1f, 1f, 1f, 1));
			}


			Mesh mesh = new Mesh();

		    mesh.vertices = verts.ToArray();
		    mesh.normals = normals.ToArray();
		    mesh.triangles = faces.ToArray();
	    	mesh.colors = colors.ToArray();
	    	mesh.uv = _uvs.ToArray();
	        _fogFilter.sharedMesh = mesh;
	        // Lifts the fog mesh hexSize above the plane and shifts it back a quarter of hexSize
	        // along z.
	        _fogObj.transform.position = new Vector3(0, hexSize , - (hexSize / 4));
		}

		/// <summary>
		/// Builds the island of a custom map at the world origin with no offset; it generates from
		/// the given tile rows, and Start then hands it a new HexMap.
		/// </summary>
		GameObject AddCustomIsland(string[] tiles, uint seed, uint islandSeed) {
			GameObject  island = null;
			if(worldParam.bumpMapping) {
				island = (GameObject)Instantiate(islandBumpPrefab, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));	
			} else {
				island = (GameObject)Instantiate(islandPrefab, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));
			}
			island.transform.parent = this.transform;
			HexIsland hexIsland = island.GetComponent<HexIsland>();
			hexIsland.hexSize = _tile_s;
			hexIsland.offset = new Vector2(0,0);
			hexIsland.hexOffset = new HexPoint(0, 0);
			hexIsland.hexWorld = this;
			hexIsland.seed = seed;
			hexIsland.islandSeed = islandSeed;
			hexIsland.randiomBiome = randomBiome;
			hexIsland.mapTiles = tiles;

			return island;
		}

		/// <summary>
		/// Creates one island object at plane position (x, z) with hex offset (xOffset, yOffset)
		/// and the given size. Outside debug its seeds and shape come from _random; LoadIslands
		/// overwrites them afterwards with the saved values.
		/// </summary>
		GameObject AddIsland(float x, float z, int xOffset, int yOffset, HexMapSizeEnum mapSize) {
			if(!isDebug) {
				GameObject  island = null;
				if(worldParam.bumpMapping) {
					island = (GameObject)Instantiate(islandBumpPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));	
				} else {
					island = (GameObject)Instantiate(islandPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
				}
				island.transform.parent = this.transform;
		    	HexIsland  hexIsland = island.GetComponent<HexIsland>();
				hexIsland.hexSize = _tile_s;
				hexIsland.offset = new Vector2(x, z);
				hexIsland.hexOffset = new HexPoint(xOffset, yOffset);
				hexIsland.hexWorld = this;
				hexIsland.seed = this._random.NextInt();
				hexIsland.islandSeed = this._random.NextInt();
				hexIsland.randiomBiome = randomBiome;
				hexIsland.mapTiles = null;
				// The shape drawn here decides the island factor below.
				hexIsland.islandShape = (HexMapShapeEnum) this._random.NextIntRange(1, 2);

				if(hexIsland.islandShape == HexMapShapeEnum.Perlin)
					hexIsland.islandFactor = 0.35;
				else
					hexIsland.islandFactor = 1.07;

				hexIsland.islandSize = mapSize;
				return island;
			} else {
				GameObject 	island = null;
				if(worldParam.bumpMapping) {
					 island = (GameObject)Instantiate(islandBumpPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));	
				} else {
					 island = (GameObject)Instantiate(islandPrefab, new Vector3(x, 0, z), new Quaternion(0, 0, 0, 0));
				}
				island.transform.parent = this.transform;
		    	HexIsland hexIsland = island.GetComponent<HexIsland>();
				hexIsland.hexSize = _tile_s;
				hexIsland.offset = new Vector2(x, z);
				hexIsland.hexOffset = new HexPoint(xOffset, yOffset);
				hexIsland.hexWorld = this;
				// Debug islands keep the prefab's randiomBiome and mapTiles and use fixed seeds, a
				// fixed shape and a fixed factor.
				hexIsland.seed = 1;
				hexIsland.islandSeed = 1;
				hexIsland.islandShape = HexMapShapeEnum.Radial;
				hexIsland.islandFactor = 1.07;
				hexIsland.islandSize = mapSize;
				return island;
			}
		}

		/// <summary>
		/// Scales the coast instance so that its rendered width equals one hex radius: a width of 4
		/// with _tile_s 1 gives coef 4 and a scale of 0.25.
		/// </summary>
		void ResizeCoast () {
			coast = (GameObject)Instantiate(coast, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));
			MeshRenderer 	mesh = coast.GetComponent<MeshRenderer>();
			float 			coef = mesh.bounds.size.x / _tile_s;
			mesh.transform.localScale = new Vector3(1f/coef, 1f/coef, 1f/coef);
		}

		/// <summary>
		/// Replaces the prefab reference with its instance, resets the bar to 0 and shows it; its
		/// completion is what starts the game.
		/// </summary>
		void InitProgressLoading () {
			progressLoading = (GameObject)Instantiate(progressLoading, new Vector3(0,0,0), new Quaternion(0,0,0,0));
			_progress = progressLoading.GetComponent<ProgressLoading>();
			_progress.SetPercent(0, null);
			_progress.Show(0, string.Empty);
			_progress.ProgressCompleted += new ProgressLoading.ProgressCompletedEvent(_progress_ProgressCompleted);
		}

		void _progress_ProgressCompleted (object sender)
		{
			StartGame(); 
		}

		/// <summary>
		/// The turn ends only when no turn end is already running, no unit is gliding, the user has
		/// no pending notification and the game is on the world map, with or without a selected
		/// unit.
		/// </summary>
		public void DoEndOfTurn () {
			if(!this.isEndOfTurn && !this.unitIsMoving && Global.userPlayer.notifications.Count == 0 &&  
					(Global.gameState == Global.GameStateEnum.World || Global.gameState == Global.GameStateEnum.UnitSelected)) {
				 
				HideUnitActionPanel(true, true, true, true, true);
				HideUICities();
				HideUIPlayers();
				HideUITroops();
				HideUICommBoard();

				// onlyAI is checked first; the big map is closed only while the minimap and its
				// big panel are both active.
				if(!worldParam.onlyAI && miniMapHelper.gameObject.activeSelf && miniMapHelper.panelBigMap.gameObject.activeSelf) 	{
					miniMapHelper.SwitchMap();
				}

				// EndOfTurn_New carries on over several frames as a coroutine of this object.
				StartCoroutine(EndOfTurn_New());
			}
		}

		/// <summary>
		/// Sends one Unity Analytics custom event named EndOfTurn with the user's turn number and
		/// counts.
		/// </summary>
		void SendPlayerStatistics () {
			var eventName = "EndOfTurn";
		    Dictionary<string,object> eventValues = new Dictionary<string, object>();
	        eventValues.Add("TurnNumber", Global.turnNumber);
	        eventValues.Add("NbCities", Global.userPlayer.cities.Count);
			eventValues.Add("NbUnits", Global.userPlayer.units.Count);
			eventValues.Add("UniqueBuildings", Global.userPlayer.uniqueBuildings.Count);
			eventValues.Add("Population", Global.userPlayer.population);
			eventValues.Add("CivilizationAge", Global.userPlayer.civilizationAge.age.ToString());
			eventValues.Add("Technologies", Global.userPlayer.technologies.Count);
			eventValues.Add("GoldPerTurn", Global.userPlayer.goldPerTurn);
			eventValues.Add("SearchPerTurn", Global.userPlayer.searchPointPerTurn);
			eventValues.Add("IsAtWar", Global.userPlayer.isAtWar);
			UnityEngine.Analytics.Analytics.CustomEvent (eventName, eventValues);
		}

		/// <summary>
		/// Returns null for any coordinate off the grid, so callers must check the result before
		/// using it.
		/// </summary>
		public HexData GetHexData(int x, int y)
		{
			if (x < 0 || y < 0 || x >= _worldHexWidth || y >= _worldHexHeight)
				return null;
			return _hexes[x, y];
		}

		public HexData GetHexData(HexPoint point)
		{
			// Same bounds check as the coordinate form.
			return GetHexData(point.x, point.y);
		}

		/// <summary>
		/// The hexes of the world within radius of center, center first.
		/// </summary>
		public List<HexData> GetHexDataInRadius(HexPoint center, int radius)
		{
			// Scans the square of rows and columns within radius and keeps each hex whose hex
			// distance is at most radius; the center goes to the front and the rest follow row by
			// row. Radius 0 gives just the center, radius 1 up to seven hexes; a center off the
			// grid is simply missing from the list.
			List<HexData> hexes = new List<HexData>();
			HexPoint c = new HexPoint(center.x, center.y);
			for (int y = c.y - radius; y <= c.y + radius; y++) {
				for (int x = c.x - radius; x <= c.x + radius; x++) {
					HexData hd = GetHexData(x, y);
					if (hd != null && hd.worldPosition.DistanceTo(c) <= radius)
						hexes.Insert(hd.worldPosition == c ? 0 : hexes.Count, hd);
				}
			}
			return hexes;
		}

		/// <summary>
		/// The hexes of the world within radius of center, at most maxHexes of them, nearest first:
		/// one in every few, so that they still reach the whole radius.
		/// </summary>
		public List<HexData> GetHexDataInRadius(HexPoint center, int radius, int maxHexes)
		{
			HexPoint c = new HexPoint(center.x, center.y);
			// Sorting by distance keeps the center first and puts farther hexes last, so a sample
			// taken along the list reaches the edge of the radius.
			List<HexData> hexes = GetHexDataInRadius(c, radius).OrderBy(hd => hd.worldPosition.DistanceTo(c)).ToList();
			// Ceiling division: 19 hexes with maxHexes 7 give step 3, keeping indices 0, 3 … 18,
			// which is seven hexes. When the count is at most maxHexes, step is 1 and all of them
			// are kept.
			int step = (hexes.Count + maxHexes - 1) / maxHexes;
			return hexes.Where((hd, i) => i % step == 0).ToList();
		}

		/// <summary>
		/// The position of a hex's middle on the world plane: x, and z as y.
		/// </summary>
		public Vector2 HexToPixel(int x, int y)
		{
			// Odd rows move half a width right and rows lie 1.5 radii apart; hex (0, 0) sits at
			// (_tile_w_med, _tile_s). With hexSize 1, hex (2, 1) is at about (5.196, 2.5).
			return new Vector2(x * _tile_w + y % 2 * _tile_w_med + _tile_w_med, y * _tile_s * 1.5f + _tile_s);
		}

		public Vector3 HexToPixel3(int x, int y)
		{
			Vector2 p = HexToPixel(x, y);
			// The plane's y becomes z, at height 0.
			return new Vector3(p.x, 0, p.y);
		}

		public Unit PlaceUnit(UnitTypeEnum type, HexPoint position, Player owner)
		{
			// A unit without an origin city.
			return PlaceUnit(type, position, owner, null);
		}

		/// <summary>
		/// Places a unit that comes from the city origin.
		/// </summary>
		public Unit PlaceUnit(UnitTypeEnum type, HexPoint position, Player owner, City origin)
		{
			// The unit's stats are copied from the first UnitType of this type in GameData.
			UnitType unitType = GameData.instance.unitTypes.Find(u => u.type == type);
			HexData hd = GetHexData(position);
			// Each unit takes an id one above the last one handed out; hit points always start at
			// 10, and move points start full.
			Unit unit = new Unit() {
				id = ++Global.currentUnitId, type = unitType, owner = owner, origin = origin,
				position = hd.worldPosition, unitHexData = hd,
				attack = unitType.attack, rangedAttack = unitType.rangedAttack, rangedAttackDistance = unitType.rangedAttackDistance,
				hitPoints = 10, currentHitPoints = 10, movePoints = unitType.mp, currentMovePoints = unitType.mp,
				distanceVisibility = unitType.distanceVisibility, transportCapacity = unitType.transportCapacity, currentAction = UnitActionEnum.None
			};
			// The unit's object is an empty GameObject named after its type, set at the hex
			// center.
			unit.unityMainObject = new GameObject(unitType.name);
			unit.unityMainObject.transform.position = HexToPixel3(hd.worldPosition.x, hd.worldPosition.y);
			// The unit is listed both on its hex and by its owner; MoveUnitToHex and DeleteUnit
			// keep the two lists in step. LoadPlayers relies on units being appended in order.
			hd.units.Add(unit);
			owner.units.Add(unit);
			return unit;
		}

		public City PlaceCity(Vector3 position, HexPoint point, CivilizationAgeEnum age, int size, string name, Player owner)
		{
			// The city's object is placed at position as given; LoadPlayers passes the hex center.
			HexData hd = GetHexData(point);
			City city = new City() { owner = owner, name = name, position = hd.worldPosition, cityHexData = hd, size = size };
			// Beside the sea: 1.
			if (hd.neighbors.Exists(n => n != null && n.biome == Shared.Hex.Generator.BiomeEnum.Ocean))
				city.distanceToOcean = 1;
			city.unityCityObject = new GameObject(name);
			city.unityCityObject.transform.position = position;
			hd.city = city;
			// The city claims the hexes within radius 1 that no city owns yet; hexes already owned
			// by another city stay with it.
			foreach (HexData owned in GetHexDataInRadius(point, 1)) {
				if (owned.territory == null) {
					owned.territory = city;
					city.ownedTerrains.Add(owned);
				}
			}
			owner.cities.Add(city);
			return city;
		}

		public City PlaceBarbarianVillage(Vector3 position, HexPoint point, CivilizationAgeEnum age, int size, string name, Player owner)
		{
			// A barbarian village is placed exactly as a city is.
			return PlaceCity(position, point, age, size, name, owner);
		}

		/// <summary>
		/// Sets the visibility of the hexes within radius of (x, y).
		/// </summary>
		public void SetMapVisibility(int x, int y, HexVisibility visibility, int radius)
		{
			// Every hex in the radius takes the visibility given, whatever it was before.
			List<HexData> hexes = GetHexDataInRadius(new HexPoint(x, y), radius);
			foreach (HexData hd in hexes)
				hd.visibility = visibility;
			// Only Visible clears fog; setting any other visibility never puts fog back.
			if (_fogFilter == null || visibility != HexVisibility.Visible)
				return;
			// The fog clears at the corners of the hexes now seen.
			Mesh mesh = _fogFilter.sharedMesh;
			// mesh.vertices and mesh.colors return copies, so the changed colours take effect only
			// once they are assigned back below.
			Vector3[] verts = mesh.vertices;
			Color[] colors = mesh.colors;
			List<Vector3> centers = hexes.ConvertAll(hd => HexToPixel3(hd.worldPosition.x, hd.worldPosition.y));
			for (int i = 0; i < verts.Length; i++) {
				// Corners lie exactly one radius from their hex's center; the 1% margin absorbs
				// float error, and every corner shared with a seen hex is cleared. Each vertex is
				// tested against each hex center, so the cost grows with the mesh size times the
				// number of hexes.
				if (centers.Exists(c => (c - verts[i]).magnitude <= _tile_s * 1.01f))
					colors[i].a = 0;
			}
			mesh.colors = colors;
		}

		public void UpdateResources()
		{
			// Shows, for example, "120 (+8)" for 120 gold and 8 per turn.
			txtGold.text = Global.userPlayer.gold + " (+" + Global.userPlayer.goldPerTurn + ")";
		}

		public void UpdateTurnNumber()
		{
			// Counts the turn on before showing it, so loading sets the turn one lower before
			// calling this.
			Global.turnNumber++;
			txtTurnNumber.text = Global.turnNumber.ToString();
		}

		/// <summary>
		/// Opens the input box with message, an input field when showInputField, the buttons of
		/// type, the field's text and its placeholder.
		/// </summary>
		public void ShowInputBox(string message, bool showInputField, UIInputBoxHelper.InputBoxTypeEnum type, string inputText, string placeholder)
		{
			// The box shows OK alone for the Ok type and Yes and No for YesNo; the caller hooks
			// its own handlers to the buttons.
			inputBoxHelper.txtMessage.text = message;
			inputBoxHelper.txtInput.gameObject.SetActive(showInputField);
			inputBoxHelper.txtInput.text = inputText;
			inputBoxHelper.txtPlaceholder.text = placeholder;
			inputBoxHelper.btnOk.gameObject.SetActive(type == UIInputBoxHelper.InputBoxTypeEnum.Ok);
			inputBoxHelper.btnYes.gameObject.SetActive(type == UIInputBoxHelper.InputBoxTypeEnum.YesNo);
			inputBoxHelper.btnNo.gameObject.SetActive(type == UIInputBoxHelper.InputBoxTypeEnum.YesNo);
			inputBoxHelper.gameObject.SetActive(true);
		}

		/// <summary>
		/// Writes the game to file: its name on the first line (what the saved games list shows),
		/// then the XML that the load reads. Players, cities and diplomacy refer to each other by
		/// their place in Global.players and in their owner's cities.
		/// </summary>
		public void SaveGame(string file, string name, FilePlaceEnum filePlace)
		{
			CultureInfo ic = CultureInfo.InvariantCulture;
			// Overwrites any existing file.
			StreamWriter sw = new StreamWriter(file, false, System.Text.Encoding.UTF8);
			// The name is written as the first line, outside the XML, which LoadIslands skips.
			sw.WriteLine(name);
			// The invariant culture writes numbers with a dot, which is how Attr reads them back.
			sw.WriteLine(string.Format(ic, "<SavedGame Version=\"{0}\" TurnNumber=\"{1}\">", Global.saveGameVersion, Global.turnNumber));
			// Percents are joined with ';' in the exact order LoadIslands splits them.
			sw.WriteLine(string.Format(ic, "<WorldParam NbAI=\"{0}\" OnlyAI=\"{1}\" UseFogOfWar=\"{2}\" WithBarbarians=\"{3}\" BarbarianQuantity=\"{4}\" DifficultyLevel=\"{5}\" WorldClimat=\"{6}\" Percents=\"{7};{8};{9};{10};{11};{12};{13};{14};{15}\"/>",
				worldParam.nbAI, worldParam.onlyAI, worldParam.useFogOfWar, worldParam.withBarbarians, worldParam.barbarianQuantity, worldParam.difficultyLevel, worldParam.worldClimat,
				worldParam.desertPercent, worldParam.tundraPercent, worldParam.mountainPercent, worldParam.plainPercent, worldParam.grassPercent, worldParam.forestPercent,
				worldParam.junglePercent, worldParam.lakePercent, worldParam.marshPercent));
			// Floats are written to read back exactly, so each island is generated again the same.
			foreach (HexMap map in maps)
				sw.WriteLine(string.Format(ic, "<Island Id=\"{0}\" Seed=\"{1}\" IslandSeed=\"{2}\" Shape=\"{3}\" Factor=\"{4:R}\" Size=\"{5}\" RandomBiome=\"{6}\" X=\"{7:R}\" Z=\"{8:R}\" HexX=\"{9}\" HexY=\"{10}\"/>",
					map.id, map._seed, map._islandSeed, map._shape, map._islandFactor, map._mapSize, map._randomBiome, map.offset.x, map.offset.y, map.hexOffset.x, map.hexOffset.y));
			foreach (Player player in Global.players) {
				// Names go through SecurityElement.Escape so that quotes, angle brackets and
				// ampersands in them keep the XML valid; the colour is four round-trip floats
				// separated by ';'.
				sw.WriteLine(string.Format(ic, "<Player Name=\"{0}\" Control=\"{1}\" Civilization=\"{2}\" Color=\"{3:R};{4:R};{5:R};{6:R}\" DifficultyLevel=\"{7}\" Age=\"{8}\" Gold=\"{9}\" Search=\"{10}\" SearchPoint=\"{11}\">",
					SecurityElement.Escape(player.name), player.control, player.civilization != null ? player.civilization.race.ToString() : string.Empty, player.color.r, player.color.g,
					player.color.b, player.color.a, player.difficultyLevel, player.civilizationAge.age, player.gold,
					player.currentSearch != null ? player.currentSearch.type : TechnologyTypeEnum.None, player.searchPoint));
				// Abilities, technologies and diplomacy are written by their enum names, which
				// LoadPlayers turns back with Enum.Parse.
				foreach (CivilizationAbility ability in player.abilities)
					sw.WriteLine("<Ability Value=\"" + ability.value + "\">" + ability.ability + "</Ability>");
				foreach (TechnologyType technology in player.technologies)
					sw.WriteLine("<Technology>" + technology.type + "</Technology>");
				foreach (PlayerDiplomacy pd in player.diplomacy)
					sw.WriteLine("<Diplomacy Player=\"" + Global.players.IndexOf(pd.player) + "\" LastCommunication=\"" + pd.lastCommunication + "\">" + pd.diplomacy + "</Diplomacy>");
				// Of the construction only a unit is kept, and no buildings: the game has no building
				// data to find one by.
				foreach (City city in player.cities)
					sw.WriteLine(string.Format(ic, "<City Name=\"{0}\" X=\"{1}\" Y=\"{2}\" Size=\"{3}\" Hp=\"{4}\" FoodStock=\"{5}\" ProductionStock=\"{6}\" Construct=\"{7}\"/>",
						SecurityElement.Escape(city.name), city.position.x, city.position.y, city.size, city.hp, city.foodStock, city.productionStock,
						city.constructType == ConstructTypeEnum.Unit ? city.unitInConstruction.type.ToString() : string.Empty));
				// Origin and Transport are the places of the unit's city and ship among its owner's
				// cities and units (-1: none).
				foreach (Unit unit in player.units)
					sw.WriteLine(string.Format(ic, "<Unit Type=\"{0}\" X=\"{1}\" Y=\"{2}\" Origin=\"{3}\" Transport=\"{4}\" Hp=\"{5}\" Mp=\"{6}\" Action=\"{7}\" Target=\"{8}\" Improvement=\"{9}\" UrbanImprovement=\"{10}\" Turns=\"{11}\"/>",
						unit.type.type, unit.position.x, unit.position.y, player.cities.IndexOf(unit.origin), player.units.IndexOf(unit.transportedInUnit), unit.currentHitPoints,
						unit.currentMovePoints, unit.currentAction, unit.targetPosition.HasValue ? unit.targetPosition.Value.x + ";" + unit.targetPosition.Value.y : string.Empty,
						unit.improvement, unit.urbanImprovement, unit.turnsForEndingAction));
				sw.WriteLine("</Player>");
			}
			// One pass over every hex of every island writes its improvements and, when its
			// visibility is anything but Hidden, marks it explored.
			foreach (HexData hd in maps.SelectMany(m => m.lstHexes)) {
				if (hd.terrainImprovement != null || hd.urbanImprovement != null)
					sw.WriteLine(string.Format(ic, "<Improvement X=\"{0}\" Y=\"{1}\" Terrain=\"{2}\" Urban=\"{3}\"/>", hd.worldPosition.x, hd.worldPosition.y,
						hd.terrainImprovement != null ? hd.terrainImprovement.type : TerrainImprovementTypeEnum.None, hd.urbanImprovement != null ? hd.urbanImprovement.type : UrbanImprovementTypeEnum.None));
				if (hd.visibility != HexVisibility.Hidden)
					sw.WriteLine("<Explored X=\"" + hd.worldPosition.x + "\" Y=\"" + hd.worldPosition.y + "\"/>");
			}
			sw.WriteLine("</SavedGame>");
			// Closing flushes the writer; before this the end of the file may not be on disk.
			sw.Close();
		}

		/// <summary>
		/// Saves the game that crashed into its own file of Global.savedGameError.
		/// </summary>
		public void SaveCrashedGame()
		{
			// The file name is savedGameError followed by a timestamp down to the second and the
			// .myciv extension, so each crash gets its own file; the shown name gives the minute
			// and the turn.
			SaveGame(Global.savedGameError + DateTime.Now.ToString("yyyyMMddHHmmss") + ".myciv", "Crash " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " Turn " + Global.turnNumber, FilePlaceEnum.Local);
		}

		/// <summary>
		/// The saved game being loaded: read by LoadIslands, used again by LoadPlayers.
		/// </summary>
		private XmlDocument _savedGame;

		/// <summary>
		/// The start of the saved game Global.savedGameToLoad, before the islands' own start: the
		/// save's XML (after its name line), the world's settings, and each island with its saved
		/// HexMap, which HexIsland.LoadIsland generates again.
		/// </summary>
		void LoadIslands () {
			string[] lines = File.ReadAllLines(Global.savedGameToLoad);
			_savedGame = new XmlDocument();
			// Joins every line after the first, which holds the save's name, back into the XML
			// text.
			_savedGame.LoadXml(string.Join("\n", lines, 1, lines.Length - 1));
			XmlElement wp = _savedGame.DocumentElement["WorldParam"];
			// These settings replace those of worldParam before any island is generated.
			worldParam.nbAI = Attr<int>(wp, "NbAI");
			worldParam.onlyAI = Attr<bool>(wp, "OnlyAI");
			worldParam.useFogOfWar = Attr<bool>(wp, "UseFogOfWar");
			worldParam.withBarbarians = Attr<bool>(wp, "WithBarbarians");
			worldParam.barbarianQuantity = Attr<int>(wp, "BarbarianQuantity");
			worldParam.difficultyLevel = Attr<AIDifficultyLevelEnum>(wp, "DifficultyLevel");
			worldParam.worldClimat = Attr<HexWorldParam.WorldClimatEnum>(wp, "WorldClimat");
			int[] percents = Array.ConvertAll(wp.GetAttribute("Percents").Split(';'), int.Parse);
			worldParam.desertPercent = percents[0];
			worldParam.tundraPercent = percents[1];
			worldParam.mountainPercent = percents[2];
			worldParam.plainPercent = percents[3];
			worldParam.grassPercent = percents[4];
			worldParam.forestPercent = percents[5];
			worldParam.junglePercent = percents[6];
			worldParam.lakePercent = percents[7];
			worldParam.marshPercent = percents[8];
			foreach (XmlElement e in _savedGame.DocumentElement.SelectNodes("Island")) {
				// AddIsland draws new seeds and a new shape, and the saved values then replace
				// them; the HexMap is built here so the island generates from them.
				HexIsland island = AddIsland(Attr<float>(e, "X"), Attr<float>(e, "Z"), Attr<int>(e, "HexX"), Attr<int>(e, "HexY"), Attr<HexMapSizeEnum>(e, "Size")).GetComponent<HexIsland>();
				island.seed = Attr<uint>(e, "Seed");
				island.islandSeed = Attr<uint>(e, "IslandSeed");
				island.islandShape = Attr<HexMapShapeEnum>(e, "Shape");
				island.islandFactor = Attr<double>(e, "Factor");
				island.randiomBiome = Attr<bool>(e, "RandomBiome");
				island.id = Attr<int>(e, "Id");
				island.hexMap = new HexMap(island.hexSize, island.offset, island.hexOffset, this, island.seed, island.islandSeed, island.islandShape, island.islandFactor, island.islandSize, island, island.randiomBiome);
				island.hexMap.id = island.id;
				_islands.Add(island);
			}
		}

		/// <summary>
		/// The rest of the saved game, once the world grid is built: the players with their
		/// cities and units, then their diplomacy (it names players by their place), the
		/// improvements, the hexes the user explored and the turn number. StartGame then goes on
		/// without InitPlayers.
		/// </summary>
		void LoadPlayers () {
			// The minimap and the trade UI are set up before any player is added.
			InitMiniMap();
			InitTradeUI();
			XmlNodeList nodes = _savedGame.DocumentElement.SelectNodes("Player");
			foreach (XmlElement e in nodes) {
				// The colour's four parts are read in the invariant culture, the way SaveGame
				// wrote them.
				float[] color = Array.ConvertAll(e.GetAttribute("Color").Split(';'), c => float.Parse(c, CultureInfo.InvariantCulture));
				Player player = new Player(e.GetAttribute("Name"), new Race(), new Color(color[0], color[1], color[2], color[3]), Attr<PlayerControlEnum>(e, "Control"));
				// The civilization is matched by its race name; an empty name finds none unless a
				// race's name is empty.
				player.civilization = Global.civilizations.Find(c => c.race.ToString() == e.GetAttribute("Civilization"));
				player.difficultyLevel = Attr<AIDifficultyLevelEnum>(e, "DifficultyLevel");
				player.civilizationAge.age = Attr<CivilizationAgeEnum>(e, "Age");
				player.gold = Attr<int>(e, "Gold");
				player.currentSearch = GameData.instance.GetTechnologyType(Attr<TechnologyTypeEnum>(e, "Search"));
				player.searchPoint = Attr<int>(e, "SearchPoint");
				Global.players.Add(player);
				// The human player becomes the user. The barbarian gets no score entry; every
				// other player does.
				if (player.control == PlayerControlEnum.Human)
					Global.userPlayer = player;
				if (player.control == PlayerControlEnum.Barbarian)
					barbarianPlayer = player;
				else
					uiScoreHelper.AddHelper(player);
				foreach (XmlElement a in e.SelectNodes("Ability"))
					player.abilities.Add(new CivilizationAbility() { ability = (CivilizationAbilityEnum)Enum.Parse(typeof(CivilizationAbilityEnum), a.InnerText), value = Attr<int>(a, "Value") });
				foreach (XmlElement t in e.SelectNodes("Technology"))
					player.EarnTechnology((TechnologyTypeEnum)Enum.Parse(typeof(TechnologyTypeEnum), t.InnerText));
				foreach (XmlElement c in e.SelectNodes("City")) {
					HexPoint point = new HexPoint(Attr<int>(c, "X"), Attr<int>(c, "Y"));
					City city = PlaceCity(HexToPixel3(point.x, point.y), point, player.civilizationAge.age, Attr<int>(c, "Size"), c.GetAttribute("Name"), player);
					city.hp = Attr<int>(c, "Hp");
					city.foodStock = Attr<int>(c, "FoodStock");
					city.productionStock = Attr<int>(c, "ProductionStock");
					if (c.GetAttribute("Construct") != string.Empty) {
						city.constructType = ConstructTypeEnum.Unit;
						// Only a unit can be restored as the construction, because that is all
						// SaveGame keeps.
						city.unitInConstruction = GameData.instance.unitTypes.Find(t => t.type == Attr<UnitTypeEnum>(c, "Construct"));
					}
				}
				XmlNodeList units = e.SelectNodes("Unit");
				foreach (XmlElement u in units) {
					int origin = Attr<int>(u, "Origin");
					// Origin is an index into this player's cities, all of which are placed above
					// before any unit.
					Unit unit = PlaceUnit(Attr<UnitTypeEnum>(u, "Type"), new HexPoint(Attr<int>(u, "X"), Attr<int>(u, "Y")), player, origin >= 0 ? player.cities[origin] : null);
					unit.currentHitPoints = Attr<int>(u, "Hp");
					unit.currentMovePoints = Attr<int>(u, "Mp");
					unit.currentAction = Attr<UnitActionEnum>(u, "Action");
					string[] target = u.GetAttribute("Target").Split(';');
					// An empty Target splits to a single empty string, so the unit keeps no
					// target.
					if (target.Length == 2)
						unit.targetPosition = new HexPoint(int.Parse(target[0]), int.Parse(target[1]));
					unit.improvement = Attr<TerrainImprovementTypeEnum>(u, "Improvement");
					unit.urbanImprovement = Attr<UrbanImprovementTypeEnum>(u, "UrbanImprovement");
					unit.turnsForEndingAction = Attr<int>(u, "Turns");
				}
				// Carriers are linked in a second pass because a carrier can come later in the
				// list than a unit it carries; PlaceUnit appended the units in XML order, so
				// units[i] matches the i-th Unit element.
				for (int i = 0; i < units.Count; i++) {
					int transport = Attr<int>((XmlElement)units[i], "Transport");
					if (transport >= 0) {
						player.units[i].transportedInUnit = player.units[transport];
						player.units[transport].transportedUnits.Add(player.units[i]);
					}
				}
			}
			// Diplomacy waits until every player exists, because a Player index may name a player
			// saved later.
			for (int i = 0; i < nodes.Count; i++) {
				foreach (XmlElement d in nodes[i].SelectNodes("Diplomacy"))
					Global.players[i].diplomacy.Add(new PlayerDiplomacy() { player = Global.players[Attr<int>(d, "Player")], diplomacy = (DiplomacyTypeEnum)Enum.Parse(typeof(DiplomacyTypeEnum), d.InnerText), lastCommunication = Attr<int>(d, "LastCommunication") });
			}
			// The computer players the user has not met are shown unknown, as InitPlayers shows them.
			foreach (PlayerDiplomacy pd in Global.userPlayer.diplomacy) {
				if (pd.diplomacy == DiplomacyTypeEnum.Unknown && pd.player.control == PlayerControlEnum.IA) {
					pd.player.scoreHelper.txtLeaderName.text = strUnknown;
					pd.player.scoreHelper.imgBackground.color = colorUnknown;
				}
			}
			// Improvements go through PlaceTerrainImprovement and PlaceUrbanImprovement, so the
			// territory's city updates its yields with the cities already placed.
			foreach (XmlElement i in _savedGame.DocumentElement.SelectNodes("Improvement")) {
				HexPoint point = new HexPoint(Attr<int>(i, "X"), Attr<int>(i, "Y"));
				if (Attr<TerrainImprovementTypeEnum>(i, "Terrain") != TerrainImprovementTypeEnum.None)
					PlaceTerrainImprovement(point, Attr<TerrainImprovementTypeEnum>(i, "Terrain"));
				if (Attr<UrbanImprovementTypeEnum>(i, "Urban") != UrbanImprovementTypeEnum.None)
					PlaceUrbanImprovement(point, Attr<UrbanImprovementTypeEnum>(i, "Urban"));
			}
			// The hexes the user had explored.
			foreach (XmlElement x in _savedGame.DocumentElement.SelectNodes("Explored"))
				SetMapVisibility(Attr<int>(x, "X"), Attr<int>(x, "Y"), HexVisibility.Visible, 0);
			// The yields per turn, from the cities as they were: the turn never counts a barbarian village's.
			foreach (Player player in Global.players)
				if (player.control != PlayerControlEnum.Barbarian)
					foreach (City city in player.cities)
						city.UpdateNumbers();
			// Before UpdateTurnNumber counts it on, as in InitPlayers.
			Global.turnNumber = Attr<int>(_savedGame.DocumentElement, "TurnNumber") - 1;
			UpdateResources();
			UpdateTurnNumber();
			uiResourcePanel.SetActive(true);
		}

		/// <summary>
		/// An attribute of the save read as T: an enum by its name, anything else in the invariant
		/// culture that wrote it.
		/// </summary>
		static T Attr<T>(XmlElement e, string name) {
			// A missing attribute reads as the empty string, which neither Enum.Parse nor the
			// conversion accepts, so it throws.
			string value = e.GetAttribute(name);
			if (typeof(T).IsEnum)
				return (T)Enum.Parse(typeof(T), value);
			// Booleans written as True and False and round-trip floats convert back to the same
			// values.
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Moves a unit to position at once (a unit carried by a moving transport).
		/// </summary>
		public void MoveUnit(Unit unit, HexPoint position)
		{
			// Changes only the unit's own position and hex; the hexes' unit lists and the unit's
			// object are left as they are.
			unit.position = position;
			unit.unitHexData = GetHexData(position);
		}

		/// <summary>
		/// Moves a unit onto hex, without the walk animation when instantly.
		/// </summary>
		public void MoveUnitToHex(Unit unit, HexData hex, bool instantly)
		{
			// Each call spends one move point and moves the unit between the two hexes' lists.
			unit.unitHexData.units.Remove(unit);
			hex.units.Add(unit);
			unit.unitHexData = hex;
			unit.position = hex.worldPosition;
			unit.currentMovePoints--;
			// Only the user's units reveal the map, up to their visibility distance.
			if (unit.owner == Global.userPlayer)
				SetMapVisibility(hex.worldPosition.x, hex.worldPosition.y, HexVisibility.Visible, unit.distanceVisibility);
			Vector3 target = HexToPixel3(hex.worldPosition.x, hex.worldPosition.y);
			if (instantly)
				unit.unityMainObject.transform.position = target;
			else
			{
				// Set before the glide starts, so DoEndOfTurn waits until Glide clears it.
				unitIsMoving = true;
				StartCoroutine(Glide(unit.unityMainObject.transform, target));
			}
		}

		public void DeleteUnit(Unit unit)
		{
			// Unlinks the unit from its owner, its hex and its carrier before the units it carries
			// are removed.
			unit.owner.units.Remove(unit);
			unit.unitHexData.units.Remove(unit);
			if (unit.transportedInUnit != null)
				unit.transportedInUnit.transportedUnits.Remove(unit);
			// Copied into an array because each recursive call removes the carried unit from
			// transportedUnits while the loop goes on.
			foreach (Unit carried in unit.transportedUnits.ToArray())
				DeleteUnit(carried);
			if (unit.tactical != null)
				unit.tactical.units.Remove(unit);
			lstUnitsNoAction.Remove(unit);
			if (unitSelected == unit)
				unitSelected = null;
			Destroy(unit.unityMainObject);
		}

		/// <summary>
		/// Removes a unit killed by killer (null when nobody killed it).
		/// </summary>
		public void DeleteUnit(Unit unit, Unit killer)
		{
			// The removal is the same whoever killed the unit.
			DeleteUnit(unit);
		}

		public void DestroyCity(City city)
		{
			city.owner.cities.Remove(city);
			city.cityHexData.city = null;
			// Frees only the hexes this city still owns; a hex taken over by another city keeps
			// its owner.
			foreach (HexData hex in city.ownedTerrains)
				if (hex.territory == city)
					hex.territory = null;
			Destroy(city.unityCityObject);
		}

		public void SetCityOwner(City city, Player owner)
		{
			// Construction and its stock are reset for the new owner; the territory stays with the
			// city.
			city.owner.cities.Remove(city);
			owner.cities.Add(city);
			city.owner = owner;
			city.constructType = ConstructTypeEnum.Nothing;
			city.unitInConstruction = null;
			city.buildingInConstruction = null;
			city.productionStock = 0;
			city.UpdateNumbers();
		}

		public void PlaceTerrainImprovement(HexPoint position, TerrainImprovementTypeEnum improvement)
		{
			HexData hex = GetHexData(position);
			// GameData picks the variant of the improvement that fits the hex's resource; the city
			// owning the hex then recomputes its yields.
			hex.terrainImprovement = GetTerrainImprovementTypeWithResource(improvement, hex.resourceType);
			if (hex.territory != null)
				hex.territory.UpdateNumbers();
		}

		public void PlaceUrbanImprovement(HexPoint position, UrbanImprovementTypeEnum improvement)
		{
			// No city recomputes its yields for an urban improvement.
			GetHexData(position).urbanImprovement = new UrbanImprovementType() { type = improvement };
		}

		/// <summary>
		/// The improvement built on a hex that holds resource.
		/// </summary>
		public TerrainImprovementType GetTerrainImprovementTypeWithResource(TerrainImprovementTypeEnum improvement, ResourceTypeEnum resource)
		{
			return GameData.instance.GetTerrainImprovement(improvement, resource);
		}

		public void PlayUnitAnimation(Unit unit, UnitActionEnum action)
		{
			// UnitIsPlaying is true only until animationEnd; with 0 it is false at once.
			unit.unitController.animation = action;
			// The stand-in has no clips: an attack plays for one second, other animations loop.
			unit.unitController.animationEnd = action == UnitActionEnum.Attack ? Time.time + 1f : 0f;
		}

		/// <summary>
		/// Plays the animation of action by unit against target.
		/// </summary>
		public void PlayUnitAnimation(Unit unit, UnitActionEnum action, Unit target)
		{
			PlayUnitAnimation(unit, action);
		}

		public bool UnitIsPlaying(Unit unit)
		{
			// Compares game time, so it stops being true one second after an attack starts.
			return Time.time < unit.unitController.animationEnd;
		}

		/// <summary>
		/// The angle, in degrees around the vertical axis, from the hex from to the hex to.
		/// </summary>
		public float GetAngleBetweenHex(HexData from, HexData to)
		{
			// Atan2(dx, dz) gives 0 toward +z and 90 toward +x, the yaw RotateUnit expects: a
			// neighbour due east gives 90.
			Vector3 a = HexToPixel3(from.worldPosition.x, from.worldPosition.y);
			Vector3 b = HexToPixel3(to.worldPosition.x, to.worldPosition.y);
			return Mathf.Atan2(b.x - a.x, b.z - a.z) * Mathf.Rad2Deg;
		}

		public void RotateUnit(Unit unit, float angle)
		{
			// Sets the whole rotation, turning the object only around the vertical axis.
			unit.unityMainObject.transform.rotation = Quaternion.Euler(0, angle, 0);
		}

		public void SelectUnitAndSeeIt(Unit unit)
		{
			// The camera is moved onto the unit's object as it is selected.
			unitSelected = unit;
			Global.gameState = Global.GameStateEnum.UnitSelected;
			_camHelper.MovePositionToGameObject(unit.unityMainObject);
		}

		/// <summary>
		/// Hides the parts of the unit action panel whose flags are true.
		/// </summary>
		public void HideUnitActionPanel(bool hidePart1, bool hidePart2, bool hidePart3, bool hidePart4, bool hidePart5)
		{
			// Flag i hides unitActionParts[i], so the array needs all five parts.
			bool[] hide = { hidePart1, hidePart2, hidePart3, hidePart4, hidePart5 };
			for (int i = 0; i < hide.Length; i++)
				if (hide[i])
					unitActionParts[i].SetActive(false);
		}

		public void HideUICities()
		{
			uiCities.SetActive(false);
		}

		public void HideUIPlayers()
		{
			uiPlayers.SetActive(false);
		}

		public void HideUITroops()
		{
			uiTroops.SetActive(false);
		}

		public void HideUICommBoard()
		{
			uiCommBoard.SetActive(false);
		}

		public void ShowNotificationWindow()
		{
			notificationHelper.gameObject.SetActive(true);
		}

		public void HideNotificationWindow()
		{
			notificationHelper.gameObject.SetActive(false);
		}

		public void ClearNotificationWindow()
		{
			Transform grid = notificationHelper.gridNotification.transform;
			// Destroy takes effect at the end of the frame, so childCount stays the same during
			// the loop and every child is reached.
			for (int i = 0; i < grid.childCount; i++)
				Destroy(grid.GetChild(i).gameObject);
		}

		public void ShowWaitingMessage(string message)
		{
			// The helper is looked up once and then kept; before the first call, _waitingHelper is
			// still null for HideWaitingMessage.
			if (_waitingHelper == null)
				_waitingHelper = (UIWaitingHelper)FindObjectOfType(typeof(UIWaitingHelper));
			_waitingHelper.gameObject.SetActive(true);
			_waitingHelper.SetText(message);
		}

		public void HideWaitingMessage()
		{
			_waitingHelper.gameObject.SetActive(false);
		}

		public void OpenTechnologyUI()
		{
			technologyUIHelper.gameObject.SetActive(true);
		}

		/// <summary>
		/// Slides a unit's object to target over a sixth of a second, unitIsMoving meanwhile.
		/// </summary>
		IEnumerator Glide(Transform unitTransform, Vector3 target)
		{
			Vector3 start = unitTransform.position;
			// Moves a tenth of the way each frame and lands exactly on target at the tenth, so the
			// glide's length depends on the frame rate.
			for (int frame = 1; frame <= 10; frame++)
			{
				yield return null;
				unitTransform.position = Vector3.Lerp(start, target, frame / 10f);
			}
			unitIsMoving = false;
		}

		public void QuitGame()
		{
			// Global is cleared before the main menu scene loads.
			Global.ClearVariables();
			UnityEngine.SceneManagement.SceneManager.LoadScene(Global.mainMenuScene);
		}

		/// <summary>
		/// Opens the diplomacy panel on a proposition made to the user, recorded as the proposer's
		/// last communication with the user.
		/// </summary>
		public void ShowDiplomacy(PlayersDiplomacyProposition proposition)
		{
			// The proposer's diplomacy toward the user records the turn and the proposition the
			// panel shows.
			PlayerDiplomacy pd = proposition.player1.player.GetPlayerDiplomacy(proposition.player2.player);
			pd.lastCommunication = Global.turnNumber;
			pd.lastProposition = proposition;
			diplomacyObject.SetActive(true);
		}

		/// <summary>
		/// Carries out an accepted proposition: the gold of each side goes to the other, and the
		/// treaty, when there is one, becomes the diplomacy of both players.
		/// </summary>
		public void AcceptDiplomacyProposition(PlayersDiplomacyProposition proposition, DiplomacyPropositionResult result)
		{
			Player player1 = proposition.player1.player;
			Player player2 = proposition.player2.player;
			// Each side pays its own offer and receives the other's: if player1 offers 30 and
			// player2 10, player1 loses 20 and player2 gains 20.
			player1.gold += proposition.player2.point - proposition.player1.point;
			player2.gold += proposition.player1.point - proposition.player2.point;
			// Without a treaty result only gold changes hands.
			if (result.diplomacyResult != null)
			{
				player1.SetDiplomacy(player2, result.diplomacyResult.Value);
				player2.SetDiplomacy(player1, result.diplomacyResult.Value);
			}
		}

		/// <summary>
		/// Trade between friends and allies: each earns a gold a turn for each land resource of its
		/// territory that the other has not.
		/// </summary>
		public void CheckCommercialExchanges()
		{
			foreach (Player seller in Global.players)
			{
				foreach (Player buyer in Global.players)
				{
					// Every ordered pair is checked, so each side of a friendship earns from the
					// other separately.
					DiplomacyTypeEnum diplomacy = seller.GetDiplomacy(buyer);
					if (seller != buyer && (diplomacy == DiplomacyTypeEnum.Friend || diplomacy == DiplomacyTypeEnum.Ally))
					{
						List<ResourceTypeEnum> bought = LandResources(buyer);
						// A seller holding Iron, Horses and Wine that trades with a buyer holding
						// only Iron earns 2.
						seller.gold += LandResources(seller).FindAll(r => !bought.Contains(r)).Count;
					}
				}
			}
		}

		/// <summary>
		/// The distinct resources, other than None, on the hexes owned by the player's cities.
		/// </summary>
		private static List<ResourceTypeEnum> LandResources(Player player)
		{
			List<ResourceTypeEnum> resources = new List<ResourceTypeEnum>();
			foreach (City city in player.cities)
				foreach (HexData hex in city.ownedTerrains)
					if (hex.resourceType != ResourceTypeEnum.None && !resources.Contains(hex.resourceType))
						resources.Add(hex.resourceType);
			return resources;
		}

		/// <summary>
		/// Shows message in the message box for the given number of seconds.
		/// </summary>
		public void ShowMessageBox(string message, float seconds)
		{
			messageBoxObject.SetActive(true);
			messageBoxObject.GetComponentInChildren<Text>().text = message;
			// Each call starts its own coroutine, which hides the box after the given seconds.
			StartCoroutine(HideMessageBox(seconds));
		}

		private System.Collections.IEnumerator HideMessageBox(float seconds)
		{
			// Waits in scaled game time.
			yield return new WaitForSeconds(seconds);
			messageBoxObject.SetActive(false);
		}

		void OnEnable () {
			// Bound here so that the same delegates are hooked to Yes and No when a crash is
			// reported.
			sendErrorLogConfirmed = SendErrorLogConfirmed;
			sendErrorLogCanceled = SendErrorLogCanceled;
			Application.logMessageReceived += CheckCrash;
		}

		void OnDisable () {
			// Unhooked so that a disabled or destroyed world stops handling log messages.
			Application.logMessageReceived -= CheckCrash;
		}

		/// <summary>
		/// The first exception logged during play crashes the game: the error report is made and
		/// the running world (the one Global's answers act on) asks whether to send it.
		/// </summary>
		void CheckCrash (string condition, string stackTrace, LogType type) {
			// Only exceptions count, only once, and only for the running world.
			if (type != LogType.Exception || bGameCrashed || instance != this)
				return;
			bGameCrashed = true;
			Global.gameCrashed = true;
			Global.errorLog = new ErrorLogAPI() {
				message = condition,
				stackTrace = stackTrace,
				gameVersion = Global.version,
				deviceId = Global.deviceId,
				platform = Application.platform.ToString(),
				date = DateTime.UtcNow.ToString("u")
			};
			// Yes and No are hooked here just before the question opens as a YesNo box without an
			// input field.
			inputBoxHelper.btnYes.onClick.AddListener(sendErrorLogConfirmed);
			inputBoxHelper.btnNo.onClick.AddListener(sendErrorLogCanceled);
			ShowInputBox(translationManager.GetTranslation("SendErrorLog"), false, UIInputBoxHelper.InputBoxTypeEnum.YesNo, string.Empty, string.Empty);
		}

		void SendErrorLogConfirmed () {
			// Closes the box and has Global send the error log.
			inputBoxHelper.gameObject.SetActive(false);
			Global.CallMyCivAPIErrorLog();
		}

		void SendErrorLogCanceled () {
			// Closes the box and tells Global not to send the log.
			inputBoxHelper.gameObject.SetActive(false);
			Global.DontCallMyCivAPI();
		}
	}
}
