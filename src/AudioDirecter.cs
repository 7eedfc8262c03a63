/*
 * Keeps an AudioMixer exposed parameter, a slider and a text field in step, and saves the slider
 * value in PlayerPrefs under the same key that names the mixer parameter; Start wires both
 * controls to SetVolume and restores the saved value.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[DefaultExecutionOrder(10)]
public class AudioDirecter : MonoBehaviour
{
	[SerializeField] AudioMixer mixer;
	[SerializeField] Slider slider;
	[SerializeField] InputField inputField;
	[SerializeField] string mixerGroup = "audio";

	// Start is called before the first frame update
	void Start()
	{
		inputField.onEndEdit.AddListener((string t) => { if (int.TryParse(t, out int n)) { slider.value = n; SetVolume(); } });
		slider.onValueChanged.AddListener((float v) => { inputField.text = v.ToString(); SetVolume(); });

		// The slider's current value is the fallback when nothing is saved yet.
		var v = PlayerPrefs.GetFloat(mixerGroup, slider.value);
		slider.value = v;
		inputField.text = v.ToString();
		SetVolume();
	}

	void SetVolume()
	{
		float v = slider.value;
		// The mixer gets the slider value shifted down by 40 (slider 0 gives -40, slider 40 gives
		// 0), while PlayerPrefs keeps the unshifted value.
		mixer.SetFloat(mixerGroup, -40 + v);
		PlayerPrefs.SetFloat(mixerGroup, v);
	}

}
