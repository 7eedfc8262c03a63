/*
 * Cross-fades background music between AudioSources. Enqueue makes a new source active at volume
 * zero and marks the old one for fading. Update fades that one out, and once it has stopped, ramps
 * the active source toward volume times soundTrackVolume. Push saves the current track on a stack
 * before switching, and Pop switches back to the last saved one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BGMTrackDirecter : MonoBehaviour
{
	public AudioSource defaultSource;
	private Stack<AudioSource> stackTrack = new Stack<AudioSource>();
	public float soundTrackVolume = 1;
	public float initialVolume = 1;
	public float volumeRampSpeed = 4;
	public bool playOnStart = true;

	private AudioSource activeAudio;
	private AudioSource fadeoutAudio;
	private float volumeVelocity;
	private float fadeVelocity;
	private float volume;

	public AudioSource ActiveAudio => activeAudio;

	// Start is called before the first frame update
	void Start()
	{

	}

	private void OnEnable()
	{
		if (playOnStart)
		{
			SetVolume(initialVolume);
			Play();
		}
	}

	public void Play()
	{
		if (activeAudio == null) activeAudio = defaultSource;
		activeAudio.Play();
	}

	public void Push(AudioSource source)
	{
		stackTrack.Push(activeAudio);
		Enqueue(source);
	}

	public void Pop()
	{
		if (stackTrack.Count > 0)
			Enqueue(stackTrack.Pop());
	}

	public void Enqueue(AudioSource source)
	{
		if (source.Equals(activeAudio)) return;

		// A fade still in progress is cut short, so at most one source is fading at a time.
		if (fadeoutAudio != null) fadeoutAudio.Stop();
		fadeoutAudio = activeAudio;
		source.volume = 0;
		activeAudio = source;
		// WaitPlay starts the new source only after Update has cleared fadeoutAudio.
		StartCoroutine(WaitPlay());
	}

	IEnumerator WaitPlay()
	{
		while (fadeoutAudio != null)
		{
			yield return null;
		}
		Play();
	}

	public void SetVolume(float v)
	{
		volume = v;
	}

	void Update()
	{
		if (activeAudio != null && fadeoutAudio == null)
			activeAudio.volume = Mathf.SmoothDamp(activeAudio.volume, volume * soundTrackVolume, ref volumeVelocity, volumeRampSpeed / 2, 1);

		if (fadeoutAudio != null)
		{
			fadeoutAudio.volume = Mathf.SmoothDamp(fadeoutAudio.volume, 0, ref fadeVelocity, volumeRampSpeed / 2, 1);
			// The fade ends below 0.1 rather than at zero, because SmoothDamp approaches its
			// target without reaching it exactly.
			if (fadeoutAudio.volume < 0.1f)
			{
				fadeoutAudio.Stop();
				fadeoutAudio = null;
			}
		}
	}
}
