/*
 * A single language button. On Start it shows the flag icon and the name of its language. A click
 * reports the button to whoever subscribed to OnSelect.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;

public class LanguagesWindowButton : MonoBehaviour {

    public Action<LanguagesWindowButton> OnSelect;

    public Image icon;
    public Text label;

    [HideInInspector]
    public string language;

    /// <summary>
    /// language must be set before Start, which the owning window does in its Awake. Both the icon
    /// path and the label depend on it.
    /// </summary>
    private void Start() {

        GetComponent<Image>().color = Settings.GetColor("cyan");

        var file = "language_" + language + "_icon";
        var sprite = Resources.Load<Sprite>("UI/Icons/" + file);

        icon.sprite = sprite;
        // The label is the LanguageName entry written in that same language, taken from the
        // entry's per-language values.
        label.text = Strings.Get("LanguageName").values[language];

    }

    public void OnClick() {

        if (OnSelect != null) {

            OnSelect(this);

        }

    }

}
