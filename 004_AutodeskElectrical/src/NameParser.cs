/*
 * Splits a table name on '_' into a name, an optional material and wire standard, and a trailing
 * standard. getNamingType picks one of four layouts from substrings of the upper-cased name.
 * startParse then walks the parts for that layout and hands the leftover index to
 * determineStandard. FullName must be set before startParse, and setting it clears the earlier
 * results. getGroup and isDifferentGroup run a fresh parse and compare the upper-cased standards.
 */
using System;
using System.Text;

namespace Autodesk.Electrical
{
    public class NameParser
    {
        public NameParser()
        {
        }

        public NameParser(string tableName)
        {
            this.fullname = tableName;
        }

        string fullname;

        public string FullName
        {
            get
            {
                return fullname;
            }
            set
            {
                // reset also clears fullname, so it must run before the new value is stored and
                // not after.
                reset();
                fullname = value;
            }
        }

        /// <summary>
        /// namingType is not cleared here, so NamingType keeps the earlier result until startParse
        /// runs again.
        /// </summary>
        public void reset()
        {
            fullname = null;
            name = null;            
            material = null;
            wirestandard = null;
            standard = null;
        }

        public enum TableType
        {
            NONE, NAME_DESC, NAME_MTR_WSTD_STD, NAME_STD, MOTOR_I_SFX_STD
        };
        string name;
        TableType namingType;
        string material;
        string wirestandard;
        string standard;

        public string Name
        {
            get
            {
                return name;
            }
        }
        public TableType NamingType
        {
            get
            {
                return namingType;
            }
        }
        public string Material
        {
            get
            {
                return material;
            }
        }
        public string WireStandard
        {
            get
            {
                return wirestandard;
            }
        }
        public string Standard
        {
            get
            {
                return standard;
            }
        }

        public void startParse()
        {
            if (fullname == null)
                return;

            this.namingType = getNamingType(fullname);
            this.name = "";

            // For example, "AMP_CU_NEC_A_B" splits into five parts: AMP, CU, NEC, A, B.
            string[] fullNameParts = fullname.Split('_');
            int j = 0;
            try
            {
                switch (namingType)
                {
                    case TableType.NONE:
                        name = fullname;
                        standard = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
                        break;

                    case TableType.NAME_DESC:
                        // This skips leading parts that contain the localized copy marker, so a
                        // copied table parses like its source.
                        while ((fullNameParts[j]).Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            j++;

                        // For ["XL&R","DESC","X"], the name becomes "XL&R_DESC" with j=1. The j++
                        // below moves j to 2, so the standard is "X". If no pair matches exactly,
                        // j runs past the end and the catch takes over.
                        do
                        {
                            this.name = "";
                            this.name = fullNameParts[j++];
                            this.name = this.name + "_" + fullNameParts[j];
                        } while (!this.name.Equals("XL&R_DESC"));
                        j++;            // as we already added fullNameParts[j-1] and fullNameParts[j]

                        standard = determineStandard(j, fullNameParts);
                             
                        break;
                    case TableType.NAME_MTR_WSTD_STD:
                        while ((fullNameParts[j]).Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            j++;
                        
                        // Each pass consumes one part until a part exactly equals a keyword. For
                        // ["AMP","CU","NEC","A","B"], the name is AMP, the material is CU, the
                        // wire standard is NEC and j ends at 3, giving the standard "A_B".
                        do
                        {
                            this.name = "";
                            this.name = fullNameParts[j++];
                        } while (!this.name.Equals("AMP") && !this.name.Equals("AMPG") && !this.name.Equals("XL&R") && !this.name.Equals("INSUL"));
                        this.material = fullNameParts[j++];
                        this.wirestandard = fullNameParts[j++];

                        standard = determineStandard(j, fullNameParts);
                        
                        break;
                    case TableType.MOTOR_I_SFX_STD:
                        while ((fullNameParts[j]).Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            j++;
                        
                        // The window of three parts slides by one on each pass. For
                        // ["MOTOR","I","CALC","S"], the name is "MOTOR_I_CALC" with j=1, then j
                        // becomes 3 and the standard is "S".
                        do
                        {
                            this.name = "";
                            this.name += fullNameParts[j++];
                            this.name = this.name + "_" + fullNameParts[j];
                            this.name = this.name +"_"+ fullNameParts[j+1];
                        }while(!this.name.Equals("MOTOR_I_CALC") && !this.name.Equals("MOTOR_I_DESC") && !this.name.Equals("MOTOR_I_MAP"));
                        j = j + 2;            // as we already added fullNameParts[j-1], fullNameParts[j] and fullNameParts[j+1];

                        standard = determineStandard(j, fullNameParts);
                        
                        break;
                    case TableType.NAME_STD:
                        while ((fullNameParts[j]).Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            j++;
                        // The comparison is case-sensitive against the split parts, while
                        // getNamingType upper-cases the name. A lower-case keyword therefore never
                        // matches, the index overflows, and the name falls back to the NONE
                        // handling.
                        do
                        {
                            this.name = "";
                            this.name = fullNameParts[j++];
                        } while (!this.name.Equals("FILL") && !this.name.Equals("OPT") && !this.name.Equals("MOTOR") && !this.name.Equals("FEED"));

                        standard = determineStandard(j, fullNameParts); ;
                        
                        break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                // other standard tables like XLR, FILL, MOTOR, OPT are not handled by this logic
                // which results in array index out of range. Avoid the crash.

                name = fullname;
                // NamingType is forced to NONE so that it agrees with the fallback name and
                // standard.
                standard = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
                namingType = TableType.NONE;
            }

        }

        // i is the index that has come to now
        // remaining fullNameParts have to be put in standard variable
        // if there are more than 1 segment, they should be joined by "_"
        // the first part is already there
        private string determineStandard(int i, string[] fullNameParts)
        {
            int size = fullNameParts.Length;
            string s="";
            // If no parts are left, for example "XL&R_DESC" with i=2 and size 2, the localized
            // default-table label is used.
            if (i > size-1)
            {
                s = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
            }
            else if (i == size - 1)
            {
                s = fullNameParts[i];
            }
            else if (i < size-1)
            {
                s = "";
                // The remaining parts are joined with '_' in their original order, so i=3 over
                // [.., "A", "B"] gives "A_B".
                for (int j = i; j < size; j++)
                {
                    if( j != i)
                    s += "_";
                    s += fullNameParts[j];
                }
            }
            return s;
        }

        public static TableType getNamingType(string tableName)
        {
            // The checks run in order, so any name containing AMP, INSUL or XL&R takes precedence.
            // MOTOR_I_* is tested before plain MOTOR because those names also contain MOTOR.
            TableType type = TableType.NONE;
            tableName = tableName.ToUpper();
            if (tableName.Contains("AMP") || tableName.Contains("INSUL") || tableName.Contains("XL&R") || tableName.Contains("AMPG"))
            {
                type = TableType.NAME_MTR_WSTD_STD;
                // XL&R_DESC also contains XL&R, so it is picked out of the wider group here.
                if (tableName.Contains("XL&R_DESC"))
                    type = TableType.NAME_DESC;
            }
            else if (tableName.Contains("MOTOR_I_CALC") || tableName.Contains("MOTOR_I_MAP") || tableName.Contains("MOTOR_I_DESC"))
            {
                 type = TableType.MOTOR_I_SFX_STD;
            }
            else if (tableName.Contains("FILL") || tableName.Contains("OPT") || tableName.Contains("MOTOR") || tableName.Contains("FEED"))
            {
                type = TableType.NAME_STD;
            }

            return type;
        }

        public static string getGroup(string tableName)
        {   
            NameParser np = new NameParser(tableName);
            np.startParse();
            // The standard is upper-cased, so groups that differ only in letter case compare as
            // equal.
            return np.Standard.ToUpper();
        }

        public static bool isDifferentGroup(string first, string second)
        {
            string firstGroup = getGroup(first);
            string secondGroup = getGroup(second);
            // For "AMP_CU_NEC_a" and "AMP_AL_NEC_A", both groups become "A", so this returns
            // false.
            return !(firstGroup.Equals(secondGroup));
            
        }
    }
}
