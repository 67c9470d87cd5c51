/*
 * Checks the login token. A one-shot local HTTP listener answers the authentication request with
 * an encrypted comma-separated token, and the job must split it into token info and keep it
 * re-encrypted with the app version appended. The other tests cover fallbacks for short or
 * unreadable tokens, and check that SimpleAES output varies per call and cannot be read under
 * another key.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Version;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Jobs;
using StaffApp.Core.Store;
using Unity;
using Xunit;

namespace StaffApp.Core.Tests
{
    public class TokenTests
    {
        /// <summary>
        /// A fixed version, so the stored token ends in a known suffix.
        /// </summary>
        private class Version : IAppVersionNumber
        {
            public string Get() => "2.0.1";
        }

        [Fact]
        public async Task Login_ReadsTheServersToken_AndKeepsItWithTheAppVersion()
        {
            // Port 0 lets the system pick a free port, which is then written into Api.Url.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Api.Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/api/";
            UnityConfig.Initialize();
            var aes = UnityConfig.Container.Resolve<Func<SimpleAES>>();
            var serverToken = aes().Encrypt("tenant.example,42,3,ACME,1");
            // Serves exactly one connection. It takes the first read (up to 4096 bytes) as the
            // request text, answers 200 with the encrypted token as a plain-text body, and returns
            // the request for the asserts.
            var request = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                var buffer = new byte[4096];
                var text = Encoding.UTF8.GetString(buffer, 0, await stream.ReadAsync(buffer));
                var body = Encoding.UTF8.GetBytes(serverToken);
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(body);
                return text;
            });

            var job = new AuthenticationJob(UnityConfig.Container.Resolve<Services.IBackendService>(), null, "LoginSynchronization",
                new Credentials { Username = "anna", Password = "pw", Hostname = "tenant.example" }, aes, new Version());
            var info = await job.Process();
            listener.Stop();

            // Awaiting the server task gives the request it read; only its start line is checked.
            Assert.StartsWith("POST /api/authentication ", await request);
            // The five parts map in order to hostname, user id, resource type, company name and
            // product type; the third and fifth parts, 3 and 1, become the enums.
            Assert.Equal(("tenant.example", "42", "ACME"), (info.Hostname, info.UserId, info.CompanyName));
            Assert.Equal(((ResourceTypeEnum)3, (ProductTypeEnum)1), (info.ResourceType, info.ProductType));
            // The stored token is the server's text plus ",2.0.1" from the Version stub.
            Assert.Equal("tenant.example,42,3,ACME,1,2.0.1", aes().Decrypt(info.Token));
        }

        /// <summary>
        /// A lone hostname, or non-numeric third and fifth parts, give Unspecified and FieldBee.
        /// </summary>
        [Theory]
        [InlineData("tenant.example", ResourceTypeEnum.Unspecified, ProductTypeEnum.FieldBee)]
        [InlineData("tenant.example,42,x,ACME,y", ResourceTypeEnum.Unspecified, ProductTypeEnum.FieldBee)]
        public void TokenInfo_MissingOrUnreadablePartsFallBack(string decrypted, ResourceTypeEnum resource, ProductTypeEnum product)
        {
            var info = TokenInfo.Create("token", decrypted);

            Assert.Equal((resource, product), (info.ResourceType, info.ProductType));
        }

        [Fact]
        public void TokenInfo_BlankTokenGivesNone()
        {
            Assert.Null(TokenInfo.Create("token", " "));
        }

        [Fact]
        public void SimpleAES_AnotherKeyCannotRead()
        {
            var encrypted = new SimpleAES("one key").Encrypt("tenant.example,42");

            // The same key and text encrypt differently each time, so two ciphertexts cannot be
            // compared directly.
            Assert.NotEqual(encrypted, new SimpleAES("one key").Encrypt("tenant.example,42"));
            // ThrowsAny accepts a CryptographicException or any subclass of it.
            Assert.ThrowsAny<CryptographicException>(() => new SimpleAES("another key").Decrypt(encrypted));
        }
    }
}
