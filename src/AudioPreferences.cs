/*
 * Plain data holder for music and sound volume levels and their mute flags.
 */
using UnityEngine;

public class AudioPreferences
{
	public float  MusicVolume;
	public float  SoundVolume;
	public bool   MuteMusic   = false;
	public bool   MuteSound   = false;
}
