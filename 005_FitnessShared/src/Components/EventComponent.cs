/*
 * Sends named events to App Center Analytics and discards any exception, so event tracking never
 * interrupts the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace Fitness.Shared.Components
{
    public static class EventComponent
    {

        public static void TrackEvent(string name, string key = null, string value = null)
        {
            try
            {
                createEvent(name, key, value);

            }
            catch (Exception)
            {

            }

        }
        public static void TrackEvent(string name, Dictionary<string, string> Properties)
        {
            try
            {
                Analytics.TrackEvent(name, Properties);

            }
            catch (Exception)
            {

            }

        }

        static void createEvent(string name, string key, string value)
        {
            // Without a key the event is sent with no properties; with a key it carries that
            // single key/value pair, and the value may be null.
            if (key == null)
            {
                Analytics.TrackEvent(name);
            }
            else
            {
                Dictionary<string, string> eventInfo = new Dictionary<string, string>
                {
                    {key, value}
                };

                Analytics.TrackEvent(name, eventInfo);
            }
        }
    }
}
