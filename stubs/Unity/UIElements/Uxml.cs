// Stand-in for UI Toolkit's UXML and USS assets: VisualTreeAsset (a UXML file under Resources cloned into elements),
// TemplateContainer, StyleSheet, and the UxmlFactory / UxmlTraits / attribute descriptions custom controls declare.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    /// <summary>A .uss file: kept as an asset, its rules are not applied.</summary>
    public class StyleSheet : ScriptableObject
    {
        static StyleSheet() { Resources.FileLoaders[".uss"] = f => new StyleSheet { text = File.ReadAllText(f) }; }
        public string text { get; private set; }
    }

    public class TemplateContainer : VisualElement
    {
        public TemplateContainer(string templateId) { this.templateId = templateId; }
        public string templateId { get; }
    }

    /// <summary>
    /// A .uxml file. Each XML element becomes the element type its namespace and name give (ui:Button with
    /// xmlns:ui="UnityEngine.UIElements" is UnityEngine.UIElements.Button; UIControls.PopUpWindow is that type), made by
    /// the type's nested UxmlFactory if it has one, else by its constructor and the common traits. Template and
    /// Instance clone another .uxml; Style elements are skipped.
    /// </summary>
    public class VisualTreeAsset : ScriptableObject
    {
        static VisualTreeAsset() { Resources.FileLoaders[".uxml"] = FromFile; }
        static readonly Dictionary<string, Func<IUxmlAttributes, CreationContext, VisualElement>> makers =
            new Dictionary<string, Func<IUxmlAttributes, CreationContext, VisualElement>>();
        XElement document;
        string folder;

        public static VisualTreeAsset FromFile(string path) => new VisualTreeAsset
        {
            document = XElement.Load(path), folder = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path)
        };

        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }

        public void CloneTree(VisualElement target)
        {
            var templates = document.Elements().Where(e => e.Name.LocalName == "Template")
                .ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Attribute("src") ?? (string)e.Attribute("path"));
            foreach (var x in document.Elements()) Build(x, target, templates);
        }

        void Build(XElement x, VisualElement parent, Dictionary<string, string> templates)
        {
            string local = x.Name.LocalName;
            // AttributeOverrides are dropped here, so an Instance keeps its template's own
            // attribute values, whereas Unity applies the overrides to the instance's elements.
            if (local == "Template" || local == "Style" || local == "AttributeOverrides") return;
            var bag = new XmlAttributes(x);
            var cc = new CreationContext(parent, this);
            VisualElement ve;
            if (local == "Instance")
            {
                string template = (string)x.Attribute("template");
                var container = new TemplateContainer(template);
                LoadTemplate(templates[template]).CloneTree(container);
                new VisualElement.UxmlTraits().Init(container, bag, cc);
                ve = container;
            }
            else
            {
                string qualifiedName = x.Name.NamespaceName.Length == 0 ? local : x.Name.NamespaceName + "." + local;
                if (!makers.TryGetValue(qualifiedName, out var make)) makers[qualifiedName] = make = Maker(qualifiedName);
                ve = make(bag, cc);
            }
            parent.Add(ve);
            foreach (var child in x.Elements()) Build(child, ve, templates);
        }

        /// <summary>A template's src: beside this file, else the file of that name anywhere under Resources.</summary>
        VisualTreeAsset LoadTemplate(string src)
        {
            string file = src.Split('?', '#')[0];
            string path = Path.Combine(folder, file);
            // The fallback matches by file name alone and takes the first file of that name
            // anywhere under Resources.Root, whereas Unity resolves src as a path.
            if (!File.Exists(path))
                path = Directory.EnumerateFiles(Resources.Root, Path.GetFileName(file), SearchOption.AllDirectories).FirstOrDefault()
                    ?? throw new FileNotFoundException("UXML template not found: " + src);
            return FromFile(path);
        }

        static Func<IUxmlAttributes, CreationContext, VisualElement> Maker(string qualifiedName)
        {
            // Editor-only namespaces name the same controls.
            var type = FindType(qualifiedName) ?? FindType("UnityEngine.UIElements." + qualifiedName.Substring(qualifiedName.LastIndexOf('.') + 1));
            if (type == null)
            {
                Debug.LogWarning("UXML: no element type " + qualifiedName + "; a plain VisualElement stands in for it");
                type = typeof(VisualElement);
            }
            var factoryType = type.GetNestedType("UxmlFactory");
            if (factoryType != null && typeof(IUxmlFactory).IsAssignableFrom(factoryType) && !factoryType.ContainsGenericParameters)
                return ((IUxmlFactory)Activator.CreateInstance(factoryType)).Create;
            var traits = new VisualElement.UxmlTraits();
            return (bag, cc) =>
            {
                var ve = (VisualElement)Activator.CreateInstance(type);
                traits.Init(ve, bag, cc);
                return ve;
            };
        }

        static Type FindType(string fullName) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName))
            .FirstOrDefault(t => t != null && typeof(VisualElement).IsAssignableFrom(t));

        sealed class XmlAttributes : IUxmlAttributes
        {
            readonly XElement element;
            public XmlAttributes(XElement element) { this.element = element; }
            public bool TryGetAttributeValue(string attributeName, out string value)
            {
                value = (string)element.Attribute(attributeName);
                return value != null;
            }
        }
    }

    public interface IUxmlAttributes
    {
        bool TryGetAttributeValue(string attributeName, out string value);
    }

    public struct CreationContext
    {
        internal CreationContext(VisualElement target, VisualTreeAsset visualTreeAsset) { this.target = target; this.visualTreeAsset = visualTreeAsset; }
        public VisualElement target { get; }
        public VisualTreeAsset visualTreeAsset { get; }
    }

    public interface IUxmlFactory
    {
        VisualElement Create(IUxmlAttributes bag, CreationContext cc);
    }

    public class UxmlFactory<TCreatedType, TTraits> : IUxmlFactory where TCreatedType : VisualElement, new() where TTraits : UxmlTraits, new()
    {
        protected TTraits m_Traits = new TTraits();
        public virtual VisualElement Create(IUxmlAttributes bag, CreationContext cc)
        {
            var ve = new TCreatedType();
            m_Traits.Init(ve, bag, cc);
            return ve;
        }
    }

    public abstract class UxmlTraits
    {
        public virtual void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) { }
    }

    public abstract class UxmlAttributeDescription
    {
        public string name { get; set; }
    }

    public abstract class TypedUxmlAttributeDescription<T> : UxmlAttributeDescription
    {
        public T defaultValue { get; set; }
        public T GetValueFromBag(IUxmlAttributes bag, CreationContext cc) => TryGetValueFromBag(bag, cc, out var v) ? v : defaultValue;
        public bool TryGetValueFromBag(IUxmlAttributes bag, CreationContext cc, out T value)
        {
            bool found = bag.TryGetAttributeValue(name, out var text);
            value = found ? Parse(text) : defaultValue;
            return found;
        }
        protected abstract T Parse(string text);
    }

    public class UxmlStringAttributeDescription : TypedUxmlAttributeDescription<string>
    {
        public UxmlStringAttributeDescription() { defaultValue = ""; }
        protected override string Parse(string text) => text;
    }

    public class UxmlBoolAttributeDescription : TypedUxmlAttributeDescription<bool>
    {
        /// <summary>
        /// A value other than true or false (in any letter case) throws a FormatException here,
        /// whereas Unity falls back to defaultValue.
        /// </summary>
        protected override bool Parse(string text) => bool.Parse(text);
    }
}
