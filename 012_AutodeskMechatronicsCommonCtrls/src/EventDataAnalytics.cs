using System;
using System.Collections.Generic;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>A usage event of the browser: its name and its attribute/value pairs.</summary>
    public class DataAnalyticsArgs : EventArgs
    {
        private readonly List<KeyValuePair<string, object>> _attributes = new List<KeyValuePair<string, object>>();

        public DataAnalyticsArgs(string eventName)
        {
            EventName = eventName;
        }

        public DataAnalyticsArgs(string eventName, string attribute, object value)
            : this(eventName)
        {
            AppendAttibuteValuePair(attribute, value);
        }

        public string EventName { get; private set; }

        public IList<KeyValuePair<string, object>> Attributes
        {
            get { return _attributes; }
        }

        public void AppendAttibuteValuePair(string attribute, object value)
        {
            _attributes.Add(new KeyValuePair<string, object>(attribute, value));
        }
    }

    /// <summary>
    /// Hands the browser's usage events to the application that hosts it, which subscribes to
    /// OnDataAnalytics when it reports usage; with no subscriber nothing is sent.
    /// </summary>
    public static class EventDataAnalytics
    {
        public static event EventHandler<DataAnalyticsArgs> OnDataAnalytics;

        public static bool IsAvailable()
        {
            return OnDataAnalytics != null;
        }

        public static void Send(object sender, DataAnalyticsArgs args)
        {
            EventHandler<DataAnalyticsArgs> handler = OnDataAnalytics;
            if (handler != null)
                handler(sender, args);
        }
    }
}
