// Stand-in for the AdBrix analytics SDK: the events the game sends are only recorded, in order, in
// Sent; nothing leaves the machine and nothing is printed.
using System.Collections.Generic;

namespace AdBrix
{
    public static class Analytics
    {
        public static readonly List<string> Sent = new List<string>();

        public static void FirstTimeExperience(string activityName)
        {
            Sent.Add(activityName);
        }
    }
}
