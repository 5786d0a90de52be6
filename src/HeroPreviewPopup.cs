using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Offers a run with two still-locked heroes while the team is only the default bug. The chosen
/// IDs are read by Gamelogic in the run scene; -1 means no preview.
/// </summary>
public class HeroPreviewPopup : MonoBehaviour
{
	public static int previewHeroID1 = -1;
	public static int previewHeroID2 = -1;

	public UIButton playBtn;
	public UIButton closeBtn;
	public SpriteText hero1Name;
	public SpriteText hero2Name;

	// Offered once per program run, so a declined preview is not shown on every menu entry.
	static bool offered;

	int id1 = -1;
	int id2 = -1;

	public static HeroPreviewPopup Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		previewHeroID1 = previewHeroID2 = -1;
		playBtn.SetInputDelegate(OnPlayButton);
		closeBtn.SetInputDelegate(OnCloseButton);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// True after the first run, until one preview has been played, while the team is only the
	/// default bug and two heroes are still locked.
	/// </summary>
	public bool shouldShowPreview()
	{
		if (offered || UserStats.previewHero > 0 || UserStats.PlayedSessions == 0) {
			return false;
		}

		foreach (Character c in CharacterSelector.Instance.Characters) {
			eCharacterStatus status = CharacterStats.GetStats(c.ID).status;
			bool inTeam = status == eCharacterStatus.leader || status == eCharacterStatus.teamMember1 || status == eCharacterStatus.teamMember2;
			if (inTeam && (c.ID != CharacterStats.defaultBugID || status != eCharacterStatus.leader)) {
				return false;
			}
		}

		id1 = id2 = -1;
		foreach (int id in CharacterSelector.heroIDsUnlockOrder) {
			if (CharacterStats.GetStats(id).status == eCharacterStatus.locked) {
				if (id1 == -1) {
					id1 = id;
				} else if (id2 == -1) {
					id2 = id;
				}
			}
		}
		return id2 != -1;
	}

	public void show()
	{
		offered = true;
		hero1Name.Text = heroName(id1);
		hero2Name.Text = heroName(id2);

		Vector3 localPos = transform.localPosition;
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);

		List<Transform> records = new List<Transform>() {
			hero1Name.transform, hero2Name.transform, playBtn.transform, closeBtn.transform
		};
		StartCoroutine(ShopMenu.showingRecords(records, false));
	}

	string heroName(int id)
	{
		foreach (Character c in CharacterSelector.Instance.Characters) {
			if (c.ID == id) {
				return c.Name;
			}
		}
		return string.Empty;
	}

	void OnPlayButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			previewHeroID1 = id1;
			previewHeroID2 = id2;
			gameObject.SetActive(false);
			MainMenu.Instance.GoToBoosterMenu();
		}
	}

	void OnCloseButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.back);
			gameObject.SetActive(false);
			MainMenu.Instance.Show();
		}
	}
}
