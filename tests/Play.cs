using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Player;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A run of the player from its start, on a save folder of its own, driven by the device's
    /// commands; Do returns what the commands printed.
    /// </summary>
    public sealed class Play : IDisposable
    {
        readonly StringWriter _out = new StringWriter();
        readonly Device _device;
        public readonly string SaveFolder;

        public Play(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
            _device = Device.Start(SaveFolder, _out);
        }

        public string Do(params string[] commands)
        {
            _out.GetStringBuilder().Clear();
            foreach (string c in commands) _device.Execute(c);
            return _out.ToString();
        }

        /// <summary>The save as the game last wrote it.</summary>
        public JObject Saved()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(SaveFolder, "save.json")));
        }

        /// <summary>The save folder of a first start (after its commands), its save then changed by edit.</summary>
        public static string EditedSave(Action<JObject> edit, params string[] commands)
        {
            string folder;
            using (Play first = new Play())
            {
                first.Do(commands);
                folder = first.SaveFolder;
            }
            JObject save = JObject.Parse(File.ReadAllText(Path.Combine(folder, "save.json")));
            edit(save);
            File.WriteAllText(Path.Combine(folder, "save.json"), save.ToString());
            return folder;
        }

        static readonly HttpClient s_client = new HttpClient();

        /// <summary>A score posted to the ranking server's StreamHub leaderboard.</summary>
        public static void PostScore(string user, int score)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "leaderboard", "lb_streamhub" }, { "userid", user }, { "score", score.ToString() } };
            s_client.PostAsync("http://ranking.example:3000/ranking/add", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
        }

        public void Dispose()
        {
            Assert.Empty(Engine.Errors);
        }
    }
}
