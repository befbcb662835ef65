/*
 * Plays a particle system and an audio source together as one effect driven by the VisualFX base
 * lifecycle. On start it samples control curves at random points to pick pitch, volume and clip,
 * then restarts the particles with a duration scaled by speed. Each update re-evaluates the pitch
 * and volume curves at the normalized time, and the end hook stops both and deactivates the
 * object.
 */
using UnityEngine;

using System;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(AudioSource))]
public class SimpleVFX : VisualFX
{
	AudioSource src;
	[SerializeField]
	private AudioClip[] clips;

	protected override void Awake()
	{
		base.Awake();

		src = GetComponent<AudioSource>();
	}

	protected override void OnEnd()
	{
		if (src != null) {
			src.Stop();
		}
		if (parts != null) {
			parts.Stop();
		}
		this.gameObject.SetActive(false);
	}
	protected override void OnStart()
	{
		if (src != null) {
			float value;
			// Each start curve is sampled at two independent random points in 0..1, so every play
			// can get a different pitch or volume; when the call returns false the source keeps
			// its current value.
			if (this.EvaluateControlCurve("start_pitch", UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), out value)) {
				src.pitch = value;
			}
			if (this.EvaluateControlCurve("start_volume", UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), out value)) {
				src.volume = value;
			}

			if (this.EvaluateControlCurve("clip", UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), out value)) {
				// The curve value is rounded to a clip slot, e.g. 1.6 rounds to 2 and selects
				// clips[2] when it passes the bound check.
				int index = Mathf.RoundToInt(value);
				if (index > 0 && index < clips.Length) {
					src.clip = clips[index];
				}
			}
			src.Play();
		}
		if (parts != null) {
			var main = parts.main;
			// Stop if the VFX is already playing.
			if (parts.isPlaying) {
				parts.Stop();
			}

			// Dividing by speed shortens the particle run for faster playback, e.g. duration 2 at
			// speed 2 gives 1 second; the system is stopped first because Unity does not accept a
			// duration change while it is playing.
			main.duration = this.duration / this.speed;
			parts.Play();
		}
	}
	protected override void OnUpdate(float normalizedTime)
	{
		float value;
		if (this.EvaluateControlCurve("pitch", normalizedTime, out value)) {
			src.pitch = value;
		}
		if (this.EvaluateControlCurve("volume", normalizedTime, out value)) {
			src.volume = value;
		}
	}
}
