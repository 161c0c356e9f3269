/*
 * Makes a UISlider snap: values above 0.8 jump to full every frame, and SliderRelease returns it
 * to zero.
 */
using UnityEngine;

public class ThrottleSliderController : MonoBehaviour 
{
	private UISlider UIslider;
	
	//Initialize Components
	void Start()
	{
		UIslider = GetComponent<UISlider>();
	}
	
	void SliderRelease()
	{
		UIslider.sliderValue = 0;
	}
	
	void Update()
	{
		if (UIslider.sliderValue > 0.8f)
		{
			UIslider.sliderValue = 1;
		}
	}
}
