/*
 * Checks each of the 38 puzzles in data5i.txt: the form of both lines, no repeated question, 1 to
 * 5 once in every row, column and region of the answer, regions that split the grid into connected
 * pieces, givens that agree with the answer, and a single answer found by backtracking.
 */
using Xunit;

public class DataTests
{
    // rows, columns, then the 5 regions of question line q, each as 5 cell indices
    internal static List<int[]> Groups(string q) =>
        Enumerable.Range(0, 5).Select(r => Enumerable.Range(r * 5, 5).ToArray())
        .Concat(Enumerable.Range(0, 5).Select(c => Enumerable.Range(0, 5).Select(r => r * 5 + c).ToArray()))
        .Concat(Enumerable.Range(0, 5).Select(b => Enumerable.Range(0, 5).Select(k => (q[25 + b * 10 + k * 2] - '1') * 5 + q[26 + b * 10 + k * 2] - '1').ToArray()))
        .ToList();

    /// <summary>
    /// Fills the first '0' cell with each digit absent from every group holding it, recurses and
    /// restores the cell, stopping once 2 are found, so it gives 0, 1 or 2.
    /// </summary>
    static int Solutions(char[] g, List<int[]> groups)
    {
        int i = Array.IndexOf(g, '0'), n = 0;
        if (i < 0) return 1;
        for (char v = '1'; v <= '5' && n < 2; v++)
            if (groups.Where(gr => gr.Contains(i)).All(gr => gr.All(j => g[j] != v)))
            {
                g[i] = v;
                n += Solutions(g, groups);
                g[i] = '0';
            }
        return n;
    }

    [Fact]
    public void EveryPuzzleHasOneAnswerThatKeepsTheRules()
    {
        using var sr = new StreamReader(Path.Combine(AppContext.BaseDirectory, "data5i.txt"));
        var seen = new HashSet<string>();
        for (int i = 1; i <= 38; i++)
        {
            // A region cell is two digits, row then column from 1, so "23" is cell 7.
            string q = sr.ReadLine(), a = sr.ReadLine();
            Assert.Matches("^[0-5]{25}[1-5]{50}$", q);
            Assert.Matches("^[1-5]{25}$", a);
            Assert.True(seen.Add(q), "puzzle " + i + " repeats another");
            var groups = Groups(q);
            foreach (var g in groups)
                Assert.Equal("12345", string.Concat(g.Select(j => a[j]).Order()));
            Assert.Equal(25, groups.Skip(10).SelectMany(g => g).Distinct().Count());
            foreach (var region in groups.Skip(10))
            {
                // A walk over cells one row or column step apart; reaching all 5 means the region
                // is connected.
                var reached = new List<int> { region[0] };
                for (int k = 0; k < reached.Count; k++)
                    reached.AddRange(region.Where(c => !reached.Contains(c) && Math.Abs(c / 5 - reached[k] / 5) + Math.Abs(c % 5 - reached[k] % 5) == 1));
                Assert.Equal(5, reached.Count);
            }
            Assert.All(Enumerable.Range(0, 25), j => Assert.Contains(q[j], "0" + a[j]));
            Assert.Equal(1, Solutions(q.Substring(0, 25).ToCharArray(), groups));
        }
    }
}
