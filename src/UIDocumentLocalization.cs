using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;

/// <summary>
/// Localizes the texts of a document: each registered element whose text is a key marked with a leading '#' shows
/// that key's entry of the UI Texts table. On start every text element of the document on the same object is
/// registered, and the texts are localized again whenever the selected locale changes.
/// </summary>
public class UIDocumentLocalization : MonoBehaviour
{
    private readonly Dictionary<TextElement, string> _keys = new Dictionary<TextElement, string>();

    private void Start()
    {
        GetComponent<UIDocument>().rootVisualElement.Query<TextElement>().ForEach(RegisterElement);
        Localize();
        LocalizationSettings.Instance.OnSelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDestroy()
    {
        LocalizationSettings.Instance.OnSelectedLocaleChanged -= OnLocaleChanged;
    }

    private void OnLocaleChanged(Locale locale)
    {
        Localize();
    }

    /// <summary>Keeps the element's current text as its key, so Localize can be run again.</summary>
    public void RegisterElement(TextElement element)
    {
        _keys[element] = element.text;
    }

    public void Localize()
    {
        foreach (var item in _keys)
            if (item.Value.StartsWith("#"))
                item.Key.text = LocalizationService.LocalizeUIString(item.Value.TrimStart('#'));
    }
}
