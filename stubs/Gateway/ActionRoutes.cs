// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: the routes of 004's bound
// Services.IActionService (online actions of the worker) and the document files their answers link to.
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StaffApp.Gateway
{
    public static class ActionRoutes
    {
        public static void Map(RouteGroupBuilder api, GatewayState state, GatewayTokens tokens)
        {
            api.MapPost("/Action/SendArrivalNotification", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
            {
                // The answer is the text of the message sent; an empty one means none could be sent.
                var planning = state.Planning(body.Text("PlanningGuid"));
                if (planning == null || (bool?)planning["CanSendNotification"] != true)
                {
                    return Results.Text("");
                }

                state.Record("ArrivalNotification", a, body);
                return Results.Text($"SMS to {planning["PhoneNumber"]}: {a["Name"]} is on the way ({body.Text("DistanceFromLocation")} m)");
            }));

            api.MapPost("/Action/SaveHrRequest", (HttpRequest r, JsonNode body) => tokens.Answer(r, a => Results.Json(state.SaveHrRequest(a, body))));

            api.MapPost("/Action/SendHrVariaMail", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
                Accept(state, a, "HrVariaMail", body, "Subject", "Message")));

            api.MapPost("/Action/SendCommercialQuestion", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
                Accept(state, a, "CommercialQuestion", body, "CustomerName")));

            api.MapGet("/Action/GetList/{type}/{filter?}", (HttpRequest r, string type, string filter) =>
                tokens.Answer(r, a => Results.Json(state.Options(type, filter))));

            api.MapPost("/Action/AddCustomer", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
                string.IsNullOrWhiteSpace(body.Text("CustomerName"))
                    ? Results.Text("A customer needs a name", "text/plain", null, StatusCodes.Status400BadRequest)
                    : Results.Text(state.AddCustomer(a, body))));

            api.MapPost("/Action/AddExtraTask", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
            {
                var planning = state.AddExtraTask(a, body);
                return planning == null
                    ? Results.Text("Unknown customer", "text/plain", null, StatusCodes.Status400BadRequest)
                    : Results.Text(planning);
            }));

            api.MapPost("/Action/AddInternalTask", (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
                state.AddInternalTask(a, body) == null
                    ? Results.Text("Unknown task type", "text/plain", null, StatusCodes.Status400BadRequest)
                    : Results.Text("OK")));

            api.MapGet("/Action/GetHrRequests/{year?}", (HttpRequest r, int? year) => tokens.Answer(r, a => Results.Json(state.HrRequests(a, year))));

            api.MapGet("/Action/GetHrDocuments", (HttpRequest r) => tokens.Answer(r, a =>
            {
                var documents = state.HrDocuments(a);
                foreach (var document in documents)
                {
                    document["Url"] = GatewayServer.Absolute(r, (string)document["Url"]);
                }

                return Results.Json(documents);
            }));

            api.MapGet("/files/{name}", (HttpRequest r, string name) => tokens.Answer(r, a =>
            {
                var content = state.File(name);
                return content == null
                    ? Results.NotFound()
                    : Results.Bytes(Encoding.UTF8.GetBytes(content), Path.GetExtension(name) == ".pdf" ? "application/pdf" : "text/plain", name);
            }));
        }

        /// <summary>
        /// Records a mail-like request when the fields its form requires are filled; the app takes "OK" as sent.
        /// </summary>
        private static IResult Accept(GatewayState state, JsonObject account, string kind, JsonNode body, params string[] required)
        {
            if (required.Any(field => string.IsNullOrWhiteSpace(body.Text(field))))
            {
                return Results.Text($"{string.Join(" and ", required)} required");
            }

            state.Record(kind, account, body);
            return Results.Text("OK");
        }
    }
}
