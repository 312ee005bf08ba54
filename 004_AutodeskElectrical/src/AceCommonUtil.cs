/*
 * Asks the host, through Application.Invoke, to run LISP-side functions and turns their result
 * buffers into .NET strings. GetList sends a catalog lookup for one table and reduces the reply to
 * "MFG=...;CAT=..." through parseList. parseList in turn relies on SplitToItems to cut the reply
 * text into LispListItem pairs. FindFile asks for a file path and returns it when the first
 * returned value is a string. Each call builds a fresh ResultBuffer whose first value names the
 * function to run.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System;

namespace Autodesk.Electrical
{
    public class AceCommonUtil
    {
        /// <summary>
        /// Type codes for building and reading TypedValue entries. Every argument sent here is
        /// tagged RTSTR, and FindFile accepts only an RTSTR reply.
        /// </summary>
        public const int RTREAL = 5001;
        public const int RTSHORT = 5003;
        public const int RTSTR = 5005;
        public const int RTLONG = 5010;
        public const int RTNIL = 5019;

        public static string GetList(string tablename)
        {
            ResultBuffer rb = new ResultBuffer();

            rb.Add(new TypedValue(RTSTR, "c:ace_cb_catalog_lookup"));
            rb.Add(new TypedValue(RTSTR, tablename));
            rb.Add(new TypedValue(RTSTR, "@mfg"));
            rb.Add(new TypedValue(RTSTR, "@cat"));
            rb.Add(new TypedValue(RTSTR, "@asm"));
            rb.Add(new TypedValue(RTSTR, "nil"));

            ResultBuffer res = Application.Invoke(rb);
            //if the invoke return nothing.
            if (res == null)
                return null;
            // A reply whose text form is nine characters or fewer counts as no result and gives
            // null, the same as a null reply.
            if (res.ToString().Length <= 9)
            {
                res.Dispose();
                return null;
            }
            string result = parseList(res.ToString());
            res.Dispose();

            return result;
        }

        public static string FindFile()
        {
            string res = "";
            //invoke the lisp the get the path of MCDB.
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue(RTSTR, "ace_cb_figure_mccdb_fnam_int"));

            ResultBuffer result = Application.Invoke(rb);
            if (result == null)
                return res;

            // Returns the empty string when there is no reply or when its first value is not
            // tagged RTSTR.
            TypedValue[] folderRes = result.AsArray();
            if (folderRes.Length >= 1 && folderRes[0].TypeCode == RTSTR)
            {
                res = (string)folderRes[0].Value;
            }

            result.Dispose();
            return res;
        }

        public static string parseList(string res)
        {
            List<object> innerStringList = SplitToItems(res);
            // Only the contents of the first two items are used. Fewer than two items gives an
            // empty string, not null.
            if (innerStringList.Count >= 2)
            {
                string mfg = ((LispListItem)innerStringList[0]).GetContent();
                string cat = ((LispListItem)innerStringList[1]).GetContent();

                return String.Format("MFG={0};CAT={1}", mfg, cat);
            }
            else
            {
                return "";
            }


        }

        public static List<object> SplitToItems(string source)
        {
            List<object> res = new List<object>();

            //remove the first and end bracket
            source = source.Substring(1, source.Length - 2);

            // Worked example: "((5005,A)(5005,B))" loses its outer brackets and splits on ')' into
            // "(5005,A", "(5005,B" and "". After '(' is trimmed, the first two split on ',' into
            // code 5005 with contents "A" and "B", and the trailing empty piece is skipped.
            string[] firstSplitItem = source.Split(')');
            for (int i = 0; i < firstSplitItem.Length; i++)
            {
                firstSplitItem[i] = firstSplitItem[i].TrimStart('(');

                string[] secondSplit = firstSplitItem[i].Split(',');
                //only accept two items now.
                if (2 == secondSplit.Length)
                {
                    int code = 0;
                    // An unparsable code leaves code at 0 instead of failing.
                    int.TryParse(secondSplit[0], out code);

                    res.Add(new LispListItem(code, secondSplit[1]));
                }
            }

            return res;
        }
    }



    /// <summary>
    /// Holds one code/content pair. GetContent calls ToString on the content, so content must not
    /// be null.
    /// </summary>
    public class LispListItem
    {
        private int code;
        private object content;

        public LispListItem(int code, object content)
        {
            this.code = code;
            this.content = content;
        }

       public string GetContent()
        {
            return content.ToString();
        }
    }
}
