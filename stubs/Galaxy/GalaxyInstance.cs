// Stand-in for GOG Galaxy's Galaxy.Api.GalaxyInstance (sign-in and achievements kept in memory; no Galaxy client runs here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        private static bool initialized;
        private static readonly IUser user = new IUser();
        private static readonly IStats stats = new IStats();

        public class Error : Exception
        {
            public Error(string message) : base(message)
            {
            }

            public override string ToString()
            {
                return "GalaxyInstance.Error: " + Message;
            }
        }

        public static void Init()
        {
            initialized = true;
        }

        public static IUser User()
        {
            return user;
        }

        public static IStats Stats()
        {
            return stats;
        }

        internal static void RequireInitialized()
        {
            if (!initialized)
            {
                throw new Error("Galaxy Peer is not initialized");
            }
        }

        internal static void RequireSignedIn()
        {
            RequireInitialized();
            if (!user.signedIn)
            {
                throw new Error("the user is not signed in to Galaxy");
            }
        }
    }

    public class IUser
    {
        internal bool signedIn;

        internal IUser()
        {
        }

        public void SignInGalaxy()
        {
            GalaxyInstance.RequireInitialized();
            signedIn = true;
            Debug.Log("Galaxy: signed in");
        }
    }

    public class IStats
    {
        private readonly HashSet<string> unlocked = new HashSet<string>();
        private readonly HashSet<string> stored = new HashSet<string>();

        internal IStats()
        {
        }

        public void RequestUserStatsAndAchievements()
        {
            GalaxyInstance.RequireSignedIn();
            Debug.Log("Galaxy: " + stored.Count + " achievements unlocked");
        }

        public void SetAchievement(string name)
        {
            GalaxyInstance.RequireSignedIn();
            if (unlocked.Add(name))
            {
                Debug.Log("Galaxy: achievement " + name + " unlocked");
            }
        }

        public void StoreStatsAndAchievements()
        {
            GalaxyInstance.RequireSignedIn();
            stored.UnionWith(unlocked);
            Debug.Log("Galaxy: stored " + stored.Count + " achievements");
        }
    }
}
