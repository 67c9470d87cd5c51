// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: its in-memory state, seeded from
// gateway-seed.json (accounts with their HR data, localizations, configuration rules, global
// configuration, feedback items, plannings, products, product labels, VAT categories, resources,
// option lists, company documents and the files behind the document links). What the app sends
// changes it: registrations, customers, extra tasks, HR requests and mails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Gateway
{
    public class GatewayState
    {
        private static readonly string[] LanguageCodes = { "nl", "en", "fr" };

        private readonly JsonObject _seed;

        /// <summary>
        /// What the app posted, newest last: kind, user id and body.
        /// </summary>
        public List<JsonObject> Received { get; } = new List<JsonObject>();

        private GatewayState(JsonObject seed)
        {
            _seed = seed;
            // Planning dates are kept in the seed as days from today.
            foreach (var planning in Array("Plannings").OfType<JsonObject>())
            {
                var offset = (int?)planning["DayOffset"] ?? 0;
                planning.Remove("DayOffset");
                planning["Date"] = DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd'T'00:00:00");
            }

            // So are the HR requests, with their length in days.
            foreach (var request in Array("Accounts").SelectMany(a => a["HrRequests"].AsArray()).OfType<JsonObject>())
            {
                var start = DateTime.Today.AddDays((int)request["DayOffset"]);
                request["StartDate"] = start.ToString("s");
                request["EndDate"] = start.AddDays((int)request["Days"]).AddSeconds(-1).ToString("s");
                request.Remove("DayOffset");
                request.Remove("Days");
            }
        }

        public static GatewayState Load(string path)
        {
            return new GatewayState(JsonNode.Parse(System.IO.File.ReadAllText(path)).AsObject());
        }

        public string MinimalAppVersion => (string)_seed["MinimalAppVersion"];

        private JsonArray Array(string name)
        {
            return _seed[name] as JsonArray ?? (JsonArray)(_seed[name] = new JsonArray());
        }

        /// <summary>
        /// A copy of a seeded list, safe to hand out.
        /// </summary>
        public JsonArray List(string name)
        {
            lock (this)
            {
                return (JsonArray)Array(name).DeepClone();
            }
        }

        public JsonObject Account(string username, string password, string hostname)
        {
            return Array("Accounts").OfType<JsonObject>().FirstOrDefault(a =>
                string.Equals((string)a["Username"], username?.Trim(), StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)a["Hostname"], hostname?.Trim(), StringComparison.OrdinalIgnoreCase) &&
                (string)a["Password"] == password);
        }

        public JsonObject Account(string hostname, string userId)
        {
            return Array("Accounts").OfType<JsonObject>().FirstOrDefault(a =>
                string.Equals((string)a["Hostname"], hostname, StringComparison.OrdinalIgnoreCase) && (string)a["UserId"] == userId);
        }

        /// <summary>
        /// One row per key and language (0 nl, 1 en, 2 fr), numbered in seed order.
        /// </summary>
        public JsonArray Localizations()
        {
            var rows = new JsonArray();
            foreach (var text in _seed["Localizations"].AsObject())
            {
                foreach (var language in text.Value.AsObject())
                {
                    rows.Add(new JsonObject
                    {
                        ["Id"] = rows.Count + 1,
                        ["Key"] = text.Key,
                        ["Language"] = System.Array.IndexOf(LanguageCodes, language.Key),
                        ["LocalizedText"] = (string)language.Value
                    });
                }
            }

            return rows;
        }

        /// <summary>
        /// The rules named in the seed, keyed by the numbers of Infrastructure.Shared's ConfigurationRuleKey.
        /// </summary>
        public JsonObject Configuration()
        {
            var seed = _seed["Configuration"];
            var rules = new JsonArray();
            foreach (var rule in seed["Rules"].AsObject())
            {
                var key = typeof(ConfigurationRuleKey).GetField(rule.Key).GetRawConstantValue();
                rules.Add(new JsonObject { ["Key"] = (int)key, ["Value"] = (string)rule.Value });
            }

            return new JsonObject { ["Id"] = (int)seed["Id"], ["ReferenceGuid"] = (string)seed["ReferenceGuid"], ["ConfigurationRules"] = rules };
        }

        /// <summary>
        /// The plannings that name the account's resource among their assigned resources.
        /// </summary>
        public JsonArray Plannings(JsonObject account)
        {
            lock (this)
            {
                var resource = (string)account["ResourceGuid"];
                return new JsonArray(Array("Plannings").OfType<JsonObject>()
                    .Where(p => p["AssignedResources"].AsArray().Any(r => (string)r["ResourceGuid"] == resource))
                    .Select(p => p.DeepClone()).ToArray());
            }
        }

        public JsonObject Planning(string guid)
        {
            return Array("Plannings").OfType<JsonObject>().FirstOrDefault(p => (string)p["ReferenceGuid"] == guid);
        }

        public void Record(string kind, JsonObject account, JsonNode body)
        {
            lock (this)
            {
                Received.Add(new JsonObject { ["Kind"] = kind, ["UserId"] = (string)account["UserId"], ["Body"] = body?.DeepClone() });
            }
        }

        /// <summary>
        /// Records a registration and copies its time onto the plannings it names.
        /// </summary>
        public void Register(string kind, JsonObject account, JsonNode body, string planningField, string bodyField)
        {
            lock (this)
            {
                Record(kind, account, body);
                foreach (var guid in body.Texts("PlanningGuids"))
                {
                    var planning = Planning(guid);
                    if (planning != null && planningField != null)
                    {
                        planning[planningField] = body.Text(bodyField);
                    }
                }
            }
        }

        /// <summary>
        /// Entries of an option list: all for an empty filter, else those under the parent the filter
        /// names, or whose text holds it.
        /// </summary>
        public JsonArray Options(string type, string filter)
        {
            lock (this)
            {
                var entries = (_seed["OptionLists"][type] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
                if (!string.IsNullOrEmpty(filter))
                {
                    entries = entries.Where(e => (string)e["Parent"] == filter ||
                        e["Parent"] == null && ((string)e["DisplayText"]).Contains(filter, StringComparison.OrdinalIgnoreCase));
                }

                return new JsonArray(entries.Select(e => (JsonNode)new JsonObject
                {
                    ["ReferenceGuid"] = (string)e["ReferenceGuid"],
                    ["DisplayText"] = (string)e["DisplayText"]
                }).ToArray());
            }
        }

        private JsonObject Option(string type, string guid)
        {
            return (_seed["OptionLists"][type] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(e => (string)e["ReferenceGuid"] == guid);
        }

        private JsonArray OptionList(string type)
        {
            var lists = _seed["OptionLists"].AsObject();
            return lists[type] as JsonArray ?? (JsonArray)(lists[type] = new JsonArray());
        }

        /// <summary>
        /// Adds the customer and its address as a location; answers the new customer's guid.
        /// </summary>
        public string AddCustomer(JsonObject account, JsonNode customer)
        {
            lock (this)
            {
                Record("Customer", account, customer);
                var guid = Guid.NewGuid().ToString();
                OptionList("Customer").Add(new JsonObject { ["ReferenceGuid"] = guid, ["DisplayText"] = customer.Text("CustomerName") });
                OptionList("Location").Add(new JsonObject
                {
                    ["ReferenceGuid"] = Guid.NewGuid().ToString(),
                    ["DisplayText"] = $"{customer.Text("StreetName")} {customer.Text("StreetNumber")}, {customer.Text("PostalCode")} {customer.Text("City")}",
                    ["City"] = customer.Text("City"),
                    ["Parent"] = guid
                });
                return guid;
            }
        }

        /// <summary>
        /// Plans an extra task for today for the account's resource; null when the customer is unknown.
        /// </summary>
        public string AddExtraTask(JsonObject account, JsonNode task)
        {
            lock (this)
            {
                var customer = Option("Customer", task.Text("CustomerGuid"));
                if (customer == null)
                {
                    return null;
                }

                Record("ExtraTask", account, task);
                var location = Option("Location", task.Text("LocationGuid"));
                return Plan(account, new JsonObject
                {
                    ["CustomerName"] = (string)customer["DisplayText"],
                    ["LocationName"] = (string)location?["DisplayText"],
                    ["LocationCity"] = (string)location?["City"],
                    ["ContractGuid"] = task.Text("ContractGuid"),
                    ["ContractCategoryGuid"] = task.Text("ContractCategoryGuid"),
                    ["TaskDescription"] = task.Text("Description")
                });
            }
        }

        /// <summary>
        /// Plans an internal task (its type and remark) for today for the account's resource; null when
        /// the type is unknown.
        /// </summary>
        public string AddInternalTask(JsonObject account, JsonNode task)
        {
            lock (this)
            {
                var type = Option("InternalTaskType", task.Text("TaskTypeGuid"));
                if (type == null)
                {
                    return null;
                }

                Record("InternalTask", account, task);
                var remark = task.Text("Remark");
                return Plan(account, new JsonObject
                {
                    ["CustomerName"] = (string)account["CompanyName"],
                    ["TaskDescription"] = string.IsNullOrWhiteSpace(remark) ? (string)type["DisplayText"] : $"{type["DisplayText"]}: {remark}"
                });
            }
        }

        /// <summary>
        /// Adds a planning of today, from now for an hour, with the account's resource assigned and the
        /// given fields; answers its guid.
        /// </summary>
        private string Plan(JsonObject account, JsonObject fields)
        {
            var guid = Guid.NewGuid().ToString();
            var id = Array("Plannings").Count + 1000;
            var planning = new JsonObject
            {
                ["Id"] = id,
                ["ReferenceGuid"] = guid,
                ["Date"] = DateTime.Today.ToString("yyyy-MM-dd'T'00:00:00"),
                ["StartTime"] = DateTime.Now.ToString("HH:mm"),
                ["EndTime"] = DateTime.Now.AddHours(1).ToString("HH:mm"),
                ["ReferenceGuidsInGroup"] = new JsonArray(guid),
                ["AssignedResources"] = new JsonArray(new JsonObject
                {
                    ["Id"] = id,
                    ["ReferenceGuid"] = Guid.NewGuid().ToString(),
                    ["ResourceGuid"] = (string)account["ResourceGuid"],
                    ["PlanningGuid"] = guid,
                    ["PlanningId"] = id,
                    ["Type"] = (string)account["ResourceType"],
                    ["Name"] = (string)account["Name"],
                    ["IsMainResource"] = true
                })
            };
            foreach (var field in fields.ToList())
            {
                fields.Remove(field.Key);
                planning[field.Key] = field.Value;
            }
            // The texts the list shows and searches are empty where the task names none.
            foreach (var text in new[] { "CustomerName", "TaskDescription", "LocationName" })
            {
                planning[text] ??= "";
            }

            Array("Plannings").Add(planning);
            return guid;
        }

        public JsonArray HrRequests(JsonObject account, int? year)
        {
            lock (this)
            {
                var requests = (account["HrRequests"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
                return new JsonArray(requests.Where(r => year == null || r.Date("StartDate")?.Year == year)
                    .Select(r => r.DeepClone()).ToArray());
            }
        }

        /// <summary>
        /// Books a request for leave: the days asked (working days, or hours / 8 within one day) come
        /// off the account's balance for that reason, if it has one, and a request beyond it is refused.
        /// </summary>
        public JsonObject SaveHrRequest(JsonObject account, JsonNode request)
        {
            lock (this)
            {
                var start = request.Date("StartDate") ?? DateTime.Today;
                var end = request.Date("EndDate") ?? start;
                var reason = request.Text("UnavailableReasonGuid");
                var days = end.Date == start.Date && end - start < TimeSpan.FromHours(23)
                    ? (decimal)(end - start).TotalHours / 8
                    : Enumerable.Range(0, (end.Date - start.Date).Days + 1).Select(d => start.Date.AddDays(d))
                        .Count(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday);
                if (days <= 0 || Option("PersonUnavailableReason", reason) == null)
                {
                    return new JsonObject { ["Success"] = false, ["ErrorCode"] = "ErrorWhileProcessingYourRequestPleaseTryAgain" };
                }

                var balances = account["HolidayBalances"] as JsonObject;
                decimal? left = null;
                if (balances?[reason] != null)
                {
                    left = (decimal)balances[reason];
                    if (days > left)
                    {
                        return new JsonObject { ["Success"] = false, ["ErrorCode"] = $"AbsenceCanNotBeDemandedNotEnoughHolidayLeft_{left}", ["DemandedDuration"] = days };
                    }

                    left -= days;
                    balances[reason] = left;
                }

                var requests = account["HrRequests"] as JsonArray ?? (JsonArray)(account["HrRequests"] = new JsonArray());
                requests.Add(new JsonObject
                {
                    ["Id"] = requests.Count + 1,
                    ["ReferenceGuid"] = request.Text("ReferenceGuid") ?? Guid.NewGuid().ToString(),
                    ["StartDate"] = start.ToString("s"),
                    ["EndDate"] = end.ToString("s"),
                    ["UnavailableReasonGuid"] = reason,
                    ["UnavailableReasonDescription"] = (string)Option("PersonUnavailableReason", reason)["DisplayText"],
                    ["ApprovalState"] = request.Field("ApprovalState")?.DeepClone(),
                    ["Remarks"] = request.Text("Remarks")
                });
                Record("HrRequest", account, request);
                return new JsonObject { ["Success"] = true, ["AvailableAfterDemand"] = left, ["DemandedDuration"] = days };
            }
        }

        /// <summary>
        /// The account's own documents and the company's.
        /// </summary>
        public JsonArray HrDocuments(JsonObject account)
        {
            lock (this)
            {
                return new JsonArray((account["HrDocuments"] as JsonArray ?? new JsonArray()).Concat(Array("HrDocuments"))
                    .Select(d => d.DeepClone()).ToArray());
            }
        }

        public string File(string name)
        {
            return (string)_seed["Files"]?[name];
        }
    }
}
