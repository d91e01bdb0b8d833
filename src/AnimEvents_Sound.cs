/*
 * Empty subclass; all behaviour is inherited from Animator_SoundPlayerEvent.
 */
using UnityEngine;

public class AnimEvents_Sound : Animator_SoundPlayerEvent { }
