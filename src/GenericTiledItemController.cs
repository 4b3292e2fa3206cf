using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tiled item controller (each GameObject using a TiledItemSetup MonoBehaviour) inherits from this
/// class which handles every entity (the level editor as well) without any specificity (such as unit rotation).
/// </summary>
public abstract class GenericTiledItemController<T> : MonoBehaviour where T : TiledItem {

    // Gameobject
    protected GameObject _itemGameObject;

    // Reference to GameView
    protected GameView _gameView;

    // Element is highlight
    protected bool _isHighlighted;

    /// <summary>
    /// Gets the item.
    /// </summary>
    /// <value>The item.</value>
    public T Item {
        get;
        protected set;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected virtual void OnDestroy() {
        _itemGameObject = null;
		_gameView = null;
	}

    /// <summary>
    /// Instanciates and setup the item.
    /// </summary>
    /// <param name="tiledItem">Tiled item.</param>
    /// <param name="gameView">Game view.</param>
    public void InstanciateAndSetup(T tiledItem, GameView gameView) {
        Item = tiledItem;
        _gameView = gameView;
        SetupParentLayer();
        SetupPrefab(true);
    }
    
    /// <summary>
    /// Setups the ParentLayer.
    /// </summary>
    protected abstract void SetupParentLayer();
    
    /// <summary>
    /// Refresh the prefab.
    /// </summary>
    protected void SetupPrefab(bool preserveExistingValues = false) {

        // Get prefab
        GameObject prefab = Item.Entity.Prefab;

        // Change gameobject's name to reflect entity's name
        name = prefab.name + " Controller";

        // destroy existing prefab
        if (_itemGameObject != null) {
            DestroyImmediate(_itemGameObject);
        }

        // Instanciate new prefab and setup parent (do not force the scale like eg. _itemGameObject.transform.localScale = Vector3.one;) 
        _itemGameObject = Instantiate(prefab);

        // Change prefab name
        _itemGameObject.name = prefab.name;

        // Then change the gameobjects parent
        _itemGameObject.transform.SetParent(transform);

        // Setup sprite renderer
        SetupSpriteRenderer();

        // Setup prefab components
        SetupComponents(preserveExistingValues);

        // Refresh view
        RefreshItemView();
    }

    /// <summary>
    /// Sets up the sprite.
    /// </summary>
    protected virtual void SetupSpriteRenderer() {
        var sprite = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName).LoadAsset<Sprite>(Item.SpriteName);
        SpriteRenderer singleSpriteRenderer = _itemGameObject.SafeGetComponent<SpriteRenderer>(false);
        if (singleSpriteRenderer != null) {
            singleSpriteRenderer.sprite = sprite;
            singleSpriteRenderer.sortingOrder = Item.SortingOrder;
        }
    }

    /// <summary>
    /// Setups the components.
    /// </summary>
    protected virtual void SetupComponents(bool preserveExistingValues = false) {
        // Set width and height from prefab
        TiledItemControllerSetup tiledItemControllerSetup = _itemGameObject.SafeGetComponent<TiledItemControllerSetup>(false);
        Item.LoadTiledItemValues(tiledItemControllerSetup.Width, tiledItemControllerSetup.Height);
    }

    /// <summary>
    /// Gets the global transform.
    /// </summary>
    /// <value>The global transform.</value>
    public Transform GlobalTransform {
        get {
            return _itemGameObject.transform;
        }
    }

    /// <summary>
    /// Refresh the overall item View
    /// </summary>
    public virtual void RefreshItemView() {
        RefreshRotation();
        RefreshPosition();
        RefreshScaleAndFlip();
    }

    /// <summary>
    /// Refreshs the rotation.
    /// </summary>
    protected virtual void RefreshRotation() {
        if (_itemGameObject != null) {
            _itemGameObject.transform.rotation = GameDataHelper.GetDefaultRotationFromDirection(Item.Direction);
        }
    }

    /// <summary>
    /// Refreshes the position.
    /// </summary>
    protected virtual void RefreshPosition() {
        if (_itemGameObject != null) {
            _itemGameObject.transform.localPosition = GameDataHelper.GetPositionFromTiledItem(Item);
        }
    }

    /// <summary>
    /// Refreshes the scale and the flip of the item
    /// </summary>
    protected virtual void RefreshScaleAndFlip() {
        if (_itemGameObject != null) {
			Vector3 localScale = _itemGameObject.transform.localScale;
			_itemGameObject.transform.localScale = new Vector3((Item.IsFlipped? (-Mathf.Abs(localScale.x)) : (Mathf.Abs(localScale.x))), localScale.y, localScale.z);
        }
    }

	/// <summary>
	/// Start the highlight of selected item.
	/// </summary>
	public virtual void StartHighlight () {
		_isHighlighted = true;
	}

	/// <summary>
	/// Stop the highlight of selected item.
	/// </summary>
	public virtual void StopHighlight () {
		_isHighlighted = false;
    }

	/// <summary>
	/// Gets the current occupied tiles which can be override (for Character who have animations)
	/// </summary>
	/// <returns>The current occupied tiles (coordinates in px for Character).</returns>
	public virtual List<TileCoordinates> GetCurrentOccupiedTiles() {
		return Item.GetOccupiedTiles ();
	}

	/// <summary>
	/// Gets the occupied tiles at coord and direction (the main tile is at x=0 and y=0).
	/// </summary>
	/// <returns>The occupied tiles at coord and direction (coordinates in px according to the main Character tile).</returns>
	/// <param name="someCoordinates">Some coordinates.</param>
	/// <param name="someDirection">Some direction.</param>
	public List<TileCoordinates> GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection) {
		return GameDataHelper.GetOccupiedTilesAtCoordAndDirection (someCoordinates, Item.Width, Item.Height, someDirection);
	}
}
