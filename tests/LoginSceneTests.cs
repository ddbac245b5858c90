/*
 * Runs the login scene headlessly. Each test feeds the stub player newline-separated commands as
 * console input, captures the console output as the printed screens and looks for expected lines.
 * Network tests start the LoginServer assembly once on a free loopback port and repoint pubvar's
 * URLs at it. Because pubvar and the player are static and shared between runs, tests run one at a
 * time and some reset pubvar fields first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class LoginSceneTests {

	static GameObject scene;
	static int serverPort;

	/// <summary>
	/// Console is redirected process-wide, so anything the server thread prints during the run also
	/// lands in the returned text; the player stops when the commands run out.
	/// </summary>
	static string Run (string commands) {
		StringWriter screen = new StringWriter ();
		Console.SetIn (new StringReader (commands));
		Console.SetOut (screen);
		scene = Program.LoginScene ();
		Player.Run (scene);
		return screen.ToString ();
	}

	/// <summary>
	/// Field numbers follow the order in which the stub GUI meets text fields. myMsg is static and
	/// would otherwise keep the previous run's value.
	/// </summary>
	static string Login (string email, string password, string certCode, string invigilator, string examCode) {
		pubvar.myMsg = "";
		return Run ("type 0 " + email + "\ntype 1 " + password + "\ntype 2 " + certCode + "\ntype 3 " + invigilator + "\ntype 4 " + examCode + "\nclick Login\n");
	}

	static string Message (int entry) {
		return "label: " + pubvar.StrTable [entry] + "\n";
	}

	static int FreePort () {
		TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		return port;
	}

	/// <summary>
	/// Each URL is set by hand because pubvar built them once from serverBaseAddr. HelpBaseAddr is
	/// left alone, and the help test depends on that.
	/// </summary>
	static void PointAt (int port) {
		string server = "http://127.0.0.1:" + port + "/";
		pubvar.LoginURL = server + "login.php";
		pubvar.LoginURL2 = server + "servertime.php";
		pubvar.getCertURL = server + "getcert.php";
	}

	static void StartServer () {
		if (serverPort == 0) {
			int port = FreePort ();
			string[] args = { "--urls", "http://127.0.0.1:" + port };
			new Thread (() => Assembly.Load ("LoginServer").EntryPoint.Invoke (null, new object[] { args })) { IsBackground = true }.Start ();
			SpinWait.SpinUntil (() => {
				try {
					new TcpClient ("127.0.0.1", port).Dispose ();
					return true;
				} catch (SocketException) {
					return false;
				}
			}, 10000);
			serverPort = port;
		}
		PointAt (serverPort);
	}

	[Fact]
	public void OpensWithTheSavedEmail () {
		Run ("type 0 saved@example.com\nclick Login\n");
		pubvar.stringOfEmail = "";
		// With no commands, the player only runs Awake, Start and one repaint. stringOfEmail was
		// cleared, so the e-mail shown must come from something the first run left outside that
		// field.
		string screen = Run ("");
		Assert.Contains ("label: Online Test Login\nfield 0: saved@example.com\nfield 1: \n", screen);
		Assert.Contains ("field 2: \nfield 3: \nfield 4: \nbutton: Login\nbutton: Help\nbutton: Copyright\nbutton: Web site\n", screen);
		Assert.Contains ("2013~2026", screen);
	}

	[Fact]
	public void LoginChecksTheInputAndTheExamBlock () {
		// In order, these expect entry 6 for an address without @ and for an empty password, and
		// entry 11 for a missing invigilator or one equal to the user. They expect 12 for a
		// 13-digit cert code, 13 for a 15-digit code the scene rejects, and 14 for an exam code
		// without a cert code.
		Assert.Contains (Message (6), Login ("someone", "secret", "", "", ""));
		Assert.Contains (Message (6), Login ("someone@example.com", "", "", "", ""));
		Assert.Contains (Message (11), Login ("someone@example.com", "secret", "201650112343567", "", "12345"));
		Assert.Contains (Message (11), Login ("someone@example.com", "secret", "201650112343567", "someone@example.com", "12345"));
		Assert.Contains (Message (12), Login ("someone@example.com", "secret", "2016501123435", "inv@example.com", "12345"));
		Assert.Contains (Message (13), Login ("someone@example.com", "secret", "201650112344567", "inv@example.com", "12345"));
		Assert.Contains (Message (14), Login ("someone@example.com", "secret", "", "inv@example.com", "12345"));
	}

	[Fact]
	public void ButtonsOpenTheHelpTheSiteAndTheCopyright () {
		string screen = Run ("click Help\nclick Web site\nclick Copyright\n");
		Assert.Contains ("OpenURL: http://localhost:8000/help/\n", screen);
		Assert.Contains ("OpenURL: http://localhost:8000/\n", screen);
		Assert.Contains ("LoadLevel: CopyrightScene\n", screen);
	}

	[Fact]
	public void QuittingIsRefused () {
		Assert.Contains ("Quit cancelled\n", Run ("quit\n"));
	}

	[Fact]
	public void F10PlaysTheGreetingOnceAndDropsTheSource () {
		Stopwatch watch = Stopwatch.StartNew ();
		string screen = Run ("key F10\n");
		// Splitting on the Play line gives two pieces only when that line appears exactly once.
		Assert.Equal (2, screen.Split ("Play: voices/How are you doing today\n").Length);
		Assert.True (watch.Elapsed.TotalSeconds >= 0.5);
		Assert.Null (scene.GetComponent<AudioSource> ());
	}

	[Fact]
	public void LoginIsRefusedByTheServer () {
		StartServer ();
		pubvar.myServerDate = "";
		Assert.Contains (Message (15), Login ("someone@example.com", "secret", "", "", ""));
		Assert.Equal (DateTime.Now.ToString ("yyyyMMdd"), pubvar.myServerDate);
	}

	[Fact]
	public void ExamLoginAsksAboutTheInvigilator () {
		StartServer ();
		string screen = Login ("someone@example.com", "secret", "201650112343567", "inv@example.com", "12345");
		Assert.Equal (2, pubvar.xmode);
		Assert.Contains ("login.php email=inv@example.com\n", screen);
		Assert.Contains (Message (15), screen);
	}

	[Fact]
	public void UnreachableServerIsReported () {
		PointAt (FreePort ());
		Assert.Contains (Message (71), Login ("someone@example.com", "secret", "", "", ""));
	}
}
