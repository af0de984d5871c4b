// Stands in for DarkTonic's MasterAudio: plays nothing, records the sounds and playlist asked for.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public class MasterAudio : MonoBehaviour {
		public static string lastSound;
		public static List<string> played = new List<string>();
		public static string playlist;

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
			lastSound = sType;
			played.Add(sType);
			return true;
		}

		// Recorded at the call; the returned routine takes a short game time, as the sound would.
		public static IEnumerator PlaySoundAndWaitUntilFinished(string sType) {
			PlaySoundAndForget(sType);
			return WaitForSound();
		}

		static IEnumerator WaitForSound() {
			yield return new WaitForSeconds(0.5f);
		}

		public static void ChangePlaylistByName(string playlistName, bool start = true) {
			playlist = playlistName;
		}
	}
}
