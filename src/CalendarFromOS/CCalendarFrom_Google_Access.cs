/*
 * Reads the device's calendars and event instances through the Android calendar content provider
 * and turns them into CGoogleCalendar and CGoogleCalendarItem objects for the shared calendar
 * page. The permission request is asynchronous. AskForCalendarPermission stores the page and
 * subscribes to MainActivity's result event. The handler reports the outcome to the page and then
 * unsubscribes. GetCalendarItems keeps only the CGoogleCalendar entries and queries every instance
 * in the date range. It keeps rows whose calendar id was chosen, converts their millisecond
 * timestamps and attaches each event's reminders. CGoogleCalendar persists its id, display name
 * and account name as XML elements.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;

using MFXGlobal.Base;
using MFXGlobal.XMLHelper;
using MFMobil.CalendarFromOS;


namespace MFMobil.Droid.CalendarFromOS
{
    class CCalendarFrom_Google_Access : ICalendarFromOSAccess
    {
        /// <summary>
        /// One permission array serves both the check in HasCalendarPermission and the request in
        /// AskForCalendarPermission, so the two always ask about the same permission.
        /// </summary>
        static string[] m_CalendarPermissions = { Android.Manifest.Permission.ReadCalendar};

        /// <summary>
        /// The result handler ignores callbacks with any other request code and stays subscribed
        /// until a result with this code arrives.
        /// </summary>
        const int RequestCode_RequestPermissions = 123;

        /// <summary>
        /// Holds the requesting page only between AskForCalendarPermission and the matching
        /// permission result; the handler sets it back to null.
        /// </summary>
        PageCalendarFromOS m_PageCalendarFromOS;

        /// <summary>
        /// Appends to Result without clearing it. Returns true with an empty Fehlermeldung, or
        /// false with the message when the query returns no cursor or anything throws.
        /// </summary>
        public bool GetCalendars(List<CBaseCalendar> Result, out string Fehlermeldung)
        {
            Android.Database.ICursor Cursor = null;
            try
            {
                string[] Projection ={ Android.Provider.CalendarContract.Calendars.InterfaceConsts.Id,
                                Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
                                Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName};

                // No selection, arguments or sort order, so every calendar visible to the resolver
                // is returned, with only the three projected columns.
                Cursor = PlattformSpecific.Android.CGlobalContextVerwaltung_Android.GetLastContext().ContentResolver.Query(Android.Provider.CalendarContract.Calendars.ContentUri, Projection, null, null, null);
                if (Cursor == null)
                {
                    Fehlermeldung = "ContentResolver: Keine Kalender gefunden";
                    return false;
                }

                int NumberOfItems = Cursor.Count;
                // The cursor starts before the first row, so each MoveToNext advances to row iPos;
                // Count bounds the loop.
                for (int iPos = 0; iPos < NumberOfItems; iPos++)
                {
                    Cursor.MoveToNext();
                    CGoogleCalendar Cal = new CGoogleCalendar();
                    // Column indices are looked up by name for every row rather than relying on
                    // projection order.
                    Cal.m_XmlCalendarID.Value = Cursor.GetInt(Cursor.GetColumnIndex(Android.Provider.CalendarContract.Calendars.InterfaceConsts.Id));
                    Cal.m_XmlCalendarDisplayName.Value = Cursor.GetString(Cursor.GetColumnIndex(Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName));
                    Cal.m_XmlAccountName.Value = Cursor.GetString(Cursor.GetColumnIndex(Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName));

                    Result.Add(Cal);
                }

                Fehlermeldung = "";
                return true;
            }
            catch (Exception Ex)
            {
                Fehlermeldung = Ex.Message;
            }
            finally
            {
                // Runs on every path, including the early return after a successful read and the
                // catch, so the cursor is released once.
                Cursor?.Close();
            }

            // Only reached after an exception, with Fehlermeldung already set in the catch.
            return false;
        }

        public string GetName()
        {
            return "Google Kalender";
        }

        public bool HasCalendarPermission()
        {
            // True when MainActivity reports that none of the calendar permissions still need to
            // be requested.
            return !MainActivity.m_Current.NeedRequestPermission(m_CalendarPermissions);
        }

        public void AskForCalendarPermission(PageCalendarFromOS Parent)
        {
            // On versions without runtime permissions the page is told "granted" after 250 ms;
            // returning false from the timer callback makes it fire only once.
            if (!PlattformSpecific.Android.AndroidMainActivity.IsAndroidVersionWithPermissions())
            {
                // Workaround für noch nicht implementierte Berechtigungen unter < M
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    Parent?.OnDoneRequestPermissions(true);

                    return false;
                });
                return;
            }

            // Any page stored by an earlier unanswered request is overwritten here, so only the
            // latest page gets the result.
            m_PageCalendarFromOS = Parent;

            // Subscribes before issuing the request so that the result callback cannot be missed.
            MainActivity.m_Current.OnRequestPermissionsResultHandler += OnRequestPermissionsResultHandler;

            MainActivity.m_Current.RequestPermissions(m_CalendarPermissions, RequestCode_RequestPermissions);
        }

        void OnRequestPermissionsResultHandler(object sender, PlattformSpecific.Android.AndroidMainActivity.CRequestPermissionsResultHandlerArg e)
        {
            // Results for other request codes belong to other callers and are left alone.
            if (e.m_RequestCode == RequestCode_RequestPermissions)
            {
                bool OK = true;
                // OK stays true only if every grant result is Granted; an empty result array also
                // yields true.
                foreach (Android.Content.PM.Permission p in e.m_GrantResults)
                {
                    OK = OK && (p == Android.Content.PM.Permission.Granted);
                }

                m_PageCalendarFromOS?.OnDoneRequestPermissions(OK);

                // Unsubscribing after handling keeps repeated permission requests from stacking
                // handlers on MainActivity.
                MainActivity.m_Current.OnRequestPermissionsResultHandler -= OnRequestPermissionsResultHandler;

                m_PageCalendarFromOS = null;
            }
        }

        public CBaseCalendar CreateNew()
        {
            return new CGoogleCalendar();
        }

        /// <summary>
        /// Entries that are not CGoogleCalendar are dropped without error; an empty selection gives
        /// an empty result and true.
        /// </summary>
        public bool GetCalendarItems(List<CBaseCalendar> ChoosenCalender, T_Datum DatumStart, T_Datum DatumEnde, List<CBaseCalendarItem> Result, out string Fehlermeldung)
        {
            // hoffentlich wird hier nicht gecastet, denkt der Compiler evtl. nur falsch
            List<CGoogleCalendar> GoogleCalendars = new List<CGoogleCalendar>();
            foreach (var Item in ChoosenCalender)
                if (Item is CGoogleCalendar)
                    GoogleCalendars.Add(Item as CGoogleCalendar);

            // On failure the helper's Fehlermeldung is passed through unchanged.
            if (!GetCalendarItems_H(GoogleCalendars, DatumStart, DatumEnde, Result, out Fehlermeldung))
                return false;

            Fehlermeldung = "";
            return true;
        }

        /// <summary>
        /// Linear search by calendar id; it runs once per instance row, so the cost is rows ×
        /// chosen calendars.
        /// </summary>
        static bool HasIDChoosen(List<CGoogleCalendar> ChoosenCalender, int CalID)
        {
            foreach (CGoogleCalendar Item in ChoosenCalender)
            {
                if (Item.m_XmlCalendarID.Value == CalID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads every reminder of the item's event and appends its "minutes" value as seconds to
        /// m_AlarmeInSekunden; for example, 15 minutes becomes 900.0.
        /// </summary>
        void ReadReminder(Android.Content.ContentResolver cr, CGoogleCalendarItem calItem)
        {
            string[] reminderColumns =
            {

                 "minutes"
            };

            // The query is keyed by m_CalendarItemIdentifier, which holds the event id. Instances
            // of one recurring event therefore get the same reminders.
            Android.Database.ICursor DBCursor = Android.Provider.CalendarContract.Reminders.Query(cr, calItem.m_CalendarItemIdentifier, reminderColumns);
            if (DBCursor == null)
                return;

            int NumberOfItems = DBCursor.Count;
            for (int iPos = 0; iPos < NumberOfItems; iPos++)
            {
                DBCursor.MoveToNext();
                int Minuten = DBCursor.GetInt(DBCursor.GetColumnIndex("minutes"));
                calItem.m_AlarmeInSekunden.Add(Minuten * 60d);
            }
            DBCursor.Close();
        }

        /// <summary>
        /// The Unix epoch in UTC, shared by both conversion helpers so that reading and querying
        /// use the same zero point.
        /// </summary>
        static System.DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The column holds milliseconds since the epoch, and the result is a UTC DateTime. For
        /// example, 86400000 gives 1970-01-02 00:00 UTC.
        /// </summary>
        static DateTime GetDateTimeFromCursor_H(Android.Database.ICursor cursor, string ColName)
        {
            int colIndex = cursor.GetColumnIndex(ColName);
            long nowMilliSec = cursor.GetLong(colIndex);

            // Neuere versionen von Xamarin.Android kennen .ToLocalTime die Methode
            // und machen eine Sekunde, die in MilliSekunden umrechnen, was natürlich falsch ist.
            // Deswegen hier Millisekunden.
            return epoch.AddMilliseconds(nowMilliSec);
        }

        static long GetDateTimeAsUnix(DateTime dt)
        {
            // Converts to UTC first, so the value matches the provider's UTC millisecond
            // timestamps.
            System.TimeSpan diff = dt.ToUniversalTime().Subtract(epoch);
            // Adds 0.5 before truncating to round to the nearest millisecond; for example, 1500.6
            // ms becomes 1501.
            return ((long)(diff.TotalMilliseconds + 0.5d));
        }

        /// <summary>
        /// Does the actual instance query for GetCalendarItems. Like GetCalendars, it appends to
        /// Result and reports failure through its return value and Fehlermeldung.
        /// </summary>
        bool GetCalendarItems_H(List<CGoogleCalendar> Calender, T_Datum DatumStart, T_Datum DatumEnde, List<CBaseCalendarItem> Result, out string Fehlermeldung)
        {
            Android.Database.ICursor eventCursor = null;
            try
            {
                string[] eventProjection =
                {
                    Android.Provider.CalendarContract.Instances.Begin,
                    Android.Provider.CalendarContract.Instances.End,
                    Android.Provider.CalendarContract.Instances.EventId,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.Title,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.Description,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.EventLocation,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.Duration,
                    Android.Provider.CalendarContract.Events.InterfaceConsts.AllDay
                };

                // seltsamerweise braucht man auch diesen Context noch zum Kalender-abfragen, deswegen
                // wird der Context von der GlobalContextVerwaltung verwendet
                Android.Content.Context CurrentContext = PlattformSpecific.Android.CGlobalContextVerwaltung_Android.GetLastContext();

                // The range runs from DatumStart at 00:00:00 to DatumEnde at 23:59:59, so both
                // boundary days are covered in full.
                long Startzeit = GetDateTimeAsUnix(CZeitstempelHelper.GetFromDateTime(DatumStart, new T_Zeit(0, 0, 0)));
                long Endezeit = GetDateTimeAsUnix(CZeitstempelHelper.GetFromDateTime(DatumEnde, new T_Zeit(23, 59, 59)));

                // Achtung, allDay-Termine im OS beziehen sich auf 00:00 Uhr im Bezug auf die GMT-Zone zu der der Kalender gehört,
                // was uns aber erstmal schnurzpiep ist. Die Twickerei später in der For-Schleife hat mit diesem 
                // Problem nichts zu tun...
                eventCursor = Android.Provider.CalendarContract.Instances.Query(CurrentContext.ContentResolver, eventProjection, Startzeit, Endezeit);

                // A null cursor is reported as failure, as in GetCalendars.
                if (eventCursor == null)
                {
                    Fehlermeldung = "ContentResolver: Keine Termine gefunden";
                    return false;
                }

                // The instance query is not limited by calendar, so rows from every calendar come
                // back and are filtered one by one below.
                int NumberOfItems = eventCursor.Count;
                for (int iPos = 0; iPos < NumberOfItems; iPos++)
                {
                    eventCursor.MoveToNext();

                    CGoogleCalendarItem calItem = new CGoogleCalendarItem();
                    int nowCalID = eventCursor.GetInt(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId));
                    // Rows from calendars the user did not choose are skipped and never reach
                    // Result.
                    if (HasIDChoosen(Calender, nowCalID))
                    {
                        calItem.m_FromCalendar = nowCalID;
                        // Stores the event id, not an instance id, so ReadReminder can look up the
                        // event's reminders.
                        calItem.m_CalendarItemIdentifier = eventCursor.GetInt(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Instances.EventId));
                        calItem.m_Title = eventCursor.GetString(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Events.InterfaceConsts.Title));
                        calItem.m_Notiz = eventCursor.GetString(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Events.InterfaceConsts.Description));
                        calItem.m_Ort = eventCursor.GetString(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Events.InterfaceConsts.EventLocation));
                        // The provider stores AllDay as an integer, and any non-zero value counts
                        // as all-day.
                        bool b_Is_Allday = eventCursor.GetInt(eventCursor.GetColumnIndex(Android.Provider.CalendarContract.Events.InterfaceConsts.AllDay)) != 0;

                        DateTime Startetermin = GetDateTimeFromCursor_H(eventCursor, Android.Provider.CalendarContract.Instances.Begin);
                        DateTime Endetermin = GetDateTimeFromCursor_H(eventCursor, Android.Provider.CalendarContract.Instances.End);
                        // Timed events move from UTC to local time. All-day events keep their UTC
                        // wall-clock values, because their bounds are stored as midnight rather
                        // than as a moment in local time.
                        if (!b_Is_Allday)
                        {
                            Startetermin = Startetermin.ToLocalTime();
                            Endetermin = Endetermin.ToLocalTime();
                        }
                        else
                        {
                            // Hiermit erzwingt man, dass die OD-Ganztagstermine in den Kalender als Eintrag
                            // fürn letzten Tag des Ganztagseintrags erkannt werden. Google Kalender denkt anders.
                            if (((Endetermin.Hour == 0) && (Endetermin.Minute == 0)) && (Endetermin.Second == 0))
                            {
                                Endetermin = Endetermin.Subtract(TimeSpan.FromSeconds(1));
                            }
                        }

                        calItem.InitStartEndezeit(Startetermin, Endetermin);

                        // Reminders are read only for kept items, one reminder query per item.
                        ReadReminder(CurrentContext.ContentResolver, calItem);

                        Result.Add(calItem);
                    }
                }

                Fehlermeldung = "";
                return true;
            }
            catch (Exception Ex)
            {
                Fehlermeldung = Ex.Message;
            }
            finally
            {
                // Closes the instance cursor on every path, including the null-cursor return and
                // exceptions.
                eventCursor?.Close();
            }

            return false;
        }

        public bool HasOpenOSCalendar()
        {
            // This provider always offers to open the OS calendar.
            return true;
        }

        public void OpenOSCalendar()
        {
            try
            {
                // Views the calendar provider's time URI, which opens the device calendar app; any
                // exception, such as no app handling the intent, is ignored.
                Android.Content.Intent KalenderIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("content://com.android.calendar/time/"));
                var CurrentActivity = PlattformSpecific.Android.CGlobalContextVerwaltung_Android.GetLastContext();
                // With no current context, nothing is started.
                CurrentActivity?.StartActivity(KalenderIntent);
            }
            catch (Exception)
            {
            }
        }
    }

    class CGoogleCalendar : CBaseCalendar
    {
        /// <summary>
        /// The id defaults to -1 until GetCalendars fills it from the provider; HasIDChoosen
        /// compares instance rows against this value.
        /// </summary>
        public MFXGlobal.XMLHelper.XmlElementDataValueInteger m_XmlCalendarID = new XmlElementDataValueInteger("ID", -1);
        public MFXGlobal.XMLHelper.XmlElementDataValueString m_XmlCalendarDisplayName = new XmlElementDataValueString("DN");
        public MFXGlobal.XMLHelper.XmlElementDataValueString m_XmlAccountName = new XmlElementDataValueString("AN");
       

        public CGoogleCalendar()
        {
        }

        public override string GetDisplayName()
        {
            return m_XmlCalendarDisplayName.Value;
        }

        /// <summary>
        /// Registers the same three elements in the same order for both load and save, whatever the
        /// version.
        /// </summary>
        protected override void UpdateComponentsForLoadOrSave(bool bSave, int Version)
        {
            AddXmlElement(m_XmlCalendarID);
            AddXmlElement(m_XmlCalendarDisplayName);
            AddXmlElement(m_XmlAccountName);
        }

        /// <summary>
        /// Counts as similar only when the other object is a CGoogleCalendar with the same id,
        /// display name and account name.
        /// </summary>
        public override bool IstAehnlich(CBaseCalendar _Other)
        {
            if (!(_Other is CGoogleCalendar))
                return false;
            CGoogleCalendar Other = _Other as CGoogleCalendar;
            if (m_XmlCalendarID.Value != Other.m_XmlCalendarID.Value)
                return false;

            if (!m_XmlCalendarDisplayName.Value.Equals(Other.m_XmlCalendarDisplayName.Value))
                return false;

            if (!m_XmlAccountName.Value.Equals(Other.m_XmlAccountName.Value))
                return false;

            return true;
        }
    }

    class CGoogleCalendarItem : CBaseCalendarItem
    {
        /// <summary>
        /// Set to the source calendar id for items read from the provider, and -1 otherwise.
        /// </summary>
        public int m_FromCalendar;

        /// <summary>
        ///  von ical wird ein String verwendet, hier ist es ein INT welcher nicht im XML gespeichert wird
        /// </summary>
        public int m_CalendarItemIdentifier;

        public CGoogleCalendarItem()
        {
            m_FromCalendar = -1;
            m_CalendarItemIdentifier = -1;
        }
    }

}
