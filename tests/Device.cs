/*
 * Each Device gets its own temporary root holding a device and a server folder, so tests never
 * share files. Doc and Server write a file into one of these folders and return the same instance
 * for chaining; Termine and Rechte build the contents of such files. Run starts the assembly that
 * holds CDevice on both folders, feeds it the commands and returns its output. Several Runs on one
 * instance share whatever the earlier ones left in the folders.
 */
using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the device in its own process on fresh folders and gives what it printed.</summary>
public sealed class Device
{
	public readonly string m_DeviceDir, m_ServerDir;

	public Device()
	{
		string Root = Path.Combine(Path.GetTempPath(), "mfmobil-test-" + Guid.NewGuid().ToString("N"));
		m_DeviceDir = Path.Combine(Root, "device");
		m_ServerDir = Path.Combine(Root, "server");
		Directory.CreateDirectory(m_DeviceDir);
		Directory.CreateDirectory(m_ServerDir);
	}

	public Device Server(string Name, string Content)
	{
		File.WriteAllText(Path.Combine(m_ServerDir, Name), Content);
		return this;
	}

	public Device Doc(string Name, string Content)
	{
		File.WriteAllText(Path.Combine(m_DeviceDir, Name), Content);
		return this;
	}

	public string Read(string Dir, string Name) { return File.ReadAllText(Path.Combine(Dir, Name)); }

	/// <summary>Appointments as the Termine document holds them: (GUID, minutes from now, lead, extra elements).</summary>
	public static string Termine(params (string Guid, int InMinuten, int Vorlauf, string Mehr)[] Termine)
	{
		string Xml = "";
		foreach( var t in Termine )
		{
			// A negative InMinuten gives a time already past, and date and time are taken from the
			// same value, so an item 10 minutes ahead just before midnight gets the next day's
			// date.
			DateTime d = DateTime.Now.AddMinutes(t.InMinuten);
			Xml += $"<Item><GUID>{t.Guid}</GUID><Datum>{d:dd.MM.yyyy}</Datum><Zeit>{d:HH:mm}</Zeit><Anlass>Termin {t.Guid}</Anlass><ErinnerungMinuten>{t.Vorlauf}</ErinnerungMinuten>{t.Mehr}</Item>";
		}
		return "<Dokument><Termine>" + Xml + "</Termine></Dokument>";
	}

	public Device Rechte(params string[] Module) { return Server("Zugangsrechte.txt", string.Join("\n", Module)); }

	public string Run(params string[] Commands)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", $"\"{typeof(CDevice).Assembly.Location}\" \"{m_DeviceDir}\" \"{m_ServerDir}\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		using( Process p = Process.Start(psi) )
		{
			p.StandardInput.Write(string.Join("\n", Commands) + "\n");
			p.StandardInput.Close();
			// Output is read to its end before waiting, so a child that writes more than the pipe
			// holds cannot leave both processes blocked.
			string Out = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return Out;
		}
	}
}
