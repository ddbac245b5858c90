/*
 * Holds the login program's shared state in static fields: server addresses, the 1024 by 768
 * design size with the scale taken from the real screen, colours, the entered e-mail and password,
 * login results, and a numbered message table that the static constructor fills. The instance
 * methods work only from their arguments and Screen. AdjScale writes its results back into the
 * static scale fields, so any pubvar instance will do.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class pubvar {

	public static string VerStr = "Ver1.00 2026.12.13";
	public static string myTitle = "Online Test";
	public static string myCmpNm = "Sample ";
	public static string serverBaseAddr = "http://localhost:8000/";
	/// <summary>
	/// These addresses are built from serverBaseAddr once, when the class is initialised. Changing
	/// serverBaseAddr later does not move them, so each one must be reassigned on its own.
	/// </summary>
	public static string LoginURL = serverBaseAddr + "login.php";
	public static string LoginURL2 = serverBaseAddr + "servertime.php";
	public static string getCertURL = serverBaseAddr + "getcert.php";
	public static string HelpBaseAddr = serverBaseAddr + "help/";

	public static int baseW = 1024;
	public static int baseH = 768;
	public static int myScreenW;
	public static Vector2 scale;
	public static Vector2 pivotPoint;
	public static float deltaW;

	/// <summary>
	/// Color32 bytes become Color's 0 to 1 channels by dividing by 255, so 0x80 is about 0.502.
	/// </summary>
	public static Color myBlue = new Color32 (0x1e, 0x50, 0xa0, 0xff);
	public static Color mycolor6 = new Color32 (0x40, 0x40, 0x40, 0xff);
	public static Color mycolor7 = new Color32 (0x80, 0x80, 0x80, 0xff);
	public static Texture2D aa1, aa2, aa3, aa4, aa5, aa6;

	public static int myint;
	public static int myinttmp;
	public static int xmode;
	public static int LoginSuccessFlag;
	public static string myMsg = "";
	public static string stringOfEmail = "";
	public static string stringOfPwd = "";
	public static string atxt1 = "";
	public static string atxt2 = "";
	public static string atxt3 = "";

	public static string[] authCode = { "A", "B", "C", "D" };
	public static int authBit = 12;
	public static string PKAuth;
	public static int checksum;
	public static int numOnLine;
	public static int xusedQty;
	public static int yusedQtyFlag;
	public static bool anaFlag;
	public static bool upLoadFlag;
	public static string myServerDate = "";
	public static string myServerTime = "";
	public static string myPermit_ID = "";
	public static string myUserName = "";
	public static string myEngLastNm = "";
	public static string myEngFirstNm = "";
	public static string myNmFmt = "";

	/// <summary>
	/// Slots 0 to 172 exist, but only the indexes set below hold text; every other slot stays null.
	/// </summary>
	public static string[] StrTable = new string[173];

	static pubvar () {
		StrTable [3] = "Cert. code";
		StrTable [4] = "Invigilator";
		StrTable [5] = "Exam code";
		StrTable [6] = "Please enter a valid e-mail and password.";
		StrTable [7] = "Connecting to the server...";
		StrTable [8] = "Login";
		StrTable [9] = "Copyright";
		StrTable [10] = "Web site";
		StrTable [11] = "Enter the cert. code, the invigilator's e-mail and the exam code; the invigilator must not be you.";
		StrTable [12] = "The cert. code has 15 digits, the exam code 5.";
		StrTable [13] = "This cert. code is not valid.";
		StrTable [14] = "Please enter the cert. code.";
		StrTable [15] = "Login failed.";
		StrTable [16] = "No account for this e-mail.";
		StrTable [18] = "Password accepted.";
		StrTable [19] = "This cert. code is valid only from ";
		StrTable [20] = "This cert. code is valid only between ";
		StrTable [21] = "This cert. code has been used ";
		StrTable [22] = " times already.";
		StrTable [23] = "The account is valid.";
		StrTable [24] = "Authorized.";
		StrTable [25] = "Welcome, ";
		StrTable [26] = "Too many users are online; please try later.";
		StrTable [27] = "This account has no authorization.";
		StrTable [28] = "This account is not authorized for this program on this platform.";
		StrTable [29] = "This account has expired.";
		StrTable [30] = "Wrong password.";
		StrTable [57] = " Login";
		StrTable [71] = "Cannot reach the server.";
		StrTable [154] = "The account's authorization code is not valid.";
		StrTable [171] = "Help";
		StrTable [172] = "No account for the invigilator's e-mail.";
	}

	/// <summary>
	/// Takes the smaller of the width and height ratios so the whole 1024 by 768 layout fits. It
	/// then halves the spare width, in design units, to get a centring margin. On a 1280 by 768
	/// screen, s is min(1.25, 1) = 1 and deltaW is (1280 − 1024) / 2 = 128. When width is the
	/// tighter ratio, deltaW is 0.
	/// </summary>
	public void AdjScale () {
		float s = Math.Min ((float)Screen.width / baseW, (float)Screen.height / baseH);
		scale = new Vector2 (s, s);
		pivotPoint = new Vector2 (0, 0);
		deltaW = (Screen.width / s - baseW) / 2;
	}

	/// <summary>
	/// Puts one colour into each of the width × height pixels; Apply commits them before the
	/// texture is returned.
	/// </summary>
	public Texture2D MakeTex (int width, int height, Color col) {
		Color[] pix = new Color[width * height];
		for (int i = 0; i < pix.Length; i++) {
			pix [i] = col;
		}
		Texture2D result = new Texture2D (width, height);
		result.SetPixels (pix);
		result.Apply ();
		return result;
	}

	public Boolean chkEmail (string email) {
		return !Regex.IsMatch (email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}
}
