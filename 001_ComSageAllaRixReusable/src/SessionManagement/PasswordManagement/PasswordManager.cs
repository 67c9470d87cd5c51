/*
 * Fetches password settings from the middleware and asks it for a password reset token. Both calls
 * return the decoded DTO on HTTP 200 and otherwise throw ServerException with that DTO's
 * ErrorMessage.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.PasswordManagement
{
    public class PasswordManager
    {
        public static async Task<PasswordSetting> LoadSettings(UserAsUriParameter parameter)
        {
            var (dto, status) = await MiddlewareRequest.GetFromMiddleware<PasswordSetting>("password/settings", parameter);

            // Any status other than 200, even another success code, is treated as a failure.
            if (status != HttpStatusCode.OK)
            {
                throw new ServerException(dto.ErrorMessage);
            }
            return dto;
        }

        public static async Task<StatusResponse> Forgot(string userName)
        {
            // The reset type is ManApp when the app runs as manager and EmpApp for every other app
            // type.
            var requestBody = new ForgotPasswordRequestBody { User = userName, Type = MiddlewareRequest.AppType == Communication.AppType.MANAGER ? "ManApp" : "EmpApp" };
            var (dto, status) = await MiddlewareRequest.PostToMiddleware<StatusResponse>("password/requestToken", requestBody, true);

            if (status != HttpStatusCode.OK)
            {
                throw new ServerException(dto.ErrorMessage);
            }

            return dto;
        }
    }
}
