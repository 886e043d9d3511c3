/*
 * Helpers that put a clip on an AudioSource and play it. The clip is either one picked at random
 * from an array or one given directly.
 */
using System;

using UnityEngine;


public class AudioTools
{
	public static void PlayRandomSound(AudioSource audioSource, AudioClip[] clips, bool stopBeforePlay = false)
	{
		if (clips == null) return;
		if (clips.Length == 0) return;
		if (audioSource == null) return;

		// The integer overload of Random.Range excludes its upper bound, so the index always falls
		// in 0 to Length-1.
		if (clips.Length > 1)
			audioSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
		else
			audioSource.clip = clips[0];

		audioSource.Play();
	}

	public static void PlaySound(AudioSource audioSource, AudioClip clip)
	{
		if (clip == null) return;

		audioSource.clip = clip;
		audioSource.Play();
	}
}
