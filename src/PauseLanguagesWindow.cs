/*
 * Works like the main language window, for use while paused. Its buttons are laid out five to a
 * row. Picking one sets Localizing.currentLanguage and closes the window.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PauseLanguagesWindow : Window {

    public GameObject languageButton;

    private List<LanguagesWindowButton> buttons;

    /// <summary>
    /// The first button reuses languageButton; the other languages get clones with the same parent.
    /// parts holds one transform per language.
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

            // Five columns, x from -400 to 400 in steps of 200, moving down 200 per row. For
            // example, i = 7 gives x = -400 + 2*200 = 0 and y = -(7/5)*200 = -200.
            buttons[i].transform.localPosition = new Vector3(-400 + (i % 5) * 200, -(i / 5) * 200, 0);

        }

        base.Awake();

    }

    private void OnButtonSelect(LanguagesWindowButton button) {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        Localizing.currentLanguage = button.language;

        Close();

    }

}
