/*
 * Pins down SHA1EncryptionProvider's login proof against fixed inputs. One password, salt, nonce
 * and index give a known proof, and changing the password or the index changes it. The proof that
 * SetUp derives from the password is the same one GetPwdForRequest derives from a given stored
 * hash.
 */
using System.Linq;
using Com.Sage.AllaRix.Reusable.Crypt;
using Xunit;

namespace AllaRix.Tests
{
#pragma warning disable CS0618 // the provider is marked obsolete, and it is the one the login uses
    public class PasswordProofTests
    {
        /// <summary>
        /// The salt is 64 hex characters (16 × 4) and the nonce 48 (16 × 3), so the expected values
        /// below depend on these exact strings.
        /// </summary>
        private static readonly string Salt = string.Concat(Enumerable.Repeat("0123456789abcdef", 4));
        private static readonly string Nonce = string.Concat(Enumerable.Repeat("fedcba9876543210", 3));

        [Fact]
        public void The_login_proof_is_derived_from_password_salt_nonce_and_index()
        {
            var provider = new SHA1EncryptionProvider();
            provider.SetUp("Secret123!", Salt, Nonce, 3);
            // Any change to the derivation, or to the salt, nonce or index, changes this fixed
            // value and fails the test.
            Assert.Equal("e335cc7bf4bc69e7ea6e5c5a2bd344d23051f0ca", provider.PasswordForRequest);
        }

        [Fact]
        public void The_proof_changes_with_the_password_and_with_the_index()
        {
            var right = new SHA1EncryptionProvider();
            right.SetUp("Secret123!", Salt, Nonce, 3);
            var wrongPassword = new SHA1EncryptionProvider();
            wrongPassword.SetUp("Secret123?", Salt, Nonce, 3);
            var otherIndex = new SHA1EncryptionProvider();
            otherIndex.SetUp("Secret123!", Salt, Nonce, 4);
            Assert.NotEqual(right.PasswordForRequest, wrongPassword.PasswordForRequest);
            Assert.NotEqual(right.PasswordForRequest, otherIndex.PasswordForRequest);
        }

        [Fact]
        public void The_stored_hash_and_the_proof_are_the_servers_two_steps()
        {
            // Index 0 leaves the proof un-hashed: the stored hash XOR a slice of the nonce, then the nonce.
            var provider = new SHA1EncryptionProvider();
            provider.SetUp("Secret123!", Salt, Nonce, 0);
            Assert.EndsWith(Nonce, provider.PasswordForRequest);
            // Expecting the same value as the first test shows that SetUp with the password at
            // index 3 equals GetPwdForRequest fed this stored hash with the same salt, nonce and
            // index.
            Assert.Equal("e335cc7bf4bc69e7ea6e5c5a2bd344d23051f0ca",
                new SHA1EncryptionProvider().GetPwdForRequest("bd56bf52c89007dfb50a9980844b277a9e861749", Salt, Nonce, 3));
        }
    }
#pragma warning restore CS0618
}
