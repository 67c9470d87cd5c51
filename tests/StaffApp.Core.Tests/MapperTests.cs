/*
 * Checks two store mappers. A planning contract is split into per-type resource lists with their
 * own attachments, and its times are parsed leniently. A configuration contract sets the rules it
 * names and skips null and unknown entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using Xunit;

namespace StaffApp.Core.Tests
{
    public class MapperTests
    {
        [Fact]
        public void Planning_SplitsResourcesByType_AndGivesEachItsOwnAttachments()
        {
            // r1 appears as both an employee and a vehicle, so attachments must be matched by
            // resource id and type together: licence.pdf goes to the vehicle only, and the
            // attachment without a resource belongs to the planning itself.
            var contract = new Planning
            {
                ReferenceGuid = "p1",
                StartTime = "08:30",
                EndTime = "not a time",
                AssignedResources = new List<AssignedResource>
                {
                    new AssignedResource { ResourceGuid = "r1", Type = ResourceTypeEnum.Employee, Name = "Anna" },
                    new AssignedResource { ResourceGuid = "r1", Type = ResourceTypeEnum.Vehicle, Name = "Van" },
                    new AssignedResource { ResourceGuid = "r2", Type = ResourceTypeEnum.Material, Name = "Ladder" }
                },
                Attachments = new List<Attachment>
                {
                    new Attachment { Filename = "site.pdf", ResourceType = ResourceTypeEnum.Planning },
                    new Attachment { Filename = "licence.pdf", ResourceGuid = "r1", ResourceType = ResourceTypeEnum.Vehicle }
                }
            };

            var planning = new[] { contract }.MapToStore().Single();

            Assert.Equal(new TimeSpan(8, 30, 0), planning.StartTime);
            // An end time that does not parse maps to null instead of throwing.
            Assert.Null(planning.EndTime);
            Assert.Equal("site.pdf", planning.ImportantDocuments.Single().Filename);
            Assert.False(planning.AssignedEmployees.Single().HasAttachments);
            Assert.Equal("licence.pdf", planning.AssignedVehicles.Single().Attachments.Single().Filename);
            Assert.Equal("Ladder", planning.AssignedMaterials.Single().Name);
        }

        [Fact]
        public void Configuration_SetsTheRulesItNames_AndLeavesTheOthers()
        {
            var contract = new Configuration
            {
                ConfigurationRules = new List<ConfigurationRule>
                {
                    new ConfigurationRule { Key = ConfigurationRuleKey.HasDayTimeRegistration, Value = "true" },
                    new ConfigurationRule { Key = ConfigurationRuleKey.HasRequestVacation, Value = "False" },
                    new ConfigurationRule { Key = ConfigurationRuleKey.GpsLocalizationToleranceRadius, Value = "2500" },
                    null,
                    new ConfigurationRule { Key = -1, Value = "true" }
                }
            };

            // The null entry and the unknown key -1 must be skipped without error.
            var rules = contract.MapToStore(null);

            Assert.True(rules.HasDayTimeRegistrationEnabled);
            // 'False' with a capital letter still parses, so the text is read without regard to
            // case.
            Assert.False(rules.HasRequestVacationEnabled);
            // The radius text 2500 is stored divided by 1000, giving 2.5.
            Assert.Equal(2.5, rules.GpsLocalizationToleranceRadius);
            // No rule names this flag, so it keeps the enabled value it has without one.
            Assert.True(rules.HasMyDocumentsEnabled);
        }
    }
}
