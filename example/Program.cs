/*
 * Builds the login scene as one GameObject with a mainscenecode1 component, a skin with one custom
 * style and 1×1 textures, then runs it in the player. The tests reuse LoginScene for every run.
 */
using UnityEngine;

public class Program {

	public static GameObject LoginScene () {
		GameObject scene = new GameObject ();
		mainscenecode1 code = scene.AddComponent<mainscenecode1> ();
		code.testGUIskin = new GUISkin ();
		code.testGUIskin.customStyles = new GUIStyle[] { new GUIStyle () };
		code.gladTexture = new Texture2D (1, 1);
		code.specIcon = new Texture2D (1, 1);
		code.p2Texture = new Texture2D (1, 1);
		code.emailTexture = new Texture2D (1, 1);
		code.pwdTexture = new Texture2D (1, 1);
		return scene;
	}

	static void Main () {
		Player.Run (LoginScene ());
	}
}
