/*
 * Shows the prizes popup. Show centres and activates it and hides the money menu, then
 * animateScreen reveals its pieces in three timed waves through ShopMenu.showingRecords, starting
 * the shaking animation between the first two. Hide, reached by tapping the menu button or
 * pressing Escape, restores the main and money menus and deactivates the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrizesPopup : MonoBehaviour {
	
	public UIButton menuButton;
	public GameObject alienShake;
	public GameObject sunburst;
	public GameObject bgrPanel;
	
	public List<GameObject> panels;
	public List<GameObject> prizes;
	
	public static PrizesPopup Instance { get; private set; }
	
	void Awake(){
		Instance = this;
		alienShake.SetActive(false);
		
		menuButton.SetInputDelegate(OnMenuButton);
		// The delegate is registered before the object is hidden, and the popup stays hidden until
		// Show.
		gameObject.SetActive(false);
	}
	
	public void Show()
	{
		Vector3 localPos = transform.localPosition;
		localPos.x = localPos.y = 0;
		transform.localPosition = localPos;
		gameObject.SetActive(true);
		
		MoneyMenu.Instance.Hide();
		StartCoroutine(animateScreen());
	}
	
	IEnumerator animateScreen()
	{
		// Everything starts off so the waves can reveal it. The last prize goes in the second wave
		// with the panels and the rest in the third, so prizes must not be empty.
		for(int i = 0; i < panels.Count; i++)
			panels[i].SetActive(false);
		
		for(int i = 0; i < prizes.Count; i++)
			prizes[i].SetActive(false);
		
		
		List<Transform> records = new List<Transform>();
		
		records.Add(bgrPanel.transform);	
		records.Add (menuButton.gameObject.transform);	

		 StartCoroutine(ShopMenu.showingRecords(records, false));	
		
		yield return new WaitForSeconds(0.3f);
		
		alienShake.SetActive(true);
		Animation anim = alienShake.GetComponentInChildren<Animation>();
		anim.Rewind();
		anim.Play();
		StartCoroutine(playShakeSound());
		
		
		List<Transform> records2 = new List<Transform>();
		records2.Add(prizes[prizes.Count-1].transform);	
		for(int i = 0; i < panels.Count; i++)
			records2.Add(panels[i].transform);	
		
		 StartCoroutine(ShopMenu.showingRecords(records2, true));
		
		yield return new WaitForSeconds(0.3f);
		
		List<Transform> records3 = new List<Transform>();
		for(int i = 0; i < prizes.Count-1; i++){
			records3.Add(prizes[i].transform);	
		}
		 StartCoroutine(ShopMenu.showingRecords(records3, false));
	}
	
	IEnumerator playShakeSound(){
		yield return new WaitForSeconds(1);
		AudioManager.Play(AudioManager.SFX.shake);
	}
	
	public void Hide()
	{
		MainMenu.Instance.Show();
		MoneyMenu.Instance.Show();
		
		alienShake.SetActive(false);
		
		gameObject.SetActive(false);
		
	}
	
	void Update()
	{
		// Escape closes the popup the same way as the menu button, but without its sound.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
		}
		sunburst.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
	}
	
	private void OnMenuButton(ref POINTER_INFO ptr)
	{
		// Only taps close the popup; other pointer events are ignored.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play(AudioManager.SFX.back);
			Hide();
		}
	}
}
