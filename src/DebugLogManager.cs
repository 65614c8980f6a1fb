/*
 * Captures every Unity log message into an in-memory text and, when a file could be opened, into a
 * timestamped text file. Each line is tagged with a frame count and an elapsed time that Process
 * advances. Init must run before any capture happens, and Process must run once per frame for the
 * counters to move. OnQuit closes the file and stops listening. The SendMail methods mail the
 * whole captured text under a header that names the running mode and, in player mode, the
 * connected user.
 */
using UnityEngine;
using System;
using System.IO;


public class DebugLogManager
{
	/// <summary>
	/// Null when Init has not run or the file could not be created; HandleLog then keeps only the
	/// in-memory copy.
	/// </summary>
	static StreamWriter sw;
	/// <summary>
	/// Only ever appended to, so it grows for the whole session and becomes the body of every mail.
	/// </summary>
	static string logs = string.Empty;

	static float elapsedTime = 0;
	static int frameCount = 0;


	//----------------------------------------
	public static void Init ()
	{
		// Subscribing before the file is created means the messages Init itself logs, including a
		// directory error, still reach the in-memory text.
		Application.logMessageReceived += HandleLog;

		sw = null;

		try
		{
			// The Windows editor and player write under DataPath/Logs, creating it if missing;
			// other platforms write straight into persistentDataPath.
			if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				if (!Directory.Exists(MimeVex.Settings.DataPath + "/Logs"))
				{
					try
					{
						Directory.CreateDirectory(MimeVex.Settings.DataPath + "/Logs");
					}
					catch (Exception ex3)
					{
						Debug.LogError("Create Directory " + MimeVex.Settings.DataPath + "/Logs error\n" + ex3);
					}
				}
				
				String now = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
				// The name joins LogCustom, the app name with spaces removed and the start time to
				// the second, so sessions started in different seconds get separate files.
				sw = File.CreateText(MimeVex.Settings.DataPath + "/Logs/LogCustom" + MimeVex.MainLogicBase.GetAppName().Replace(" ", string.Empty) + "_"+ now +".txt");
				Debug.Log("LogCustom create on " + Application.persistentDataPath + "/..");
			}
			else
			{
				String now = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
				sw = File.CreateText(Application.persistentDataPath + "/LogCustom" + MimeVex.MainLogicBase.GetAppName().Replace(" ", string.Empty) + "_"+ now +".txt");
				Debug.Log("LogCustom create on " + Application.persistentDataPath);
			}

			// Each line is flushed at once, so the file stays complete even if the process ends
			// without OnQuit.
			sw.AutoFlush = true;
			Debug.Log("LogCustom create at " + DateTime.Now);
		}
		catch (Exception ex2)
		{
			Debug.LogError("LogCustom NOT created: " + ex2.Message);
		}
	}

	public static void OnQuit()
	{
		if(sw != null)
			sw.Close();

		Application.logMessageReceived -= HandleLog;
	}

	public static void Process ()
	{
		frameCount++;
		elapsedTime += Time.deltaTime;
	}
	
	private static void HandleLog (string logString, string stackTrace, LogType type)
	{
		// Example line: [Warning]  120 / 2.5    text, where 120 is the frame count and 2.5 the
		// seconds Process has summed.
		string i = "[" + type + "]  " + frameCount + " / " + elapsedTime + "    " + logString;

		DebugLogManager.logs = DebugLogManager.logs + i + "\n";
		
		if(sw == null)
			return;

		sw.WriteLine(i);

		// Only errors, exceptions and asserts get their stack trace, and only in the file; the
		// in-memory text never holds stack traces.
		if (LogType.Error == type || LogType.Exception == type || LogType.Assert == type)
		{
			sw.WriteLine("STACK -------------------------------------------------");
			sw.WriteLine(stackTrace);
			sw.WriteLine("-------------------------------------------------");
			sw.WriteLine(string.Empty);
		}
	}	
	
	//----------------------------------------
	public static void SendMail(string from, string to, string password)
	{
		// Sends synchronously on port 587 with SSL, so the call blocks until the server answers,
		// and a failed send throws to the caller.
		System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage(from, to);			

		System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient("smtp.gmail.com");
		smtpClient.Port = 587;
		smtpClient.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
		smtpClient.Credentials = (System.Net.ICredentialsByHost)new System.Net.NetworkCredential(to, password);
		smtpClient.EnableSsl = true;

		string subject = string.Empty;
		string body = string.Empty;
		// Player mode adds the connected user's username and name fields to the subject and body,
		// or Nobody when no user is connected.
		if (MimeVex.MainLogicBase.GetMode() == MimeVex.MainLogicBase.eMode.Player)
		{
			string str2 =(AldaRix.UsersManager.IsUserConnected()? (AldaRix.UsersManager.GetUserConnected().username + " - " + AldaRix.UsersManager.GetUserConnected().prenom + " " + AldaRix.UsersManager.GetUserConnected().nom) : "Nobody");
			subject = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "   FROM  " + str2;
			body = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "\n";
			body = body + "Connected by " + str2 + "\n";
		}
		else
		{
			subject = "Mimevex Editor Log at " + System.DateTime.Now.ToString();
			body = "Mimevex Editor Log at " + System.DateTime.Now.ToString() + "\n";
		}
		body = body + DebugLogManager.logs;

		mailMessage.Subject = subject;
		mailMessage.Body = body;
		
		smtpClient.Send (mailMessage);		
	}


	public static void SendMail2(string from, string to)
	{
		System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage(from, to);			

		// Builds the same message as SendMail but sends it on port 25 without SSL and with no
		// credentials set.
		System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient("smtp.free.fr");
		smtpClient.Port = 25;
		smtpClient.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
		smtpClient.UseDefaultCredentials = false;
		string subject = string.Empty;
		string body = string.Empty;
		if (MimeVex.MainLogicBase.GetMode() == MimeVex.MainLogicBase.eMode.Player)
		{
			string str2 =(AldaRix.UsersManager.IsUserConnected()? (AldaRix.UsersManager.GetUserConnected().username + " - " + AldaRix.UsersManager.GetUserConnected().prenom + " " + AldaRix.UsersManager.GetUserConnected().nom) : "Nobody");
			subject = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "   FROM  " + str2;
			body = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "\n";
			body = body + "Connected by " + str2 + "\n";
		}
		else
		{
			subject = "Mimevex Editor Log at " + System.DateTime.Now.ToString();
			body = "Mimevex Editor Log at " + System.DateTime.Now.ToString() + "\n";
		}
		body = body + DebugLogManager.logs;
		mailMessage.Subject = subject;
		mailMessage.Body = body;
		
		smtpClient.Send (mailMessage);		
	}
	
	public static void SendMail3(string from, string to, string password)
	{
		System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage(from, to);			

		// Builds the same message as SendMail and sends it on port 587 with SSL, using fixed
		// credentials instead of a password argument.
		System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient("smtp.free.fr");
		smtpClient.Port = 587;
		smtpClient.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
		smtpClient.Credentials = (System.Net.ICredentialsByHost)new System.Net.NetworkCredential("SMTP_USER_PLACEHOLDER", "SMTP_PASSWORD_PLACEHOLDER");
		smtpClient.EnableSsl = true;

		string subject = string.Empty;
		string body = string.Empty;
		if (MimeVex.MainLogicBase.GetMode() == MimeVex.MainLogicBase.eMode.Player)
		{
			string str2 =(AldaRix.UsersManager.IsUserConnected()? (AldaRix.UsersManager.GetUserConnected().username + " - " + AldaRix.UsersManager.GetUserConnected().prenom + " " + AldaRix.UsersManager.GetUserConnected().nom) : "Nobody");
			subject = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "   FROM  " + str2;
			body = "Mimevex Player Log at " + System.DateTime.Now.ToString() + "\n";
			body = body + "Connected by " + str2 + "\n";
		}
		else
		{
			subject = "Mimevex Editor Log at " + System.DateTime.Now.ToString();
			body = "Mimevex Editor Log at " + System.DateTime.Now.ToString() + "\n";
		}
		body = body + DebugLogManager.logs;

		mailMessage.Subject = subject;
		mailMessage.Body = body;
		
		smtpClient.Send (mailMessage);		
	}
}
