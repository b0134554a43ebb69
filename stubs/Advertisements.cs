// Stand-in for the ad service (UnityEngine.Advertisements). No ads are served here: a placement is
// ready once the game has run for a second, and showing it prints its name.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => Time.time >= 1f;

        public static void Show(string placementId) => Console.WriteLine("ad shown: " + placementId);
    }
}
