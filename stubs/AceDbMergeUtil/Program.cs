// Stand-in for the product's database merge program that the migration utility runs. Its
// databases go through the Access-engine stand-in. It prints "1" when the job succeeded and "0"
// when not, which is what the utility reads.
//   -L lang ValidateDB -C|-F|-P file isSource             a database that opens and has tables
//   -L lang MergeDatabase -C|-F|-P title source destination overwrite [maintainUser maintainTextValue maintainWebLink ...]
// A merge backs the destination up as name.bak, adds the source rows that the destination lacks
// (matched on the primary key, else on the first column), replaces the matched ones when
// overwrite is True (keeping the USER*, TEXTVALUE and WEBLINK columns that are maintained), and
// writes what it did to name.log beside the destination.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AccessEngine;

namespace AceDbMergeUtil
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool done;
            try
            {
                List<string> words = args.SkipWhile(a => a != "ValidateDB" && a != "MergeDatabase").ToList();
                // The title may hold spaces, so the paths are found as the first rooted words.
                int first = words.FindIndex(2, Path.IsPathRooted);
                if (words[0] == "ValidateDB")
                    done = AccessDatabase.Open(words[first]).Data.Tables.Count > 0;
                else
                {
                    bool[] flags = words.Skip(first + 2).Select(w => w.Equals("True", StringComparison.OrdinalIgnoreCase)).ToArray();
                    Merge(words[first], words[first + 1], flags);
                    done = true;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                done = false;
            }
            Console.Write(done ? "1" : "0");
            return done ? 0 : 1;
        }

        private static void Merge(string source, string destination, bool[] flags)
        {
            bool overwrite = flags.Length > 0 && flags[0];
            var maintained = new List<string>();
            if (flags.Length > 1 && flags[1]) maintained.Add("USER");
            if (flags.Length > 2 && flags[2]) maintained.Add("TEXTVALUE");
            if (flags.Length > 3 && flags[3]) maintained.Add("WEBLINK");
            DataSet from = AccessDatabase.Open(source).Data;
            AccessDatabase to = AccessDatabase.Open(destination);
            File.Copy(destination, Path.ChangeExtension(destination, ".bak"), true);
            var log = new List<string>();
            foreach (DataTable table in from.Tables)
            {
                DataTable target = to.Data.Tables[table.TableName];
                if (target == null)
                {
                    to.Data.Tables.Add(table.Copy());
                    log.Add(table.TableName + ": table added, " + table.Rows.Count + " rows");
                    continue;
                }
                DataColumn[] key = target.PrimaryKey.Length > 0 ? target.PrimaryKey : new[] { target.Columns[0] };
                List<DataColumn> columns = target.Columns.Cast<DataColumn>().Where(c => table.Columns.Contains(c.ColumnName)).ToList();
                int added = 0, changed = 0;
                foreach (DataRow row in table.Rows)
                {
                    DataRow match = target.Rows.Cast<DataRow>().FirstOrDefault(r => key.All(k => Equals(r[k], row[k.ColumnName])));
                    if (match == null)
                    {
                        DataRow newRow = target.NewRow();
                        foreach (DataColumn column in columns)
                            newRow[column] = row[column.ColumnName];
                        target.Rows.Add(newRow);
                        added++;
                    }
                    else if (overwrite && columns.Any(c => !Equals(match[c], row[c.ColumnName])))
                    {
                        foreach (DataColumn column in columns.Where(c => !maintained.Any(m => c.ColumnName.StartsWith(m, StringComparison.OrdinalIgnoreCase))))
                            match[column] = row[column.ColumnName];
                        changed++;
                    }
                }
                log.Add(table.TableName + ": " + added + " rows added, " + changed + " rows changed");
            }
            to.Save();
            File.WriteAllLines(Path.ChangeExtension(destination, ".log"), log);
        }
    }
}
