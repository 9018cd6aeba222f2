/*
 * Names of the sound effects passed to the audio manager's PlayOneShot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public enum SoundEffect { Bell, BreakingSound, Death, Fire, FireOut, GasLeakSound, HammerSound, HealSound, LoseGame, MenuClick, RatchetSound, ShakingNoise, SlapSound, SqueakyHinge, Explosion }
