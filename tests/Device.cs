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
			string Out = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return Out;
		}
	}
}
