/*
 * Builds and presents the pool scene: it instantiates item sprites onto four layer objects, scales
 * them for the asset-bundle resolution, moves and zooms the main camera with tweens, and plays
 * visual and sound effects. GameManager and ShadowController are looked up on the same GameObject
 * in Awake, and level data, the current pool id and the hero all come from GameManager. The camera
 * coroutines share _isMovingCamera and the saved position and zoom. DoWaitEnterCurrentPool and
 * DoWaitZoomCameraTo record the saved values, and DoWaitMoveCameraBackToSavedSettings returns to
 * them. ResetCurrentLevel clears every layer, then places the camera back at the level's start.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class GameView : MonoBehaviour
{
    #region Members

    [Header("Objects")]
    public GameObject GameZone;
    public GameObject Background;

    [Header("Pool Layers")]
    public GameObject WaterLayer;
    public GameObject LevelLayer;
    public GameObject PoolLayer;
    public GameObject PickedUpObjectsLayer;

    [Header("External")]
    public GameObject GlobalControllers;

    [Header("Sprites")]
    public GameObject SpriteOverallPrefab;
    public Sprite BagIsFullSprite;

    #endregion
    #region Attributes

    /// <summary>
    /// Source of level data, current pool id, water controllers, floating-object lists and the
    /// hero; set in Awake.
    /// </summary>
    GameManager _gameManager;            
    /// <summary>
    /// Filled lazily by the SoundManager property on first access.
    /// </summary>
    SoundManager _soundManager;
    ShadowController _shadowController;
    /// <summary>
    /// True while a DoWaitMoveCamera tween runs; non-forced moves and DoWaitZoomCameraTo do nothing
    /// while it is set. It is cleared only in the position tween's OnComplete, so a killed tween
    /// leaves it true until a later move completes.
    /// </summary>
    bool _isMovingCamera;
    /// <summary>
    /// Camera target restored by DoWaitMoveCameraBackToSavedSettings; written on pool entry, before
    /// a zoom-in, and when a saving move completes.
    /// </summary>
    Vector3 _savedCameraPosition;
    float _savedCameraZoom;
    /// <summary>
    /// Arrow created by DoDisplayTutorialArrow; null until then, and HideTutorialArrow only
    /// deactivates it, so each new display creates another instance.
    /// </summary>
    GameObject _tutorialArrow;

    #endregion
    #region Properties

    /// <summary>
    /// Resolves the sound manager on first use, finding GlobalControllers by tag if the inspector
    /// field is empty; later calls return the cached value.
    /// </summary>
    public SoundManager SoundManager
    {
        get
        {
            if (_soundManager == null)
            {
                if (GlobalControllers == null) GlobalControllers = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
                _soundManager = GlobalControllers.SafeGetComponent<SoundManager>();
            }
            return _soundManager;
        }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Caches sibling components and registers this view with the SettingsManager; unlike the
    /// SoundManager property, this reads GlobalControllers as assigned in the inspector, with no
    /// tag lookup.
    /// </summary>
    void Awake ()
    {
        _gameManager = gameObject.SafeGetComponent<GameManager>();
        _shadowController = gameObject.SafeGetComponent<ShadowController>();


        // Injecte la référence dans le SettingsManager (gestion de l'activation des effets)
        SettingsManager settingsManager = GlobalControllers.SafeGetComponent<SettingsManager>();
        if (settingsManager != null) settingsManager.SetGameView(this);
    }

    #endregion
    #region Main Methods

    /// <summary>
    /// Does nothing without a loaded level that has pools; otherwise destroys all children of the
    /// four layers and snaps the camera to the level's initial position and zoom, which also
    /// rescales the background.
    /// </summary>
    public void ResetCurrentLevel()
    {
        if (_gameManager.Level == null || _gameManager.Level.Pools == null) return;

        LevelLayer.DestroyChildren();
        WaterLayer.DestroyChildren();
        PoolLayer.DestroyChildren();
        PickedUpObjectsLayer.DestroyChildren();

        InitCamera(_gameManager.Level.CameraInitialPos, _gameManager.Level.CameraInitialZoomLevel);
    }

    /// <summary>
    /// Waits the same duration DoWaitEnterCurrentPool gives its camera move, then disables the
    /// water effects of the pool being left.
    /// </summary>
    public IEnumerator DoWaitExitPool(int poolId)
    {
        yield return new WaitForSeconds(ScriptableObjectsManager.Settings.ChangePoolCameraMovementDuration);
        SetWaterEffectsEnablement(false, _gameManager.GetWaterControllersFromPool(poolId));
    }

    /// <summary>
    /// Records the target as the saved camera settings first, so a return-to-saved during the move
    /// lands on the new pool. Effect preferences are applied immediately while the camera is still
    /// moving, and the coroutine ends when the move does.
    /// </summary>
    public IEnumerator DoWaitEnterCurrentPool(Vector2 cameraPos, float cameraZoomLevel)
    {
        _savedCameraPosition = cameraPos;
        _savedCameraZoom = cameraZoomLevel;

        // Forced, so it overrides any zoom in progress; saveOnComplete re-records the actual final
        // camera state.
        YieldInstruction moveCamera = StartCoroutine(DoWaitMoveCamera(cameraPos, cameraZoomLevel, ScriptableObjectsManager.Settings.ChangePoolCameraMovementDuration, true, true));
        SetCurrentPoolWaterEffectsEnablement(UserDataManager.UserPreferences.AreWaterEffectsEnabled);
        SetEnvironementEffectsEnablement(UserDataManager.UserPreferences.AreEnvironementEffectsEnabled);
        yield return moveCamera;
    }

    /// <summary>
    /// A null controller list is tolerated and changes nothing.
    /// </summary>
    void SetWaterEffectsEnablement(bool isEnabled, System.Collections.Generic.List<WaterController> waterControllers)
    {
        if (waterControllers != null)
        {
            foreach (WaterController waterController in waterControllers)
            {
                waterController.SetWaterEffectsEnablement(isEnabled);
            }
        }
    }

    public void SetCurrentPoolWaterEffectsEnablement(bool isEnabled)
    {
        SetWaterEffectsEnablement(isEnabled, _gameManager.GetWaterControllersFromPool(_gameManager.CurrentPoolId));
    }

    /// <summary>
    /// Applies to every pool under PoolLayer, not only the current one: toggles its WindEffect if
    /// any, and its shadow, which is recognised only as the first child carrying the shadow tag.
    /// </summary>
    public void SetEnvironementEffectsEnablement(bool isEnabled)
    {
        foreach (Transform pool in PoolLayer.transform)
        {
            WindEffect windEffect = pool.gameObject.SafeGetComponent<WindEffect>(false);
            if (windEffect != null) windEffect.enabled = isEnabled;

            // Pools without children have no shadow to toggle, and GetChild(0) would throw on
            // them.
            if (pool.childCount > 0)
            {
                GameObject shadow = pool.GetChild(0).gameObject;

                if (shadow != null && shadow.tag == ScriptableObjectsManager.Settings.ShadowTag)
                {
                    shadow.SetActive(isEnabled);
                }
            }
        }
    }

    /// <summary>
    /// After a fixed 2 s delay, instantiates the arrow under the hero's transform so it moves with
    /// the hero, then fades it in from fully transparent over 2 s.
    /// </summary>
    public IEnumerator DoDisplayTutorialArrow()
    {
        yield return new WaitForSeconds(2f);
        _tutorialArrow = Instantiate(ScriptableObjectsManager.PrefabLibrary.TutorialArrow);
        _tutorialArrow.transform.SetParent(_gameManager.HeroController.GlobalTransform);
        SpriteRenderer sr = _tutorialArrow.SafeGetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.SetAlpha(0f);
            sr.DOFade(1f, 2f);
        }
    }
    /// <summary>
    /// Does nothing if no arrow was ever shown; otherwise fades it out over 1.5 s and then
    /// deactivates it rather than destroying it.
    /// </summary>
    public void HideTutorialArrow()
    {
        if (_tutorialArrow != null)
        {
            SpriteRenderer sr = _tutorialArrow.SafeGetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.DOFade(0, 1.5f).OnComplete(() => _tutorialArrow.SetActive(false));
            }
        }
    }
    #endregion
    #region Methods

    //called at the start of the pool to init camera
    void InitCamera(Vector2 cameraPos, float cameraZoomLevel)
    {
        // Init camera
        Camera.main.transform.position = cameraPos;
        Camera.main.orthographicSize = cameraZoomLevel;

        // scale background to camera
        SpriteRenderer sprite = Background.SafeGetComponent<SpriteRenderer>();

        // Skips scaling when the background has no sprite, leaving its previous scale.
        if (sprite != null && sprite.sprite != null)
        {
            // An orthographic size is half the view height, and the width follows from the screen
            // aspect; for example, zoom 5 on a 1920x1080 screen gives 10 by about 17.8 units.
            float cameraHeight = cameraZoomLevel * 2f;
            float cameraWidth = cameraHeight / Screen.height * Screen.width;
            // Stretches the sprite so its bounds exactly fill the view, even if the aspect ratios
            // differ; a 5x5-unit sprite in the example above gets a scale of about 3.56 by 2.
            Background.transform.localScale = new Vector3(cameraWidth / sprite.sprite.bounds.size.x, cameraHeight / sprite.sprite.bounds.size.y, 1);
        }
    }

    /// <summary>
    /// Tweens position (InOutQuad) and orthographic size (InOutCubic) in parallel over the same
    /// duration; without forceMove it does nothing while another move runs. Existing camera tweens
    /// are killed first so that two moves never overlap, and killed tweens do not fire OnComplete.
    /// </summary>
    IEnumerator DoWaitMoveCamera(Vector2 cameraPos, float cameraZoomLevel, float duration = 4f, bool saveOnComplete = false, bool forceMove = false)
    {
        if (forceMove || !_isMovingCamera)
        {
            _isMovingCamera = true;
            Camera.main.transform.DOKill();
            Camera.main.DOKill();

            // Only the position tween clears _isMovingCamera and, with saveOnComplete, records the
            // final position and zoom.
            Tween moveTween = Camera.main.transform.DOMove(cameraPos, duration).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                _isMovingCamera = false;

            // Sauvegarde la dernière position et le dernièr zoom en position finale
            if (saveOnComplete)
                {
                _savedCameraPosition = Camera.main.transform.position;
                _savedCameraZoom = Camera.main.orthographicSize;
                }
            });

            Tween sizeTween = Camera.main.DOOrthoSize(cameraZoomLevel, duration).SetEase(Ease.InOutCubic);

            // Waiting on both tweens in turn returns once the later one has finished.
            yield return moveTween.WaitForCompletion();
            yield return sizeTween.WaitForCompletion();
        }
    }

    /// <summary>
    /// Saves the current camera state, then moves part of the way toward pos and narrows the view.
    /// With the defaults, from (0,0) toward (10,0) at zoom 5, the target is (2,0) with size 4.25
    /// over 6 s. The whole step is skipped while another move runs, so the saved state is not
    /// overwritten mid-move.
    /// </summary>
    public IEnumerator DoWaitZoomCameraTo(Vector2 pos, float posLerpPercent = 0.2f, float zoomPercent = 0.85f, float duration = 6f)
    {
        if (!_isMovingCamera)
        {
            _savedCameraPosition = Camera.main.transform.position;   //Save camera position
            Vector2 newPos = Vector2.Lerp(_savedCameraPosition, pos, posLerpPercent);   //Calculate lerp position
            _savedCameraZoom = Camera.main.orthographicSize;
            float newOrthoSize = _savedCameraZoom * zoomPercent;
            // Neither forced nor saving, so the saved values stay at the pre-zoom state for
            // DoWaitMoveCameraBackToSavedSettings.
            yield return StartCoroutine(DoWaitMoveCamera(newPos, newOrthoSize, duration));
        }
        // Yields one more frame whether or not the zoom ran.
        yield return true;
    }


    /// <summary>
    /// Forced, so it interrupts a zoom in progress; saveOnComplete is false because the target
    /// already is the saved state.
    /// </summary>
    public IEnumerator DoWaitMoveCameraBackToSavedSettings(float duration = 2f)
    {
        yield return StartCoroutine(DoWaitMoveCamera(_savedCameraPosition, _savedCameraZoom, duration, false, true));
    }

    /// <summary>
    /// Returns null for a value outside the four PoolLayerEnum members; parenting to that result
    /// places objects at the scene root.
    /// </summary>
    public Transform GetLayerTransform(PoolLayerEnum layer)
    {
        switch (layer)
        {
            case PoolLayerEnum.Water: return WaterLayer.transform;
            case PoolLayerEnum.Level: return LevelLayer.transform;
            case PoolLayerEnum.Pool: return PoolLayer.transform;
            case PoolLayerEnum.PickedUpObjects: return PickedUpObjectsLayer.transform;
            default: return null;
        }
    }

    /// <summary>
    /// Creates an empty root GameObject and adds controller T, which builds its own visuals through
    /// InstanciateAndSetup with this view; the root is not parented here.
    /// </summary>
    public T SetupControlledItem<T, K>(K tiledItem) where T: GenericTiledItemController<K> where K : TiledItem
    {
        GameObject itemGameObject = new GameObject();  //allow to create an overall empty gameobject, in case the item has multiple childs     
        T tiledItemController = itemGameObject.AddComponent<T>();
        tiledItemController.InstanciateAndSetup(tiledItem, this);
        return tiledItemController;
    }

    /// <summary>
    /// Instantiates the entity prefab on the given layer and loads its sprite by name from the
    /// configured asset bundle. A TiledItem is oriented from its grid data, and any other item is
    /// treated as a FreeItem with an explicit transform and sprite flips.
    /// </summary>
    public void SetupUncontrolledItem<T>(T item, PoolLayerEnum layer) where T : BaseItem
    {
        GameObject prefab = item.Entity.Prefab;
        GameObject sprite = GameObject.Instantiate(prefab);
        sprite.name = prefab.name;
        // SetParent keeps the world position here, so the placement set below decides where the
        // sprite ends up.
        sprite.transform.SetParent(GetLayerTransform(layer));
        Sprite itemSprite = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName).LoadAsset<Sprite>(item.SpriteName);   //loading the sprite from the asset bundle depending on the entity               
        SpriteRenderer sr = sprite.SafeGetComponent<SpriteRenderer>(false);
        sr.sprite = itemSprite;
        sr.sortingOrder = item.SortingOrder;
        SpriteShadow spriteShadow = sprite.SafeGetComponent<SpriteShadow>(false);
        if (spriteShadow != null) spriteShadow.Setup(_shadowController);

        if (item is TiledItem)
        {
            TiledItem tiledItem = item as TiledItem;
            // Tiled items are placed in layer-local coordinates, while free items below use a
            // world position.
            sprite.transform.localPosition = GameDataHelper.GetPositionFromTiledItem(tiledItem);
            // Flipping is a mirrored x scale, which the HD factor below multiplies like any other
            // scale.
            sprite.transform.localScale = new Vector3(tiledItem.IsFlipped ? -1 : 1, 1);
            sprite.transform.rotation = GameDataHelper.GetDefaultRotationFromDirection(tiledItem.Direction);
        }
        else
        {
            FreeItem freeItem = item as FreeItem;
            sprite.transform.position = freeItem.Position;
            sprite.transform.localScale = freeItem.Scale;
            sprite.transform.localRotation = Quaternion.Euler(0, 0, freeItem.RotationAngle);
            sr.flipX = freeItem.IsFlippedX;
            sr.flipY = freeItem.IsFlippedY;
        }

        //show HD sprites when HD
        Vector3 scale = sprite.transform.localScale;
        // Multiplies x and y by the bundle scale factor after orientation, keeping the sign; for
        // example, a flipped tiled item with factor 0.5 ends at (-0.5, 0.5, 0).
        scale = new Vector3(scale.x * AssetBundlesManager.ScaleFactor, scale.y * AssetBundlesManager.ScaleFactor, scale.z);

        sprite.transform.localScale = scale;
    }

    /// <summary>
    /// Builds a PoolObjectController for the object and registers it under the current pool id in
    /// GameManager's floating-object controllers.
    /// </summary>
    public PoolObjectController EmitPoolObject(PoolObject poolObject)
    {
        PoolObjectController poolObjectController = this.SetupControlledItem<PoolObjectController, PoolObject>(poolObject);
        _gameManager.FloatingObjectControllers[_gameManager.CurrentPoolId].Add(poolObjectController);

        return poolObjectController;
    }

    #endregion

    #region MonoBehaviour Methods

    public bool GetInfo_IsHero(CharacterBaseController characterToCompare)
    {
        return characterToCompare == _gameManager.HeroController;
    }

    public TileCoordinates GetInfo_HeroCoordinates()
    {
        return _gameManager.HeroController.Item.Coordinates;
    }

    #endregion
    #region Animations etc.

    /// <summary>
    /// Shakes the game zone for 0.5 s, then tweens it back to the world origin in 0.1 s, so it ends
    /// at (0,0,0) after every shake. A zero or negative force disables the shake, and killing
    /// earlier tweens first stops overlapping shakes.
    /// </summary>
    public IEnumerator DoAnimationShakeGameZone()
    {
        if (GameZone != null)
        {
            float shakeForce = ScriptableObjectsManager.Settings.GameZoneShakeForce;
            if (shakeForce > 0f)
            {
                GameZone.transform.DOKill();
                GameZone.transform.DOShakePosition(0.5f, new Vector3(shakeForce, shakeForce)).OnComplete(() => GameZone.transform.DOMove(Vector3.zero, 0.1f));
            }
        }
        else
        {
            DebugHelper.LogWarning("GameZone is null in GameView ShakeGameZone");
        }
        // Returns after one frame while the shake continues as a tween.
        yield return null;
    }

    /// <summary>
    /// At the item's grid position, spawns the optional drown and fight particle prefabs on
    /// PoolLayer with random rotations, then starts the sounds and the shake without waiting for
    /// them.
    /// </summary>
    public IEnumerator DoAnimationDrown(TiledItem item)
    {
        Vector3 pos = GameDataHelper.GetPositionFromTiledItem(item);

        if (ScriptableObjectsManager.PrefabLibrary.DrownParticleSystem != null)
        {
            GameObject drownPartSys = GameObject.Instantiate(ScriptableObjectsManager.PrefabLibrary.DrownParticleSystem);
            // Passing false keeps local values on parenting, but the world position set afterwards
            // decides placement.
            drownPartSys.transform.SetParent(PoolLayer.transform, false);
            drownPartSys.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
            drownPartSys.transform.position = pos;
        }

        if (ScriptableObjectsManager.PrefabLibrary.FightParticleSystem != null)
        {
            GameObject fightPartSys = GameObject.Instantiate(ScriptableObjectsManager.PrefabLibrary.FightParticleSystem);
            fightPartSys.transform.SetParent(PoolLayer.transform, false);
            fightPartSys.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
            fightPartSys.transform.position = pos;
        }

        StartCoroutine(PlayDrownSounds());
        StartCoroutine(DoAnimationShakeGameZone());
        
        yield return null;
    }

    /// <summary>
    /// Plays a shout, then a bubble sound 0.4 s later.
    /// </summary>
    public IEnumerator PlayDrownSounds()
    {
        SoundManager.PlayShoutDrownSound();

        yield return new WaitForSeconds(.4f);

        SoundManager.PlayBubbleSound();
    }

    /// <summary>
    /// Shows the bag-full sprite on the picked-up layer: it starts at half scale, bounces up to
    /// scale 3 and fades out over 1 s, after which the object is destroyed.
    /// </summary>
    public void DisplayBagIsFullWarning(Vector3 position)
    {
        var sprite = Instantiate(SpriteOverallPrefab);

        sprite.transform.position = position;
        // Parenting after the position is set keeps the given world position.
        sprite.transform.SetParent(GetLayerTransform(PoolLayerEnum.PickedUpObjects));

        SpriteRenderer spriteRenderer = sprite.GetComponent<SpriteRenderer>();

        spriteRenderer.sprite = BagIsFullSprite;

        spriteRenderer.DOFade(0, 1).OnComplete(() =>
        {
            Destroy(sprite);
        });

        sprite.transform.localScale = new Vector3(0.5f, 0.5f, 1);

        sprite.transform.DOScale(3, 1).SetEase(Ease.OutBounce);
    }
    #endregion
}
