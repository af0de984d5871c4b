/*
 * Static helpers: bit tests and counts on int flags, array filling, case-insensitive enum parsing,
 * delayed calls through Engine.Schedule and null-tolerant activation of object arrays.
 */
using System;
using UnityEngine;

public static class GoUtil {
	public static bool HasBit (int value, int bit) {
		// Bits count from 0: for 6 (binary 110), HasBit(6, 1) is true and HasBit(6, 0) false.
		return (value & (1 << bit)) != 0;
	}

	public static int DeleteBit (int value, int bit) {
		return value & ~(1 << bit);
	}

	public static int BitCount (int value) {
		int count = 0;
		uint v = (uint)value;
		while (v != 0) {
			// Each pass clears the lowest set bit, so the loop runs once per set bit; the uint
			// cast lets -1 count as 32.
			v &= v - 1;
			count++;
		}
		return count;
	}

	public static T[] Populate<T> (T[] array, T value) {
		for (int i = 0; i < array.Length; i++) {
			array[i] = value;
		}
		return array;
	}

	public static T ParseEnum<T> (string value) {
		// A name missing from T throws ArgumentException.
		return (T)Enum.Parse (typeof(T), value, true);
	}

	public static void Delay (GenericTrigger action, float seconds, bool realtime) {
		// Checked here because a null action would only fail later, inside the scheduled wrapper.
		if (action == null) { return; }
		Engine.Schedule (delegate () { action (); }, seconds);
	}

	public static void SetActive (MBehaviour[] items, bool active) {
		if (items == null) { return; }
		for (int i = 0; i < items.Length; i++) {
			if (items[i] != null) { items[i].SetActive (active); }
		}
	}

	public static void SetActive (GameObject[] gos, bool active) {
		if (gos == null) { return; }
		for (int i = 0; i < gos.Length; i++) {
			if (gos[i] != null) { gos[i].SetActive (active); }
		}
	}
}
