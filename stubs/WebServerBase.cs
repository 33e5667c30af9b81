// Small working replacement for the maker's library WebServerBase: the server is a folder that the setting
// MFMOBIL_SERVER_DIR names; it holds the module files and the user's access rights.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MFXGlobal.Base;

namespace WebServerBase
{
	public static class CWebServer
	{
		public const string SETTING = "MFMOBIL_SERVER_DIR";

		static string GetPfad(string Dateiname)
		{
			string Ordner = Environment.GetEnvironmentVariable(SETTING);
			if( string.IsNullOrEmpty(Ordner) )
				throw new IOException("Kein Server eingestellt (" + SETTING + ")");
			return Path.Combine(Ordner, Dateiname);
		}

		/// <summary>The file's text; an IOException when the server doesn't have it.</summary>
		public static string LeseDatei(string Dateiname)
		{
			string Pfad = GetPfad(Dateiname);
			if( !File.Exists(Pfad) )
				throw new FileNotFoundException("Datei " + Dateiname + " nicht auf dem Server");
			return File.ReadAllText(Pfad);
		}

		public static void SchreibeDatei(string Dateiname, string Inhalt)
		{
			File.WriteAllText(GetPfad(Dateiname), Inhalt);
		}
	}
}

namespace WebServerBase.Zugriffsrechte
{
	public class CZugangsInformation
	{
		public bool m_MainZugang;
	}

	/// <summary>The user's rights: the server's Zugangsrechte.txt names one module a line; without it there is no access.</summary>
	public class CZugangsrecht
	{
		public const string DATEINAME = "Zugangsrechte.txt";

		public CZugangsInformation ZugangsInformation_Termine = new CZugangsInformation();
		public CZugangsInformation ZugangsInformation_InterneMail = new CZugangsInformation();
		public CZugangsInformation ZugangsInformation_Anrufmonitor = new CZugangsInformation();
		public CZugangsInformation ZugangsInformation_BstPlaner = new CZugangsInformation();

		public static CZugangsrecht Current
		{
			get
			{
				CZugangsrecht Recht = new CZugangsrecht();
				HashSet<string> Module;
				try
				{
					Module = new HashSet<string>(CWebServer.LeseDatei(DATEINAME).Split('\n').Select(l => l.Trim()));
				}
				catch( IOException )
				{
					return Recht;
				}
				Recht.ZugangsInformation_Termine.m_MainZugang = Module.Contains("Termine");
				Recht.ZugangsInformation_InterneMail.m_MainZugang = Module.Contains("InterneMail");
				Recht.ZugangsInformation_Anrufmonitor.m_MainZugang = Module.Contains("Anrufmonitor");
				Recht.ZugangsInformation_BstPlaner.m_MainZugang = Module.Contains("BstPlaner");
				return Recht;
			}
		}
	}
}

namespace WebServerBase.Datenaktualisierung
{
	public abstract class CDatenaktualisierungBase : IDatenaktualisierungBase
	{
		public abstract string GetTitel();
		public abstract Task Aktualisiere();
	}
}

namespace WebServerBase.Assistenten
{
	using WebServerBase.Datenaktualisierung;

	/// <summary>A step that runs data updates one after another and keeps what each gave.</summary>
	public class CAssistentSchritt_DatenaktualisierungBase
	{
		public readonly List<string> m_Meldungen = new List<string>();

		public async Task<bool> FuehreAus(List<CDatenaktualisierungBase> Aktualisierungen)
		{
			bool OK = true;
			foreach( CDatenaktualisierungBase A in Aktualisierungen )
			{
				try
				{
					await A.Aktualisiere();
					m_Meldungen.Add(A.GetTitel() + " aktualisiert");
				}
				catch( Exception Ex )
				{
					m_Meldungen.Add(A.GetTitel() + ": " + Ex.Message);
					OK = false;
				}
			}
			return OK;
		}
	}
}
