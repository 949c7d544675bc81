using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Base of the modal menu screens: one named element of the menu document that is shown and
/// hidden as a whole. Awake queries the elements and registers the callbacks once.
/// </summary>
[RequireComponent(typeof(UIDocument))]
public abstract class MenuScreen : MonoBehaviour
{
    [Tooltip("Name of this screen's element in the UXML; the class name when empty.")]
    [SerializeField] protected string m_ScreenName;

    [Tooltip("Set the UI Document here explicitly (or get automatically from current GameObject).")]
    [SerializeField] protected UIDocument m_Document;

    // The screen's own element and the document root it sits in.
    protected VisualElement m_Screen;
    protected VisualElement m_Root;

    protected virtual void Awake()
    {
        if (m_Document == null)
            m_Document = GetComponent<UIDocument>();

        if (string.IsNullOrEmpty(m_ScreenName))
            m_ScreenName = GetType().Name;

        SetVisualElements();
        RegisterButtonCallbacks();
    }

    protected virtual void SetVisualElements()
    {
        m_Root = m_Document.rootVisualElement;
        m_Screen = m_Root.Q(m_ScreenName);
    }

    protected virtual void RegisterButtonCallbacks()
    {
    }

    /// <summary>
    /// Runs each time the screen is shown, after it is displayed.
    /// </summary>
    protected virtual void OnShow()
    {
    }

    public void ShowScreen()
    {
        m_Screen.style.display = DisplayStyle.Flex;
        OnShow();
    }

    public void HideScreen()
    {
        m_Screen.style.display = DisplayStyle.None;
    }

    protected virtual void OnCloseButton(ClickEvent evt)
    {
        HideScreen();
    }
}
