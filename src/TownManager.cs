/*
 * Runs the town screen. A single persistent instance fetches three fixed quests from the quest
 * book, shows the party's completed-quest count, and builds one panel per quest with a Start
 * button. Because the object survives scene loads, it finds scene objects by name in Start and
 * again in OnLevelWasLoaded. Update rebuilds the panels once whenever ui_dirty is set. Each button
 * calls StartQuest with its index, which tells the quest book to begin that quest and then loads
 * the splash scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TownManager : MonoBehaviour {
    private SoundPlayer sound;
    private MusicPlayer music;

    private List<Quest> available_quests;
    private QuestBook quest_book;

    private Party party;
    public GameObject prefab_quest;
    private GameObject panel_quests;

    private Text party_info;

    /// <summary>
    /// Starts true so the first Update builds the quest panels; it is set again on returning to the
    /// town scene.
    /// </summary>
    private bool ui_dirty = true;
    /// <summary>
    /// Static, so only the first TownManager persists; later copies destroy their objects in Awake.
    /// </summary>
    private static bool this_object_created=false;
    void Awake(){
        if(this_object_created==true){
            Destroy(gameObject);
            return;
        }
        this_object_created = true;
        DontDestroyOnLoad(gameObject);
    }
	// Use this for initialization
	void Start () {
        party = GameObject.Find("Hero Party").GetComponent<Party>();
        available_quests = new List<Quest>();
        quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook>();
        sound=GameObject.Find("Sound Player").GetComponent<SoundPlayer>();
        music=GameObject.Find("Music Player").GetComponent<MusicPlayer>();
        panel_quests = GameObject.Find("Quests Panel");
        party_info = GameObject.Find("Party Info Text").GetComponent<Text>();
        
        // Quests are fetched by name with an empty second argument, and the list order gives each
        // button's index.
        available_quests.Add(quest_book.FetchQuest("Alchemy 101", string.Empty));
        available_quests.Add(quest_book.FetchQuest("Ferrite Patrol", string.Empty));
        available_quests.Add(quest_book.FetchQuest("Investigate Breaker Cave", string.Empty));
        
        music.Play("town");
	}

    void OnLevelWasLoaded(int which){
        // Only reacts when scene index 2 loads; party is not re-found here and stays as found in
        // Start.
        if (which == 2) {
            Debug.Log("OnLevelWasLoaded (town)");
            sound = GameObject.Find("Sound Player").GetComponent<SoundPlayer>();
            music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();
            // A fresh list replaces the old one so the indices match the panels built next.
            available_quests = new List<Quest>();

            panel_quests = GameObject.Find("Quests Panel");
            party_info = GameObject.Find("Party Info Text").GetComponent<Text>();
            Debug.Log("Got panel:" + panel_quests.name);
            quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook>();
            Debug.Log(quest_book);
            available_quests.Add(quest_book.FetchQuest("Alchemy 101", string.Empty));
            available_quests.Add(quest_book.FetchQuest("Ferrite Patrol", string.Empty));
            available_quests.Add(quest_book.FetchQuest("Investigate Breaker Cave", string.Empty));
           
            ui_dirty = true;
            music.Play("town");
        }
    }
	// Update is called once per frame
	void Update () {
        if (ui_dirty) {
            ui_dirty = false;
            UpdateAvailableQuests(); 
        }
	    
	}

    void UpdateAvailableQuests() {
        party_info.text = "Quests Completed: " + party.quests_completed;
        for (int i = 0; i < available_quests.Count; i++) {
            Quest q = available_quests[i];

            // Each call instantiates new panels under the quests panel without removing any
            // existing ones.
            GameObject panel_quest = (GameObject)Instantiate(prefab_quest, transform.position, transform.rotation);
            panel_quest.transform.SetParent(panel_quests.transform);

            Text name = panel_quest.transform.Find("Name").GetComponent<Text>();
            name.text = q.name;

            Text description = panel_quest.transform.Find("Description").GetComponent<Text>();
            description.text = q.description;

            Text difficulty = panel_quest.transform.Find("Difficulty").GetComponent<Text>();
            difficulty.text = "Difficulty: " + q.difficulty;

            GameObject new_button_object = panel_quest.transform.Find("Start").gameObject;
            new_button_object.name = q.name;
            Button new_button = new_button_object.GetComponent<Button>();

            Debug.Log("Made button for quest: " + q.name);
            // Copying i into temp gives each lambda its own index; capturing the loop variable
            // would give every button the final value of i.
            int temp = i;
            new_button.onClick.AddListener(
                () =>
                {
                    StartQuest(temp);
                }
                );
            
            

        }

    }
    void StartQuest(int i) {
        Debug.Log("StartQuest: " + i);
        Debug.Log(available_quests.Count);
        Quest active_quest = available_quests[i];
        Debug.Log("Starting quest: "+active_quest.name);
        // The quest book receives the quest's name and source_id before the splash scene loads.
        quest_book.StartQuest(active_quest.name,active_quest.source_id);
        Application.LoadLevel("QuestSplashScreen");
    }

    
}
