using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
	Text fps;
	int cnt;
	float time;

	// Use this for initialization
	void Start ()
	{
		fps = GetComponent<Text>();
	}

	// Update is called once per frame
	void Update ()
	{
		// Shows the number of frames counted over each second; subtracting 1 carries the leftover
		// time into the next window.
		cnt ++;
		time += Time.deltaTime;
		if(time >= 1.0f)
		{
			fps.text = string.Format("{0}", cnt);
			cnt = 0;
			time -= 1.0f;
		}
	}
}
