/*
 * Shows short messages on a UI label one at a time, taken from a queue that ShowMessage fills.
 * Update starts the next message only while nothing is showing. A timed message appears after
 * m_Delay, stays for m_Duration and then clears m_IsShowing itself, while a persistent message
 * also shows a close label and stays until it is clicked or cleared. Visibility is switched only
 * by swapping the active and inactive style classes and turning pointer picking on or off.
 * Together, m_IsShowing and m_IsShowingPersistent decide whether clicks act and whether the close
 * label is touched.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Localization.Settings;

public class PopUpText : MonoBehaviour
{
    [Header("UI Management")]
    [Tooltip("Set the GameScreenController here explicitly (or get automatically from current GameObject).")]
    [SerializeField] protected GameScreenController _gameScreenController;

    [Tooltip("Set the UI Document here explicitly (or get automatically from current GameObject).")]
    [SerializeField] protected UIDocument _Document;

    private VisualElement _root;
    private Label _popUpText;
    private Label _closePopUpText;

    private const string k_PopUpText = "PopUpText__label";
    private const string k_ClosePopUpText = "PopUpTextClose__label";
    private const string k_PopUpTextClass = "popup-text";
    private const string k_ActiveClass = "popup-text-active";
    private const string k_InactiveClass = "popup-text-inactive";

    /// <summary>
    /// Seconds between resetting the label and showing it.
    /// </summary>
    private float m_Delay = 0f;
    /// <summary>
    /// Seconds a non-persistent message stays visible.
    /// </summary>
    private float m_Duration = 2f;
    /// <summary>
    /// Pending messages in arrival order. Each entry keeps its text, its color, whether it waits
    /// for a click, and the action run on that click.
    /// </summary>
    private Queue<(string message, StyleColor color, bool persistent, Action onClick)> m_Queue = new Queue<(string, StyleColor, bool, Action)>();
    private bool m_IsShowing = false;
    /// <summary>
    /// Also decides whether HideText and ShowText touch the close label, so it must still be true
    /// when a persistent message is hidden.
    /// </summary>
    private bool m_IsShowingPersistent = false;

    /// <summary>
    /// The message now showing, and OnClick reads its click action from the fourth item.
    /// </summary>
    private (string, StyleColor, bool, Action) _currentMessage;

    protected void Awake()
    {
        // Both references fall back to components on the same GameObject when they are not set in
        // the Inspector.
        if (_gameScreenController == null)
            _gameScreenController = GetComponent<GameScreenController>();

        if (_Document == null)
            _Document = GetComponent<UIDocument>();

        if (_Document == null)
        {
            Debug.LogWarning("PopUpText missing UIDocument. Check Script Execution Order.");
            return;
        }

        SetVisualElements();
        SetupText();
        // Starts hidden with picking off, so the label takes no pointer events until a message
        // shows.
        HideText();
    }

    private void SetVisualElements()
    {

        if (_Document != null)
        {
            _root = _Document.rootVisualElement;
            _popUpText = _root.Q<Label>(k_PopUpText);
            _closePopUpText = _root.Q<Label>(k_ClosePopUpText);
            if (_popUpText != null)
            {
                _popUpText.text = string.Empty;
                // Clicks on either label go to the same handler.
                _popUpText.RegisterCallback<ClickEvent>(OnClick);
            }
            if (_closePopUpText != null)
            {
                _closePopUpText.RegisterCallback<ClickEvent>(OnClick);
            }
        }
    }

    private void OnClick(ClickEvent evt)
    {
        // Timed messages ignore clicks, and only a persistent message runs its action and is
        // dismissed. HideText runs before the flags are cleared so the close label is hidden too.
        if (m_IsShowing && m_IsShowingPersistent)
        {
            _currentMessage.Item4?.Invoke();
            HideText();
            m_IsShowing = false;
            m_IsShowingPersistent = false;
        }
    }

    private void SetupText()
    {
        // Clearing the class list also drops the active and inactive classes, so callers follow
        // this with HideText or ShowText.
        _popUpText?.ClearClassList();
        _popUpText?.AddToClassList(k_PopUpTextClass);
    }

    private void HideText()
    {
        _popUpText.pickingMode = PickingMode.Ignore;
        _popUpText?.RemoveFromClassList(k_ActiveClass);
        _popUpText?.AddToClassList(k_InactiveClass);
        if (m_IsShowingPersistent)
        {
            _closePopUpText.pickingMode = PickingMode.Ignore;
            _closePopUpText?.RemoveFromClassList(k_ActiveClass);
            _closePopUpText?.AddToClassList(k_InactiveClass);
        }
    }

    private void ShowText()
    {
        _popUpText.pickingMode = PickingMode.Position;
        _popUpText?.RemoveFromClassList(k_InactiveClass);
        _popUpText?.AddToClassList(k_ActiveClass);
        if (m_IsShowingPersistent)
        {
            _closePopUpText.pickingMode = PickingMode.Position;
            _closePopUpText?.RemoveFromClassList(k_InactiveClass);
            _closePopUpText?.AddToClassList(k_ActiveClass);
        }
    }

    public void ShowMessage(string message, StyleColor color, bool persistent = false, Action clickAction = null)
    {
        // Empty messages, or any message when the label is missing, are dropped. Accepted ones
        // wait for Update.
        if (_popUpText == null || string.IsNullOrEmpty(message))
            return;

        m_Queue.Enqueue((message, color, persistent, clickAction));
    }
    public void ClearPersistentMessages()
    {
        // Does nothing unless a persistent message is on screen, and in that case the pending
        // queue is discarded too.
        if (m_IsShowingPersistent)
        {
            m_Queue.Clear();
            HideText();
            m_IsShowing = false;
            m_IsShowingPersistent = false;
        }
    }
    public void ClearAllMessages()
    {
        // A timed message's routine would otherwise hide the next message early.
        StopAllCoroutines();
        m_Queue.Clear();
        // Called before the flags are reset so that a persistent message's close label is hidden
        // as well.
        HideText();
        m_IsShowing = false;
        m_IsShowingPersistent = false;
    }

    private void Update()
    {
        if (!m_IsShowing)
        {
            if (m_Queue.Count > 0)
            {
                _currentMessage = m_Queue.Dequeue();
                m_IsShowing = true;
                // A persistent message leaves m_IsShowing set after its routine ends, so the queue
                // pauses until a click or a clear.
                if (_currentMessage.Item3)
                {
                    m_IsShowingPersistent = true;
                    StartCoroutine(ShowPersistentMessageRoutine(_currentMessage.Item1, _currentMessage.Item2));
                }
                else
                {
                    StartCoroutine(ShowMessageRoutine(_currentMessage.Item1, _currentMessage.Item2));
                }
            }
        }
    }

    private IEnumerator ShowPersistentMessageRoutine(string message, StyleColor color)
    {
        if (_popUpText != null)
        {
            _popUpText.text = message;
            // The close hint is translated each time, so it follows the current locale.
            _closePopUpText.text = LocalizationService.LocalizeUIString("CLICKTOCLOSEPOPUP", null);
            SetupText();
            _popUpText.style.color = color;
            // Hidden first so the label moves from the inactive class to the active class after
            // the delay.
            HideText();            
            yield return new WaitForSeconds(m_Delay);
            ShowText();
        }
    }
    private IEnumerator ShowMessageRoutine(string message, StyleColor color)
    {
        if (_popUpText != null)
        {
            _popUpText.text = message;
            SetupText();
            _popUpText.style.color = color;
            HideText();            
            yield return new WaitForSeconds(m_Delay);
            ShowText();
            yield return new WaitForSeconds(m_Duration);
            HideText();
            // Lets Update take the next queued message on a later frame.
            m_IsShowing = false;
        }
    }
}
