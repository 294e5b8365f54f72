/*
 * Checks that a notification rule list exports its rules as a one-table data set for a given
 * identity. The table has read-only columns in source, destination and filter order.
 */
using System.Data;
using System.Linq;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DesignPatterns.Observer;
using FenreTix.Classes.Security;
using Xunit;

namespace FenreTix.Tests.Observer
{
    public class ObserverRulesTests
    {
        [Fact]
        public void RulesDataSet_HasSourceDestinationAndFilterColumns_ReadOnly()
        {
            var rules = new MITEBEX_ObserverNotificationRulesList();
            rules.Add(new MITEBEX_ObserverNotificationRule(new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("orders")),
                new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("mailer")), new MITEBEX_ObserverNotificationFilter("^order\\.")));

            // The identity has no roles. Each cell holds the rule's own object rather than text,
            // which is why the asserts cast the cells back to the target interface and filter type
            // before reading them.
            DataTable table = rules.FindAsDataSet(new MITEBEX_IdentityProfile("mario", new string[0])).Tables[0];
            Assert.Equal(new[] { "SourceTarget", "DestinationTarget", "Filter" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.All(table.Columns.Cast<DataColumn>(), c => Assert.True(c.ReadOnly));
            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            Assert.Equal("orders", ((MITEBEX_IObserverNotificationTarget)row["SourceTarget"]).Code.Value);
            Assert.Equal("mailer", ((MITEBEX_IObserverNotificationTarget)row["DestinationTarget"]).Code.Value);
            Assert.True(((MITEBEX_ObserverNotificationFilter)row["Filter"]).IsMatch("order.created"));
        }
    }
}
