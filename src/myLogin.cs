/*
 * Runs the server side of a login as a coroutine started by the login screen. It posts the email
 * to two URLs, one for the account record and one for the server time. In xmode 2 it first checks
 * the second email and fetches a certificate record for atxt1. An empty response or one starting
 * with '-' means failure; otherwise the payload is trimmed, split and unwrapped field by field.
 * The account fields then pass through ordered gates: password, auth string length, certificate
 * window, deadline, chkAuthCode and chkNumOnLine. All results go to static pubvar fields, and a
 * successful login loads the next scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class myLogin  {

	public string inputUserName;

	private string DBreturnStr = String.Empty;
	private string DBreturnStr2 = String.Empty;
	private string DBreturnGetCertStr = String.Empty;
	private string DBreturnInvigilator = String.Empty;
	private string deadlinedate = String.Empty;
	private string deadlinetime = String.Empty;

	/// <summary>
	/// Certificate values that are filled only in xmode 2 and read later in the same LoginToDB
	/// call.
	/// </summary>
	private string xcertscodeid;
	private string xdateStart;
	private string xdateEnd;
	private string xtimeStart;
	private string xtimeEnd;
	private string xauthCode;
	private Int32 xmaxQty;
	private string myHaveReadIt;

	public string[] rntstr;
	public string[] rntCert;

	void Start () {
	}

	void Update () {
	}


	public IEnumerator LoginToDB (string username) {
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		// Both requests start sending when they are constructed, so they run while the xmode 2
		// requests are awaited; their results are only awaited further down.
		WWW www = new WWW(pubvar.LoginURL,form);
		WWW www2 = new WWW(pubvar.LoginURL2,form);		//get server time

		if (pubvar.xmode == 2) {	//check invigilator
			WWWForm form3 = new WWWForm();
			form3.AddField("email",pubvar.atxt2);
			WWW www3 = new WWW(pubvar.LoginURL,form3);	//chk invi. email
			yield return www3;
			DBreturnInvigilator = www3.text;
			// An empty body or one starting with '-' is a failure; a '5' in the second character
			// selects a different message.
			if (DBreturnInvigilator.Length == 0 || DBreturnInvigilator[0]=='-') {
				if (DBreturnInvigilator.Length > 1 && DBreturnInvigilator[1]=='5') {
					pubvar.myMsg = pubvar.StrTable[172];
				} else {
					pubvar.myMsg = pubvar.StrTable[15];
				}
				yield break;
			}

			WWWForm form2 = new WWWForm();
			form2.AddField("xcert",pubvar.atxt1);
			WWW www2a = new WWW(pubvar.getCertURL,form2);
			yield return www2a;
			DBreturnGetCertStr = www2a.text;
			if (DBreturnGetCertStr.Length == 0 || DBreturnGetCertStr[0]=='-') {
				pubvar.myMsg = pubvar.StrTable[15];
				yield break;
			} else {
				// Drops two characters at each end and splits on commas; a body shorter than four
				// characters makes Substring throw. The loop strips one wrapping character from
				// every field except the last two, so rntCert[6] and rntCert[7] are parsed as they
				// arrive.
				DBreturnGetCertStr = DBreturnGetCertStr.Substring(2,DBreturnGetCertStr.Length-4);
				rntCert = DBreturnGetCertStr.Split(",".ToCharArray());
				for (int i = 0 ; i < rntCert.Length-2 ; i++) {
					rntCert[i] = rntCert[i].Substring(1,rntCert[i].Length-2);
				}
				xcertscodeid = rntCert[0];
				// Joins characters 0–3, 5–6 and 8–9 of a date field into an eight-digit YYYYMMDD
				// string so it can be compared.
				xdateStart = rntCert[1].Substring (0, 4) + rntCert[1].Substring (5, 2) + rntCert[1].Substring(8,2);
				if (xdateStart.Length == 0 ) {
					pubvar.myMsg = pubvar.StrTable[13];
					yield break;
				}
				xdateEnd = rntCert[2].Substring (0, 4) + rntCert[2].Substring (5, 2) + rntCert[2].Substring(8,2);
				xtimeStart = rntCert[3];
				xtimeEnd = rntCert[4];
				xauthCode = rntCert[5];
				// Int32.Parse throws FormatException on a non-numeric quota field.
				xmaxQty = Int32.Parse(rntCert[6]);
				pubvar.xusedQty = Int32.Parse(rntCert[7]);
			}
		}


		yield return www;			//check pwd
		if (www.error != null) {
			pubvar.myMsg = pubvar.StrTable [71];
			yield break;
		}

		yield return www2;
		if (www2.error != null) {
			pubvar.myMsg = pubvar.StrTable [71];
			yield break;
		}
		DBreturnStr = www.text;
		DBreturnStr2 = www2.text;

		// Characters 0–7 of the time response hold the date and characters 9–14 the time; a time
		// part of 123045 gives myServerTime 12:30:45.
		pubvar.myServerDate = DBreturnStr2.Substring (0, 8);
		pubvar.myServerTime = DBreturnStr2.Substring(9,2) + ":" + DBreturnStr2.Substring(11,2) + ":" + DBreturnStr2.Substring(13,2);

		if (DBreturnStr.Length == 0 || DBreturnStr[0]=='-') {
			if (DBreturnStr.Length > 1 && DBreturnStr [1] == '5') {
				pubvar.myMsg = pubvar.StrTable[16];
			} else {
				pubvar.myMsg = pubvar.StrTable[15];
			}
		} else {
			// Uses the same framing as the certificate: two characters trimmed at each end, fields
			// split on ';' and one wrapping character removed from each field. Indices up to 13
			// are read below, so fewer than 14 fields throws IndexOutOfRangeException.
			DBreturnStr = DBreturnStr.Substring(2,DBreturnStr.Length-4);
			rntstr = DBreturnStr.Split(";".ToCharArray());
			for (int i = 0 ; i < rntstr.Length ; i++) {
				rntstr[i] = rntstr[i].Substring(1,rntstr[i].Length-2);
			}
			// 0 permission
			// 1 password
			// 2 dateline
			// 3 onlineCount
			// 4 authorize code
			// 7 user ID
			// 9 user name
			// 10 user last name
			// 11 user first name
			// 12 user name Format

			pubvar.myPermit_ID = rntstr[7];
			pubvar.myUserName = rntstr[9];
			if (rntstr[10] == null) {rntstr[10] = String.Empty;}
			if (rntstr[11] == null) {rntstr[11] = String.Empty;}
			if (rntstr[12] == String.Empty || rntstr[12] == null) {rntstr[12] = "0";}
			if (rntstr[13] == String.Empty || rntstr[13] == null) {rntstr[13] = "0";}
			pubvar.myEngLastNm = rntstr[10];
			pubvar.myEngFirstNm = rntstr[11];
			pubvar.myNmFmt = rntstr[12];
			myHaveReadIt = rntstr[13];
			// Replaces the auth string with 30 '0' characters, so the positional reads below see
			// only '0'.
			if (pubvar.atxt1 != String.Empty && pubvar.xmode == 0) {
				rntstr[ 4] = "000000000000000000000000000000";
			}
			// Compares the stored password with the typed one by plain string equality.
			if (rntstr[1] == pubvar.stringOfPwd) {
				pubvar.myMsg = pubvar.StrTable[18];
				// The positional reads below reach index 29, so the auth string must be exactly 30
				// characters.
				if (rntstr[4].Length != 30) {
					pubvar.myMsg = pubvar.StrTable[154];
					yield break;
				}
				// Equal-length digit strings compare in numeric order, so the server date must
				// fall between the certificate's start and end dates, both ends included, and the
				// same test applies to the time bounds. Each rejection clears atxt1 and drops to
				// xmode 1 before stopping.
				if (pubvar.xmode == 2) {
					//check date and time and override with authcode
					if (string.Compare(pubvar.myServerDate,xdateStart)<0 || string.Compare(xdateEnd,pubvar.myServerDate)<0) {
						pubvar.myMsg = pubvar.StrTable [19] + xdateStart + "~" + xdateEnd + ".";
						xauthCode = "000000000000000000000000000000";
						pubvar.atxt1 = String.Empty;
						pubvar.xmode = 1;
						yield break;
					} 
					if (string.Compare(pubvar.myServerTime,xtimeStart)<0 || string.Compare(xtimeEnd,pubvar.myServerTime)<0) {
						pubvar.myMsg = pubvar.StrTable [20] + xtimeStart + "~" + xtimeEnd + ".";
						xauthCode = "000000000000000000000000000000";
						pubvar.atxt1 = String.Empty;
						pubvar.xmode = 1;
						yield break;
					} 
					// Rejects once the used count reaches the maximum; for example, a maximum of
					// 10 with 10 used fails.
					if (xmaxQty <= pubvar.xusedQty) {
						pubvar.myMsg = pubvar.StrTable [21] + xmaxQty + pubvar.StrTable [22];
						xauthCode = "000000000000000000000000000000";
						pubvar.atxt1 = String.Empty;
						pubvar.xmode = 1;
						yield break;
					}
					// The certificate's auth string replaces the account's, and the used count is
					// raised in pubvar only.
					rntstr[4] = xauthCode;
					pubvar.xusedQty++;
				}

				// Account field 2 becomes the YYYYMMDD deadline; xmode 2 uses the certificate's
				// end date instead.
				deadlinedate = rntstr[2].Substring (0, 4) + rntstr[2].Substring (5, 2) + rntstr[2].Substring(8,2);
				deadlinetime = DBreturnStr2.Substring(9,6);
				if (pubvar.xmode == 2) {
					deadlinedate = xdateEnd;
				} 

				// Login continues only while the server date is on or before the deadline.
				if (string.Compare(DBreturnStr2.Substring(0, 8),deadlinedate)<=0) {
					if (pubvar.xmode != 1) {
						pubvar.myMsg = pubvar.StrTable [23];
					}
					// tmp1 takes the characters at authBit-3 and authBit-1, so authBit must lie
					// between 3 and 30. The other single positions are 27 for the user-limit code,
					// 2 for the feature code, 29 for PKAuth, 0 for the platform code and 1 for the
					// code passed as tmpTcScTstLrn.
					string tmp1 = rntstr[4].Substring(pubvar.authBit-3,1) + rntstr[4].Substring(pubvar.authBit-1,1);
					string tmp2 = rntstr[4].Substring(27,1);
					string tmp3 = rntstr[4].Substring(2,1);
					pubvar.PKAuth = rntstr[4].Substring(29,1);
					string tmpOS = rntstr[4].Substring(0,1);
					string tmpTcScTstLrn = rntstr[4].Substring(1,1);
					// Field 5 must be numeric, or Int32.Parse throws.
					pubvar.checksum = Int32.Parse( rntstr[5]);
	
					if (chkAuthCode(tmp1,tmpTcScTstLrn,tmpOS)) {
						pubvar.myMsg = pubvar.StrTable[24];

						// An online count that cannot be parsed falls back to 9.
						if (!Int32.TryParse(rntstr[3],out pubvar.numOnLine)) {
							pubvar.numOnLine = 9;
						}

						if (chkNumOnLine(tmp2)) {
							pubvar.numOnLine++;
							pubvar.myMsg = pubvar.StrTable[25] + pubvar.myUserName;
							pubvar.LoginSuccessFlag = 1;
							// The feature code works as two bits: 1 sets anaFlag, 2 sets
							// upLoadFlag, 3 sets both and any other value sets neither. xmode 2
							// then forces upload on.
							switch (tmp3){
							case "0":
								pubvar.anaFlag = false;
								pubvar.upLoadFlag = false;
								break;
							case "1":
								pubvar.anaFlag = true;
								pubvar.upLoadFlag = false;
								break;
							case "2":
								pubvar.anaFlag = false;
								pubvar.upLoadFlag = true;
								break;
							case "3":
								pubvar.anaFlag = true;
								pubvar.upLoadFlag = true;
								break;
							default:
								pubvar.anaFlag = false;
								pubvar.upLoadFlag = false;
								break;
							}
							if (pubvar.xmode == 2) {
								pubvar.upLoadFlag = true;
							}

							pubvar.yusedQtyFlag = 0;	//use new usedQty
							// Field 13 defaults to "0" when it is empty, so an account without it
							// goes to UserAgreeScene first, ahead of the choice based on xmode.
							if (myHaveReadIt == "0") {
								Application.LoadLevel ("UserAgreeScene");
							} else if (pubvar.xmode == 2) {
								Application.LoadLevel ("ConfirmScene");
							} else {
								Application.LoadLevel ("selecttestScene");
							}
						} else {
							pubvar.myMsg = pubvar.StrTable[26];
						}
						
					} else if (tmp1 == "0") {
						pubvar.myMsg = pubvar.StrTable[27];
					} else {
						pubvar.myMsg = pubvar.StrTable[28];
					}
				} else {
					pubvar.myMsg = pubvar.StrTable[29];
				}
			} else {
				pubvar.myMsg = pubvar.StrTable[30];
			}
		}
	}

	/// <summary>
	/// Returns true only when tmp1 contains one of authCode[0] to authCode[3] and tmpOS fits the
	/// running platform: "0" is Windows player, editor or web player, "1" is Android, "2" is macOS,
	/// "3" is iPhone and "z" is any platform. The second code then decides: "2" forces false, while
	/// "0", "1", "z" and any unlisted value keep the result true.
	/// </summary>
	static Boolean chkAuthCode (string tmp1,string tmpTcScTstLrn,string tmpOS){
		Boolean tmp2 = false;

		if (tmp1.Contains (pubvar.authCode [0]) ||
		    tmp1.Contains (pubvar.authCode [1]) ||
		    tmp1.Contains (pubvar.authCode [2]) ||
		    tmp1.Contains (pubvar.authCode [3])) {
			switch (tmpOS) {
			case "0":
				if (Application.platform == RuntimePlatform.WindowsPlayer ||
				    Application.platform == RuntimePlatform.WindowsEditor ||
				    Application.platform == RuntimePlatform.WindowsWebPlayer) {

					tmp2 = true;
				}
				break;
			case "1":
				if (Application.platform == RuntimePlatform.Android) {
					tmp2 = true;
				}
				break;
			case "2":
				if (Application.platform == RuntimePlatform.OSXPlayer ||
				    Application.platform == RuntimePlatform.OSXEditor ||
				    Application.platform == RuntimePlatform.OSXDashboardPlayer) {
					tmp2 = true;
				}
				break;
			case "3":
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					tmp2 = true;
				}
				break;
			case "z":
				tmp2 = true;
				break;
			default:
				break;
			}
			if (tmp2) {
				switch (tmpTcScTstLrn) {
				case "0":
					tmp2 = true;
					break;
				case "1":
					tmp2 = true;
					break;
				case "2":
					tmp2 = false;
					break;
				case "z":
					tmp2 = true;
					break;
				default:
					break;
				}
			}
		} else {
			tmp2 = false;
		}
		return tmp2;
	}

	/// <summary>
	/// Limits concurrent users with a one-character code. "0" allows fewer than 5 online, and "1"
	/// to "9" allow fewer than 50 times the digit. "a" to "y" continue in steps of 50, from 500 up
	/// to 1700, "z" has no limit and any other code fails. For example, "3" passes at 149 online
	/// and fails at 150.
	/// </summary>
	static Boolean chkNumOnLine (string tmp2) {
		Boolean tmp3 = false;
		switch (tmp2) {
		case "0" :
			if (pubvar.numOnLine < 5) {
				tmp3 = true;
			}
			break;
		case "1" :
			if (pubvar.numOnLine < 50) {
				tmp3 = true;
			}
			break;
		case "2" :
			if (pubvar.numOnLine < 100) {
				tmp3 = true;
			}
			break;
		case "3" :
			if (pubvar.numOnLine < 150) {
				tmp3 = true;
			}
			break;
		case "4" :
			if (pubvar.numOnLine < 200) {
				tmp3 = true;
			}
			break;
		case "5" :
			if (pubvar.numOnLine < 250) {
				tmp3 = true;
			}
			break;
		case "6" :
			if (pubvar.numOnLine < 300) {
				tmp3 = true;
			}
			break;
		case "7" :
			if (pubvar.numOnLine < 350) {
				tmp3 = true;
			}
			break;
		case "8" :
			if (pubvar.numOnLine < 400) {
				tmp3 = true;
			}
			break;
		case "9" :
			if (pubvar.numOnLine < 450) {
				tmp3 = true;
			}
			break;
		case "a" :
			if (pubvar.numOnLine < 500) {
				tmp3 = true;
			}
			break;
		case "b" :
			if (pubvar.numOnLine < 550) {
				tmp3 = true;
			}
			break;
		case "c" :
			if (pubvar.numOnLine < 600) {
				tmp3 = true;
			}
			break;
		case "d" :
			if (pubvar.numOnLine < 650) {
				tmp3 = true;
			}
			break;
		case "e" :
			if (pubvar.numOnLine < 700) {
				tmp3 = true;
			}
			break;
		case "f" :
			if (pubvar.numOnLine < 750) {
				tmp3 = true;
			}
			break;
		case "g" :
			if (pubvar.numOnLine < 800) {
				tmp3 = true;
			}
			break;
		case "h" :
			if (pubvar.numOnLine < 850) {
				tmp3 = true;
			}
			break;
		case "i" :
			if (pubvar.numOnLine < 900) {
				tmp3 = true;
			}
			break;
		case "j" :
			if (pubvar.numOnLine < 950) {
				tmp3 = true;
			}
			break;
		case "k" :
			if (pubvar.numOnLine < 1000) {
				tmp3 = true;
			}
			break;
		case "l" :
			if (pubvar.numOnLine < 1050) {
				tmp3 = true;
			}
			break;
		case "m" :
			if (pubvar.numOnLine < 1100) {
				tmp3 = true;
			}
			break;
		case "n" :
			if (pubvar.numOnLine < 1150) {
				tmp3 = true;
			}
			break;
		case "o" :
			if (pubvar.numOnLine < 1200) {
				tmp3 = true;
			}
			break;
		case "p" :
			if (pubvar.numOnLine < 1250) {
				tmp3 = true;
			}
			break;
		case "q" :
			if (pubvar.numOnLine < 1300) {
				tmp3 = true;
			}
			break;
		case "r" :
			if (pubvar.numOnLine < 1350) {
				tmp3 = true;
			}
			break;
		case "s" :
			if (pubvar.numOnLine < 1400) {
				tmp3 = true;
			}
			break;
		case "t" :
			if (pubvar.numOnLine < 1450) {
				tmp3 = true;
			}
			break;
		case "u" :
			if (pubvar.numOnLine < 1500) {
				tmp3 = true;
			}
			break;
		case "v" :
			if (pubvar.numOnLine < 1550) {
				tmp3 = true;
			}
			break;
		case "w" :
			if (pubvar.numOnLine < 1600) {
				tmp3 = true;
			}
			break;
		case "x" :
			if (pubvar.numOnLine < 1650) {
				tmp3 = true;
			}
			break;
		case "y" :
			if (pubvar.numOnLine < 1700) {
				tmp3 = true;
			}
			break;
		case "z" :
			tmp3 = true;
			break;
		default :
			break;
		}
		return tmp3;
	}


}
