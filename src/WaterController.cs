/*
 * Controls a water tile of a pool. When a throwable molus is activated, GameManager highlights the
 * targetable tiles: the tile's colour fades to WaterEffect's HighlightedColor, its HighlightSprite
 * shows, and its collider is enabled so that GamePage's raycast finds the tile under the mouse (the
 * collider stays off otherwise). The tile chosen with the keys shows the SelectableSprite. The
 * water effects (the tile drawn with EffectsSO's water shader) follow the quality settings and are
 * off in the pools the camera has left.
 */
using DG.Tweening;
using UnityEngine;

public class WaterController : GenericTiledItemController<TiledItem> {

	// One water material shared by every tile
	private static Material _waterMaterial;

	private SpriteRenderer _spriteRenderer;
	private Material _defaultMaterial;
	private WaterEffect _waterEffect;
	private GameObject _highlightSprite;
	private GameObject _selectableSprite;
	private Collider[] _colliders;

	protected override void OnDestroy() {
		base.OnDestroy();
		_spriteRenderer = null;
		_waterEffect = null;
		_highlightSprite = null;
		_selectableSprite = null;
		_colliders = null;
	}

	protected override void SetupParentLayer() {
		transform.SetParent(_gameView.GetLayerTransform(PoolLayerEnum.Water));
	}

	/// <summary>
	/// Water tiles are one tile wide and have no TiledItemControllerSetup.
	/// </summary>
	protected override void SetupComponents(bool preserveExistingValues = false) {
		_spriteRenderer = _itemGameObject.SafeGetComponent<SpriteRenderer>(false);
		_defaultMaterial = _spriteRenderer.sharedMaterial;
		_colliders = _itemGameObject.GetComponents<Collider>();

		_waterEffect = _itemGameObject.SafeGetComponent<WaterEffect>(false);
		if (_waterEffect != null) {
			_spriteRenderer.color = _waterEffect.DefaultColor;
			_highlightSprite = InstantiateEffectSprite(_waterEffect.HighlightSprite, 1);
			_selectableSprite = InstantiateEffectSprite(_waterEffect.SelectableSprite, 2);
		}

		SetCollidersEnablement(false);
	}

	/// <summary>
	/// Puts a hidden copy of the prefab on the tile, drawn over it.
	/// </summary>
	private GameObject InstantiateEffectSprite(GameObject prefab, int sortingOrderOffset) {
		if (prefab == null) {
			return null;
		}

		GameObject effectSprite = Instantiate(prefab);
		effectSprite.name = prefab.name;
		effectSprite.transform.SetParent(_itemGameObject.transform, false);
		foreach (SpriteRenderer spriteRenderer in effectSprite.GetComponentsInChildren<SpriteRenderer>()) {
			spriteRenderer.sortingOrder = _spriteRenderer.sortingOrder + sortingOrderOffset;
		}
		effectSprite.SetActive(false);

		return effectSprite;
	}

	public override void StartHighlight() {
		if (!_isHighlighted) {
			base.StartHighlight();
			FadeToColor(_waterEffect != null ? _waterEffect.HighlightedColor : Color.white, ScriptableObjectsManager.Settings.HighlightWaterTileFadeInColorDuration);
			if (_highlightSprite != null) {
				_highlightSprite.SetActive(true);
			}
		}
	}

	public override void StopHighlight() {
		if (_isHighlighted) {
			base.StopHighlight();
			FadeToColor(_waterEffect != null ? _waterEffect.DefaultColor : Color.white, ScriptableObjectsManager.Settings.HighlightWaterTileFadeOutColorDuration);
			if (_highlightSprite != null) {
				_highlightSprite.SetActive(false);
			}
			SetSelectable(false);
		}
	}

	private void FadeToColor(Color color, float duration) {
		_spriteRenderer.DOKill();
		_spriteRenderer.DOBlendableColor(color, duration);
	}

	/// <summary>
	/// Shows whether this tile is the target currently chosen.
	/// </summary>
	public void SetSelectable(bool isSelectable) {
		if (_selectableSprite != null) {
			_selectableSprite.SetActive(isSelectable);
		}
	}

	public void SetCollidersEnablement(bool isEnabled) {
		foreach (Collider collider in _colliders) {
			collider.enabled = isEnabled;
		}
	}

	public void SetWaterEffectsEnablement(bool isEnabled) {
		Shader waterShader = ScriptableObjectsManager.Effects.WaterShader;
		if (isEnabled && waterShader != null) {
			if (_waterMaterial == null) {
				_waterMaterial = new Material(waterShader);
			}
			_spriteRenderer.sharedMaterial = _waterMaterial;
		} else {
			_spriteRenderer.sharedMaterial = _defaultMaterial;
		}
	}
}
