using UnityEngine;

/// <summary>
/// A hero's name over the hero in the hero room; follows the hero while the line of heroes slides.
/// </summary>
public class Nametag : MonoBehaviour
{
	public SpriteText nameLbl;
	public Vector3 worldOffset;

	Character c;

	public void Show(Character c)
	{
		this.c = c;
		nameLbl.Text = c.Name;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		c = null;
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (c == null) return;

		Vector3 screenPos = Camera.main.WorldToScreenPoint(c.transform.position + worldOffset);
		Vector3 pos = CharacterSheet.Instance.guiCamera.ScreenToWorldPoint(screenPos);
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
