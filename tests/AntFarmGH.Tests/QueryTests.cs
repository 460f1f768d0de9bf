/*
 * Checks the data set query component. SQL texts on input 0 run through AntFarm and their rows
 * come back as a tree. For bad SQL, AntFarm's error text is passed on as the component's error.
 */
using AntFarmGH.Components;
using Xunit;

namespace AntFarmGH.Tests
{
    public class QueryTests
    {
        [Fact]
        public void QueryGivesOneBranchPerQueryAndRowAndSkipsEmptyQueries()
        {
            var doc = Harness.NewDocument();
            var query = doc.Add(new AF_GH_DataSetQuery());
            doc.Feed(query, 0, "SELECT 1, 'a' UNION ALL SELECT 2, 'b'", "", "SELECT 'c'");

            doc.NewSolution(true);

            var tree = query.Tree(0);
            // Path {q;r} is query index then row index. The empty second query makes no branch, so
            // there is no {1;…}, and the third query's single row lands at {2;0}.
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{2;0}" }, tree.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { "1 a", "2 b", "c" }, tree.Paths.Select(p => string.Join(" ", tree.get_Branch(p).Cast<object>())));
            Assert.Empty(query.Errors());
        }

        [Fact]
        public void QueryReportsAntFarmsErrorForBadSql()
        {
            var doc = Harness.NewDocument();
            var query = doc.Add(new AF_GH_DataSetQuery());
            doc.Feed(query, 0, "SELECT * FROM " + Harness.Unique("NoTable"));

            doc.NewSolution(true);

            // The error text comes from AntFarm's SQL engine, so only a fragment of it is matched.
            Assert.Contains("no such table", Assert.Single(query.Errors()));
            Assert.Equal(0, query.Tree(0).DataCount);
        }
    }
}
