/*
 * Colours and labels one level button on the map from its level info and the current profile, and
 * forwards clicks through OnSelect so a listener can react to the chosen level.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void MapItemEventHandler(MapItem item);

public class MapItem : MonoBehaviour
{
	public Text title;
	public Text completeTitle;
	public GameObject starIcon;

	[HideInInspector]
	public int id;

	public event MapItemEventHandler OnSelect;

	void Start()
	{
		LevelInfo info = Info.GetLevelById(id);
		Color color = Settings.GetColor(info.color);

		GetComponent<Image>().color = color;

		if (App.instance.isDebug || ProfilesManager.currentProfile.IsLevelComplete(id))
		{
			title.gameObject.SetActive(false);
			// Training levels show their number and other levels show their id, the same rule as
			// the incomplete branch.
			completeTitle.text = info.isTraining ? info.num.ToString() : info.id.ToString();
			completeTitle.color = color;
		}
		else
		{
			title.text = info.isTraining ? info.num.ToString() : info.id.ToString();
			completeTitle.gameObject.SetActive(false);
			starIcon.SetActive(false);
		}
	}

	public void OnButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap, 0);

		if (OnSelect != null) OnSelect(this);
	}
}
