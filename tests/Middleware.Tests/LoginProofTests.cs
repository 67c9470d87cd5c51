using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.Crypt;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Xunit;

namespace Middleware.Tests
{
    /// <summary>
    /// 001's own client against the stand-in: the assigner names the server, and the login proof is
    /// checked against the stored hash.
    /// </summary>
    public class LoginProofTests
    {
        [Theory]
        [InlineData("Sommer2025!", HttpStatusCode.OK)]
        [InlineData("sommer2025!", HttpStatusCode.InternalServerError)]
        public async Task The_logon_takes_the_proof_of_the_stored_password_only(string password, HttpStatusCode expected)
        {
            await using var server = await MiddlewareFixture.StartAsync();
            const string email = "anna.berger@example.com";
            var (endpoint, _) = await new ServiceClient(server.Url).Get<Endpoint>("endpoint", null, new UserAsUriParameter { User = email });
            var client = new ServiceClient(endpoint.Uri);
            var (nonce, _) = await client.Get<EncryptionData>("login/nounce", null, new UserAsUriParameter { User = email });
            var proof = new SHA1EncryptionProvider();
            proof.SetUp(password, nonce.Salt, nonce.Nonce, nonce.Index);

            var (user, status) = await client.Post<User>("login/logonAsEmployee", null, null, new LoginRequestBody
            {
                Data = new LoginRequestBody.LoginData { NortafenUser = email, NortafenPass = proof.PasswordForRequest, NortafenType = "empapp" }
            });

            Assert.Equal(expected, status);
            Assert.Equal(expected == HttpStatusCode.OK ? "Anna Berger" : null, user.UserName);
            Assert.Equal(expected == HttpStatusCode.OK ? null : LoginRoutes.WrongLogin, user.ErrorMessage);
        }
    }
}
