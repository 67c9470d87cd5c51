/*
 * Splits a decrypted, comma-separated token into host, user, resource type, company and product
 * fields while keeping both token forms, and provides a member-by-member copy.
 */
using System;
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Store
{
    public class TokenInfo : ICloneable
    {
        public string Token { get; set; }
        public string DecryptedToken { get; set; }
        public string Hostname { get; set; }
        public string UserId { get; set; }
        public ResourceTypeEnum ResourceType { get; set; }
        public string CompanyName { get; set; }
        public ProductTypeEnum ProductType { get; set; }

        public static TokenInfo Create(string encryptedToken, string decryptedToken)
        {
            // Blank input gives null rather than an empty TokenInfo.
            if (string.IsNullOrWhiteSpace(decryptedToken)) return null;

            var ti = new TokenInfo {Token = encryptedToken, DecryptedToken = decryptedToken};
            // Missing fields get defaults. For example, "host,u1,3" gives Hostname "host", UserId
            // "u1" and ResourceType 3, with an empty CompanyName and the fixed fallback
            // ProductType; a non-numeric type field also falls back.
            var tokenparts = decryptedToken.Split(',');
            ti.Hostname = tokenparts.Length >= 1 ? tokenparts[0] : "";
            ti.UserId = tokenparts.Length >= 2 ? tokenparts[1] : "";
            ti.ResourceType = tokenparts.Length >= 3 && int.TryParse(tokenparts[2], out var resourcetype)
                ? (ResourceTypeEnum) resourcetype
                : ResourceTypeEnum.Unspecified;
            ti.CompanyName = tokenparts.Length >= 4 ? tokenparts[3] : "";
            ti.ProductType = tokenparts.Length >= 5 && int.TryParse(tokenparts[4], out var producttype)
                ? (ProductTypeEnum) producttype
                : ProductTypeEnum.FieldBee;

            return ti;
        }

        public object Clone()
        {
            // Every member is a string or an enum, so copying each one yields an independent
            // object.
            return new TokenInfo
            {
                CompanyName = CompanyName,
                DecryptedToken = DecryptedToken,
                Hostname = Hostname,
                ProductType = ProductType,
                ResourceType = ResourceType,
                Token = Token,
                UserId = UserId
            };
        }
    }
}
