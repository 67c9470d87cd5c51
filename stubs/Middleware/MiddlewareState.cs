// Part of the stand-in for the middleware: its in-memory state, seeded from middleware-seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Middleware
{
    /// <summary>
    /// Server info, users (salt, stored hash, profile and their data), labels and look-ups as the
    /// seed file gives them, plus what the server learns while it runs: sessions, nonces, reset
    /// tokens and the mails it would send. Every answer is computed from this state.
    /// </summary>
    public class MiddlewareState
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, (string Email, DateTime LastUsed)> sessions = new Dictionary<string, (string, DateTime)>();
        private readonly Dictionary<string, (string Nonce, string Salt)> nonces = new Dictionary<string, (string, string)>();
        private readonly Dictionary<string, (string Token, DateTime Day)> resetTokens = new Dictionary<string, (string, DateTime)>();

        public MiddlewareState(JsonObject seed)
        {
            Seed = seed;
        }

        public static MiddlewareState Load(string path)
        {
            return new MiddlewareState(JsonNode.Parse(File.ReadAllText(path)).AsObject());
        }

        public JsonObject Seed { get; }

        /// <summary>
        /// The mails the server would send (the password reset tokens), newest last.
        /// </summary>
        public List<string> Outbox { get; } = new List<string>();

        public IEnumerable<JsonObject> Users => Seed["users"].AsArray().Select(u => u.AsObject());

        public JsonObject User(string email)
        {
            return email == null ? null : Users.FirstOrDefault(u => string.Equals((string)u["email"], email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public int SessionMinutes => (int?)Seed["sessionMinutes"] ?? 480;

        public string OpenSession(JsonObject user)
        {
            var id = "EMP-" + RandomHex(16);
            lock (gate)
            {
                sessions[id] = ((string)user["email"], DateTime.Now);
            }
            return id;
        }

        /// <summary>
        /// The user of a live session, or null when the server does not know the session or it
        /// has been idle too long (it is dropped then).
        /// </summary>
        public JsonObject UserForSession(string session)
        {
            lock (gate)
            {
                if (session == null || !sessions.TryGetValue(session, out var entry))
                {
                    return null;
                }
                if (DateTime.Now - entry.LastUsed > TimeSpan.FromMinutes(SessionMinutes))
                {
                    sessions.Remove(session);
                    return null;
                }
                sessions[session] = (entry.Email, DateTime.Now);
                return User(entry.Email);
            }
        }

        public bool CloseSession(string session)
        {
            lock (gate)
            {
                return session != null && sessions.Remove(session);
            }
        }

        /// <summary>
        /// A fresh nonce for the user; only the latest one counts. Unknown users get a random
        /// salt, so the answer looks the same.
        /// </summary>
        public (string Nonce, string Salt, int Index) IssueNonce(string email)
        {
            var user = User(email);
            var nonce = RandomHex(24);
            var salt = (string)user?["salt"] ?? RandomHex(32);
            lock (gate)
            {
                nonces[(email ?? "").ToLowerInvariant()] = (nonce, salt);
            }
            return (nonce, salt, NonceIndex);
        }

        public int NonceIndex => (int?)Seed["nonceIndex"] ?? 3;

        /// <summary>
        /// Checks a login proof against the user's stored hash and the latest nonce; the nonce
        /// is used up either way.
        /// </summary>
        public bool CheckProof(JsonObject user, string proof)
        {
            (string Nonce, string Salt) issued;
            lock (gate)
            {
                var key = ((string)user["email"]).ToLowerInvariant();
                if (!nonces.TryGetValue(key, out issued))
                {
                    return false;
                }
                nonces.Remove(key);
            }
            return issued.Salt == (string)user["salt"] &&
                   PasswordProof.Expected((string)user["hash"], issued.Salt, issued.Nonce, NonceIndex) == proof;
        }

        public bool CheckPassword(JsonObject user, string password)
        {
            try
            {
                return PasswordProof.StoredHash(password ?? "", (string)user["salt"]) == (string)user["hash"];
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the new password under a new salt; the old pair goes into the user's history.
        /// </summary>
        public void SetPassword(JsonObject user, string password)
        {
            var salt = RandomHex(32);
            var hash = PasswordProof.StoredHash(password, salt);
            lock (gate)
            {
                var history = user["history"] as JsonArray ?? new JsonArray();
                history.Add(new JsonObject { ["salt"] = (string)user["salt"], ["hash"] = (string)user["hash"] });
                user["history"] = history;
                user["salt"] = salt;
                user["hash"] = hash;
            }
        }

        /// <summary>
        /// True when the password is the current one or one of the last <paramref name="count"/>
        /// earlier ones.
        /// </summary>
        public bool WasUsed(JsonObject user, string password, int count)
        {
            var earlier = (user["history"] as JsonArray ?? new JsonArray()).Select(h => h.AsObject()).Reverse().Take(Math.Max(0, count - 1));
            return CheckPassword(user, password) || earlier.Any(h => PasswordProof.StoredHash(password, (string)h["salt"]) == (string)h["hash"]);
        }

        /// <summary>
        /// A reset token valid today, "mailed" to the user: it is logged and kept in the outbox.
        /// </summary>
        public string IssueResetToken(JsonObject user)
        {
            var token = RandomNumberGenerator.GetInt32(10000000, 100000000).ToString();
            var email = (string)user["email"];
            lock (gate)
            {
                resetTokens[email.ToLowerInvariant()] = (token, DateTime.Today);
                Outbox.Add($"An {email}: Ihr heute gültiger Sicherheitstoken lautet {token}");
            }
            return token;
        }

        /// <summary>
        /// Uses up the user's reset token when it matches and is from today.
        /// </summary>
        public bool TakeResetToken(JsonObject user, string token)
        {
            var key = ((string)user["email"]).ToLowerInvariant();
            lock (gate)
            {
                if (resetTokens.TryGetValue(key, out var issued) && issued.Day == DateTime.Today && issued.Token == token?.Trim())
                {
                    resetTokens.Remove(key);
                    return true;
                }
            }
            return false;
        }

        private static string RandomHex(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }
    }
}
