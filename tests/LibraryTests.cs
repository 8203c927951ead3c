using GalveRixLib;
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace WorkFlow.Tests
{
    public class LibraryTests
    {
        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        static Job TaskWithFields()
        {
            return new Job()
            {
                ID = Guid.NewGuid(),
                Caption = "Rechnung 4711",
                Mandator = "Nord GmbH",
                Attributes = new List<WFAttribute>()
                {
                    new WFAttribute() { Caption = "Kunde", Type = WFAttribute.AttributeType.Text },
                    new WFAttribute() { Caption = "Menge", Type = WFAttribute.AttributeType.Int, ValueRangeActive = true, MinValue = "1", MaxValue = "10" },
                    new WFAttribute() { Caption = "Betrag", Type = WFAttribute.AttributeType.Double },
                    new WFAttribute() { Caption = "Geprüft", Type = WFAttribute.AttributeType.Bool },
                }
            };
        }

        [Fact]
        public void SaveAttributesSetsEachNamedFieldFromTheClientsBase64Json()
        {
            Job job = TaskWithFields();
            Assert.True(job.SaveAttributes(B64("{\"Kunde\":\"Meyer\",\"Menge\":\"7\",\"Betrag\":\"12,5\",\"Geprüft\":\"true\"}")));
            Assert.Equal("Meyer", job.Attributes[0].Value);
            Assert.Equal(7, job.Attributes[1].valInt);
            Assert.Equal(12.5m, job.Attributes[2].valDouble);
            Assert.True(job.Attributes[3].valBool);
        }

        [Fact]
        public void SaveAttributesRefusesAValueOutsideTheFieldsRange()
        {
            Job job = TaskWithFields();
            Assert.False(job.SaveAttributes(B64("{\"Menge\":\"11\"}")));
            Assert.Equal(0, job.Attributes[1].valInt);
        }

        [Fact]
        public void TaskListSearchMatchesAllOrAnyOfTheWords()
        {
            FJob row = FJob.GetFjob(TaskWithFields(), "user", new List<Guid>());
            Assert.True(FJob.FJobContainsStrings(row, new List<string> { "rechnung", "4711" }, true));
            Assert.False(FJob.FJobContainsStrings(row, new List<string> { "rechnung", "gutschrift" }, true));
            Assert.True(FJob.FJobContainsStrings(row, new List<string> { "rechnung", "gutschrift" }, false));
        }

        [Fact]
        public void MandatorFilterOfAUserLevelSelectsTasksContainingItsValue()
        {
            Job job = TaskWithFields();
            var filter = new TaskFilter() { PropertyType = TaskFilter.PropertyTypes.Task, PropertyName = "Mandator", Value = "nord" };
            Assert.True(job.MatchFilter(filter, new UserSession()));
            filter.Value = "Süd";
            Assert.False(job.MatchFilter(filter, new UserSession()));
        }

        [Fact]
        public void UserGroupsFilterPassesOverAUserWhoHasBeenRemoved()
        {
            Job job = TaskWithFields();
            job.Users = new List<EGUID> { new EGUID() { guid = Guid.NewGuid() } };
            var filter = new TaskFilter() { PropertyType = TaskFilter.PropertyTypes.Task, PropertyName = "User.Groups", Value = "Einkauf" };
            Assert.False(job.MatchFilter(filter, new UserSession()));
        }

        [Fact]
        public void SystemConditionWithoutAValueIsReplacedByNothing()
        {
            var conditions = new GalveRixLib.Models.SystemConditions(null, "Rechnung", "R 1", "de");
            Assert.Equal("SELECT 1 WHERE typ = '' AND wf = 'Rechnung'", GalveRixLib.DataSources.DataSource.ReplaceSystemCondition("SELECT 1 WHERE typ = '#tasktype#' AND wf = '#wftype#'", conditions));
        }

        [Fact]
        public void LanguageExportKeepsTheLoadedTextsAndDeletePromptsSayDelete()
        {
            LNG.Init(LNG.lng.GER);
            Assert.Contains("_delete;delete;Löschen", LNG.ToCSV());
            Assert.Equal("Objekte gelöscht werden", LNG.TL["_delObj"]);
            Assert.Equal("Objekte gelöst werden", LNG.TL["_unlObj"]);
        }

        [Fact]
        public void GroupInfoXmlRoundTrips()
        {
            var group = new ActiveDirectoryGroupInfo("Einkauf", "CN=Einkauf,DC=corp", "0b6c", true);
            var read = new ActiveDirectoryGroupInfo();
            Assert.True(read.FromXml(group.ToXml()));
            Assert.Equal("CN=Einkauf,DC=corp", read.DistinguishedName);
            Assert.True(read.Selected);
            Assert.False(read.FromXml("<ActiveDirectoryGroupInfo Name=\"x\" />"));
        }

        [Fact]
        public void StoredListsAreReadBackFromTheirJson()
        {
            Assert.Equal("b", ToSQL.ToListEString("[\"a\",\"b\"]")[1].str);
            Assert.Empty(ToSQL.ToListEGuid(""));
            Guid file = Guid.NewGuid();
            Assert.Equal(file, ToSQL.ToFilePositionRelations("[{\"Key\":\"" + file + "\",\"Value\":\"" + Guid.Empty + "\"}]")[0].Key);
        }
    }
}
