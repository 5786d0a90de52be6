using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The team on the main menu: slot 0 is the leader, slots 1 and 2 the members. A team holds one to
/// three heroes and always has a leader; slots are kept filled from the front.
/// </summary>
public class TeamPanel : MonoBehaviour
{
	// One button per slot, showing the hero's name; a tap shows that hero in the carousel.
	public UIButton[] slotButtons;

	List<Character> team = new List<Character>();

	public static TeamPanel Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		for (int i = 0; i < slotButtons.Length; i++) {
			slotButtons[i].SetInputDelegate(OnSlotButton);
		}
	}

	void Start()
	{
		refresh();
	}

	/// <summary>
	/// Puts an owned hero into the first free slot; false when the team is full.
	/// </summary>
	public bool Equip(Character c)
	{
		readTeam();
		if (team.Count >= 3) {
			return false;
		}
		team.Add(c);
		writeTeam();
		return true;
	}

	/// <summary>
	/// Takes a hero out of the team and moves the ones behind it up; false for the last hero.
	/// </summary>
	public bool UnEquip(Character c)
	{
		readTeam();
		if (team.Count <= 1) {
			return false;
		}
		team.Remove(c);
		CharacterStats.GetStats(c.ID).status = eCharacterStatus.owned;
		CharacterStats.SaveStats(c.ID, false);
		writeTeam();
		return true;
	}

	/// <summary>
	/// The hero and the old leader swap slots.
	/// </summary>
	public void SetLeader(Character c)
	{
		readTeam();
		int idx = team.IndexOf(c);
		team[idx] = team[0];
		team[0] = c;
		writeTeam();
	}

	void readTeam()
	{
		Character[] slots = new Character[3];
		foreach (Character c in CharacterSelector.Instance.Characters) {
			switch (CharacterStats.GetStats(c.ID).status) {
			case eCharacterStatus.leader:
				slots[0] = c;
				break;
			case eCharacterStatus.teamMember1:
				slots[1] = c;
				break;
			case eCharacterStatus.teamMember2:
				slots[2] = c;
				break;
			}
		}
		team.Clear();
		for (int i = 0; i < slots.Length; i++) {
			if (slots[i] != null) {
				team.Add(slots[i]);
			}
		}
	}

	void writeTeam()
	{
		eCharacterStatus[] slotStatus = { eCharacterStatus.leader, eCharacterStatus.teamMember1, eCharacterStatus.teamMember2 };
		for (int i = 0; i < team.Count; i++) {
			CharacterStats.GetStats(team[i].ID).status = slotStatus[i];
			CharacterStats.SaveStats(team[i].ID, false);
		}
		PlayerPrefs.Save();
		refresh();
	}

	void refresh()
	{
		readTeam();
		for (int i = 0; i < slotButtons.Length; i++) {
			slotButtons[i].Text = i < team.Count ? team[i].Name : string.Empty;
		}
	}

	void OnSlotButton(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			int i = System.Array.IndexOf(slotButtons, ptr.targetObj as UIButton);
			if (i >= 0 && i < team.Count) {
				CharacterSelector.Instance.SelectDirectly(team[i]);
			}
		}
	}
}
