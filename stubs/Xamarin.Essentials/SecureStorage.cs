// Stand-in for Xamarin.Essentials SecureStorage (the phone's key store): the values are kept in the file
// SecureStorage.json in the Personal folder (HOME/Documents), which the Host and the tests point at a scratch folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps the values unencrypted in a JSON file that each call reads, and each change rewrites
    /// whole, under one lock; Xamarin.Essentials instead encrypts them with the platform's key
    /// store.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string StoreFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "SecureStorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Read();
                if (!values.Remove(key))
                {
                    return false;
                }
                Write(values);
                return true;
            }
        }

        private static Dictionary<string, string> Read()
            => File.Exists(StoreFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StoreFile)) : new Dictionary<string, string>();

        private static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            File.WriteAllText(StoreFile, JsonSerializer.Serialize(values));
        }
    }
}
