// Stand-in for Unity's engine (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): a sign-in
// service whose local user never authenticates; ReportProgress answers false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }

        public static ILocalUser localUser { get; } = new LocalUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void ShowAchievementsUI() { }
    }
}
