/*
 * Offers one button for each available language. The buttons are laid out in two columns. Picking
 * one sets Localizing.currentLanguage and closes the window.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LanguagesWindow : Window {

    public GameObject languageButton;

    private List<LanguagesWindowButton> buttons;

    /// <summary>
    /// The scene's languageButton is used for language 0 and cloned for every other language. Each
    /// clone gets the same parent as the original. Every button also goes into parts, which is
    /// sized to the number of languages.
    /// </summary>
    protected override void Awake() {

        parts = new Transform[Localizing.availableLanguages.Count];
        buttons = new List<LanguagesWindowButton>();

        var button = languageButton.GetComponent<LanguagesWindowButton>();
        button.language = Localizing.availableLanguages[0];
        button.OnSelect += OnButtonSelect;
        buttons.Add(button);
        parts[0] = button.transform;

        for (int i = 1; i < Localizing.availableLanguages.Count; i++) {

            GameObject item = Instantiate(languageButton);
            item.name = "Item" + i;
            item.transform.SetParent(languageButton.transform.parent, false);

            button = item.GetComponent<LanguagesWindowButton>();
            button.language = Localizing.availableLanguages[i];
            button.OnSelect += OnButtonSelect;
            buttons.Add(button);

            parts[i] = button.transform;

        }

        for (int i = 0; i < buttons.Count; i++) {

            // Buttons fill two columns, x at -200 or 0, moving down 200 per row. For example, i =
            // 3 gives x = -200 + 1*200 = 0 and y = -(3/2)*200 = -200.
            buttons[i].transform.localPosition = new Vector3(-200 + i % 2 * 200, -(i / 2) * 200, 0);

        }

        base.Awake();

    }

    private void OnButtonSelect(LanguagesWindowButton button) {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Localizing.currentLanguage = button.language;

        Close();

    }

}
