/*
 * A UI Toolkit element that builds a pop-up window with a message label and confirm and cancel
 * buttons, loads its style sheet from Resources, and starts hidden. Button clicks are passed on
 * through the Confirmed and Cancelled events. Callers set the message with SetText or the UXML
 * "text" attribute, then call a Show overload, which copies Text into the label. Changing Text
 * afterwards has no visible effect until Show runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace UIControls
{
    public class PopUpWindow : VisualElement
    {
        private const string styleResource = "GameUI/Styles/PopUpWindowStyleSheet";

        private const string ussPopUp = "popUp_window";
        private const string ussPopUpContainer = "popUp_container";
        private const string ussHorizontalContainer = "horizontal_container";
        private const string ussPopUpText = "popUp_text";
        private const string ussPopUpButton = "popUp_button";
        private const string ussPopUpButtonConfirm = "popUp_button_confirm";
        private const string ussPopUpButtonCancel = "popUp_button_cancel";

        [Preserve]
        public new class UxmlFactory : UxmlFactory<PopUpWindow, UxmlTraits> { }
        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            /// <summary>
            /// The default begins with '#', so an element with no "text" attribute shows the
            /// localized form of "Write Something" when the parameterless Show is used.
            /// </summary>
            readonly UxmlStringAttributeDescription text = new UxmlStringAttributeDescription { name = "text", defaultValue = "#Write Something" };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var popUp = ve as PopUpWindow;

                popUp.Text = text.GetValueFromBag(bag, cc);
            }
        }

        private Label _msgLabel;

        public Button confirmButton;
        public Button cancelButton;

        public event Action Confirmed;
        public event Action Cancelled;

        public string Text { get; private set; } = "#Write Something";

        public PopUpWindow()
        {
            styleSheets.Add(Resources.Load<StyleSheet>(styleResource));

            AddToClassList(ussPopUpContainer);

            // Only this outer container ignores the pointer, so clicks in the empty area reach
            // elements beneath it. The window and buttons keep their own picking.
            pickingMode = PickingMode.Ignore;

            VisualElement window = new VisualElement();
            window.AddToClassList(ussPopUp);
            // Uses the physical hierarchy, which bypasses contentContainer, so the window is a
            // direct child of this element.
            this.hierarchy.Add(window);

            VisualElement messageContainer = new VisualElement();
            messageContainer.AddToClassList(ussHorizontalContainer);
            window.Add(messageContainer);

            _msgLabel = new Label();
            _msgLabel.AddToClassList(ussPopUpText);
            // At construction Text is still the default. The label is refreshed only in Show.
            _msgLabel.text = Text;
            messageContainer.Add(_msgLabel);

            VisualElement buttonsContainer = new VisualElement();
            buttonsContainer.AddToClassList(ussHorizontalContainer);
            window.Add(buttonsContainer);

            confirmButton = new Button() {text= "#CONFIRM"};
            confirmButton.AddToClassList(ussPopUpButton);
            confirmButton.AddToClassList(ussPopUpButtonConfirm);
            buttonsContainer.Add(confirmButton);

            cancelButton = new Button() { text = "#CANCEL" };
            cancelButton.AddToClassList(ussPopUpButton);
            cancelButton.AddToClassList(ussPopUpButtonCancel);
            buttonsContainer.Add(cancelButton);

            confirmButton.clicked += OnConfirm;
            cancelButton.clicked += OnCancel;

            // Visibility is used instead of display, so the hidden pop-up still takes up layout
            // space.
            Hide();
        }

        private void OnConfirm()
        {
            Confirmed?.Invoke();
        }

        private void OnCancel()
        {
            Cancelled?.Invoke();
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public void Show()
        {
            // A leading '#' marks a localization key. For example, "#QUIT" is looked up as "QUIT".
            // TrimStart strips every leading '#', so "##QUIT" also becomes "QUIT". Text without
            // '#' is shown verbatim.
            if (Text.StartsWith("#")) _msgLabel.text = LocalizationService.LocalizeUIString(Text.TrimStart('#'));
            else _msgLabel.text = Text;
            style.visibility = Visibility.Visible;
            style.opacity = 1;
        }

        public void Show(UIDocumentLocalization uIDocumentLocalization)
        {
            // The raw Text, including any '#', goes into the label. The registered
            // UIDocumentLocalization then translates it.
            _msgLabel.text = Text;
            uIDocumentLocalization.RegisterElement(_msgLabel);
            uIDocumentLocalization.Localize();
            style.visibility = Visibility.Visible;
            style.opacity = 1;
        }

        public void Hide()
        {
            style.visibility = Visibility.Hidden;
            style.opacity = 0;
        }

        public void ClearConfirmedEvents() 
        { 
            // Removes every subscriber, including those added by other callers.
            Confirmed = null; 
        }

        public void ClearCancelledEvents() 
        { 
            Cancelled = null;
        }
    }
}
