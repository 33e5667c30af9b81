/*
 * Looks up customer names by telephone number and serves them to other apps through an exported
 * Android content provider, readable only by apps holding a signature-level permission. Query
 * treats the selection string as the phone number, runs a lookup that can block, and returns a
 * one-row cursor holding the requested columns. Insert, Update and Delete change nothing, and
 * OnCreate always reports success.
 */
using System;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;


using MFMobil.Anrufmonitor.Base;
using MFMobil.Kunden.Base;
using PlattformSpecific.Android;

[assembly: Permission(Name = "de.belnera.MFMobil.permission.KUNDENSUCHE", ProtectionLevel = Android.Content.PM.Protection.Signature)]

namespace MFMobil.Droid.Kundensuche {
	[Android.Content.ContentProvider(new string[] { "de.belnera.MFMobil.Kundensuche" }, Exported = true, ReadPermission = "de.belnera.MFMobil.permission.KUNDENSUCHE")]
	public class KundensucheContentProvider : ContentProvider {
		// Default projection, used when the caller passes null: the error text followed by the
		// customer names.
		private static string[] COLUMNS = new string[] { "_error", "_kndnamen" };
		public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) {
			return 0;
		}
		public override string GetType(Android.Net.Uri uri) {
			return "text/xml";
		}
		public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues  values) {
			return null;
		}
		public override bool OnCreate() {
			return true;
		}
		public override int Update(Android.Net.Uri uri, ContentValues  values, string selection, string[] selectionArgs) {
			return 0;
		}
		public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) {
			// The selection is the phone number itself, not a filter clause. selectionArgs and
			// sortOrder are ignored.
			string TelefonNr = selection;
			if (projection == null) {
				projection = COLUMNS;
			}
			// The platform is set to Android before the lookup code is called.
			Component.SetRuntimePlatformAndroid();
			CKundenZuTelefonnummerData Kundendaten = GetKundenVonTelefonnummer.GetData_CanBlock(TelefonNr);
			string strError = Kundendaten.Fehlermeldung;
			string strNamen = Kundendaten.GetKundennamen();
			string[] columns = new string[projection.Length];
			Java.Lang.Object[] values = new Java.Lang.Object[projection.Length];
			int i = 0;
			// Only the two known column names are copied, in the caller's order. For example, the
			// projection { "_kndnamen", "_error" } yields names first, then the error.
			foreach (string col in projection) {
				if ("_kndnamen".Equals(col)) {
					columns[i] = "_kndnamen";
					values[i++] = strNamen;
				}
				else if ("_error".Equals(col)) {
					columns[i] = "_error";
					values[i++] = strError;
				}
			}
			// The cursor always has exactly one row, however many customers match.
			MatrixCursor cursor = new MatrixCursor(columns, 1);
			cursor.AddRow(values);
			return cursor;
		}

	}
}
