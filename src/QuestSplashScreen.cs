using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// ------------------------------------------------

// Host of quest name and which characters will go on it.
public class QuestSplashScreen : MonoBehaviour
{

	public List<Image> hero_images;
	public Text quest_title;

	void Start()
	{
		// Lookup heroes in our party and display them.
		Party party = GameObject.Find("Hero Party").GetComponent<Party>();
		for (int i = 0; i < party.heroes.Count; i++) {
			hero_images[i].sprite = party.heroes[i].portrait;
		}

		// Display quest name on the title.
		quest_title.text = GameObject.Find("Quest Book").GetComponent<QuestBook>().active_quest.name;
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public void GetGoing()
	{
		Application.LoadLevel("Adventure");
	}

	public void Cancel()
	{
		Application.LoadLevel("Town");
	}
	
}
