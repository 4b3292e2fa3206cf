/*
 * Holds the game's tunable constants as serialized fields on an asset. The initializers are
 * defaults, and values edited on the asset take their place. Range attributes limit the inspector
 * sliders only, not values assigned from code. LevelSelectPage reads GlobalControllersTag,
 * NbChapters and LevelSelectPctOfWidthToSlide from here.
 */
using UnityEngine;

// This Scriptable Object is used to store all the constants of the game and easily change them without
// having to change right in the code (Settings object is accessible from Resources/PersistentData when
// the application starts, then I use an instance of ScriptableObjectsManager to set everything)
[System.Serializable]
public class SettingsSO : ScriptableObject
{
	[Header("Game")]
	public int NbInventorySlotsInLevelByDefault = 3;
	public int MaxNbInventorySlots = 4;
	public Vector2 TileSize = new Vector2(180, 180);
	/// <summary>
	/// Has no default in code, so its entries come from the asset.
	/// </summary>
	public int[] NbObjectivesFulfiledToUnlockChapter;
	/// <summary>
	/// Upper bound for chapter navigation on the level-select page, which keeps chapter numbers
	/// within 1..NbChapters.
	/// </summary>
	public int NbChapters = 3;
	[Range(0, 1)]
	public float LockedLevelAlpha = 0.4f;
	public bool ShadowsHaveWindEffect;
	public int NbMaxObjectivesPerLevel = 3;
	public bool ForceHDVariant;
	/// <summary>
	/// Unlike the save settings under Application, UserDataContainer and UserPreferencesFormat have
	/// no default here.
	/// </summary>
	public SaveGameContainer UserDataContainer;
	public SaveGameFormat UserPreferencesFormat;
	public SaveGameContainer LocalAchievementsResultContainer;

	[Header("Visual")]
	public Vector2 BadgeOffsetFromTopRight = new Vector2(-0.1f, -0.1f);
	public float BadgeScaling = 1f;
	[Range(0, 1)]
	public float BagDisabledAlpha = 0.5f;
	public Color UnderwaterColorPool = Color.white;
	public Color UnderwaterColorRiver = Color.white;
	public Color UnderwaterColorSea = Color.white;
	public Color ShadowOnWaterColorPool = Color.white;
	public Color ShadowOnWaterColorRiver = Color.white;
	public Color ShadowOnWaterColorSea = Color.white;

	[Header("Rearrange settings")]
	[Range(0, 1)]
	public float RearrangeOffsetForward = 0.6f;
	[Range(-1, 1)]
	public float RearrangeOffsetBackward = -0.2f;
	[Range(0, 1)]
	public float RearrangeOffsetSplitTile = 0.42f;
	[Range(-1, 1)]
	public float RearrangeOffsetScaleFor2 = -0.05f;
	[Range(-1, 1)]
	public float RearrangeOffsetScaleFor3 = -0.1f;
	[Range(-1, 1)]
	public float RearrangeOffsetScaleFor4 = -0.2f;
	[Range(0, 1)]
	[Tooltip("At which moment the sorting order will change compared to the total duration (ex : .3f mean .3f x MoveDuration)")]
	public float SortingOrderChangeTimingComparedToDuration = 0.3f;

	[Header("Animations settings")]
	[Range(0, 2)]
	public float SkipPlayerTurnDuration = 0.2f;
	[Range(1, 6)]
	public float ChangePoolCameraMovementDuration = 4f;
	[Range(0, 0.5f)]
	public float GameZoneShakeForce = 0.15f;
	[Range(0, 3)]
	public float AnimationThrowMolusDuration = 1.0f;
	[Range(0, 1)]
	public float AnimationThrowMolusFadeDuration = 0.2f;
	[Range(0, 10)]
	public float AnimationThrowMolusOnNothingDuration = 3f;
	[Range(0, 2.5f)]
	public float AnimationThrowOutOFPoolDuration = 1.1f;
	[Range(0, 1)]
	public float AnimationBounceBackMoveDuration = 0.15f;
	[Range(0, 1)]
	public float AnimationBounceBackScaleDuration = 0.2f;
	[Range(0, 2)]
	public float AddMolusButtonStartupDuration = 0.2f;
	[Range(0, 2)]
	public float HighlightMolusButtonStartupDuration = 0.2f;
	[Range(0, 2)]
	public float HighlightMolusButtonLoopDuration = 0.4f;
	[Range(0, 2)]
	public float AnimationPickupFloatingObjectDuration = 1.6f;
	[Range(1, 10)]
	public float GameMainPanelStayOpenDuration = 5f;
	[Range(0, 5)]
	public float BagFadeInDuration = 2.5f;
	[Range(0, 2)]
	public float BagFadeOutDuration = 0.3f;
	[Range(0, 1)]
	public float HighlightWaterTileFadeInColorDuration = 0.3f;
	[Range(0, 1)]
	public float HighlightWaterTileFadeOutColorDuration = 0.2f;
    [Range(0, 30)]
    public float BagItemBackgroundHalfTurnRotationDuration = 15;
    public Vector2 PanelsOffsetWhenDisplayingBothInfoAndObjectives = new Vector2(180, 0);

    [Header("Application")]
	public string AssetBundleName = "gamebundle";
	[Range(0, 0.2f)]
	public float MinimumMoveDistanceToSlide = 0.1f; // in percentage
	[Range(0.1f, 2)]
	public float MaximumDurationToSlide = 1f;
	[Range(0, 0.5f)]
	public float LevelSelectPctOfWidthToSlide = 0.33f; // in percentage
	/// <summary>
	/// Each save target has a format or container with a filename or key: user data, user
	/// preferences, and local achievement results.
	/// </summary>
	public SaveGameFormat UserDataFormat = SaveGameFormat.Binary;
	public string UserDataFilenameOrKey = "UserData.bin";
	public SaveGameContainer UserPreferencesContainer = SaveGameContainer.PlayerPrefs;
	public string UserPreferencesFilenameOrKey = "UserPreferences.json";
	public SaveGameFormat LocalAchievementsResultFormat = SaveGameFormat.Binary;
	public string LocalAchievementsResultFilenameOrKey = "LocalAchievementsResult.bin";
	public string HiddenLayerName = "Hidden";
	public string SwimmerSortingLayer = "Swimmer";
	public string OverallSortingLayer = "Overall";
	/// <summary>
	/// Must match a tag on the global controllers object, since LevelSelectPage finds that object
	/// by this tag when the reference is unassigned.
	/// </summary>
	public string GlobalControllersTag = "Global Controllers";
	public string ShadowTag = "Shadow";
	[Tooltip("Every X days we will try to increase settings quality level")]
	public int NbOfDaysBeforeTryingToIncreaseSettingsQualityLevel = 5;
	[Tooltip("Autosettings is going to try X times to increase quality level before forgiving")]
	public int AutosettingsMaxNbCheckes = 5;
}
