/*
 * Cycles a UI Image's colour through `colors` at `frameRate` steps per second, wrapping to the
 * first entry after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ColorAnimation : MonoBehaviour
{
	public List<Color> colors;
	public int frameRate = 5;
	
	Image img;
	int index;
	float time;

	// Use this for initialization
	void Start ()
	{
		img = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		time += Time.deltaTime;
		float delay = 1.0f / frameRate;
		if(time >= delay)
		{
			// Subtracting the delay keeps the overshoot: with frameRate 5 the delay is 0.2 s, so a
			// 0.25 s frame leaves 0.05 s toward the next step.
			time -= delay;
			img.color = colors [index++];
			if(index >= colors.Count)
			{
				index = 0;
			}
		}
	}
}
