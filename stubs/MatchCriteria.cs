// Replaces part of the matching library that the sample imports, which can't be had here.
using System.Collections.Generic;

namespace DataMatching.Matching
{
    /// <summary>
    /// One comparison of a mapped field: how alike two values must be, and what the likeness weighs.
    /// </summary>
    public class MatchCriteria
    {
        public bool Fuzzy { get; set; }
        public bool AddWeightToFirstLetter { get; set; }
        public bool Exact { get; set; }
        public bool Numeric { get; set; }
        public bool UseMetaphone { get; set; }
        public bool IgnoreCase { get; set; }
        public float Level { get; set; }
        public float GroupLevel { get; set; }
        public float MinAllowedLevelInGroup { get; set; }
        public int GroupId { get; set; }
        public int CrossColumnGroupId { get; set; }
        public int Weight { get; set; }
        public int MatchingIndex { get; set; }
        public int AbsoluteMatchingIndex { get; set; }
        public string TableName { get; private set; }
        public string FieldName { get; private set; }
        public bool IsFirstInGroup { get; set; }

        /// <summary>
        /// Records the table and field that the criterion compares.
        /// </summary>
        public void MapField(string tableName, string fieldName)
        {
            TableName = tableName;
            FieldName = fieldName;
        }
    }

    public class MatchCriteriaList : List<MatchCriteria>
    {
        public enum MaxAllowedCriteriaCountEnum
        {
            XXLarge
        }

        public MatchCriteriaList(MaxAllowedCriteriaCountEnum maxAllowedCriteriaCount)
        {
        }

        /// <summary>
        /// Marks, in list order, the first criterion of each GroupId; GroupId -1 makes every
        /// criterion a group of its own.
        /// </summary>
        public void MarkTheFirstFieldInEveryGroup()
        {
            HashSet<int> seen = new HashSet<int>();
            foreach (MatchCriteria criteria in this)
            {
                criteria.IsFirstInGroup = criteria.GroupId == -1 || seen.Add(criteria.GroupId);
            }
        }
    }
}
