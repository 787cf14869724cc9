/*
 * Builds a random player name from a random line of the FirstNames file, a random line of the
 * SecondNames file and a number. A missing or empty file just leaves its part out. Both files are
 * loaded again on every call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class NameGenerator {

	public static string GetName() {
		StringBuilder nameBuilder = new StringBuilder();
		string[] names = LoadNames("FirstNames");
		if (names != null && names.Length > 0) {
			nameBuilder.Append(names[UnityEngine.Random.Range(0, names.Length)]);
		}

		names = LoadNames("SecondNames");
		if (names != null && names.Length > 0) {
			nameBuilder.Append(names[UnityEngine.Random.Range(0, names.Length)]);
		}

		// Random.Range with ints excludes the upper bound, so this gives 0–99. The result is
		// appended as two digits (00–99) or shifted to the four digits 1919–2018.
		int numericPart = UnityEngine.Random.Range(0, 100);
		if (UnityEngine.Random.value > .5f) {
			nameBuilder.Append(numericPart.ToString("00"));
		}
		else {
			numericPart = numericPart + 1919;
			nameBuilder.Append(numericPart.ToString("0000"));
		}

		// Removes the CR, tab and LF characters left over from splitting on newlines. Stepping i
		// back checks the character that moved into the freed slot.
		for (int i = 0; i < nameBuilder.Length; i++) {
			if (nameBuilder[i] == '\r' || nameBuilder[i] == '\t' || nameBuilder[i] == '\n') {
				nameBuilder.Remove(i, 1);
				i--;
			}
		}
		return nameBuilder.ToString();
	}

	private static string[] LoadNames(string fileName) {
		TextAsset textAsset = Resources.Load<TextAsset>(fileName);
		if (textAsset != null) {
			return textAsset.text.Split('\n');
		}
		return null;
	}
}
