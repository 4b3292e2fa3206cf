/*
 * Builds a fixed row of bag slots under a container and maps each slot's position to an item index
 * used by the game. Init creates empty slots, AddMolusButton fills the slot at an index,
 * RemoveMolusButtonAtIndex empties it, and a click on any slot raises MolusClickedEvent with that
 * slot's index. Other methods send highlight, badge and enablement changes to every slot, while
 * Show, Hide and the enablement methods fade the whole panel through its canvas group.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BagPanelController : MonoBehaviour
{
    #region Events
    public event EventHandler MolusClickedEvent;
    /// <summary>
    /// Copies the delegate to a local first, so a subscriber that removes itself between the check
    /// and the call cannot cause a null invocation.
    /// </summary>
    public virtual void RaiseMolusClickedEvent(int index)
    {
        var handler = MolusClickedEvent;
        if (handler != null)
        {
            handler(this, new IntEventArgs(index));
        }
    }
    #endregion

    #region Fields
    public GameObject MolusButtonPrefab;
    public Transform ButtonsPanel;

    private CanvasGroup _canvasGroup;
    #endregion

    #region MonoBehaviour implementation
    private void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    #endregion

    /// <summary>
    /// Expects an empty container: slot indexes come from the child count, so any slots already
    /// present push the new indexes upward.
    /// </summary>
    public void Init(int nbSlots)
    {
        for (int i = 0; i < nbSlots; i++)
        {
            AddEmptySlot();
        }
    }

    private void AddEmptySlot()
    {
        var newlyCreatedItem = Instantiate(MolusButtonPrefab);
        newlyCreatedItem.name = "[Empty Bag Slot]";
        newlyCreatedItem.transform.SetParent(ButtonsPanel);

        var buttonController = newlyCreatedItem.SafeGetComponent<BagItemController>(true);
        // The child was just appended, so childCount - 1 is its sibling position; with three
        // existing slots the new one gets index 3, which later lookups by GetChild rely on.
        buttonController.SetupEmpty(ButtonsPanel.childCount - 1);

        var button = buttonController.GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            OnMolusButton(buttonController);
        });
    }

    public void AddMolusButton(int index, Sprite sprite, int activationNb)
    {
        // Looks up the slot by sibling position, so index must be below the number of slots that
        // Init created.
        var go = ButtonsPanel.GetChild(index).gameObject;

        go.name = sprite.name + " Button";

        var buttonController = go.SafeGetComponent<BagItemController>(true);

        buttonController.Setup(sprite, activationNb);

    }

    private void OnMolusButton(BagItemController buttonController)
    {
        RaiseMolusClickedEvent(buttonController.Index);
    }

    public void RemoveMolusButtonAtIndex(int index)
    {
        var go = ButtonsPanel.GetChild(index).gameObject;

        //Check that we remove the right functionality
        var mbc = go.GetComponent<BagItemController>();
        // A slot whose stored index differs from its position is left unchanged.
        if (mbc.Index != index)
        {
            return;
        }

        mbc.SetupEmpty(index);
    }

    public IEnumerator DoWaitHighlightMolusButtonAtIndex(int index)
    {
        var go = ButtonsPanel.GetChild(index).gameObject;

        var mbc = go.GetComponent<BagItemController>();
        // Unlike removal, a mismatch here throws instead of returning silently.
        if (mbc.Index != index)
        {
            throw new Exception("Incoherent Synchronization between MolusButtonPanel indexes and _activableMolus indexes");
        }

        mbc.StartHighlight();

        // Callers that yield on this coroutine wait the configured startup time, while the shake
        // keeps looping until StopHighlightMolusButtons.
        yield return new WaitForSeconds(ScriptableObjectsManager.Settings.HighlightMolusButtonStartupDuration);
    }

    public void StopHighlightMolusButtons()
    {
        for (var index = 0; index < ButtonsPanel.childCount; index++)
        {
            var go = ButtonsPanel.GetChild(index).gameObject;

            var mbc = go.GetComponent<BagItemController>();

            mbc.StopHighlight();
        }
    }

    public void UpdateDisplay(int index, int activationNb)
    {
        for (var childIndex = 0; childIndex < ButtonsPanel.childCount; childIndex++)
        {
            var go = ButtonsPanel.GetChild(childIndex).gameObject;

            var mbc = go.GetComponent<BagItemController>();

            // Matches on the stored index rather than on the sibling position.
            if (mbc.Index != index)
            {
                continue;
            }

            mbc.UpdateBadge(activationNb);
        }
    }

    #region In & out

    public void Show()
    {
        _canvasGroup.alpha = 0f;
        _canvasGroup.DOFade(1, ScriptableObjectsManager.Settings.BagFadeInDuration);
    }

    public void Hide()
    {
        _canvasGroup.DOFade(0, ScriptableObjectsManager.Settings.BagFadeOutDuration);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Counts the slots not marked empty; with five slots of which two hold items, it returns 2.
    /// </summary>
    public int NbActions
    {
        get
        {
            var nbActions = 0;

            for (var index = 0; index < ButtonsPanel.childCount; index++)
            {
                var go = ButtonsPanel.GetChild(index).gameObject;

                var mbc = go.GetComponent<BagItemController>();
                if (mbc.IsEmpty == false)
                {
                    nbActions += 1;
                }
            }

            return nbActions;
        }
    }

    #endregion

    #region Enablement
    public void EnableActions()
    {
        _canvasGroup.interactable = true;
        _canvasGroup.DOFade(1, 0.2f);

        for (var index = 0; index < ButtonsPanel.childCount; index++)
        {
            var go = ButtonsPanel.GetChild(index).gameObject;

            var mbc = go.GetComponent<BagItemController>();

            mbc.EnableActions();
        }
    }

    public void DisableActions()
    {
        _canvasGroup.interactable = false;
        // Fades to the configured disabled alpha rather than to zero, so the bag stays visible.
        _canvasGroup.DOFade(ScriptableObjectsManager.Settings.BagDisabledAlpha, 0.2f);

        for (var index = 0; index < ButtonsPanel.childCount; index++)
        {
            var go = ButtonsPanel.GetChild(index).gameObject;

            var mbc = go.GetComponent<BagItemController>();

            mbc.DisableActions();
        }
    }
    #endregion
}
