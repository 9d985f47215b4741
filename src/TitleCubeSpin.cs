using UnityEngine;

public class TitleCubeSpin : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.RotateAround(transform.position, Vector3.up, 20 * Time.deltaTime);
        transform.RotateAround(transform.position, Vector3.forward, 10 * Time.deltaTime);
	}

    public void StartGame() {
        Application.LoadLevel("Map Cycle");
    }
}
