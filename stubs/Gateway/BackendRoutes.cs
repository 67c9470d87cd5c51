// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: the routes of 004's bound
// Services.IBackendService (start-up and background downloads, registration uploads).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StaffApp.Gateway
{
    public static class BackendRoutes
    {
        public static void Map(RouteGroupBuilder api, GatewayState state, GatewayTokens tokens)
        {
            api.MapGet("/beconfiguration/localizations", () => Results.Json(state.Localizations()));

            api.MapPost("/authentication", (JsonNode credentials) =>
            {
                var account = state.Account(credentials.Text("Username"), credentials.Text("Password"), credentials.Text("Hostname"));
                return account == null
                    ? Results.Text("Unknown user, password or host name", "text/plain", null, StatusCodes.Status401Unauthorized)
                    : Results.Text(tokens.Issue(account), "text/plain");
            });

            api.MapGet("/Beconfiguration", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.Configuration())));
            api.MapGet("/Beconfiguration/global", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("GlobalConfiguration"))));
            api.MapGet("/Contract/GetFeedbackItems", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("FeedbackItems"))));
            api.MapGet("/Contract/GetProducts", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("Products"))));
            api.MapGet("/Contract/GetProductLabels", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("ProductLabels"))));
            api.MapGet("/Contract/GetResources", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("Resources"))));
            api.MapGet("/Invoicing/getvatcategories", (HttpRequest r) => tokens.Answer(r, a => Results.Json(state.List("VatCategories"))));
            api.MapGet("/Contract/GetPlanningsForResource", (HttpRequest r) => tokens.Answer(r, a =>
            {
                var plannings = state.Plannings(a);
                foreach (var attachment in plannings.SelectMany(p => p["Attachments"] as JsonArray ?? new JsonArray()))
                {
                    attachment["Url"] = GatewayServer.Absolute(r, (string)attachment["Url"]);
                }

                return Results.Json(plannings);
            }));

            MapUpload(api, state, tokens, "StartPlanning", "WorkStartTime", "StartTime");
            MapUpload(api, state, tokens, "PausePlanning", null, null);
            MapUpload(api, state, tokens, "ResumePlanning", null, null);
            MapUpload(api, state, tokens, "EndPlanning", "WorkEndTime", "WorkEndTime");
            MapUpload(api, state, tokens, "ConfirmPlanningSynchronized", null, null);
            MapUpload(api, state, tokens, "UploadFeedbackPhoto", null, null);
            MapUpload(api, state, tokens, "UploadSignature", null, null);
            api.MapPost("/Registration/UploadDayRegistration", (HttpRequest r, JsonNode body) =>
                tokens.Answer(r, a => { state.Record("DayRegistration", a, body); return Results.Text("OK"); }));
        }

        private static void MapUpload(RouteGroupBuilder api, GatewayState state, GatewayTokens tokens, string name, string planningField, string bodyField)
        {
            api.MapPost("/PlannedTask/PlanningDevice/" + name, (HttpRequest r, JsonNode body) => tokens.Answer(r, a =>
            {
                var unknown = body.Texts("PlanningGuids").Where(g => state.Planning(g) == null).ToList();
                if (unknown.Any())
                {
                    return Results.Text("Unknown planning " + string.Join(", ", unknown), "text/plain", null, StatusCodes.Status404NotFound);
                }

                state.Register(name, a, body, planningField, bodyField);
                return Results.Text("OK");
            }));
        }
    }
}
