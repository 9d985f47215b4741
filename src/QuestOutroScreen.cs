/*
 * Shows the persistent party's hero portraits on the quest outro screen and returns to the Town
 * scene when GetGoing is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestOutroScreen : MonoBehaviour
{

	public List<Image> hero_images;
	public Text quest_title;

	void Start()
	{
		// hero_images needs an entry for each hero.
		Party party = GameObject.Find("Hero Party").GetComponent<Party>();
		for (int i = 0; i < party.heroes.Count; i++) {
			hero_images[i].sprite = party.heroes[i].portrait;
		}
	}
		
	// Update is called once per frame
	void Update()
	{
	
	}

	public void GetGoing()
	{
		Application.LoadLevel("Town");
	}
}
