/*
 * Drives a portal on the level layer: it assigns the upper and under sprites, fades a hint arrow
 * in and out with its animator while highlighted, and derives the adjacent water tile and the
 * arrival and escaping directions from Item.Direction.
 */
using DG.Tweening;
using UnityEngine;

public class PortalController : GenericTiledItemController<Portal> {

	private GameObject _arrow;
	private float _arrowAlphaWhenDisabled;
	private Animator _animator;

	protected override void OnDestroy() {
		base.OnDestroy();
	}

	protected override void SetupParentLayer() {
		transform.SetParent(_gameView.GetLayerTransform(PoolLayerEnum.Level));
	}
	protected override void SetupSpriteRenderer() {
		Sprite up = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName).LoadAsset<Sprite>(Item.SpriteName);
		Sprite under = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName).LoadAsset<Sprite>(Item.SpriteName+"_Under");

		// Renderers are picked by their position in GetComponentsInChildren order, so the
		// hierarchy needs at least three, with the up and under ones at indices 1 and 2.
		SpriteRenderer[] spriteRenderers = _itemGameObject.GetComponentsInChildren<SpriteRenderer>();
		spriteRenderers[1].sprite = up;
		spriteRenderers[2].sprite = under;
	}
	protected override void SetupComponents(bool preserveExistingValues = false) {
		// Get the unique setups components
		PortalControllerSetup setup = _itemGameObject.SafeGetComponent<PortalControllerSetup>();
		_arrow = setup.Arrow;
		_arrowAlphaWhenDisabled = setup.ArrowAlphaWhenDisabled;

		_animator = _arrow.GetComponent<Animator>();
		_animator.enabled = false;

		SpriteRenderer sprite = _arrow.GetComponent<SpriteRenderer>();
		sprite.SetAlpha(_arrowAlphaWhenDisabled);
	}

	public override void StartHighlight() {
		if(!_isHighlighted) {
			_isHighlighted = true;

			SpriteRenderer sprite = _arrow.SafeGetComponent<SpriteRenderer>(true);
			if(sprite != null) {
				// Killing running tweens stops a pending StopHighlight fade, so its completion
				// callback cannot disable the animator after the highlight restarts.
				sprite.DOKill();
				sprite.SetAlpha(_arrowAlphaWhenDisabled);
				_animator.enabled = true;
				sprite.DOFade(1f, 0.5f);
			}
		}
	}
	public override void StopHighlight() {
		if(_isHighlighted) {
			SpriteRenderer sprite = _arrow.SafeGetComponent<SpriteRenderer>(true);
			if(sprite != null) {
				sprite.DOFade(_arrowAlphaWhenDisabled, 0.3f).OnComplete(() => {
					_animator.enabled = false;
				});
			}
			_isHighlighted = false;
		}
	}

	public TileCoordinates GetWaterTile() {
		switch(Item.Direction) {
			// Only Down and Left shift the tile: a Down portal at (4, 2) gives (4, 3), a Left one
			// gives (5, 2); other directions return a copy of the portal's own tile.
			case DirectionEnum.Down:
				return new TileCoordinates(Item.Coordinates.x, Item.Coordinates.y + 1);
			case DirectionEnum.Left:
				return new TileCoordinates(Item.Coordinates.x + 1, Item.Coordinates.y);
		}

		return Item.Coordinates.Copy();
	}

	public DirectionEnum GetArrivalDirection() {
		return GameDataHelper.TransformDirection(Item.Direction, DirectionComparisonEnum.Reverse);
	}
	public DirectionEnum GetEscapingDirection() {
		return Item.Direction;
	}
}
