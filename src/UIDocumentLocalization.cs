using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Localizes the texts of a document: each registered element whose text is a key marked with a leading '#' shows
/// that key's entry of the UI Texts table.
/// </summary>
public class UIDocumentLocalization : MonoBehaviour
{
    private readonly Dictionary<TextElement, string> _keys = new Dictionary<TextElement, string>();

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
