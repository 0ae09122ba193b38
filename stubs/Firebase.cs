// Stands in for the Firebase SDK (app dependencies and Analytics): events are kept in LoggedEvents and printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            // This is always Available here, while the SDK checks the device and can report a
            // missing dependency.
            return DependencyStatus.Available;
        }

        public static Task FixDependenciesAsync()
        {
            return Task.CompletedTask;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        string name;
        string value;

        public Parameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public Parameter(string name, long value) : this(name, value.ToString()) { }

        public override string ToString()
        {
            return name + "=" + value;
        }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>One line per event: "Name p1=v1 p2=v2".</summary>
        public static List<string> LoggedEvents = new List<string>();
        /// <summary>
        /// This starts false, so LogEvent drops every event until
        /// SetAnalyticsCollectionEnabled(true) is called, whereas Firebase collects by default.
        /// </summary>
        static bool enabled;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            FirebaseAnalytics.enabled = enabled;
        }

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!enabled)
                return;
            string line = name;
            foreach (Parameter parameter in parameters)
                line += " " + parameter;
            LoggedEvents.Add(line);
            Console.WriteLine("[Analytics] " + line);
        }
    }
}
