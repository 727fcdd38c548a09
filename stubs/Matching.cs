// Replaces part of the matching library that the sample imports, which can't be had here.
using System.Collections.Generic;
using dataladder.Data;
using DataMatching.Matching;

namespace dataladder.Matching
{
    /// <summary>
    /// Where one field sits: its table, its name and its column in that table.
    /// </summary>
    public class FieldMapInfo
    {
        public enum MaxAllowedCriteriaCountEnum
        {
            XXLarge
        }

        public FieldMapInfo(MaxAllowedCriteriaCountEnum maxAllowedCriteriaCount)
        {
        }

        public string FieldName { get; set; }
        public string TableName { get; set; }
        public object ColumnTransformation { get; set; }
        public int FieldIndex { get; set; }
    }

    public class AvailableFieldsFromOneTable : List<FieldMapInfo>
    {
        public OnDriveTable Table { get; set; }
    }

    /// <summary>
    /// One mapped field, by the name of each table that holds it.
    /// </summary>
    public class MappedFieldsRow : Dictionary<string, FieldMapInfo>
    {
    }

    public class AvailableFields
    {
        public List<AvailableFieldsFromOneTable> TableList { get; } = new List<AvailableFieldsFromOneTable>();
        public List<MappedFieldsRow> MappedFieldsRowList { get; } = new List<MappedFieldsRow>();
    }

    public class MultipleMatchDefinitionsManager : List<MatchCriteriaList>
    {
        public AvailableFields AvailableFields { get; set; }

        /// <summary>
        /// Sets each criterion's place in its list, and the index of the mapped row that holds its
        /// table's field.
        /// </summary>
        public void SetAbsoluteIndices()
        {
            foreach (MatchCriteriaList list in this)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    MatchCriteria criteria = list[i];
                    criteria.MatchingIndex = i;
                    criteria.AbsoluteMatchingIndex = AvailableFields.MappedFieldsRowList.FindIndex(row =>
                        row.TryGetValue(criteria.TableName, out FieldMapInfo info) && info.FieldName == criteria.FieldName);
                }
            }
        }
    }
}
