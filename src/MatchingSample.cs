/*
 * Runs a console sample of the matching engine. It checks the registration key's expiration date,
 * builds a two-column on-drive table holding two name records, and sets up one fuzzy criterion on
 * the first-name column. It then matches the table against itself and prints the source, pairs and
 * groups tables as fixed-width text grids. TestMatchManager guards RunMatching: a past expiration
 * date throws before any matching starts. RunMatching must fill the settings with definitions,
 * tables and source pairs before a MatchManager is built from them. PrintTable is the shared
 * formatter for all three printed tables.
 */
using System;
using System.IO;   
using dataladder.Licensing;
using dataladder.Matching;
using dataladder.Data;
using dataladder.Matching.MatchEngine;
using dataladder.XtraGridHelper;
using DataMatching.Matching;

namespace MatchEngineSample
{
    public class MatchingSample
    {        
        static void Main(string[] args)
        {
            TestMatchManager();

            // Waits for a key so the console output stays visible; an exception from
            // TestMatchManager skips this prompt.
            Console.WriteLine("Press any key to continue . . .");
            Console.ReadKey();
        }
        
        public static void TestMatchManager()
        {            
            Console.WriteLine("Initializing registration module...");                     
            RegistrationWrapper registration = new RegistrationWrapper();
            // The custom registration path is assigned on the instance before the static
            // expiration date is read on the next line.
            registration.CustomPathForRegistrationFile = @"D:\API\Registration";
            DateTime exp = RegistrationWrapper.ExpirationDate;
            Console.WriteLine("Initialized Successfully");
            Console.WriteLine("Key expiration date: {0}", exp);
            Console.WriteLine();            
            Console.WriteLine("Initializing matching settings...");
            // An expired key throws here, so RunMatching never runs and nothing is written under
            // the data folder.
            if (exp < DateTime.Now)
            {
                throw new System.Exception("Not registered!");
            }           
            RunMatching();
        }

        /// <summary>
        /// The matching run that follows the registration check: creates the table, matches its
        /// records and prints the table, the pairs and the groups.
        /// </summary>
        public static void RunMatching()
        {
            MatchSettings settings = new MatchSettings();            
            settings.DataPath = @"D:\API\Data";
            settings.TempPath = @"D:\API\Temp";            
            settings.Name = "TesMatchtEngine";            
            Console.WriteLine("Data Path: \t\t {0}", settings.DataPath);
            Console.WriteLine("Temp Path: \t\t {0}", settings.TempPath);
            Console.WriteLine("Project Name: \t\t {0}", settings.Name);
            Console.WriteLine();           
            Console.WriteLine("Creating source table: {0}", "Source1");            
            // With the settings above this gives D:\API\Data\TesMatchtEngine, the project folder
            // that holds the table files.
            string path = System.IO.Path.Combine(settings.DataPath, settings.Name);            
            // Emptying the folder first means the table is created in an empty directory on every
            // run.
            CreateOrClearFolder(path);            
            OnDriveTable source1Table = new OnDriveTable(path, "Source1", FileAccess.ReadWrite, FileShare.Read,
                false, true, OperationModes.Production, false, OnDriveTable.PrioritiesForMemory.Normal, 0);            
            source1Table.AddField("FirstName", typeof(String), true);           
            source1Table.AddField("LastName", typeof(String), true);           
            // SetData takes value, row, column: record 0 is John/Smith and record 1 is Joan/Smit,
            // in the column order the fields were added.
            source1Table.SetData("John", 0, 0);
            source1Table.SetData("Smith", 0, 1);            
            source1Table.SetData("Joan", 1, 0);
            source1Table.SetData("Smit", 1, 1);            
            PrintTable(source1Table, 20);            
            Console.WriteLine("Creating match definitions...");            
            MultipleMatchDefinitionsManager multipleMatchManager = new MultipleMatchDefinitionsManager();            
            MatchCriteriaList matchCriteriaList = new MatchCriteriaList(MatchCriteriaList.MaxAllowedCriteriaCountEnum.XXLarge);            
            // Only the fuzzy flag is on, with case ignored and a 0.7 threshold; the Weight of 100
            // goes to this single criterion.
            MatchCriteria fuzzyMatchOnFirstName = new MatchCriteria()
            {
                Fuzzy = true,
                AddWeightToFirstLetter = false,
                Exact = false,
                Numeric = false,
                UseMetaphone = false,
                IgnoreCase = true,
                Level = 0.7f,
                GroupLevel = 0,
                MinAllowedLevelInGroup = 0,
                GroupId = -1,
                CrossColumnGroupId = -1,
                Weight = 100,
                MatchingIndex = 0,
                AbsoluteMatchingIndex = 0
            };            
            // The placeholders are used out of order: argument 1 ("Fuzzy") prints first, then the
            // newline (argument 0), then the level (argument 2).
            Console.WriteLine("Mathc Type: \t\t {1}{0}Fuzzy Level: \t\t {2}", Environment.NewLine, "Fuzzy", fuzzyMatchOnFirstName.Level);           
            fuzzyMatchOnFirstName.MapField("Source1", "FirstName");           
            matchCriteriaList.Add(fuzzyMatchOnFirstName);           
            // Called once the criterion is in the list.
            matchCriteriaList.MarkTheFirstFieldInEveryGroup();           
            multipleMatchManager.Add(matchCriteriaList);           
            AvailableFieldsFromOneTable availableFields = new AvailableFieldsFromOneTable();
            availableFields.Table = source1Table;            
            // FieldIndex values 0 and 1 match the positions of FirstName and LastName in
            // source1Table.
            FieldMapInfo firstNameInfo = new FieldMapInfo(FieldMapInfo.MaxAllowedCriteriaCountEnum.XXLarge);
            firstNameInfo.FieldName = "FirstName";           
            firstNameInfo.TableName = "Source1";
            firstNameInfo.ColumnTransformation = null;
            firstNameInfo.FieldIndex = 0;
            availableFields.Add(firstNameInfo);            
            FieldMapInfo lastNameInfo = new FieldMapInfo(FieldMapInfo.MaxAllowedCriteriaCountEnum.XXLarge);
            lastNameInfo.FieldName = "LastName";
            lastNameInfo.TableName = "Source1";
            lastNameInfo.ColumnTransformation = null;
            lastNameInfo.FieldIndex = 1;
            availableFields.Add(lastNameInfo);            
            multipleMatchManager.AvailableFields = new AvailableFields();
            multipleMatchManager.AvailableFields.TableList.Add(availableFields);           
            // Each MappedFieldsRow links a field of table Source1 to one mapped row: the first row
            // is FirstName and the second is LastName.
            MappedFieldsRow firstMappedFieldsRow = new MappedFieldsRow();
            firstMappedFieldsRow["Source1"] = firstNameInfo;
            multipleMatchManager.AvailableFields.MappedFieldsRowList.Add(firstMappedFieldsRow);           
            MappedFieldsRow secondMappedFieldsRow = new MappedFieldsRow();
            secondMappedFieldsRow["Source1"] = lastNameInfo;
            multipleMatchManager.AvailableFields.MappedFieldsRowList.Add(secondMappedFieldsRow);            
            // Called only after every criterion list and mapped row has been added to the manager.
            multipleMatchManager.SetAbsoluteIndices();            
            settings.MatchDefinitionManager = multipleMatchManager;
            settings.Tables.Add(source1Table);           
            // The single pair (0, 0) matches table 0, Source1, against itself, so records are
            // compared within the same table.
            settings.SourcePairs.Add(new DataSourceIndexPair(0, 0));            
            Console.WriteLine();
            Console.WriteLine("Creating Matching Manager...");           
            MatchManager matchManager = new MatchManager(settings);            
            Console.WriteLine("Matching...");
            Console.WriteLine();            
            // FindMatches fills PairsScoresTable and FinalScoresGroupsTable on the settings, which
            // are printed below.
            matchManager.FindMatches();            
            Console.WriteLine("Pairs Table:");            
            PrintTable(settings.PairsScoresTable, 10);
            Console.WriteLine("Groups Table:");            
            PrintTable(settings.FinalScoresGroupsTable, 10);            
            // The delete flag is set before Dispose so the table's files are removed when it
            // closes.
            source1Table.ToDeleteFilesAfterClosing = true;
            source1Table.Dispose();
            source1Table = null;
        }
        
        /// <summary>
        /// Keeps the folder itself, deleting its files and then recursively deleting each
        /// subdirectory; a missing folder is created instead.
        /// </summary>
        public static void CreateOrClearFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            else
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    fileInfo.Delete();
                }
                foreach (DirectoryInfo dirInfo in directoryInfo.GetDirectories())
                {
                    dirInfo.Delete(true);
                }
            }
        }
        
        static void PrintTable(IContainer2CoordsMapper mapper, int width)
        {
         
            // For 2 columns of width 20 this is 2*21-1 = 41 dashes plus two '+', 43 characters in
            // all. Each row prints a '|' and 20 characters per cell plus a closing '|', which is
            // also 43.
            string line = "+" + new String('-', mapper.ColumnCount * (width + 1) - 1) + "+";
            Console.WriteLine(line);
            for (int c = 0; c < mapper.ColumnCount; c++)
            {

                string val = mapper.GetColumnName(c);
                // Long header names are cut to width-2 characters plus an ellipsis; with width 20,
                // a 25-character name becomes 18 characters and "…".
                if (val.Length > width - 2)
                {
                    val = val.Substring(0, width - 2) + "…";
                }
                Console.Write("|");
                // The doubled braces build the format "{0,-20}" for width 20, which left-aligns
                // the text and pads it to the full cell width.
                Console.Write(string.Format("{{0,-{0}}}", width), val);
            }
            Console.WriteLine("|");
            Console.WriteLine(line);
            for (int r = 0; r < mapper.RecordCount; r++)
            {
                for (int c = 0; c < mapper.ColumnCount; c++)
                {
                    var val = mapper.GetData(r, c);
                    // Double values print with two decimals in the current culture, so 0.8333
                    // shows as 0.83. Other values use ToString, and null becomes an empty string.
                    string strVal = (val as double?)?.ToString("n2") ?? val?.ToString() ?? string.Empty;
                    if (strVal.Length > width - 2)
                    {
                        // Data cells are cut to width-2 characters with no ellipsis, unlike the
                        // header.
                        strVal = strVal.Substring(0, width - 2);
                    }
                    Console.Write("|");
                    Console.Write(string.Format("{{0,-{0}}}", width), strVal);

                }
                Console.WriteLine("|");
            }
            Console.WriteLine(line);
            Console.WriteLine();
        }
    }
}
