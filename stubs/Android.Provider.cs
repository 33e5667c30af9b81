// Stand-in for the Android host's device content (Android.Provider, Android.Graphics, Android.Manifest): the calendar
// provider behind CalendarContract and the shared documents, both filled by the host, and bitmaps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Database;
using Uri = Android.Net.Uri;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadCalendar = "android.permission.READ_CALENDAR";
		}
	}
}

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Jpeg, Png }

		internal byte[] m_Bytes;

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			// Writes the stored bytes unchanged and ignores format and quality, whereas Android
			// encodes the pixels in the given format; the result here is always true.
			stream.Write(m_Bytes, 0, m_Bytes.Length);
			return true;
		}
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public static class Images
		{
			public static class Media
			{
				public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Uri uri)
				{
					using( Stream s = cr.OpenInputStream(uri) )
					using( MemoryStream m = new MemoryStream() )
					{
						s.CopyTo(m);
						return new Android.Graphics.Bitmap { m_Bytes = m.ToArray() };
					}
				}
			}
		}
	}

	/// <summary>The shared documents (authority "device.documents"): a content uri for a file the host shares.</summary>
	public class DocumentsProvider : ContentProvider
	{
		public static readonly Dictionary<string, string> m_Files = new Dictionary<string, string>();

		public static Uri Add(string path)
		{
			string name = System.IO.Path.GetFileName(path);
			m_Files[name] = path;
			return Uri.Parse("content://device.documents/" + System.Uri.EscapeDataString(name));
		}

		public override bool OnCreate() { return true; }
		public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			MatrixCursor c = new MatrixCursor(new[] { "_display_name" });
			c.AddRow(new Java.Lang.Object[] { uri.LastPathSegment });
			return c;
		}
		public override Android.OS.ParcelFileDescriptor OpenFile(Uri uri, string mode)
		{
			return new Android.OS.ParcelFileDescriptor(m_Files.TryGetValue(uri.LastPathSegment, out string p) ? p : uri.LastPathSegment);
		}
	}

	/// <summary>The device's calendars, events and reminders, as the host adds them; reading needs READ_CALENDAR.</summary>
	public static class CalendarContract
	{
		public static readonly List<Dictionary<string, Java.Lang.Object>> m_Calendars = new List<Dictionary<string, Java.Lang.Object>>();
		public static readonly List<Dictionary<string, Java.Lang.Object>> m_Events = new List<Dictionary<string, Java.Lang.Object>>();
		public static readonly List<(long EventId, int Minutes)> m_Reminders = new List<(long, int)>();

		static ICursor Rows(IEnumerable<Dictionary<string, Java.Lang.Object>> rows, string[] projection)
		{
			if( !Android.App.Application.m_GrantedPermissions.Contains(Manifest.Permission.ReadCalendar) )
				throw new UnauthorizedAccessException("Permission Denial: " + Manifest.Permission.ReadCalendar);
			MatrixCursor c = new MatrixCursor(projection);
			foreach( var row in rows )
				c.AddRow(projection.Select(p => row.TryGetValue(p, out Java.Lang.Object v) ? v : null).ToArray());
			return c;
		}

		internal class Provider : ContentProvider
		{
			public override bool OnCreate() { return true; }
			/// <summary>
			/// The uri, selection, its arguments and sort order are ignored, so every calendar
			/// comes back in the order added, whereas Android's calendar provider filters and sorts
			/// by them.
			/// </summary>
			public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) { return Rows(m_Calendars, projection); }
		}

		public static class Calendars
		{
			public static readonly Uri ContentUri = Uri.Parse("content://com.android.calendar/calendars");
			public static class InterfaceConsts
			{
				public const string Id = "_id";
				public const string CalendarDisplayName = "calendar_displayName";
				public const string AccountName = "account_name";
			}
		}

		public static class Events
		{
			public static class InterfaceConsts
			{
				public const string Id = "_id";
				public const string CalendarId = "calendar_id";
				public const string Title = "title";
				public const string Description = "description";
				public const string EventLocation = "eventLocation";
				public const string Duration = "duration";
				public const string AllDay = "allDay";
			}
		}

		public static class Instances
		{
			public const string Begin = "begin";
			public const string End = "end";
			public const string EventId = "event_id";

			/// <summary>The event instances that overlap the range, in milliseconds since the epoch.</summary>
			public static ICursor Query(ContentResolver cr, string[] projection, long begin, long end)
			{
				return Rows(m_Events.Where(e => (long)e[Begin].m_Value <= end && (long)e[End].m_Value >= begin), projection);
			}
		}

		public static class Reminders
		{
			public static ICursor Query(ContentResolver cr, long eventId, string[] projection)
			{
				return Rows(m_Reminders.Where(r => r.EventId == eventId).Select(r => new Dictionary<string, Java.Lang.Object> { { "minutes", (long)r.Minutes } }), projection);
			}
		}
	}
}
