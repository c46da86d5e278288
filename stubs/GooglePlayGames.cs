// Stands in for the Google Play Games plugin (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): never signed in, so every saved-game call fails.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser { get; } = new LocalUser();

        public ISavedGameClient SavedGame { get; } = new SavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        /// <summary>
        /// Without an earlier InitializeInstance, this stub sets Social.Active to null and returns
        /// null, where the plugin makes a default instance.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated => false;

            /// <summary>
            /// Answers false at once in this stub, where the plugin tries a sign-in first.
            /// </summary>
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        private class SavedGameClient : ISavedGameClient
        {
            /// <summary>
            /// Each saved-game call here answers AuthenticationError with null data at once.
            /// </summary>
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
                => callback(SavedGameRequestStatus.AuthenticationError, null);

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
                => completedCallback(SavedGameRequestStatus.AuthenticationError, null);

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
                => callback(SavedGameRequestStatus.AuthenticationError, null);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public enum SavedGameRequestStatus { Success, AuthenticationError }

    public interface ISavedGameMetadata
    {
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) => this;

            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
