/*
 * Draws the login screen on every GUI pass and starts the login attempt from it. The typed values
 * and the status text in pubvar.myMsg are static pubvar fields, so myLogin reads the same values
 * and writes its results back to them. Start must run first: it sets pubvar scaling through
 * AdjScale and loads the saved email and password from PlayerPrefs. When the login button is
 * pressed, the input is saved and then checked by checkAuthCode, which sets pubvar.xmode to 1 or
 * 2. Only if that check passes is myLogin.LoginToDB started as a coroutine on this behaviour.
 */
using UnityEngine;
using System;

public class mainscenecode1 : MonoBehaviour {

	/// <summary>
	/// Nonzero means the login button writes the password to PlayerPrefs; zero makes it delete the
	/// stored key.
	/// </summary>
	private Int32 savePwd;
	private myLogin xlogin = new myLogin ();
	private pubvar xxx = new pubvar ();

	public GUISkin testGUIskin;
	public Texture2D gladTexture;
	public Texture2D specIcon;
	public Texture2D p2Texture;
	public Texture2D emailTexture;
	public Texture2D pwdTexture;

	private GUIStyle labelStyle = new GUIStyle(); 
	private GUIStyle guiStyle2 = new GUIStyle();
	private GUIStyle buttonStyle = new GUIStyle();
	private GUIStyle fieldStyle = new GUIStyle();


	void Start () {
		Input.imeCompositionMode = IMECompositionMode.Off;
		// Keeps the player running while it is unfocused, so the login coroutine's web requests
		// still progress.
		Application.runInBackground = true;
		pubvar.myinttmp = pubvar.myint;
		pubvar.myScreenW = Screen.width;
		xxx.AdjScale ();
		pubvar.xmode = 0;
		// PlayerPrefs.GetString returns an empty string for a missing key, so a first run starts
		// with blank fields.
		pubvar.stringOfEmail = PlayerPrefs.GetString ("PlayerEmail");
		pubvar.stringOfPwd = PlayerPrefs.GetString ("stringOfPwd");
		savePwd = 0;
		pubvar.aa1 = xxx.MakeTex (2, 2, new Color32 (0xc8, 0xc8, 0xc8, 0xff));
		pubvar.aa2 = xxx.MakeTex (2, 2, new Color32 (0xf3, 0xf6, 0xfa, 0xff));
		pubvar.aa3 = xxx.MakeTex (2, 2, new Color32 (0xe3, 0xee, 0xfc, 0xff));
		pubvar.aa4 = xxx.MakeTex (2, 2, new Color32 (0xec, 0xe6, 0xde, 0xff));
		pubvar.aa5 = xxx.MakeTex (2, 2, new Color32 (0xf2, 0xf2, 0xf2, 0xff));
		pubvar.aa6 = xxx.MakeTex (2, 2, new Color (0f, 1.0f, 0f, 0.5f));
		fieldStyle.normal.background = pubvar.aa4;
		fieldStyle.hover.background = pubvar.aa5;
		fieldStyle.active.background = pubvar.aa3;

		// Vector2 is a struct, so the offset is copied, changed and assigned back; setting
		// contentOffset.x directly on the property would not compile.
		Vector2 offset = testGUIskin.customStyles [0].contentOffset;
		offset.x = 50;
		testGUIskin.customStyles [0].contentOffset = offset;
	}

	/// <summary>
	/// Cancels each quit request that Unity delivers, so a normal quit does not close the player.
	/// </summary>
	void OnApplicationQuit(){
		Application.CancelQuit ();
	}

	void Update () {

	}

	void Awake () {
  	}



	void OnGUI() {
		// Scales all GUI calls that follow around the pivot, so the fixed coordinates below are
		// base layout units shifted by deltaW.
		GUIUtility.ScaleAroundPivot (pubvar.scale, pubvar.pivotPoint);
		GUI.skin = testGUIskin;
		GUI.DrawTexture (new Rect (pubvar.deltaW, 0, pubvar.baseW, pubvar.baseH), p2Texture);
		GUI.DrawTexture (new Rect (pubvar.deltaW + 865, 107, 60, 60), specIcon);

		Event e = Event.current;
		if (e.type == EventType.keyDown && e.keyCode == KeyCode.F10) {
			StartCoroutine (PlaySingleSound ());
		}

		// labelStyle is one shared style that is reconfigured before each label; its settings
		// carry over, so each block sets what it needs before drawing.
		labelStyle.fontSize = 24;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.wordWrap = true;
		labelStyle.normal.textColor = pubvar.myBlue;
		GUI.Label (new Rect (pubvar.deltaW + 270, 90, 600, 100), pubvar.myTitle + pubvar.StrTable [57], labelStyle);

		labelStyle.fontSize = 30;
		labelStyle.alignment = TextAnchor.MiddleRight;
		// A fresh copy of the skin's text field style on each pass keeps these font and colour
		// changes off the skin itself.
		fieldStyle = new GUIStyle (GUI.skin.textField);
		fieldStyle.fontSize = 30;
		fieldStyle.alignment = TextAnchor.MiddleLeft;
		fieldStyle.hover.textColor = pubvar.mycolor6;

		// Immediate-mode fields return the edited text; assigning it back on every pass is what
		// keeps the user's typing.
		pubvar.stringOfEmail = GUI.TextField (new Rect (pubvar.deltaW + 332, 205, 459, 52), pubvar.stringOfEmail, fieldStyle);
		// Masks the input with '*' and caps it at 40 characters.
		pubvar.stringOfPwd = GUI.PasswordField (new Rect (pubvar.deltaW + 332, 279, 459, 52), pubvar.stringOfPwd, '*', 40, fieldStyle);

		labelStyle.fontSize = 18;
		labelStyle.wordWrap = true;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.normal.textColor = pubvar.myBlue;
		// Shows the status text written by checkAuthCode and LoginToDB.
		GUI.Label (new Rect (pubvar.deltaW, 338, pubvar.baseW, 35), pubvar.myMsg, labelStyle);

		labelStyle.fontSize = 30;
		labelStyle.normal.textColor = pubvar.mycolor6;
		labelStyle.alignment = TextAnchor.MiddleLeft;

		GUI.Label (new Rect (pubvar.deltaW + 275, 394, 180, 35), pubvar.StrTable [3], labelStyle);
		GUI.Label (new Rect (pubvar.deltaW + 275, 458, 180, 35), pubvar.StrTable [4], labelStyle);
		GUI.Label (new Rect (pubvar.deltaW + 275, 522, 240, 35), pubvar.StrTable [5], labelStyle);

		// These optional fields are read by checkAuthCode: atxt1 is a 15-character code, atxt2 a
		// second email and atxt3 a 5-character value.
		pubvar.atxt1 = GUI.TextField (new Rect (pubvar.deltaW + 375, 384, 415, 52), pubvar.atxt1, fieldStyle);
		pubvar.atxt2 = GUI.TextField (new Rect (pubvar.deltaW + 435, 449, 355, 52), pubvar.atxt2, fieldStyle);
		pubvar.atxt3 = GUI.TextField (new Rect (pubvar.deltaW + 510, 512, 281, 52), pubvar.atxt3, fieldStyle);


		buttonStyle = new GUIStyle (GUI.skin.button);
		buttonStyle.fontSize = 30;
		buttonStyle.alignment = TextAnchor.MiddleCenter;

		if (GUI.Button (new Rect (pubvar.deltaW + 90, 600, 200, 50), pubvar.StrTable [8], buttonStyle)) {
			// The email and the save setting are stored before validation, so they persist even
			// when the attempt is rejected.
			PlayerPrefs.SetString ("PlayerEmail", pubvar.stringOfEmail);
			PlayerPrefs.SetInt ("SavePwd", savePwd);
			if (savePwd != 0) {
				PlayerPrefs.SetString ("stringOfPwd", pubvar.stringOfPwd);
			} else {
				PlayerPrefs.DeleteKey ("stringOfPwd");
			}
			// Resets xmode so that a mode from an earlier press is not reused; checkAuthCode sets
			// it again.
			pubvar.xmode = 0;
			// A true result from chkEmail is treated here as a rejection, the same as an empty
			// password.
			if (xxx.chkEmail (pubvar.stringOfEmail) || pubvar.stringOfPwd == String.Empty) {
				pubvar.myMsg = pubvar.StrTable [6];
			} else if (checkAuthCode ()) {
				pubvar.myMsg = pubvar.StrTable [7];
				// Cleared before the coroutine starts; LoginToDB sets it to 1 only when login
				// succeeds.
				pubvar.LoginSuccessFlag = 0;
				StartCoroutine (xlogin.LoginToDB (pubvar.stringOfEmail));
			}
		}
		buttonStyle.fontSize = 22;
		if (GUI.Button (new Rect (pubvar.deltaW + 305, 600, 200, 50), pubvar.StrTable [171], buttonStyle)) {
			Application.OpenURL (pubvar.HelpBaseAddr);
		}
		buttonStyle.fontSize = 30;
		if (GUI.Button (new Rect (pubvar.deltaW + 519, 600, 200, 50), pubvar.StrTable [9], buttonStyle)) {
			Application.LoadLevel ("CopyrightScene");
		}
		if (GUI.Button (new Rect (pubvar.deltaW + 734, 600, 200, 50), pubvar.StrTable [10], buttonStyle)) {
			Application.OpenURL (pubvar.serverBaseAddr);
		}


		// Substring(8, 4) needs VerStr to be at least 12 characters long, or it throws.
		string foot = "Copyright © 2013~" + pubvar.VerStr.Substring (8, 4) + " All rights reserved." + "\n" +
		              pubvar.myCmpNm + "(Sample Education Services) Inc." + "\n" +
		              pubvar.VerStr;
		labelStyle.normal.textColor = pubvar.mycolor7;
		labelStyle.fontSize = 20;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		GUI.Label (new Rect (0, 680, pubvar.myScreenW, 90), foot, labelStyle);

	}

	/// <summary>
	/// Returns true when login may go ahead, either with all three extra fields blank (xmode 1) or
	/// with a valid 15-character code (xmode 2). Otherwise it writes a message to myMsg and returns
	/// false. The checks run in this order. StrTable[11] covers two cases: a code entered while the
	/// second email or atxt3 is blank or rejected by chkEmail, or a second email equal to the login
	/// email. StrTable[12] covers wrong field lengths. StrTable[14] covers an empty code when the
	/// other fields are filled.
	/// </summary>
	Boolean checkAuthCode () {
		if (pubvar.atxt1==String.Empty && pubvar.atxt2==String.Empty && pubvar.atxt3==String.Empty) {
			pubvar.xmode = 1;
			return true;
		} else {
			if ((pubvar.atxt1!=String.Empty && (pubvar.atxt2==String.Empty || 
				pubvar.atxt3==String.Empty || xxx.chkEmail(pubvar.atxt2))) ||
				String.Equals(pubvar.atxt2,pubvar.stringOfEmail)) {
				pubvar.myMsg = pubvar.StrTable [11];
				return false;
			} else {
				if ((pubvar.atxt1.Length != 15 && pubvar.atxt1.Length != 0) ||
					(pubvar.atxt3.Length != 5 && pubvar.atxt3.Length != 0)) {
					pubvar.myMsg = pubvar.StrTable [12];
					return false;
				} else {
					// The code is a checksum. Characters 0–3 and 7–10 form one number, characters
					// 12–14 and 5–6 form a second, and characters 11 then 4 form a two-digit check
					// that must equal their sum modulo 100. For example, 12345678 plus 54321 is
					// 12399999, so characters 11 and 4 must both be 9. Any non-digit in these
					// positions makes Int32.Parse throw FormatException.
					if (pubvar.atxt1.Length == 15) {
						int tmp1 = Int32.Parse (pubvar.atxt1.Substring (0, 4) + pubvar.atxt1.Substring (7, 4));
						int tmp2 = Int32.Parse (pubvar.atxt1.Substring (12, 3) + pubvar.atxt1.Substring (5, 2));
						int tmp3 = Int32.Parse (pubvar.atxt1.Substring (11, 1) + pubvar.atxt1.Substring (4, 1));
						int tmp4 = (tmp1 + tmp2) % 100;
						if (tmp4 != tmp3) {
							pubvar.myMsg = pubvar.StrTable [13];
							return false;
						} else {
							pubvar.xmode = 2;
							return true;
						}
					} else {
						pubvar.myMsg = pubvar.StrTable [14];
						return false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds an AudioSource, plays one clip from Resources/voices for its full length and then
	/// removes the component; a missing clip makes clip.length throw.
	/// </summary>
	System.Collections.IEnumerator PlaySingleSound(){
		AudioSource yaudio = (AudioSource)gameObject.AddComponent ("AudioSource");
		string soundFile = "How are you doing today";

		yaudio.clip = Resources.Load("voices/" + soundFile)as AudioClip;
		yaudio.Play();
		yield return new WaitForSeconds(yaudio.clip.length);
		Destroy(yaudio);
		yield break;
	}



}
