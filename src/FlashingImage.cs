/*
 * Makes every Image and Text under this object pulse in alpha while the component is enabled, and
 * puts their starting colors back when it is disabled. Awake records those starting colors,
 * FixedUpdate moves all of them along one shared time counter, and OnDisable restores the recorded
 * colors by index.
 */
using UnityEngine;
using UnityEngine.UI;


public class FlashingImage : MonoBehaviour
{
	private float _time;

	private Color[] _initialImageColors;
	private Color[] _initialTextColors;
	private Image[] _subImages = new Image[0];
	private Text[] _subTexts = new Text[0];

	private float _imageFlashingFrequency = 4.5f;

	private void Awake()
	{
		_subImages = GetComponentsInChildren<Image>();
		_subTexts = GetComponentsInChildren<Text>();

		_initialImageColors = new Color[_subImages.Length];
		for (int i = 0; i < _subImages.Length; i++)
		{
			_initialImageColors[i] = _subImages[i].color;
		}
		
		_initialTextColors = new Color[_subTexts.Length];
		for (int i = 0; i < _subTexts.Length; i++)
		{
			_initialTextColors[i] = _subTexts[i].color;
		}
	}

	private void FixedUpdate()
	{
		foreach (Image img in _subImages)
		{
			// Alpha is 0.5 + cos(t·4.5)/2, so it swings between 0 and 1. At t = 0 it is 1, and one
			// full cycle takes 2π/4.5 ≈ 1.4 s. Only alpha changes; the current RGB is kept.
			img.color = new Vector4(img.color.r, img.color.g, img.color.b, 0.5f + Mathf.Cos(_time * _imageFlashingFrequency) / 2);
		}
		
		foreach(Text txt in _subTexts)
		{
			txt.color = new Vector4(txt.color.r, txt.color.g, txt.color.b, 0.5f + Mathf.Cos(_time * _imageFlashingFrequency) / 2);
		}
		
		// _time is never reset, so re-enabling the component continues from the phase where it
		// stopped.
		_time += Time.fixedDeltaTime;
	}

	private void OnDisable()
	{
		// Indices line up with the arrays filled in Awake, so each child gets back the color it
		// had at startup.
		for (int i = 0; i < _subImages.Length; i++)
		{
			_subImages[i].color = _initialImageColors[i];
		}
		
		for (int i = 0; i < _subTexts.Length; i++)
		{
			_subTexts[i].color = _initialTextColors[i];
		}
	}
}
