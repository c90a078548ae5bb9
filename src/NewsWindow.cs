/*
 * Shows news text, re-coloring it from Settings on each show. OK is reported to listeners through
 * DispatchOnButtonClick rather than closing the window.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class NewsWindow : Window {

    [Space]
    public Text message;

    protected override void ShowWindow(bool immediate = false) {

        base.ShowWindow(immediate);

        OnColorSchemeChange();

    }

    private void OnColorSchemeChange() {

        message.color = Settings.textColor;

    }

    public void OnOkButtonClick() {

        SoundManager.PlaySoundFX(SoundFX.Tap);

        DispatchOnButtonClick(WindowButtonType.Ok);

    }

}
