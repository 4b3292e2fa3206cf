using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Multiple sprites controller.
/// This component is needed to manage multiple sprites inside a spritesheet (spritesheets tileset).
/// To work it needs a SpriteRenderer or an Image on the GameObject holding this component,
/// and also some variables to set up (delay, sprite...).
/// This component will update the selected sprite on the SpriteRenderer and the Image.
/// Note : if you want to force the sprite at runtime (eg. from a sprite sheet to another one),
///   you won't be able to use the setup parameters below, you will have to do it manually.
/// </summary>
[DisallowMultipleComponent]
public class MultipleSpritesController : MonoBehaviour {

	public MultipleSpriteData[] Data;

	public bool Loop = true;     //!< Is the animation looping

	private List<int> _runningCalls = new List<int>();

	private int _currentIndex;  //!< Current sprite index

	private SpriteRenderer _spriteRenderer;
    private Image _image;

	private int _currentCallIndex;	//!< allow preventing running 2 calls at the same time

	void Awake () {
		_spriteRenderer = gameObject.SafeGetComponent<SpriteRenderer>(false);
        _image = gameObject.SafeGetComponent<Image>(false);
	}

	/// <summary>
	/// Goes to next sprite.
	/// </summary>
	/// <param name="delayMultiplicator">Delay multiplicator.</param>
	public void GoToNextSprite (float delayMultiplicator = 1f) {
		if (Data.Length > 0) {
			if (_runningCalls.Count == 0) {
				int newSpriteIndex = _currentIndex + 1;
				if (newSpriteIndex >= Data.Length) {
					if (Loop) {
						newSpriteIndex = 0;
					} else {
                        newSpriteIndex--; //!< stay at the last index
					}
				}
                //!< Start a coroutine
                _currentCallIndex++;
				_runningCalls.Add (_currentCallIndex);
				StartCoroutine(DoWaitGoToSpriteIndex(_currentCallIndex, newSpriteIndex, delayMultiplicator));
			} else {
				string debugText = "(" + name;
				if (transform.parent != null) {
					debugText = debugText + ", son of :" + transform.parent.name;
					if (transform.parent.parent != null) {
						debugText = debugText + ", son of :" + transform.parent.parent.name;
					}
				}
				debugText = debugText + ")";
				DebugHelper.LogWarning("MultipleSpritesController Error : Trying to SetNextSprite while sprite is already changing (" + debugText + ")");
			}
		}
	}

	/// <summary>
	/// Goes to previous sprite.
	/// </summary>
	/// <param name="delayMultiplicator">Delay multiplicator.</param>
	public void GoToPreviousSprite (float delayMultiplicator = 1f) {
		if (Data.Length > 0) {
			if (_runningCalls.Count == 0) {
				int newSpriteIndex = _currentIndex - 1;
				if (newSpriteIndex < 0) {
					if (Loop) {
						newSpriteIndex = Data.Length - 1;
					} else {
						newSpriteIndex = 0;
					}
				}
				_currentCallIndex++;
				_runningCalls.Add (_currentCallIndex);
				StartCoroutine(DoWaitGoToSpriteIndex(_currentCallIndex, newSpriteIndex, delayMultiplicator));
			} else {
				string debugText = "(" + name;
				if (transform.parent != null) {
					debugText = debugText + ", son of :" + transform.parent.name;
					if (transform.parent.parent != null) {
						debugText = debugText + ", son of :" + transform.parent.parent.name;
					}
				}
				debugText = debugText + ")";
				DebugHelper.LogWarning("MultipleSpritesController Error : Trying to SetNextSprite while sprite is already changing (" + debugText + ")");
			}
		}
	}

	/// <summary>
	/// Plays a sequence of nbSprites.
	/// For example let's say we are on sprite index 3.
	/// If we call this method with nbSpritesToPlay = 2 : 
	///   it will play the index 4, then index 5 and stop.
	/// </summary>
	/// <param name="nbSpritesToPlay">Nb sprites to play (will play the Sprite at (this.currentIndex + 0) to (this.currentIndex + nbSpritesToPlay)). If we can't go that far with Loop = false, then will stop before.</param>
	/// <param name="delayMultiplicator">Delay multiplicator.</param>
	public void PlaySequence (int nbSpritesToPlay, float delayMultiplicator = 1f) {
		if (Data.Length > 0) {
			if (_runningCalls.Count == 0) {
				int nbSpritesPlayed = 0;
				int currentTestSpriteIndex = _currentIndex;
				float previousSpritesDelay = 0f;	//!< each sprite waits for the ones before it
				while (nbSpritesPlayed < nbSpritesToPlay) {
					currentTestSpriteIndex++;
					if (currentTestSpriteIndex >= Data.Length) {
						if (Loop) {
							currentTestSpriteIndex = 0;
						} else {
							break; // escape while()
						}
					}
					//!< Start a coroutine
					_currentCallIndex++;
					_runningCalls.Add (_currentCallIndex);
					StartCoroutine(DoWaitGoToSpriteIndex(_currentCallIndex, currentTestSpriteIndex, delayMultiplicator, previousSpritesDelay));
					previousSpritesDelay += Data[currentTestSpriteIndex].Delay * delayMultiplicator;
					nbSpritesPlayed++;
				}
			} else {
				string debugText = "(" + name;
				if (transform.parent != null) {
					debugText = debugText + ", son of :" + transform.parent.name;
					if (transform.parent.parent != null) {
						debugText = debugText + ", son of :" + transform.parent.parent.name;
					}
				}
				debugText = debugText + ")";
				DebugHelper.LogWarning("MultipleSpritesController Error : Trying to SetNextSprite while sprite is already changing (" + debugText + ")");
			}
		}
	}

    /// <summary>
    /// Coroutine to wait delay to change to spriteIndex.
    /// </summary>
    /// <returns>The wait to change sprite.</returns>
    /// <param name="index">Index.</param>
    /// <param name="previousSpritesDelay">Delay of the sprites played before this one in a sequence.</param>
    private IEnumerator DoWaitGoToSpriteIndex(int callID, int index, float delayMultiplicator = 1f, float previousSpritesDelay = 0f) {
        if (Data.Length > 0) {
			float delay = previousSpritesDelay + Data[index].Delay * delayMultiplicator;
			yield return new WaitForSeconds(delay);

			if (_runningCalls.Contains(callID)) {
				_runningCalls.Remove(callID);

	    		//!< Change sprite index by giving this.currentIndex the given value
	    		_currentIndex = index;

	            //!< Change SpriteRenderer.sprite
				if (_spriteRenderer != null) {
					_spriteRenderer.sprite = Data[_currentIndex].Sprite;
				}
                if (_image != null) {
                    _image.sprite = Data[_currentIndex].Sprite;
                }
			}
        }
    }

    /// <summary>
    /// Changes the current index without animation
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="delayMultiplicator">Delay multiplicator.</param>
    public void ForceCurrentSprite(int index, float delayMultiplicator = 1f) {
        if (index < 0 || index >= Data.Length) {
            DebugHelper.LogWarning("ChangeCurrentIndex with a spriteIndex (" + index + ") < 0 || > Data.Length (" + Data.Length + ") ==> ignoring.");
            return;
        }
        _runningCalls.Clear();
        _currentCallIndex++;
        _runningCalls.Add(_currentCallIndex);
        StartCoroutine(DoWaitGoToSpriteIndex((_currentCallIndex), index, delayMultiplicator));
    }
}
