/*
 * Raises the alpha of this object's Image from 0 to 1 over a given delay, then loads the named
 * scene. FadeOutToScene arms the fade and Update drives it each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneFade : MonoBehaviour{
	private Image fade_black;

	private bool fadeout;
	private float delay;
	private float delay_max;
	
	private string scene_name;
	

	// Use this for initialization
	void Start () {
		fade_black=GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		if(fadeout){
			delay-=Time.deltaTime;
			if(delay<0){
				Application.LoadLevel(scene_name);
			} else{
				Color temp = fade_black.color;
				// Alpha is the elapsed fraction: with delay_max 3 and 1.5 seconds left, alpha is 1
				// - 1.5/3 = 0.5.
				temp.a=Mathf.Lerp(0.0f, 1.0f, 1.0f-delay/delay_max);
				fade_black.color=temp;
			}
		}
	}
	
	public void FadeOutToScene(string scene_name, float delay=3.0f){
		this.scene_name = scene_name;
		delay_max=delay;
		this.delay=delay;
		fadeout=true;
	}
}
