// Stand-in for the Android host's app widgets (Android.Appwidget, Android.Widget): placed widget ids per provider,
// the RemoteViews each got, the rows loaded from a list widget's remote views service.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Appwidget
{
	public class AppWidgetProvider : BroadcastReceiver
	{
		public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
	}

	public class AppWidgetManager : Java.Lang.Object
	{
		public const string ExtraAppwidgetId = "appWidgetId";
		static readonly AppWidgetManager m_Current = new AppWidgetManager();
		public readonly Dictionary<string, List<int>> m_Placed = new Dictionary<string, List<int>>();
		public readonly Dictionary<int, Android.Widget.RemoteViews> m_Views = new Dictionary<int, Android.Widget.RemoteViews>();

		public static AppWidgetManager GetInstance(Context context) { return m_Current; }

		/// <summary>The host places a widget of that provider class.</summary>
		public int Place(Type provider)
		{
			int id = m_Placed.Values.Sum(l => l.Count) + 1;
			if( !m_Placed.TryGetValue(provider.FullName, out List<int> ids) )
				m_Placed[provider.FullName] = ids = new List<int>();
			ids.Add(id);
			return id;
		}

		public int[] GetAppWidgetIds(ComponentName provider)
		{
			return m_Placed.TryGetValue(provider.ClassName, out List<int> ids) ? ids.ToArray() : new int[0];
		}

		public readonly Dictionary<int, List<Android.Widget.RemoteViews>> m_Rows = new Dictionary<int, List<Android.Widget.RemoteViews>>();

		public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views)
		{
			m_Views[appWidgetId] = views;
			// Reloads the list rows at once and synchronously, whereas on Android the launcher
			// binds the remote adapter itself at a later time.
			NotifyAppWidgetViewDataChanged(new[] { appWidgetId }, 0);
		}

		/// <summary>The host loads a list widget's rows from its remote adapter's factory and keeps them.</summary>
		public void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId)
		{
			foreach( int id in appWidgetIds.Where(i => m_Views[i].m_RemoteAdapter != null) )
			{
				Intent Adapter = m_Views[id].m_RemoteAdapter;
				Android.Widget.RemoteViewsService.IRemoteViewsFactory Factory = ((Android.Widget.RemoteViewsService)Activator.CreateInstance(Adapter.Component.m_Class.m_Type)).OnGetViewFactory(Adapter);
				Factory.OnDataSetChanged();
				m_Rows[id] = Enumerable.Range(0, Factory.Count).Select(Factory.GetViewAt).ToList();
			}
		}
	}
}

namespace Android.Widget
{
	public class RemoteViews : Java.Lang.Object
	{
		public readonly SortedDictionary<int, string> m_Texts = new SortedDictionary<int, string>();
		public Intent m_RemoteAdapter;
		public Android.App.PendingIntent m_Template;
		public Intent m_FillIn;

		/// <summary>
		/// Package name and layout id are ignored here; only texts, the adapter, the template and
		/// the fill-in intent are kept.
		/// </summary>
		public RemoteViews(string packageName, int layoutId) { }
		public void SetTextViewText(int viewId, string text) { m_Texts[viewId] = text; }
		public void SetRemoteAdapter(int viewId, Intent intent) { m_RemoteAdapter = intent; }
		public void SetPendingIntentTemplate(int viewId, Android.App.PendingIntent template) { m_Template = template; }
		public void SetOnClickFillInIntent(int viewId, Intent fillInIntent) { m_FillIn = fillInIntent; }
	}

	public abstract class RemoteViewsService : Android.App.Service
	{
		public interface IRemoteViewsFactory
		{
			int Count { get; }
			void OnDataSetChanged();
			RemoteViews GetViewAt(int position);
		}

		public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);
	}
}
