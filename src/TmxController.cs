/*
 * Turns the current chapter's and level's TMX map into a Level object with ground, portals, pools,
 * decorations, items, characters and objectives. Start first builds a static lookup from each
 * tagged prefab field to its entity type and GameObject. The LoadCurrentTmxMap coroutine then
 * fetches and parses the file into _tmxMap, and only after it finishes should LoadCurrentLevel
 * run. LoadCurrentLevel creates _level and fills it through the Build and Load methods, which pick
 * layers by name prefixes built from pool ids. The conversion helpers turn TMX pixel and row
 * positions, where y grows downward, into level positions where rows grow upward. Level design
 * errors are raised as exceptions that stop loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TiledSharp;
using UnityEngine;

/// <summary>
/// Component on Map Tiled Controller which <b>LoadCurrentTmxMap()</b> then <b>LoadCurrentLevel()</b>.
/// </summary>
public class TmxController : MonoBehaviourSingleton<TmxController>
{
	//Loads Decoration
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject TiledDecoPrefab;
	/// <summary>
	/// Every field tagged with this attribute becomes an entry in _prefabNameToEntityDictionary,
	/// keyed by the field name with a trailing "Prefab" removed. For example, TiledDecoShadowPrefab
	/// is found under "TiledDecoShadow", which is the key LoadTileLayerIntoTiledItems builds as
	/// "Tiled" + "DecoShadow".
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject TiledDecoShadowPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject TiledDecoWindPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject TiledDecoSoftWindPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject TiledShadowOnWaterPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject CampfirePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject FreeDecoPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject FreeDecoShadowPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject FreeDecoWindPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Decoration)]
	public GameObject FreeDecoSoftWindPrefab;

	//Loads Terrains
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Ground)]
	public GameObject GroundPrefab;
	/// <summary>
	/// The four water keys WaterPool1, WaterPool2, WaterRiver and WaterSea are the only prefabs
	/// BuildAndLoadWater accepts in a water layer.
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Water)]
	public GameObject WaterPool1Prefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Water)]
	public GameObject WaterPool2Prefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Water)]
	public GameObject WaterRiverPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Water)]
	public GameObject WaterSeaPrefab;

	//Loads player
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Portal)]
	public GameObject LadderPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Portal)]
	public GameObject PortalPrefab;

	//Loads NPC
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Hero)]
	public GameObject HeroPrefab;
	/// <summary>
	/// Corner and Line are accepted only on tile layers that belong to a pool; a shared layer
	/// holding one throws.
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Corner)]
	public GameObject CornerPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Line)]
	public GameObject LinePrefab;

	/// <summary>
	/// Both the NPC and the Emitter prefabs are tagged Swimmer, and every one of them ends up as a
	/// Character in a pool's Characters list.
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCBreastStrokePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCBackStrokePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCPlungerPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCBomberBoyPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCStaticPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPCLiloPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPC1x2OnPoolBoardPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPC1x2OnKayakPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject NPC2x1OnPoolNoodlePrefab;

	//Loads Emitters
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterRicochetManPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterBoomerangManPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterFisherManPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterCrabPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterSeaWavePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterFishPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Swimmer)]
	public GameObject EmitterDraughtPrefab;

	//Loads Collectable Items
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject FloatingObjectPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject Molus2MovePerTurnPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusHalfFreezePrefab;
	/// <summary>
	/// This field has no "Prefab" suffix, so its key stays "MolusFreezeOnce", which matches the
	/// case label used in LoadTileLayerIntoTiledItems.
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusFreezeOnce;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusFreezePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusPermaFreezePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusTargetFreezePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusTargetPermaFreezePrefab;
	/// <summary>
	/// Like MolusFreezeOnce, this field and the ones up to MovingMolusSeaWave without the suffix
	/// keep their full names as keys.
	/// </summary>
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusTargetDipNet;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusTargetWaterGun;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusSize1x2PoolBoardPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusSize1x2KayakPrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MolusSize2x1PoolNoodlePrefab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MovingMolusFish;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MovingMolusDraught;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MovingMolusCrab;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MovingMolusJelly;
	[IsTMXMatchingPrefabOfType(EntityTypeEnum.Object)]
	public GameObject MovingMolusSeaWave;


	/// <summary>
	/// Set by LoadCurrentTmxMap and read by every Build method. It stays null when the file could
	/// not be read or parsed.
	/// </summary>
	TmxMap _tmxMap;
	/// <summary>
	/// The level being built. It is reset to null at the start of LoadCurrentTmxMap, and every
	/// Build method writes into it.
	/// </summary>
	Level _level;
	/// <summary>
	/// Static, so it is shared by all instances. Its values hold the GameObject references read
	/// when the dictionary was built, so reassigning a prefab field afterwards does not change the
	/// lookup.
	/// </summary>
	static Dictionary<string, EntityParams> _prefabNameToEntityDictionary;

	/// <summary>
	/// The dictionary has to exist before LoadCurrentLevel runs, because every Build method reads
	/// prefabs from it.
	/// </summary>
	void Start()
	{
		// Create the dictionary at start
		BuildPrefabNameToEntityDictionary();
	}

	/// <summary>
	/// Reflects over the public fields and keeps only those with the matching attribute. Each kept
	/// field becomes an EntityParams holding the attribute's EntityType and the field's current
	/// value. ToDictionary throws if two fields reduce to the same key, for example XPrefab next to
	/// X. A tagged field that is not a GameObject makes the cast fail. A field left unassigned in
	/// the inspector gives an entry whose GameObject is null.
	/// </summary>
	void BuildPrefabNameToEntityDictionary()
	{
		// Building and caching the regex
		string pattern = @"(Prefab)$";
		// The pattern is anchored with $, so only a final "Prefab" is removed. "NPCLiloPrefab"
		// becomes "NPCLilo", while a name with "Prefab" in the middle is left unchanged.
		Regex reg = new Regex(pattern);

		// Filter the fields and linq the dictionnary, converting fieldName into prefabName and fieldValue into an entity with the good type
		_prefabNameToEntityDictionary = (from f in this.GetType().GetFields()
		                                 where Attribute.IsDefined(f, typeof(IsTMXMatchingPrefabOfTypeAttribute))
		                                 select f).ToDictionary(f => reg.Replace(f.Name, string.Empty), f => new EntityParams(((IsTMXMatchingPrefabOfTypeAttribute)f.GetCustomAttributes(typeof(IsTMXMatchingPrefabOfTypeAttribute), false).First()).EntityType, (GameObject)f.GetValue(this)));
	}

	//Step 1 to build LevelDesign, load the TMX Document.
	public IEnumerator LoadCurrentTmxMap()
	{
		// Clearing _level here means a level from a previous load cannot be mistaken for the one
		// about to be built.
		_level = null;
		// A level file that can't be read leaves no map, so the previous level is never built again as this one.
		_tmxMap = null;
		// xDoc and xml stay null unless each step succeeds, and each following step checks the
		// previous result before going on.
		XDocument xDoc = null;
		// Both numbers are zero-padded to three digits, so chapter 2, level 15 gives
		// "002_015.tmx.xml".
		string filename = UserDataManager.CurrentChapter.ToString("000") + "_"
		                  + UserDataManager.CurrentLevel.ToString("000") + ".tmx.xml";
		// The file is looked up in the "Levels" folder of the streaming assets.
		string filepath = GameDataHelper.GetStreamingAssetFilepath("Levels", filename);

		// The request is created before the yield, and the coroutine resumes only when the
		// download has finished or failed.
		WWW www = new WWW(filepath);
		string xml = null;
		yield return www;

		// On error the problem is only logged; xml stays null, so no map is built and _tmxMap
		// remains null.
		if (!string.IsNullOrEmpty(www.error))
			DebugHelper.LogError("Can't read " + filepath + " : " + www.error);
		else
			xml = www.text;
		// The response text has already been copied into xml, so the request can be released
		// before parsing.
		www.Dispose();

		// XDocument.Parse throws on malformed XML, and that exception escapes the coroutine before
		// _tmxMap is set.
		if (xml != null)
			xDoc = XDocument.Parse(xml);

		// TmxMap reads tilesets, layers, object groups and properties from the parsed document.
		if (xDoc != null)
			_tmxMap = new TmxMap(xDoc, string.Empty);
	}

	//Step 2, build everything from the Doc, using real Objects types from logic layer system.
	public Level LoadCurrentLevel()
	{
		// The settings value is the default. A map property "NbInventorySlots" overrides it unless
		// the property is -1, which keeps the default. For example, "3" gives 3 slots.
		int nbInvSlots = ScriptableObjectsManager.Settings.NbInventorySlotsInLevelByDefault;
		if (_tmxMap.Properties.ContainsKey("NbInventorySlots"))
		{
			// Convert.ToInt32 on the property text throws FormatException when the text is not an
			// integer.
			int levelNbInvSlots = Convert.ToInt32(_tmxMap.Properties["NbInventorySlots"]);
			if (levelNbInvSlots != -1)
				nbInvSlots = levelNbInvSlots;
		}
		// The accepted range is 0 to MaxNbInventorySlots inclusive. With a maximum of 6, a value
		// of 7 stops the load.
		if (nbInvSlots < 0 || nbInvSlots > ScriptableObjectsManager.Settings.MaxNbInventorySlots)
			throw new Exception("INVALID LEVEL DESIGN : NbInventorySlots negative or > Settings.MaxNbInventorySlots. File("
			                    + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx");

		// A missing "Version" property only logs a warning, and the level keeps -1 as its version
		// number.
		int tmxVersionNumber = -1;
		if (_tmxMap.Properties.ContainsKey("Version"))
		{
			tmxVersionNumber = Convert.ToInt32(_tmxMap.Properties["Version"]);
		}
		else
		{
			DebugHelper.LogWarning("INCOHERENT LEVEL DESIGN : Version Number is MISSING. File("
			                       + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx");
		}

		// The level grids take the map's size in tiles, not in pixels.
		_level = new Level(UserDataManager.CurrentChapter, UserDataManager.CurrentLevel, _tmxMap.Width, _tmxMap.Height, nbInvSlots);
		_level.TMXVersionNumber = tmxVersionNumber;

		//Load Objectives
		BuildObjectives();

		//Load Layers
		BuildAndLoadGround();

		//Load Portals
		BuildAndLoadPortals();

		//Load Free and Tiled Items First Pool free layers
		BuildAndLoadItems(null);

		// Shared decorations are added in layer-name order and object order; reversing the list
		// puts the last-added ones first. Pool decoration lists get the same reversal inside
		// BuildAndLoadPools.
		_level.Decos.Reverse();

		//Load Pools and AllItems
		BuildAndLoadPools();

		//Check Hero position
		if (_level.Hero != null)
		{
			// This check has to follow BuildAndLoadPools. The Hero is only created while loading
			// pool layers, and the water grid it is tested against is filled there too.
			List<TileCoordinates> heroTilesCoords = _level.Hero.GetOccupiedTiles();
			foreach (TileCoordinates tileCoords in heroTilesCoords)
			{
				// A null cell means no water tile was placed there in the water layer, so each
				// tile the hero covers must have water in GetPool(1).
				if (_level.GetPool(1).Water[tileCoords.x, tileCoords.y] == null)
					throw new Exception("INVALID LEVEL DESIGN : Some Tiles of the Hero are not located in the First Pool. (file : "
					                    + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx, coords : " + tileCoords + ")");
			}
		}
		else
		{
			// A level is rejected outright when no pool tile layer contained a Hero.
			throw new Exception("INVALID LEVEL DESIGN : No Hero Found. (file : " +
			                    UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx");
		}

		// The same object stays in _level until the next LoadCurrentTmxMap.
		return _level;
	}

	#region Load
	/// <summary>
	/// Walks the objects of the "00_Area" layer. Each object's local tile index in the Area_TS
	/// tileset decides its role: index 0 sets the level's initial camera, and any other index
	/// creates the Pool with that id. For each pool, water is loaded first, then items, and then
	/// the pool's decoration list is reversed.
	/// </summary>
	void BuildAndLoadPools()
	{
		// The area objects are tile objects, so their Gid points into a tileset and selects their
		// role.
		TmxObjectGroup cameraLayer = _tmxMap.ObjectGroups["00_Area"];
		if (cameraLayer != null)
		{
			foreach (TmxObject cam in cameraLayer.Objects)
			{
				//On vérifie que l'objet fait bien parti du bon tileset
				TmxTileset tileset = _tmxMap.Tilesets.Last(e => e.FirstGid <= cam.Tile.Gid);

				// The tileset is the last one whose FirstGid is at or below the Gid, which relies
				// on tilesets being listed in ascending FirstGid order. For example, with tilesets
				// starting at 1 and 40, Gid 42 resolves to the second one with local index 2.
				if (tileset.Name != "Area_TS")
					throw new Exception("INVALID LEVEL DESIGN : Invalid object found in Layer 00_Area, objects must belong to Tileset named Area_TS. (file : "
					                    + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");

				//On regarde son index pour savoir si c'est une camera ou une pool
				int idPool = cam.Tile.Gid - tileset.FirstGid;

				//Pour recaler la caméra sur des sections 4:3 de l'écran du joueur.
				float coeffCorrectPixelPerfectZoom = (float)Screen.height / (float)Screen.width / 2;

				//cas 0 => Caméra
				if (idPool == 0)
				{
					// TMX places tile objects by their bottom-left corner with y pointing down.
					// Adding half the width and subtracting half the height gives the centre of
					// the area.
					_level.CameraInitialPos = ConvertTMXPositionToIGPosition(cam.X + cam.Width / 2, cam.Y - cam.Height / 2);
					// The zoom is the area width in map tiles times TileSize.x, scaled by the
					// screen correction factor. For example, a 640 px wide area on 32 px tiles
					// with TileSize.x 1 spans 20 units; on a 1280x960 screen the factor is 960 /
					// 1280 / 2 = 0.375, giving 7.5.
					_level.CameraInitialZoomLevel = Convert.ToSingle(cam.Width)
					                                * ScriptableObjectsManager.Settings.TileSize.x / _tmxMap.TileWidth * coeffCorrectPixelPerfectZoom;
				}
				//sinon pool
				else
				{
					// This only warns. A 640x480 area (1.3333) passes, while a 640x400 area (1.6)
					// logs the ratio it actually has.
					if (1.3333f != (cam.Width / cam.Height) && !(System.Math.Abs(1.3333f - cam.Width / cam.Height) < 0.005f))
						DebugHelper.LogWarning("INCOHERENT LEVEL DESIGN : camera N°" + idPool + " does not respect 1280x960 ratio : " + cam.Width / cam.Height + " instead of " + 4f / 3f + ". (file : "
						                       + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");

					// Every pool gets grids covering the whole map, whatever the size of its
					// camera area.
					Pool createdPool = new Pool(idPool, _tmxMap.Width, _tmxMap.Height);
					createdPool.CameraPos = ConvertTMXPositionToIGPosition(cam.X + cam.Width / 2, cam.Y - cam.Height / 2);
					createdPool.CameraZoomLevel = Convert.ToSingle(cam.Width)
					                              * ScriptableObjectsManager.Settings.TileSize.x / _tmxMap.TileWidth * coeffCorrectPixelPerfectZoom;
					_level.Pools.Add(createdPool);
					// Water is loaded before items, and the hero check in LoadCurrentLevel later
					// reads these water grids.
					BuildAndLoadWater(createdPool);
					BuildAndLoadItems(createdPool);
					// The reversal runs after BuildAndLoadItems has added all of this pool's
					// decorations, matching the reversal of the shared list.
					createdPool.Decos.Reverse();
				}
			}
		}
		else
			throw new Exception("INVALID LEVEL DESIGN : Map does not contain ObjectLayer 00_Area. (file : " +
			                    UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");
	}

	/// <summary>
	/// Reads the "00_BG" tile layer. Every non-empty cell must use the "Ground" prefab and carry a
	/// "Type" property naming a GroundTypeEnum value. The resulting Ground is stored in
	/// _level.Grounds at the converted coordinates.
	/// </summary>
	void BuildAndLoadGround()
	{
		TmxLayer BGLayer = _tmxMap.Layers["00_BG"];

		if (BGLayer != null)
		{
			foreach (TmxLayerTile tile in BGLayer.Tiles)
			{
				// Gid 0 marks an empty cell in a TMX tile layer, so those cells are skipped.
				if (tile.Gid != 0)
				{
					TiledItem tiledItem;
					PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
					// Sorting order is the layer order times ten, so layer 3 draws at 30. The same
					// scheme is used in every loader.
					tiledItem.SortingOrder = BGLayer.LayerOrder * 10;

					switch (props["Prefab"])
					{
						case "Ground":
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
							// Enum.Parse is case-sensitive and throws when "Type" does not name a
							// GroundTypeEnum member.
							Ground Terrain = new Ground((GroundTypeEnum)(Enum.Parse(typeof(GroundTypeEnum), props["Type"])), tiledItem);
							_level.Grounds[tiledItem.Coordinates.x, tiledItem.Coordinates.y] = Terrain;
							break;
						default:
							throw new Exception(string.Format("Tile Layer 00_BG cannot contain Prefab of Type {0}", props["Prefab"]));
					}
				}
			}
		}
		else
			throw new Exception("INVALID LEVEL DESIGN : Map does not contain TileLayer 00_BG. (file : " +
			                    UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");
	}

	/// <summary>
	/// Each object in the "00_Portal" layer must use the Ladder or Portal prefab. The prefab comes
	/// from the tileset tile's properties, while Id, IdPool and IdDest are read from the object's
	/// own custom properties.
	/// </summary>
	void BuildAndLoadPortals()
	{
		TmxObjectGroup objects = _tmxMap.ObjectGroups["00_Portal"];

		if (objects != null)
		{
			foreach (TmxObject obj in objects.Objects)
			{
				TiledItem tiledItem;
				PropertyDict props = BuildTiledItemFromTmxObject(obj, out tiledItem);
				tiledItem.SortingOrder = objects.LayerOrder * 10;

				switch (props["Prefab"])
				{
					case "Ladder":
					case "Portal":
						tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);

						// Each of the three ids is checked separately, so the error names exactly
						// which property is missing along with the object's tile coordinates.
						if (!obj.Properties.ContainsKey("Id"))
							throw new Exception("INVALID LEVEL DESIGN : " + props["Prefab"] + " does not have custom property Id. Coords : " + tiledItem.Coordinates);
						int idPort = Convert.ToInt32(obj.Properties["Id"]);

						if (!obj.Properties.ContainsKey("IdPool"))
							throw new Exception("INVALID LEVEL DESIGN : " + props["Prefab"] + " does not have custom property IdPool. Coords : " + tiledItem.Coordinates);
						// IdPool is the source pool and IdDest the destination; together with Id,
						// they are passed in that order to the Portal constructor.
						int idSource = Convert.ToInt32(obj.Properties["IdPool"]);

						if (!obj.Properties.ContainsKey("IdDest"))
							throw new Exception("INVALID LEVEL DESIGN : " + props["Prefab"] + " does not have custom property IdDest. Coords : " + tiledItem.Coordinates);
						int idDest = Convert.ToInt32(obj.Properties["IdDest"]);

						Portal Port = new Portal(idPort, idSource, idDest, tiledItem);
						_level.Portals.Add(Port);
						break;
					default:
						throw new Exception(string.Format("Tile Layer 00_Portal cannot contain Prefab of Type {0}", props["Prefab"]));
				}
			}
		}
		else
			throw new Exception("INVALID LEVEL DESIGN : Map does not contain ObjectLayer 00_Portal. (file : " +
			                    UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");
	}

	/// <summary>
	/// The water layer name is the pool id padded to two digits plus "_Water", so pool 2 reads
	/// "02_Water". Every non-empty cell must use one of the four water prefabs.
	/// </summary>
	void BuildAndLoadWater(Pool pool)
	{
		string waterLayerName = string.Format("{0:00}", pool != null ? pool.Id : 0) + "_Water";
		// Checking Contains first gives a message naming the missing layer.
		if (!_tmxMap.Layers.Contains(waterLayerName))
			throw new Exception("Water layer " + waterLayerName + " does not exist");

		TmxLayer waterLayer = _tmxMap.Layers[waterLayerName];

		if (waterLayer != null)
		{
			foreach (TmxLayerTile tile in waterLayer.Tiles)
			{
				if (tile.Gid != 0)
				{
					TiledItem tiledItem;
					PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
					tiledItem.SortingOrder = waterLayer.LayerOrder * 10;

					// Checking the key before the switch reports an unknown prefab name directly,
					// instead of as a dictionary lookup failure.
					if (!_prefabNameToEntityDictionary.ContainsKey(props["Prefab"]))
						throw new Exception("Key " + props["Prefab"] + " does not exist in _prefabNameToEntityDictionary");
					
					switch (props["Prefab"])
					{
						case "WaterPool1":
						case "WaterPool2":
						case "WaterRiver":
						case "WaterSea":
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
							// The TiledItem itself is stored in the pool's water grid, and
							// LoadCurrentLevel tests this grid for null.
							pool.Water[tiledItem.Coordinates.x, tiledItem.Coordinates.y] = tiledItem;
							break;
						default:
							throw new Exception(string.Format("Tile Layer {0} cannot contain Prefab of Type {1}", waterLayerName, props["Prefab"]));
					}
				}
			}
		}
		else
			throw new Exception("INVALID LEVEL DESIGN : Map does not contain water TileLayer for pool Id " + pool.Id + ". (file : " +
			                    UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx)");
	}

	/// <summary>
	/// The optional "00_Objectives" tile layer uses its TMX rows as categories. Row 0 holds pick-up
	/// objectives, row 1 use objectives and row 2 don't-use objectives. Each row that has at least
	/// one tile adds one Objective in that order. Tiles on rows 3 and below are ignored.
	/// </summary>
	void BuildObjectives()
	{
		if (_tmxMap.Layers.Contains("00_Objectives"))
		{
			TmxLayer objectiveLayer = _tmxMap.Layers["00_Objectives"];

			// Y here is the raw TMX row counted from the top, read before any conversion, so it
			// selects the category directly.
			List<TmxLayerTile> pickUpObjectivesTiles = objectiveLayer.Tiles.Where(e => e.Gid != 0 && e.Y == 0).ToList();
			if (pickUpObjectivesTiles.Count > 0)
			{
				List<PoolObject> pickUpObjectives = new List<PoolObject>();
				foreach (TmxLayerTile tile in pickUpObjectivesTiles)
				{
					TiledItem tiledItem;
					PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
					tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
					PoolObject poolItem = new PoolObject(tiledItem);
					pickUpObjectives.Add(poolItem);
				}
				// The list is created on first use. When no row holds a tile, Objectives keeps
				// whatever the Level constructor gave it.
				if (_level.Objectives == null)
					_level.Objectives = new List<Objective>();
				_level.Objectives.Add(new Objective(ObjectiveTypeEnum.PickUp, pickUpObjectives));
			}

			List<TmxLayerTile> useObjectivesTiles = objectiveLayer.Tiles.Where(e => e.Gid != 0 && e.Y == 1).ToList();
			if (useObjectivesTiles.Count > 0)
			{
				List<PoolObject> useObjectives = new List<PoolObject>();
				foreach (TmxLayerTile tile in useObjectivesTiles)
				{
					TiledItem tiledItem;
					PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
					tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
					PoolObject poolItem = new PoolObject(tiledItem);
					useObjectives.Add(poolItem);
				}
				if (_level.Objectives == null)
					_level.Objectives = new List<Objective>();
				_level.Objectives.Add(new Objective(ObjectiveTypeEnum.Use, useObjectives));
			}

			List<TmxLayerTile> dontUseObjectivesTiles = objectiveLayer.Tiles.Where(e => e.Gid != 0 && e.Y == 2).ToList();
			if (dontUseObjectivesTiles.Count > 0)
			{
				List<PoolObject> dontUseObjectives = new List<PoolObject>();
				foreach (TmxLayerTile tile in dontUseObjectivesTiles)
				{
					TiledItem tiledItem;
					PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
					tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
					PoolObject poolItem = new PoolObject(tiledItem);
					dontUseObjectives.Add(poolItem);
				}
				if (_level.Objectives == null)
					_level.Objectives = new List<Objective>();
				_level.Objectives.Add(new Objective(ObjectiveTypeEnum.DontUse, dontUseObjectives));
			}
		}

		// Runs even when the map has no objectives layer.
		_level.LogObjectives();
	}

	/// <summary>
	/// Loads the layers for one pool, or the shared layers when pool is null. Layer names start
	/// with the pool id padded to two digits, followed by "F_" for free object layers or "T_" for
	/// tiled layers, so pool 3 uses "03F_" and "03T_". Shared layers use "00". Free object layers
	/// load first, then tiled tile layers, then tiled object layers, each in name order. Hidden
	/// layers are skipped.
	/// </summary>
	void BuildAndLoadItems(Pool pool)
	{
		string freeItemsLayerName = string.Format("{0:00}", pool != null ? pool.Id : 0) + "F_";
		// Only object layers may carry the "F_" prefix. A tile layer with that prefix would place
		// grid tiles as free items, so it stops the load.
		if (_tmxMap.Layers.Count(e => e.Name.StartsWith(freeItemsLayerName)) > 0)
			throw new Exception("INVALID LEVEL DESIGN : A layer of type TILE having a name starting with " + freeItemsLayerName + " is meaningless, it would load TiledItem into FreeItem. File("
			                    + UserDataManager.CurrentChapter.ToString("000") + "_" + UserDataManager.CurrentLevel.ToString("000") + ".tmx");
		
		// Sorting by name makes the load order follow the names, so "01T_a" loads before "01T_b".
		foreach (var freeObjectLayer in _tmxMap.ObjectGroups.OrderBy(e => e.Name).Where(e => e.Name.StartsWith(freeItemsLayerName)))
		{
			if (freeObjectLayer.Visible)
				LoadObjectLayerIntoFreeItems(freeObjectLayer, pool);
		}

		string tiledItemsLayerName = string.Format("{0:00}", pool != null ? pool.Id : 0) + "T_";
		foreach (var tiledTileLayer in _tmxMap.Layers.OrderBy(e => e.Name).Where(e => e.Name.StartsWith(tiledItemsLayerName)))
		{
			if (tiledTileLayer.Visible)
				LoadTileLayerIntoTiledItems(tiledTileLayer, pool);
		}

		foreach (var tiledObjectLayer in _tmxMap.ObjectGroups.OrderBy(e => e.Name).Where(e => e.Name.StartsWith(tiledItemsLayerName)))
		{
			if (tiledObjectLayer.Visible)
				LoadObjectLayerIntoTiledItems(tiledObjectLayer, pool);
		}
	}

	/// <summary>
	/// Turns every object into a FreeItem placed by pixel position. Deco variants map to the prefab
	/// key "Free" plus their name, so "DecoWind" uses FreeDecoWind. Campfire uses its own key. Both
	/// go to the pool's decorations, or to the level's when pool is null.
	/// </summary>
	void LoadObjectLayerIntoFreeItems(TmxObjectGroup objectLayer, Pool pool)
	{
		foreach (TmxObject obj in objectLayer.Objects)
		{
			FreeItem freeItem;
			PropertyDict props = BuildFreeItemFromTmxObject(obj, out freeItem);
			freeItem.SortingOrder = objectLayer.LayerOrder * 10;

			switch (props["Prefab"])
			{
				case "Deco":
				case "DecoShadow":
				case "DecoWind":
				case "DecoSoftWind":
					string key = "Free" + props["Prefab"];
					freeItem.Entity = new Entity(_prefabNameToEntityDictionary[key].GameObject, _prefabNameToEntityDictionary[key].EntityType);

					if (pool == null)
						_level.Decos.Add(freeItem);
					else
						pool.Decos.Add(freeItem);
					break;
				case "Campfire":
					freeItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);

					if (pool == null)
						_level.Decos.Add(freeItem);
					else
						pool.Decos.Add(freeItem);
					break;
				default:
					throw new Exception(string.Format("Object Layer {0} used to create Free Items cannot contains Prefab of Type {1}", objectLayer.Name, props["Prefab"].ToString()));
			}
		}
	}

	/// <summary>
	/// Turns each non-empty cell into a TiledItem and sends it by prefab. Deco variants and
	/// ShadowOnWater use the key "Tiled" plus their name. Campfire becomes a decoration. Corner and
	/// Line go into the pool's Items, Molus items go in as PoolObjects, the Hero becomes the
	/// level's single Character, and NPCs and emitters become Characters in the pool. Everything
	/// except decorations needs a pool.
	/// </summary>
	void LoadTileLayerIntoTiledItems(TmxLayer tileLayer, Pool pool)
	{
		foreach (TmxLayerTile tile in tileLayer.Tiles)
		{
			if (tile.Gid != 0)
			{
				TiledItem tiledItem;
				PropertyDict props = BuildTiledItemFromTmxTile(tile, out tiledItem);
				tiledItem.SortingOrder = tileLayer.LayerOrder * 10;

				switch (props["Prefab"])
				{
					case "Deco":
					case "DecoShadow":
					case "DecoWind":
					case "DecoSoftWind":
					case "ShadowOnWater":
						string key = "Tiled" + props["Prefab"];
						tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[key].GameObject, _prefabNameToEntityDictionary[key].EntityType);

						if (pool == null)
							_level.Decos.Add(tiledItem);
						else
							pool.Decos.Add(tiledItem);
						break;
					case "Campfire":
						tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);

						if (pool == null)
							_level.Decos.Add(tiledItem);
						else
							pool.Decos.Add(tiledItem);
						break;
					case "Corner":
					case "Line":
						if (pool != null)
						{
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
							pool.Items.Add(tiledItem);
						}
						else
							throw new Exception("INVALID LEVEL DESIGN : layer " + tileLayer.Name + " can't contain element of type Corner or Line. Incriminated: " + props["Prefab"]);
						break;
					case "FloatingObject":
					case "Molus2MovePerTurn":
					case "MolusHalfFreeze":
					case "MolusFreezeOnce":
					case "MolusFreeze":
					case "MolusPermaFreeze":
					case "MolusSize1x2PoolBoard":
					case "MolusSize1x2Kayak":
					case "MolusSize2x1PoolNoodle":
					case "MolusTargetFreeze":
					case "MolusTargetDipNet":
					case "MolusTargetWaterGun":
					case "MolusTargetPermaFreeze":
					case "MovingMolusFish":
					case "MovingMolusCrab":
					case "MovingMolusJelly":
					case "MovingMolusSeaWave":
					case "MovingMolusDraught":
						if (pool != null)
						{
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
							PoolObject molus = new PoolObject(tiledItem);
							pool.Items.Add(molus);
						}
						else
							throw new Exception("INVALID LEVEL DESIGN : layer " + tileLayer.Name + " can't contain element of type Pool Object. Incriminated: " + props["Prefab"]);
						break;
					case "Hero":
						if (pool != null)
						{
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);

							// The check is across the whole level, so a second Hero in any pool
							// layer stops the load.
							if (_level.Hero == null)
								_level.Hero = new Character(tiledItem);
							else
								throw new Exception("INVALID LEVEL DESIGN : layer " + tileLayer.Name + " contains a Hero but the level already contains a Hero. Incriminated: " + props["Prefab"]);
						}
						else
							throw new Exception("INVALID LEVEL DESIGN : layer " + tileLayer.Name + " can't contain element of type Hero. Incriminated: " + props["Prefab"]);
						break;
					case "NPCStatic":
					case "NPCBreastStroke":
					case "NPCBackStroke":
					case "NPCPlunger":
					case "NPCBomberBoy":
					case "EmitterRicochetMan":
					case "EmitterBoomerangMan":
					case "EmitterFisherMan":
					case "EmitterCrab":
					case "EmitterSeaWave":
					case "EmitterFish":
					case "EmitterDraught":
					case "NPCLilo":
					case "NPC1x2OnPoolBoard":
					case "NPC1x2OnKayak":
					case "NPC2x1OnPoolNoodle":
						if (pool != null)
						{
							tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
							Character swimmer = new Character(tiledItem);
							// SkipXTurns is read from the tileset tile's properties here, so every
							// cell using that tile shares the same value.
							if (props.ContainsKey("SkipXTurns"))
								swimmer.SkipXTurns = Convert.ToInt32(props["SkipXTurns"]);
							pool.Characters.Add(swimmer);
						}
						else
							throw new Exception("INVALID LEVEL DESIGN : layer " + tileLayer.Name + " can't contain element of type NPC. Incriminated: " + props["Prefab"]);
						break;
					default:
						throw new Exception(string.Format("Tile Layer {0} used to create Tiled Items cannot contains Prefab of Type {1}", tileLayer.Name, props["Prefab"]));
				}
			}
		}
	}

	/// <summary>
	/// Object layers with the "T_" prefix can only carry decorations and characters. Each object
	/// still snaps to a grid cell through BuildTiledItemFromTmxObject.
	/// </summary>
	void LoadObjectLayerIntoTiledItems(TmxObjectGroup objectLayer, Pool pool)
	{
		foreach (TmxObject obj in objectLayer.Objects)
		{
			TiledItem tiledItem;
			PropertyDict props = BuildTiledItemFromTmxObject(obj, out tiledItem);
			tiledItem.SortingOrder = objectLayer.LayerOrder * 10;

			switch (props["Prefab"])
			{
				case "Deco":
				case "DecoShadow":
				case "DecoWind":
				case "DecoSoftWind":
				case "ShadowOnWater":
					string key = "Tiled" + props["Prefab"];
					tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[key].GameObject, _prefabNameToEntityDictionary[key].EntityType);

					if (pool == null)
						_level.Decos.Add(tiledItem);
					else
						pool.Decos.Add(tiledItem);
					break;
				case "NPCStatic":
				case "NPCBreastStroke":
				case "NPCBackStroke":
				case "NPCPlunger":
				case "NPCBomberBoy":
				case "EmitterRicochetMan":
				case "EmitterBoomerangMan":
				case "EmitterFisherMan":
				case "EmitterCrab":
				case "EmitterSeaWave":
				case "EmitterFish":
				case "EmitterDraught":
				case "NPCLilo":
				case "NPC1x2OnPoolBoard":
				case "NPC1x2OnKayak":
				case "NPC2x1OnPoolNoodle":
					tiledItem.Entity = new Entity(_prefabNameToEntityDictionary[props["Prefab"]].GameObject, _prefabNameToEntityDictionary[props["Prefab"]].EntityType);
					Character swimmer = new Character(tiledItem);
					// Here SkipXTurns comes from the object's own properties, so two objects using
					// the same tile can differ.
					if (obj.Properties.ContainsKey("SkipXTurns"))
						swimmer.SkipXTurns = Convert.ToInt32(obj.Properties["SkipXTurns"]);
					pool.Characters.Add(swimmer);
					break;
				default:
					throw new Exception(string.Format("Object Layer {0} used to create Tiled Items cannot contains Prefab of Type {1}", objectLayer.Name, props["Prefab"]));
			}
		}
	}

	/// <summary>
	/// Builds a FreeItem from a tile object and returns the tileset tile's properties. For a
	/// single-image tileset, the sprite name is the tileset name up to and including its last "_"
	/// plus the two-digit, one-based local index; tileset "Rocks_TS" starting at Gid 10 with Gid 12
	/// gives "Rocks_03". For an image-collection tileset, the name is the image file name without
	/// folder and ".png".
	/// </summary>
	PropertyDict BuildFreeItemFromTmxObject(TmxObject obj, out FreeItem freeItem)
	{
		//cas object
		string spriteFileName;
		Vector3 position;
		Vector3 scale = Vector3.one;

		//On vérifie que l'objet fait bien parti du bon tileset
		TmxTileset tileset = _tmxMap.Tilesets.Last(e => e.FirstGid <= obj.Tile.Gid);

		if (tileset.Image.Source != null)
		{
			spriteFileName = tileset.Name.Substring(0, tileset.Name.LastIndexOf("_") + 1) + string.Format("{0:00}", obj.Tile.Gid - tileset.FirstGid + 1);
			// Scale is the object's size over the source tile size, so a 64x32 object of a 32x32
			// tile gives (2, 1, 1).
			scale = new Vector3(Convert.ToSingle(obj.Width / tileset.TileWidth), Convert.ToSingle(obj.Height / tileset.TileHeight), 1);
		}
		else
		{
			// Collection tilesets hold one image per tile, so the size for scaling comes from that
			// image.
			TmxImage image = tileset.Tiles[obj.Tile.Gid - tileset.FirstGid].Image;
			spriteFileName = image.Source.Substring(image.Source.LastIndexOf("/") + 1, image.Source.LastIndexOf(".png") - (image.Source.LastIndexOf("/") + 1));
			scale = new Vector3(Convert.ToSingle(obj.Width / image.Width), Convert.ToSingle(obj.Height / image.Height), 1);
		}

		//on calcule le centre de rotation
		double rayImagePixel = Math.Sqrt((obj.Width * obj.Width + obj.Height * obj.Height) / 4);
		double currentTileAngleImageRad = Mathf.Deg2Rad * obj.Rotation + Math.Atan(obj.Width / obj.Height);
		position = ConvertTMXPositionToIGPosition(obj.X + rayImagePixel * Math.Sin(currentTileAngleImageRad), obj.Y - rayImagePixel * Math.Cos(currentTileAngleImageRad));

		//Sortie des variables
		freeItem = new FreeItem(null, spriteFileName, position, scale, ConvertTMXRotationToIGRotation(obj.Rotation), obj.Tile.HorizontalFlip, obj.Tile.VerticalFlip);

		//Sortie des props
		return tileset.Tiles.Single(e => e.Id == obj.Tile.Gid - tileset.FirstGid).Properties;
	}

	/// <summary>
	/// Snaps a tile object to the grid cell at the bottom-left of its rotated footprint and derives
	/// its facing direction. The rotation is reduced to quarter turns: 0, 90 and -90 (or 270) give
	/// 0, 1 and -1, while 180 falls into the last branch. Because TMX rotation pivots on the
	/// bottom-left corner, each quarter turn shifts the reference point by the object's width or
	/// height. For example, at 90° the footprint spans Y to Y + Width.
	/// </summary>
	PropertyDict BuildTiledItemFromTmxObject(TmxObject obj, out TiledItem tiledItem)
	{
		TileCoordinates tileCoords;
		DirectionEnum dir = DirectionEnum.Up;

		//theta est un multiple de 90 donc round de theta / 360 donne ca.
		int rot = Convert.ToInt32(Math.Round(Math.IEEERemainder(obj.Rotation, 360) / 90));

		if (rot == 0)
		{
			tileCoords = ConvertTMXPositionToIGTileCoordinate(obj.X, obj.Y);
			dir = obj.Tile.VerticalFlip ? DirectionEnum.Down : DirectionEnum.Up; //y axis inversed in TMX
		}
		else if (rot == 1)
		{
			// Turning a rectangle 90° clockwise about (X, Y) with y pointing down moves its
			// lowest-left point to (X, Y + Width).
			tileCoords = ConvertTMXPositionToIGTileCoordinate(obj.X, obj.Y + obj.Width);
			dir = obj.Tile.VerticalFlip ? DirectionEnum.Left : DirectionEnum.Right; //y axis inversed in TMX
		}
		else if (rot == -1)
		{
			tileCoords = ConvertTMXPositionToIGTileCoordinate(obj.X - obj.Height, obj.Y);
			dir = obj.Tile.VerticalFlip ? DirectionEnum.Right : DirectionEnum.Left; //y axis inversed in TMX
		}
		else
		{
			tileCoords = ConvertTMXPositionToIGTileCoordinate(obj.X - obj.Width, obj.Y + obj.Height);
			dir = obj.Tile.VerticalFlip ? DirectionEnum.Up : DirectionEnum.Down; //y axis inversed in TMX
		}

		//Inversion
		bool flip = (obj.Tile.HorizontalFlip && !obj.Tile.VerticalFlip) || (!obj.Tile.HorizontalFlip && obj.Tile.VerticalFlip);

		string spriteFileName;
		int width = 1;
		int height = 1;

		//Sortie des props..
		PropertyDict props = GetTilePropertiesFromTileSet(obj.Tile.Gid, out spriteFileName, out width, out height);

		//Sortie des variables
		tiledItem = new TiledItem(null, spriteFileName, tileCoords, width, height, dir, flip);
		return props;
	}

	/// <summary>
	/// Maps a tile layer cell's TMX flip bits to a direction and a mirror flag. Diagonal plus
	/// horizontal flip gives Right, diagonal alone gives Left, a vertical flip alone gives Down,
	/// and anything else gives Up. For example, a cell with diagonal and horizontal bits set and
	/// the vertical bit clear faces Right and is not mirrored.
	/// </summary>
	PropertyDict BuildTiledItemFromTmxTile(TmxLayerTile layerTile, out TiledItem tiledItem)
	{
		TileCoordinates tileCoords = ConvertTMXTileCoordinateToIGTileCoordinate(layerTile.X, layerTile.Y);
		DirectionEnum dir = DirectionEnum.Up;
		bool flip = false;

		if (layerTile.DiagonalFlip && layerTile.HorizontalFlip)
		{
			dir = DirectionEnum.Right;
			flip = layerTile.VerticalFlip;
		}
		else if (layerTile.DiagonalFlip && !layerTile.HorizontalFlip)
		{
			dir = DirectionEnum.Left;
			flip = !layerTile.VerticalFlip;
		}
		else if (layerTile.VerticalFlip)
		{
			dir = DirectionEnum.Down;
			flip = !layerTile.HorizontalFlip;
		}
		else
		{
			dir = DirectionEnum.Up;
			flip = layerTile.HorizontalFlip;
		}

		//Sortie des variables
		int width = 1;
		int height = 1;
		string spriteFileName;

		PropertyDict props = GetTilePropertiesFromTileSet(layerTile.Gid, out spriteFileName, out width, out height);

		//Sortie des variables
		tiledItem = new TiledItem(null, spriteFileName, tileCoords, width, height, dir, flip);
		return props;
	}
	#endregion

	#region Conversion methods
	/// <summary>
	/// Converts TMX pixels into level units, flipping y against the map height. With a 10-row map
	/// of 32 px tiles and a TileSize of (1, 1), pixel (48, 64) becomes (1.5, 8, 0).
	/// </summary>
	Vector3 ConvertTMXPositionToIGPosition(double x, double y)
	{
		// Have to use floats in this method because y tile coord needs to be a float, and x and y need to be tuned together
		// if not the global position IG will be ok but y will have a pixel offset (when tile sprite in Tiled is 32x32, the corresponding prefab sprite may be 32x31)
		float posX = (float)x / _tmxMap.TileWidth * ScriptableObjectsManager.Settings.TileSize.x;
		float posY = (_tmxMap.Height - (float)y / _tmxMap.TileHeight) * ScriptableObjectsManager.Settings.TileSize.y;
		return new Vector3(posX, posY, 0);
	}

	/// <summary>
	/// Takes the object's bottom-left pixel, then moves up one tile before flooring, giving the row
	/// whose bottom edge is at y. With 32 px tiles, y = 64 gives TMX row 1, which becomes row
	/// Height - 2.
	/// </summary>
	TileCoordinates ConvertTMXPositionToIGTileCoordinate(double x, double y)
	{
		int tilesetTileX = Convert.ToInt32(Math.Floor(x / _tmxMap.TileWidth));
		int tilesetTileY = Convert.ToInt32(Math.Floor((y - _tmxMap.TileHeight) / _tmxMap.TileHeight));
		return ConvertTMXTileCoordinateToIGTileCoordinate(tilesetTileX, tilesetTileY);
	}

	/// <summary>
	/// TMX row 0 is the top row, so it becomes Height - 1. On a 10-row map, row 3 becomes row 6.
	/// </summary>
	TileCoordinates ConvertTMXTileCoordinateToIGTileCoordinate(int tilesetTileX, int tilesetTileY)
	{
		return new TileCoordinates(tilesetTileX, _tmxMap.Height - tilesetTileY - 1); //axe y inversé avec tmx
	}

	/// <summary>
	/// A TMX rotation of 90 becomes -90.
	/// </summary>
	float ConvertTMXRotationToIGRotation(double rot)
	{
		return -Convert.ToSingle(rot); //Axe inversé IG - TMX
	}

	/// <summary>
	/// Resolves a Gid to its sprite name and its size in map cells, and returns the tile's
	/// properties. Sizes are rounded with Math.Round, which rounds halves to even, so 64x32 tiles
	/// on a 32 px map give 2x1 and a 48 px image gives 2. Any failure, such as a tile without an
	/// entry in tileset.Tiles, is rethrown as a plain Exception carrying the Gid and the inner
	/// message only.
	/// </summary>
	PropertyDict GetTilePropertiesFromTileSet(int Gid, out string spriteFileName, out int width, out int height)
	{
		try
		{
			TmxTileset tileset = _tmxMap.Tilesets.Last(e => e.FirstGid <= Gid);

			if (tileset.Image.Source != null)
			{
				// Same naming rule as in BuildFreeItemFromTmxObject: the tileset name up to its
				// last "_" plus the two-digit, one-based local index.
				spriteFileName = tileset.Name.Substring(0, tileset.Name.LastIndexOf("_") + 1) + string.Format("{0:00}", Gid - tileset.FirstGid + 1);
				width = (int)Math.Round(tileset.TileWidth / (double)_tmxMap.TileWidth);
				height = (int)Math.Round(tileset.TileHeight / (double)_tmxMap.TileHeight);
			}
			else
			{
				TmxImage image = tileset.Tiles[Gid - tileset.FirstGid].Image;
				spriteFileName = image.Source.Substring(image.Source.LastIndexOf("/") + 1, image.Source.LastIndexOf(".png") - (image.Source.LastIndexOf("/") + 1));
				width = (int)Math.Round(image.Width.Value / (double)_tmxMap.TileWidth);
				height = (int)Math.Round(image.Height.Value / (double)_tmxMap.TileHeight);
			}

			// Single throws when no tile entry, or more than one, has the local id, so every tile
			// used by a map must have exactly one property entry in its tileset.
			return tileset.Tiles.Single(e => e.Id == Gid - tileset.FirstGid).Properties;
		}
		catch (Exception e)
		{
			throw new Exception("Error getting Tile Properties from tileset with Gid " + Gid + " : " + e.Message);
		}
	}
	#endregion
}
