// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: its tokens. The login answers
// "hostname,userId,resourceType,companyName,productType" encrypted with Infrastructure.Shared's SimpleAES
// and the key 004's UnityConfig passes; the app decrypts it, appends ",appVersion", encrypts it again
// and sends that on every later call (header Authorization, or x-api-key for file downloads).
using System;
using System.Text.Json.Nodes;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;

namespace StaffApp.Gateway
{
    public class GatewayTokens
    {
        public const string Key = "<ENCRYPTION_KEY>";

        private readonly GatewayState _state;

        public GatewayTokens(GatewayState state)
        {
            _state = state;
        }

        /// <summary>
        /// The answer for the account the call's token names, or the refusal.
        /// </summary>
        public IResult Answer(HttpRequest request, Func<JsonObject, IResult> answer)
        {
            var account = Check(request, out var refusal);
            return account == null ? refusal : answer(account);
        }

        public string Issue(JsonObject account)
        {
            var resourceType = (int)Enum.Parse<ResourceTypeEnum>((string)account["ResourceType"]);
            var productType = (int)Enum.Parse<ProductTypeEnum>((string)account["ProductType"]);
            return new SimpleAES(Key).Encrypt(
                $"{account["Hostname"]},{account["UserId"]},{resourceType},{account["CompanyName"]},{productType}");
        }

        /// <summary>
        /// The account a call's token names, or the answer to give instead: 401 for a missing or foreign
        /// token, and 401 with "staffAppToOld" when the app version in it is below the seed's minimum.
        /// </summary>
        public JsonObject Check(HttpRequest request, out IResult refusal)
        {
            refusal = Results.Text("Not authorized", "text/plain", null, StatusCodes.Status401Unauthorized);
            string token = request.Headers.Authorization;
            if (string.IsNullOrEmpty(token))
            {
                token = request.Headers["x-api-key"];
            }

            string[] parts;
            try
            {
                parts = string.IsNullOrEmpty(token) ? new string[0] : new SimpleAES(Key).Decrypt(token).Split(',');
            }
            catch (Exception)
            {
                return null;
            }

            var account = parts.Length >= 2 ? _state.Account(parts[0], parts[1]) : null;
            if (account == null)
            {
                return null;
            }

            if (parts.Length >= 6 && Version.TryParse(parts[5], out var version) &&
                Version.TryParse(_state.MinimalAppVersion, out var minimal) && version < minimal)
            {
                refusal = Results.Json(new JsonObject
                {
                    ["Message"] = "staffAppToOld",
                    ["VersionErrorInfo"] = new JsonObject { ["StaffAppVersion"] = parts[5], ["MinimalVersion"] = _state.MinimalAppVersion }
                }, statusCode: StatusCodes.Status401Unauthorized);
                return null;
            }

            refusal = null;
            return account;
        }
    }
}
