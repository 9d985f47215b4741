using UnityEngine;

public class TitleScreen : MonoBehaviour {
    public GameObject panel_about;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Mouse0)) {
            if (panel_about.activeSelf) {
                panel_about.SetActive(false);
            }
        }
	}

    public void About() {
        panel_about.SetActive(true);
    }

    public void StartGame() {
        Application.LoadLevel("Town");
    }
}
