// Replaces part of the matching library that the sample imports, which can't be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dataladder.Data;
using dataladder.Matching;
using DataMatching.Matching;
using Record = (int Table, int Row);

namespace dataladder.Matching.MatchEngine
{
    /// <summary>
    /// Two indices into MatchSettings.Tables whose records are matched against each other.
    /// </summary>
    public class DataSourceIndexPair
    {
        public DataSourceIndexPair(int firstIndex, int secondIndex)
        {
            FirstIndex = firstIndex;
            SecondIndex = secondIndex;
        }

        public int FirstIndex { get; }
        public int SecondIndex { get; }
    }

    public class MatchSettings
    {
        public string DataPath { get; set; }
        public string TempPath { get; set; }
        public string Name { get; set; }
        public MultipleMatchDefinitionsManager MatchDefinitionManager { get; set; }
        public List<OnDriveTable> Tables { get; } = new List<OnDriveTable>();
        public List<DataSourceIndexPair> SourcePairs { get; } = new List<DataSourceIndexPair>();
        public OnDriveTable PairsScoresTable { get; set; }
        public OnDriveTable FinalScoresGroupsTable { get; set; }
    }

    public class MatchManager
    {
        private readonly MatchSettings settings;

        public MatchManager(MatchSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Scores every pair of records of each source pair, writes the matched pairs to
        /// PairsScoresTable and joins them transitively into FinalScoresGroupsTable.
        /// </summary>
        public void FindMatches()
        {
            string folder = Path.Combine(settings.DataPath, settings.Name);
            OnDriveTable pairs = CreateTable(folder, "PairsScores", "Table1", "Record1", "Table2", "Record2", "Score");
            OnDriveTable groups = CreateTable(folder, "FinalScoresGroups", "GroupId", "Table", "Record", "Score");
            // Each matched record points towards another of its group; the root names the group.
            Dictionary<Record, Record> parents = new Dictionary<Record, Record>();
            Dictionary<Record, double> bestScores = new Dictionary<Record, double>();
            foreach (DataSourceIndexPair pair in settings.SourcePairs)
            {
                OnDriveTable first = settings.Tables[pair.FirstIndex];
                OnDriveTable second = settings.Tables[pair.SecondIndex];
                for (int r1 = 0; r1 < first.RecordCount; r1++)
                {
                    // A table paired with itself compares each two different records once.
                    int start = pair.FirstIndex == pair.SecondIndex ? r1 + 1 : 0;
                    for (int r2 = start; r2 < second.RecordCount; r2++)
                    {
                        // Max skips the lists that don't match, and is null when none does.
                        double? best = settings.MatchDefinitionManager.Max(list => Score(list, first, r1, second, r2));
                        if (best == null)
                        {
                            continue;
                        }
                        AppendRow(pairs, pair.FirstIndex, r1, pair.SecondIndex, r2, best.Value);
                        Record a = (pair.FirstIndex, r1);
                        Record b = (pair.SecondIndex, r2);
                        foreach (Record record in new[] { a, b })
                        {
                            parents.TryAdd(record, record);
                            bestScores[record] = Math.Max(best.Value, bestScores.GetValueOrDefault(record));
                        }
                        parents[Root(parents, a)] = Root(parents, b);
                    }
                }
            }
            // Groups are numbered from 1 in the order their first record was matched.
            Dictionary<Record, int> groupIds = new Dictionary<Record, int>();
            foreach (Record record in bestScores.Keys)
            {
                groupIds.TryAdd(Root(parents, record), groupIds.Count + 1);
            }
            foreach (Record record in bestScores.Keys.OrderBy(record => groupIds[Root(parents, record)]))
            {
                AppendRow(groups, groupIds[Root(parents, record)], record.Table, record.Row, bestScores[record]);
            }
            settings.PairsScoresTable = pairs;
            settings.FinalScoresGroupsTable = groups;
        }

        /// <summary>
        /// The Weight-weighted mean of the criteria's similarities, or null when any criterion
        /// falls below its Level.
        /// </summary>
        private double? Score(MatchCriteriaList list, OnDriveTable first, int r1, OnDriveTable second, int r2)
        {
            double sum = 0;
            double weights = 0;
            foreach (MatchCriteria criteria in list)
            {
                double similarity = Similarity(criteria, Value(criteria, first, r1), Value(criteria, second, r2));
                if (similarity < criteria.Level)
                {
                    return null;
                }
                sum += similarity * criteria.Weight;
                weights += criteria.Weight;
            }
            return sum / weights;
        }

        private string Value(MatchCriteria criteria, OnDriveTable table, int row)
        {
            MappedFieldsRow mapped = settings.MatchDefinitionManager.AvailableFields.MappedFieldsRowList[criteria.AbsoluteMatchingIndex];
            string value = Convert.ToString(table.GetData(row, mapped[table.Name].FieldIndex)) ?? string.Empty;
            return criteria.IgnoreCase ? value.ToLowerInvariant() : value;
        }

        private static double Similarity(MatchCriteria criteria, string value1, string value2)
        {
            if (value1 == value2)
            {
                return 1;
            }
            if (!criteria.Fuzzy)
            {
                return 0;
            }
            return 1.0 - (double)Fastenshtein.Levenshtein.Distance(value1, value2) / Math.Max(value1.Length, value2.Length);
        }

        private static Record Root(Dictionary<Record, Record> parents, Record record)
        {
            while (!parents[record].Equals(record))
            {
                record = parents[record];
            }
            return record;
        }

        private static OnDriveTable CreateTable(string folder, string name, params string[] fields)
        {
            OnDriveTable table = new OnDriveTable(folder, name, FileAccess.ReadWrite, FileShare.Read,
                false, true, OperationModes.Production, false, OnDriveTable.PrioritiesForMemory.Normal, 0);
            foreach (string field in fields)
            {
                table.AddField(field, typeof(string), true);
            }
            return table;
        }

        private static void AppendRow(OnDriveTable table, params object[] values)
        {
            int row = table.RecordCount;
            for (int column = 0; column < values.Length; column++)
            {
                table.SetData(values[column], row, column);
            }
        }
    }
}
